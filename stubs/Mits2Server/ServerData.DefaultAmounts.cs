// Stand-in for the trading server: the client's default amounts and related-order distances (the module
// CS.Shell.DefaultAmounts names a plain XML file the client reads as its "AmountData" data set).
using System.IO;
using System.Xml.Linq;

namespace Dalneza.Mits2.Server
{
	public sealed partial class ServerData
	{
		/// <summary>Writes the DefaultAmounts record's tables as the data set file beside the instrument cache; gives its path.</summary>
		public string WriteDefaultAmounts(XElement defaults)
		{
			string path = Path.Combine(CacheDirectory, (string)defaults.Attribute("ModuleName") + ".xml");
			new XElement("AmountData", defaults.Elements()).Save(path);
			return path;
		}
	}
}
