using System;
using System.Runtime.InteropServices;
using System.Reflection;

namespace FENRERA
{
	[ClassInterface(ClassInterfaceType.None)]
	[ComSourceInterfaces(typeof(IPortHandlerDoneEvents))]
	[ComVisible(true)]

	public class ExtendedPortHandlerDoneDelegate : IPortHandlerDoneEvents_Event
	{

		/// <summary>
		/// Static, so every instance of this class shares one lock and contends with every other
		/// instance.
		/// </summary>
		private static Object m_EventLock = new Object();
		private Object m_scriptCallbackObject = null;

		private TransactionDoneDelegate m_transactionDoneDelegate;
		// Add new Event 
		public event TransactionDoneDelegate TransactionDoneEvent
		{				
			add
			{
				AddEventHandler(value, EventCondition.FireToNoSubscriber);
			}
			remove
			{
				RemoveEventHandler(value, EventCondition.FireToNoSubscriber);
			}	
		}

		/// <summary>
		/// Value replayed to subscribers under FireToCurrentSubscriber or FireToAllSubscribers
		/// until TriggerEvent first stores a message.
		/// </summary>
		private String m_lastData = "0";

		public ExtendedPortHandlerDoneDelegate()
		{
			m_transactionDoneDelegate = null;
			m_lastData = "0";
		}
		/// <summary>
		/// Delegates are immutable, so later changes to the copy never alter the source instance's
		/// handlers.
		/// </summary>
		public ExtendedPortHandlerDoneDelegate(ExtendedPortHandlerDoneDelegate other)
		{
			if(other != null)
			{
				m_transactionDoneDelegate = other.m_transactionDoneDelegate;
				m_lastData = other.m_lastData;
			}
			else
			{
				m_transactionDoneDelegate = null;
				m_lastData = "0";
			}
		}

		/// <summary>
		/// Returns a new instance and leaves del as it was, so callers must assign the result.
		/// </summary>
		public static ExtendedPortHandlerDoneDelegate operator +(ExtendedPortHandlerDoneDelegate del, TransactionDoneDelegate handler)
		{
			ExtendedPortHandlerDoneDelegate a = new ExtendedPortHandlerDoneDelegate(del);
			a.AddEventHandler(handler,EventCondition.FireToNoSubscriber);
			return a;
		}
		public static ExtendedPortHandlerDoneDelegate operator -(ExtendedPortHandlerDoneDelegate del, TransactionDoneDelegate handler)
		{
			ExtendedPortHandlerDoneDelegate a = new ExtendedPortHandlerDoneDelegate(del);
			a.RemoveEventHandler(handler,EventCondition.FireToNoSubscriber);
			return a;
		}


		public void AddEventHandler(TransactionDoneDelegate handler, EventCondition condition) 
		{
			string valueToFire;
			lock(m_EventLock)
			{
				valueToFire = m_lastData;
			}
			AddEventHandler(handler, condition, valueToFire);
		}

		public void RemoveEventHandler(TransactionDoneDelegate handler, EventCondition condition) 
		{
			string valueToFire;
			lock(m_EventLock)
			{
				valueToFire = m_lastData;
			}
			RemoveEventHandler(handler, condition, valueToFire);
		}

		public void AddEventHandler(TransactionDoneDelegate handler, EventCondition condition, string valueToFire) 
		{
			lock(m_EventLock)
			{
				if(m_transactionDoneDelegate != null)
					m_transactionDoneDelegate += handler;
				else
					m_transactionDoneDelegate = handler;
			}

			// Fired outside the lock so a slow handler does not hold the lock that all instances
			// share.
			switch (condition) 
			{
				case EventCondition.FireToCurrentSubscriber:
					handler(valueToFire);
					break;
				case EventCondition.FireToAllSubscribers:
					TriggerEvent(valueToFire);
					break;
			}
		}

		public void RemoveEventHandler(TransactionDoneDelegate handler, EventCondition condition, string valueToFire) 
		{
			// Fires before removal, so the departing handler still receives the value.
			switch (condition) 
			{
				case EventCondition.FireToCurrentSubscriber:
					handler(valueToFire);
					break;					
				case EventCondition.FireToAllSubscribers:
					TriggerEvent(valueToFire);
					break;
			}
			lock(m_EventLock)
			{
				if(m_transactionDoneDelegate != null)
					m_transactionDoneDelegate -= handler;
			}
		}



		public Object ScriptCallbackObject
		{
			get
			{
				return m_scriptCallbackObject;
			}
			set
			{
				m_scriptCallbackObject = value;						
				if (m_scriptCallbackObject != null)
					AddEventHandler(this.TriggerScriptCallback, EventCondition.FireToNoSubscriber);
				else
					RemoveEventHandler(this.TriggerScriptCallback, EventCondition.FireToNoSubscriber);							
			}
		}

		private void TriggerScriptCallback(string msg)
		{
			if (m_scriptCallbackObject == null)
				return;
				
			Object scriptCallbackObject = null;
			lock(m_EventLock)
			{
				scriptCallbackObject = m_scriptCallbackObject;
			}
			
			Type typeOfcallback = scriptCallbackObject.GetType();	
			try
			{
				// An empty name with InvokeMethod calls the object's default member, as a
				// late-bound script function expects.
				typeOfcallback.InvokeMember("",BindingFlags.InvokeMethod,null,
					scriptCallbackObject,new Object[]{msg});
			}
			catch(Exception)
			{
				// Any failure drops the object and unsubscribes, so a failing callback is never
				// retried.
				m_scriptCallbackObject = null;
				RemoveEventHandler(this.TriggerScriptCallback, EventCondition.FireToNoSubscriber);
			}
		}


		// Custom Trigger Function		
		public void TriggerEvent(string msg)
		{
			TransactionDoneDelegate handler = null;
			lock(m_EventLock)
			{
				handler = m_transactionDoneDelegate;				
				// Stored with the snapshot so later subscribers can be replayed this message.
				m_lastData = msg;
			}

			//do not call when delegate is null
			if(handler != null)
				handler(msg);
		}
	}
}
