using System.Runtime.InteropServices;

namespace FENRERA
{
	/// <summary>
	/// COM clients receive these as plain integers, numbered contiguously from 500.
	/// </summary>
	[ComVisible(true)]
	public enum OBJECT_ERROR_CODE : int
	{
		SET_PORT_ERROR 			= 500,
		TRANS_ABNORMALY_ENDED 	= 501,
		SWITCH_ERROR			= 502,		
		SYSTEM_READ_ERROR		= 503,
		SYSTEM_SEND_ERROR		= 504,
		POS_DATA_ERROR		= 505,				
	}
}
