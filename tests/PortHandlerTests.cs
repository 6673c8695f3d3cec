using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using Xunit;

namespace FENRERA
{
	[DefaultMember("Call")]
	public class ScriptRecorder
	{
		public List<string> m_values = new List<string>();

		public void Call(string value)
		{
			m_values.Add(value);
		}
	}

	public static class ComSink
	{
		// a COM sink reaches only the events named and typed as the source interface's methods
		public static void AssertReachesEvents(Type source)
		{
			ComSourceInterfacesAttribute attribute = (ComSourceInterfacesAttribute)Attribute.GetCustomAttribute(source, typeof(ComSourceInterfacesAttribute));
			// Value holds the source interface's type name, resolved in the source's own assembly;
			// every method on it needs an event of the same name.
			foreach (MethodInfo method in source.Assembly.GetType(attribute.Value).GetMethods())
			{
				EventInfo raised = source.GetEvent(method.Name);
				Assert.NotNull(raised);
				// Parameter types must match in order; parameter names are not compared.
				Assert.Equal(Array.ConvertAll(method.GetParameters(), p => p.ParameterType),
					Array.ConvertAll(raised.EventHandlerType.GetMethod("Invoke").GetParameters(), p => p.ParameterType));
			}
		}
	}

	public class ExtendedPortHandlerDelegateTests
	{
		[Fact]
		public void PosInfoReachesSubscribersUntilTheyUnsubscribe()
		{
			List<string> got = new List<string>();
			PosInfoDelegate byEvent = v => got.Add("event " + v);
			PosInfoDelegate byOperator = v => got.Add("operator " + v);
			PosInfoDelegate byMethod = v => got.Add("method " + v);
			ExtendedPortHandlerDelegate source = new ExtendedPortHandlerDelegate();
			// Triggering with nothing subscribed must not throw.
			source.TriggerEvent("4111");

			source.PosInfoEvent += byEvent;
			// The operator returns the source, so the result is assigned back; delivery follows
			// subscription order across all three paths.
			source = source + byOperator;
			// FireToNoSubscriber subscribes without replaying the last value, so only the trigger
			// below reaches byMethod.
			source.AddEventHandler(byMethod, EventCondition.FireToNoSubscriber);
			source.TriggerEvent("5500");
			Assert.Equal(new[] { "event 5500", "operator 5500", "method 5500" }, got);

			got.Clear();
			source.PosInfoEvent -= byEvent;
			source = source - byOperator;
			source.RemoveEventHandler(byMethod, EventCondition.FireToNoSubscriber);
			source.TriggerEvent("3700");
			Assert.Empty(got);
			ComSink.AssertReachesEvents(typeof(ExtendedPortHandlerDelegate));
		}

		[Fact]
		public void ScriptCallbackGetsCardNumberUntilClearedOrDropped()
		{
			ExtendedPortHandlerDelegate source = new ExtendedPortHandlerDelegate();
			ScriptRecorder script = new ScriptRecorder();
			source.ScriptCallbackObject = script;
			source.TriggerEvent("4111");
			source.ScriptCallbackObject = null;
			source.TriggerEvent("5500");
			Assert.Equal(new[] { "4111" }, script.m_values);

			List<string> got = new List<string>();
			// An object without a default member is cleared after its first trigger, while event
			// subscribers still get every value.
			source.ScriptCallbackObject = new Object();
			source.PosInfoEvent += v => got.Add(v);
			source.TriggerEvent("3700");
			Assert.Null(source.ScriptCallbackObject);
			source.TriggerEvent("6011");
			Assert.Equal(new[] { "3700", "6011" }, got);
		}

		[Fact]
		public void ConditionsFireTheLastCardNumber()
		{
			ExtendedPortHandlerDelegate source = new ExtendedPortHandlerDelegate();
			List<string> first = new List<string>();
			List<string> second = new List<string>();
			PosInfoDelegate toFirst = v => first.Add(v);
			// Before any trigger the last value is "0", and FireToCurrentSubscriber replays it
			// only to the handler being added.
			source.AddEventHandler(toFirst, EventCondition.FireToCurrentSubscriber);
			Assert.Equal(new[] { "0" }, first);

			source.TriggerEvent("4111");
			// FireToAllSubscribers replays the last value to every subscriber, the new one
			// included, so first gets "4111" twice.
			source.AddEventHandler(v => second.Add(v), EventCondition.FireToAllSubscribers);
			Assert.Equal(new[] { "0", "4111", "4111" }, first);
			Assert.Equal(new[] { "4111" }, second);

			// Removing with FireToAllSubscribers still replays to toFirst once, and 5500 no longer
			// reaches it.
			source.RemoveEventHandler(toFirst, EventCondition.FireToAllSubscribers);
			source.TriggerEvent("5500");
			Assert.Equal(new[] { "0", "4111", "4111", "4111" }, first);
		}
	}

	public class ExtendedPortHandlerDoneDelegateTests
	{
		[Fact]
		public void TransactionDoneReachesSubscribersUntilTheyUnsubscribe()
		{
			List<string> got = new List<string>();
			TransactionDoneDelegate byEvent = v => got.Add("event " + v);
			TransactionDoneDelegate byOperator = v => got.Add("operator " + v);
			TransactionDoneDelegate byMethod = v => got.Add("method " + v);
			ExtendedPortHandlerDoneDelegate source = new ExtendedPortHandlerDoneDelegate();
			source.TriggerEvent("idle");

			source.TransactionDoneEvent += byEvent;
			source = source + byOperator;
			source.AddEventHandler(byMethod, EventCondition.FireToNoSubscriber);
			source.TriggerEvent("approved");
			Assert.Equal(new[] { "event approved", "operator approved", "method approved" }, got);

			got.Clear();
			source.TransactionDoneEvent -= byEvent;
			source = source - byOperator;
			source.RemoveEventHandler(byMethod, EventCondition.FireToNoSubscriber);
			source.TriggerEvent("declined");
			Assert.Empty(got);
			ComSink.AssertReachesEvents(typeof(ExtendedPortHandlerDoneDelegate));
		}

		[Fact]
		public void ScriptCallbackGetsMessageUntilClearedOrDropped()
		{
			ExtendedPortHandlerDoneDelegate source = new ExtendedPortHandlerDoneDelegate();
			ScriptRecorder script = new ScriptRecorder();
			source.ScriptCallbackObject = script;
			source.TriggerEvent("approved");
			source.ScriptCallbackObject = null;
			source.TriggerEvent("declined");
			Assert.Equal(new[] { "approved" }, script.m_values);

			List<string> got = new List<string>();
			source.ScriptCallbackObject = new Object();
			source.TransactionDoneEvent += v => got.Add(v);
			source.TriggerEvent("retry");
			Assert.Null(source.ScriptCallbackObject);
			source.TriggerEvent("done");
			Assert.Equal(new[] { "retry", "done" }, got);
		}

		[Fact]
		public void ConditionsFireTheLastMessage()
		{
			ExtendedPortHandlerDoneDelegate source = new ExtendedPortHandlerDoneDelegate();
			List<string> first = new List<string>();
			List<string> second = new List<string>();
			TransactionDoneDelegate toFirst = v => first.Add(v);
			// Same replay rules as the PosInfo source, with the same initial "0".
			source.AddEventHandler(toFirst, EventCondition.FireToCurrentSubscriber);
			Assert.Equal(new[] { "0" }, first);

			source.TriggerEvent("approved");
			source.AddEventHandler(v => second.Add(v), EventCondition.FireToAllSubscribers);
			Assert.Equal(new[] { "0", "approved", "approved" }, first);
			Assert.Equal(new[] { "approved" }, second);

			source.RemoveEventHandler(toFirst, EventCondition.FireToAllSubscribers);
			source.TriggerEvent("declined");
			Assert.Equal(new[] { "0", "approved", "approved", "approved" }, first);
		}
	}
}
