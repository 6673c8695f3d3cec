using System.Runtime.InteropServices;

namespace FENRERA
{
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IPortHandlerEvents
	{
		void PosInfoEvent(string cardno);
	}

	public interface IPortHandlerEvents_Event
	{
		/// <summary>
		/// ComSourceInterfaces binds events by name, so this must match PosInfoEvent above.
		/// </summary>
		event PosInfoDelegate PosInfoEvent;
	}
	public delegate void PosInfoDelegate(string cardno);
}
