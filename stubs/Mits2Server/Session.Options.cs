// Stand-in for the trading server: listed options. Their trade messages carry the boxed price (the
// price the option last traded at, its walking price); ContractOptionExercise requests are answered
// with the reject code the exercise gets from ServerData.
using Dalneza.Mits2.Communication;

namespace Dalneza.Mits2.Server
{
	internal sealed partial class Session
	{
		private const byte ExercisePosition = 1;   // ExerciseTypes.ExercisePosition; PartialExercise (2) names an amount

		private static void QuoteOption(TradeData trade, InstrumentData instrument)
		{
			if ((instrument.Type & InstrumentTypes.ContractOptionsAll) != 0)
				trade.BoxedPrice = instrument.Price;
		}

		/// <summary>u8 exercise type, ustr account, ustr instrument, then i32 position id or double amount; reply: i32 reject reason.</summary>
		private void HandleExercise(int handle, MsgStream body)
		{
			byte exerciseType = body.ReadByte();
			string account = body.ReadUnicodeString();
			InstrumentData option = Data.FindInstrument(body.ReadUnicodeString());
			int positionId = exerciseType == ExercisePosition ? body.ReadInt() : 0;
			double amount = exerciseType == ExercisePosition ? 0 : body.ReadDouble();
			RejectReason result = option == null || !OwnAccounts.Contains(account) ? RejectReason.IllegalInstrumentId : Data.Exercise(account, option, positionId, amount);
			var reply = new MsgStream();
			reply.WriteInt((int)result);
			Send(MessageTypes.msgContractOptionExercise, handle, reply);
		}
	}
}
