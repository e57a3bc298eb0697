// Stand-in for the trading server: trade ideas. RecommendationList (20) answers the list of ideas,
// Recommendation (19) one idea or a change of the user's state of an idea (RecommendationSubFunc).
using Dalneza.Mits2.Communication;

namespace Dalneza.Mits2.Server
{
	internal sealed partial class Session
	{
		private const byte GetRecommendation = 1, UserState = 2;   // RecommendationSubFunc

		/// <summary>
		/// List: i32 user, i32 -1; reply i32 user, i32 instrument types, table. One idea: u8 1, i32 user, i32 id;
		/// reply the same, then the table. State: u8 2, i32 user, i32 id, i32 state; reply the same.
		/// </summary>
		private void HandleTradeIdeas(MessageTypes type, int handle, MsgStream body)
		{
			var reply = new MsgStream();
			if (type == MessageTypes.msgRecommendationList)
			{
				reply.WriteInt(User.UserId);
				reply.WriteInt((int)(InstrumentTypes.Stock | InstrumentTypes.Option | InstrumentTypes.Spot));
				Data.TradeIdeas(User.UserId).WriteTo(reply);
			}
			else
			{
				byte subFunction = body.ReadByte();
				body.ReadInt();
				int id = body.ReadInt();
				reply.WriteByte(subFunction);
				reply.WriteInt(User.UserId);
				reply.WriteInt(id);
				if (subFunction == GetRecommendation)
					Data.TradeIdeas(User.UserId, id).WriteTo(reply);
				else
				{
					int state = body.ReadInt();
					Data.SetTradeIdeaState(User.UserId, id, state);
					reply.WriteInt(state);
				}
			}
			Send(type, handle, reply);
		}
	}
}
