using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
	/// <summary>
	/// Gives an instrument's symbol and instrument type icon; other items show their ToString and
	/// no icon.
	/// </summary>
	public class ShellAccessor : IShellAccessor
	{
		public string GetItemText( object item )
		{
			InstrumentData instrument = item as InstrumentData;
			if( instrument != null )
			{
				return instrument.Symbol;
			}
			return item == null ? string.Empty : item.ToString();
		}

		public int GetItemImageIndex( object item )
		{
			InstrumentData instrument = item as InstrumentData;
			return instrument == null ? -1 : UIHelper.GetInstrumentIconIndex( instrument );
		}
	}
}
