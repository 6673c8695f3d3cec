using System;
using System.Reflection;

namespace FENRERA
{
	/// <summary>
	/// Notify is the default member, as Call is in ScriptRecorder; the tests show a callback object
	/// without one is cleared after one trigger.
	/// </summary>
	[DefaultMember("Notify")]
	public class ScriptCallback
	{
		public void Notify(string value)
		{
			Console.WriteLine("script callback: " + value);
		}
	}

	public class Program
	{
		public static void Main(string[] args)
		{
			ExtendedPortHandlerDelegate posInfo = new ExtendedPortHandlerDelegate();
			ExtendedPortHandlerDoneDelegate transactionDone = new ExtendedPortHandlerDoneDelegate();
			posInfo.PosInfoEvent += new PosInfoDelegate(OnPosInfo);
			transactionDone.TransactionDoneEvent += new TransactionDoneDelegate(OnTransactionDone);
			posInfo.ScriptCallbackObject = new ScriptCallback();
			transactionDone.ScriptCallbackObject = new ScriptCallback();

			// Each card fires PosInfo, then TransactionDone; no arguments fires nothing.
			foreach (string cardno in args)
			{
				posInfo.TriggerEvent(cardno);
				transactionDone.TriggerEvent("transaction done for card " + cardno);
			}
		}

		private static void OnPosInfo(string cardno)
		{
			Console.WriteLine("PosInfo: " + cardno);
		}

		private static void OnTransactionDone(string msg)
		{
			Console.WriteLine("TransactionDone: " + msg);
		}
	}
}
