namespace FENRERA
{
	/// <summary>
	/// STX through NAK are standard ASCII control codes; the remaining members share this enum but
	/// are not ASCII controls.
	/// </summary>
	public enum ControlChar : int
	{
		STX			= 0x02,
		ETX			= 0x03,
		EOT			= 0x04,
		ACK			= 0x06,
		NAK			= 0x15,

		InfoMsg		= 0x89,
		AuthRq		= 0x91,
		AuthRp		= 0x90,
		POS_DATALEN	= 0x2D,
		TRANS_DATA_LEN = 0x41,
		CheckDig		= 0xFF,
	}

	public enum Steps : int
	{
		GetPush,
		SendPOSInfo,
		ReciveResp,
		DoneTrans
	};
}
