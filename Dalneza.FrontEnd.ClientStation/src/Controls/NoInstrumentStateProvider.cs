using System;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
	/// <summary>
	/// State provider for selectors without one: no instrument is ever in an alert state, so the
	/// instrument keeps its own icon.
	/// </summary>
	public class NoInstrumentStateProvider : IInstrumentStateProvider
	{
		private readonly IShellAccessor _shellAccessor;

		public NoInstrumentStateProvider( IShellAccessor shellAccessor )
		{
			if( shellAccessor == null )
			{
				throw new ArgumentNullException( "shellAccessor" );
			}
			_shellAccessor = shellAccessor;
		}

		/// <summary>
		/// Never raised: the state never changes.
		/// </summary>
		public event EventHandler<InstrumentStateEventArgs> StateChanged
		{
			add { }
			remove { }
		}

		public string ModuleName
		{
			get { return string.Empty; }
		}

		public bool GetInstrumentState( Instrument instrument, out int iconIndex, out string alertText )
		{
			iconIndex = _shellAccessor.GetItemImageIndex( instrument );
			alertText = null;
			return false;
		}

		public bool GetInstrumentOpen( Instrument instrument )
		{
			return false;
		}

		/// <summary>
		/// Reached only for an instrument in alert, which never happens here.
		/// </summary>
		public void DoAction( Instrument instrument )
		{
			throw new InvalidOperationException( "No instrument is in an alert state." );
		}
	}
}
