// Stand-in for the trading server: the dealer chat (11). The server answers as the dealing desk:
// a message that names instruments it knows gets their current bid and ask, any other message
// its receipt.
using System;
using System.Linq;
using System.Text;
using Dalneza.Mits2.Communication;

namespace Dalneza.Mits2.Server
{
	internal sealed partial class Session
	{
		private const string Desk = "Dealing desk";

		/// <summary>Chat (11, handle 0) both ways: the text in UTF-16 and a two-byte terminator.</summary>
		private void HandleChat(MsgStream body)
		{
			var bytes = new byte[body.Length];
			body.Read(bytes, 0, bytes.Length);
			string text = Encoding.Unicode.GetString(bytes).TrimEnd('\0');

			string[] words = text.Split(new[] { ' ', ',', '.', '?', '!', ';', ':' }, StringSplitOptions.RemoveEmptyEntries);
			string prices = string.Join(", ", Data.Instruments
				.Where(i => words.Any(w => string.Equals(w, i.Symbol, StringComparison.OrdinalIgnoreCase)))
				.Select(i => string.Format("{0} {1} / {2}", i.Symbol, ServerData.Text(ServerData.Bid(i)), ServerData.Text(ServerData.Ask(i)))));

			var reply = new MsgStream();
			reply.WriteStream(Encoding.Unicode.GetBytes(Desk + ": " + (prices.Length > 0 ? prices : "Received \"" + text + "\"")));
			reply.WriteShort(0);
			Send(MessageTypes.msgChat, 0, reply);
		}
	}
}
