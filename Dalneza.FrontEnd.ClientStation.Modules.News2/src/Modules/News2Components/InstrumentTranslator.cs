using System.Text;
using Dalneza.Mits2.Communication;
using News.Common;


namespace Dalneza.FrontEnd.ClientStation.Modules.News2Components
{
	public class InstrumentTranslator : IInstrumentTranslator
	{
		private const InstrumentTypes OptionAssetTypes = InstrumentTypes.Shares;
		private const InstrumentTypes DefaultAssetTypes = InstrumentTypes.ForexAll;

		public InstrumentTranslator()
		{
		}

		public string MapAssets(string assets)
		{
			var sb = new StringBuilder();
			if (assets != null)
			{
				foreach (var symbol in assets.Split(' '))
				{
					var instData = ClientStation.Shell.Instruments.GetInstrument(symbol, symbol.Contains(":")
						? OptionAssetTypes
						: DefaultAssetTypes);
					if (instData.IsValid)
					{
						// Spaces in the description become underscores so the space separator
						// stays unambiguous. The leading space is added only when an entry already
						// exists.
						sb.Append($"{(sb.Length > 0 ? " " : "")}{ (int)instData.InstrumentTypes}\\{instData.Uic}\\{instData.Description.Replace(' ', '_')}\\{instData.Symbol}");
					}
				}
			}
			return sb.ToString();
		}
	}
}
