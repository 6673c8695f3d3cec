using System.Runtime.InteropServices;

namespace FENRERA
{
	/// <summary>
	/// Late-bound COM clients receive errors through this interface; ObjectErrorCode carries an
	/// OBJECT_ERROR_CODE value.
	/// </summary>
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IPortHandlerErrEvents
	{
		void Object_Error(OBJECT_ERROR_CODE ObjectErrorCode, int FrameWorkError, string SystemErrorDesc);
	}

	public interface IPortHandlerErrEvents_Event
	{
		event ObjectERRDelegate ObjectErrorEvent;
	}
	public delegate void ObjectERRDelegate(OBJECT_ERROR_CODE ObjectErrorCode, int FrameWorkError, string SystemErrorDesc);
}
