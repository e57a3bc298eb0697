// Stand-in for the trading server: listed options. Their trade messages carry the boxed price (the
// price the option last traded at, its walking price) and an ask no lower than the intrinsic value;
// ContractOptionExercise requests are answered with the reject code the exercise gets from ServerData.
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.Mits2.Server
{
	internal sealed partial class Session
	{
		private const byte ExercisePosition = (byte)ExerciseTypes.ExercisePosition;   // PartialExercise (2) names an amount

		/// <summary>An option's ask priced from the underlying cash (ServerData.Offer) carries that price type.</summary>
		private void QuoteOption(TradeData trade, InstrumentData instrument)
		{
			if ((instrument.Type & InstrumentTypes.ContractOptionsAll) == 0)
				return;
			trade.BoxedPrice = instrument.Price;
			double offer = Data.Offer(instrument);
			if (offer > trade.DealerAsk)
			{
				trade.DealerAsk = offer;
				trade.PriceTypeAsk = Communication.Clients.PriceType.UnderlyingCash;
			}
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
