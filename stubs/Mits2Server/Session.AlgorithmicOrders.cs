// Stand-in for the trading server: the instrument types a client may trade by algorithmic orders
// (AlgorithmicOrderEnabledInstrumentTypes), from the data file's AlgorithmicOrderEnabled rows.
using System.Linq;
using System.Xml.Linq;
using Dalneza.Mits2.Communication;

namespace Dalneza.Mits2.Server
{
	internal sealed partial class Session
	{
		/// <summary>Request: i32 clientId. Answer: i32 clientId, i32 InstrumentTypes (none for a client without a row or not the user's).</summary>
		private void SendAlgorithmicOrderEnabledTypes(int handle, int clientId)
		{
			XElement row = Data.Root.Elements("AlgorithmicOrderEnabled").FirstOrDefault(e => (int)e.Attribute("ClientID") == clientId);
			var reply = new MsgStream();
			reply.WriteInt(clientId);
			reply.WriteInt(row != null && IsOwnClient(clientId) ? (int)ServerData.ParseTypes((string)row.Attribute("InstrumentTypes")) : 0);
			Send(MessageTypes.msgAlgorithmicOrderEnabledInstrumentTypes, handle, reply);
		}
	}
}
