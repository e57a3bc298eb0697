/*
 * Extends TileForex as a tile whose constructor runs the designer setup, moves the spread label to
 * a fixed spot, hides the value date and turns forward support off. It also overrides how the
 * amount label is filled for the current instrument. The label's font is swapped between the
 * tile's font and the label's first-seen font, depending on whether the filled text equals the
 * trade currency.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using InstrumentTypes = Dalneza.Mits2.Communication.InstrumentTypes;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    [Serializable]
    [DefaultEvent( "InstrumentChanged" )]
    internal partial class SummerTile : TileForex
    {
        #region Constructors etc.

        /// <summary>
        /// Chains to the full constructor with every dependency null and every display flag false.
        /// </summary>
        private SummerTile() : this( null, false, false, false, null, null, null ) { }

        public SummerTile( IShellMethods shell, bool showNetPosition, bool showHighLowPrices, bool showSelection, IInstrumentStateProvider stateProvider, IClientInformation clientInformation, IViewModelDisplayHost host )
            : base( shell, showNetPosition, showHighLowPrices, showSelection, stateProvider, clientInformation, host )
        {
            InitializeComponent();
            InitSpreadLabel();
            SetValueDateVisibility( false );
            SupportForwards = false;
        }
        #endregion //Constructors etc.

        #region DebugPrint
        /// <summary>
        /// Calls to these methods are removed at compile time unless DEBUG is defined, and the
        /// bodies are empty in any case.
        /// </summary>
        [System.Diagnostics.Conditional( "DEBUG" )]
        private void DebugPrint( string name, object variable ) { }

        [System.Diagnostics.Conditional( "DEBUG" )]
        private void DebugPrint( string text ) { }
        #endregion //DebugPrint

        #region InitSpreadLabel

        private void InitSpreadLabel()
        {
            // Fixed pixel position inside the tile's client area.
            spreadLabel.Location = new Point( 80, 41 );
        }
        #endregion //InitSpreadLabel

        #region UpdateAmountLabel
        /// <summary>
        /// Holds the label's font as it was before this method first changed it, so that font can
        /// be restored later.
        /// </summary>
        private Font _amountLabelAmountFont;

        protected override void UpdateAmountLabel()
        {
            if ( this.Instrument != null )
            {
                string currencyFormat = this.Instrument.InstrumentData.GetTradeCurrency();

                UIHelper.SetAmountLabel( lblAmount, this.Instrument.InstrumentData, currencyFormat, true );

                // Captured only once, on the first call that has an instrument, so it always
                // records the label's original font.
                if ( _amountLabelAmountFont == null )
                {
                    _amountLabelAmountFont = lblAmount.Font;
                }

                // If the helper left the label text equal to the trade currency string (for
                // example "EUR" both times), the cached original font is used; any other text gets
                // the tile's own Font.
                lblAmount.Font = lblAmount.Text != currencyFormat ? Font : _amountLabelAmountFont;
            }
        }
        #endregion //UpdateAmountLabel



    }
}
