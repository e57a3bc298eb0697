/*
 * Keeps an information panel's visibility and collapsed state in step with an IAaopInfoProvider.
 * The constructor checks its arguments, subscribes to the provider's PropertyChanged and computes
 * the state once if an instrument is already set. Later provider changes to Instrument,
 * AaopInfoPanelCollapsed or VisualState recompute it through SetVisibility. Dispose removes the
 * subscription.
 */
namespace Dalneza.FrontEnd.ClientStation.Modules.Model
{
	using System;
	using System.ComponentModel;
	using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
	using Dalneza.FrontEnd.Utils;
	using Dalneza.Mits2.Communication;
	using Dalneza.Mits2.Communication.Clients;

	public class AaopInfoModel : NotifyPropertyChangedBase, IAaopInfoModel
	{
		private readonly IAaopInfoProvider _model;

		private bool _isCollapsed;
		private bool _isVisible;

		public AaopInfoModel( IAaopInfoProvider model, IShell shell, ITradeTicketModuleProperties moduleProperties )
		{
			if ( model == null )
			{
				throw new ArgumentNullException( "model" );
			}

			if ( shell == null )
			{
				throw new ArgumentNullException( "shell" );
			}

			if ( moduleProperties == null )
			{
				throw new ArgumentNullException( "moduleProperties" );
			}

			_model = model;
			_model.PropertyChanged += ModelPropertyChanged;

			// With a null or NoInstrument instrument nothing is read yet, so IsVisible and
			// IsCollapsed stay false until the provider raises a change.
			if ( _model.Instrument != null && _model.Instrument != InstrumentData.NoInstrument )
			{
				OnInstrumentChanged( );
			}
		}

		public void Dispose( )
		{
			_model.PropertyChanged -= ModelPropertyChanged ;
		}

		public InstrumentData Instrument
		{
			get { return _model.Instrument; }
		}

		public bool IsCollapsed
		{
			get { return _isCollapsed; }
			set
			{
				if ( _isCollapsed != value )
				{
					_isCollapsed = value;
					// The provider may then raise AaopInfoPanelCollapsed, and SetVisibility reads
					// back the same value; the equality check above stops it from looping.
					_model.AaopInfoPanelCollapsed = value;
					OnPropertyChanged( "IsCollapsed" );
				}
			}
		}

		public bool IsVisible
		{
			get { return _isVisible; }
			protected set
			{
				if ( _isVisible != value )
				{
					_isVisible = value;
					OnPropertyChanged( "IsVisible" );
				}
			}
		}

		private void SetVisibility( )
		{
			// Visible only when all three hold: an instrument exists, its type is AAOP and it
			// carries AaopInfo.
			IsVisible = _model.Instrument != null
									&& _model.Instrument.Type == InstrumentTypes.AAOP
									&& _model.Instrument.AaopInfo != null;

			IsCollapsed = _model.AaopInfoPanelCollapsed;
		}

		private void OnInstrumentChanged( )
		{
			SetVisibility( );
		}

		private void ModelPropertyChanged( object sender, PropertyChangedEventArgs e )
		{
			switch ( e.PropertyName )
			{
			case "Instrument":
				SetVisibility( );
				// Re-raised so that bindings to the Instrument pass-through property refresh.
				OnPropertyChanged( "Instrument" );
				break;
			case "AaopInfoPanelCollapsed":
			case "VisualState":
				SetVisibility( );
				break;
			}
		}
	}
}
