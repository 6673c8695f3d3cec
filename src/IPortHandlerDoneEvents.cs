using System.Runtime.InteropServices;

namespace FENRERA
{
	/// <summary>
	/// Dispatch source interface; late-bound COM clients receive TransactionDoneEvent by its name.
	/// </summary>
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IPortHandlerDoneEvents
	{
		void TransactionDoneEvent(string msg);
	}

	public interface IPortHandlerDoneEvents_Event
	{
		/// <summary>
		/// ComSourceInterfaces binds events by name, so this must stay TransactionDoneEvent.
		/// </summary>
		event TransactionDoneDelegate TransactionDoneEvent;
	}
	public delegate void TransactionDoneDelegate(string msg);
}
