// Stand-in for the trading server: the news access rights (msgNewsAccessRights), the news sources
// the logged-in client may read, from the NewsAccess rows of the data file.
using System.Linq;
using System.Xml.Linq;
using Dalneza.Mits2.Communication;

namespace Dalneza.Mits2.Server
{
	internal sealed partial class Session
	{
		/// <summary>NewsAccessRights: i32 count, then the source codes as i32.</summary>
		private void SendNewsAccessRights(int handle)
		{
			int[] sources = Data.Root.Elements("NewsAccess")
				.Where(a => (int)a.Attribute("ClientID") == User.ClientId)
				.SelectMany(a => ((string)a.Attribute("Sources")).Split(' ')).Select(int.Parse).ToArray();
			var reply = new MsgStream();
			reply.WriteInt(sources.Length);
			foreach (int source in sources)
				reply.WriteInt(source);
			Send(MessageTypes.msgNewsAccessRights, handle, reply);
		}
	}
}
