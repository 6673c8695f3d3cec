using System;
using System.Runtime.InteropServices;
using System.Reflection;

namespace FENRERA
{
	[ClassInterface(ClassInterfaceType.None)]
	[ComSourceInterfaces(typeof(IPortHandlerEvents))]
	[ComVisible(true)]

	public class ExtendedPortHandlerDelegate : IPortHandlerEvents_Event
	{
		/// <summary>
		/// Static, so every instance shares one lock and contends with every other instance.
		/// </summary>
		private static Object m_EventLock = new Object();
		private Object m_scriptCallbackObject = null;

		private PosInfoDelegate m_posInfoDelegate;
		// Add new Event 
		public event PosInfoDelegate PosInfoEvent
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
		/// until TriggerEvent first stores a card number.
		/// </summary>
		private String m_cardno = "0";

		public ExtendedPortHandlerDelegate()
		{
			m_posInfoDelegate = null;
			m_cardno = "0";
		}
		/// <summary>
		/// Delegates are immutable, so the copy's later += or -= leaves the source instance's
		/// handler list unchanged.
		/// </summary>
		public ExtendedPortHandlerDelegate(ExtendedPortHandlerDelegate other)
		{
			if(other != null)
			{
				m_posInfoDelegate = other.m_posInfoDelegate;
				m_cardno = other.m_cardno;
			}
			else
			{
				m_posInfoDelegate = null;
				m_cardno = "0";
			}
		}

		/// <summary>
		/// Returns a new instance and leaves del as it was, so callers must assign the result.
		/// </summary>
		public static ExtendedPortHandlerDelegate operator +(ExtendedPortHandlerDelegate del, PosInfoDelegate handler)
		{
			ExtendedPortHandlerDelegate a = new ExtendedPortHandlerDelegate(del);
			a.AddEventHandler(handler,EventCondition.FireToNoSubscriber);
			return a;
		}
		public static ExtendedPortHandlerDelegate operator -(ExtendedPortHandlerDelegate del, PosInfoDelegate handler)
		{
			ExtendedPortHandlerDelegate a = new ExtendedPortHandlerDelegate(del);
			a.RemoveEventHandler(handler,EventCondition.FireToNoSubscriber);
			return a;
		}


		/// <summary>
		/// Reads the last value under the lock, then subscribes with it as the value to replay.
		/// </summary>
		public void AddEventHandler(PosInfoDelegate handler, EventCondition condition) 
		{
			string valueToFire;
			lock(m_EventLock)
			{
				valueToFire = m_cardno;
			}
			AddEventHandler(handler, condition, valueToFire);
		}

		public void RemoveEventHandler(PosInfoDelegate handler, EventCondition condition) 
		{
			string valueToFire;
			lock(m_EventLock)
			{
				valueToFire = m_cardno;
			}
			RemoveEventHandler(handler, condition, valueToFire);
		}

		public void AddEventHandler(PosInfoDelegate handler, EventCondition condition, string valueToFire) 
		{
			lock(m_EventLock)
			{
				if(m_posInfoDelegate != null)
					m_posInfoDelegate += handler;
				else
					m_posInfoDelegate = handler;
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

		public void RemoveEventHandler(PosInfoDelegate handler, EventCondition condition, string valueToFire) 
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
				if(m_posInfoDelegate != null)
					m_posInfoDelegate -= handler;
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
				// The field is set before subscribing, so the first event already sees the new
				// object.
				if (m_scriptCallbackObject != null)
					AddEventHandler(this.TriggerScriptCallback, EventCondition.FireToNoSubscriber);
				else
					RemoveEventHandler(this.TriggerScriptCallback, EventCondition.FireToNoSubscriber);							
			}
		}

		private void TriggerScriptCallback(string cardno)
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
					scriptCallbackObject,new Object[]{cardno});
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
		public void TriggerEvent(string cardno)
		{
			// Snapshot and store happen together under the lock; invocation happens outside it.
			PosInfoDelegate handler = null;
			lock(m_EventLock)
			{
				handler = m_posInfoDelegate;				
				m_cardno = cardno;
			}

			//do not call when delegate is null
			if(handler != null)
				handler(cardno);
		}
	}
}
