/*
 * Drop-down list for picking a forex or option strategy type from a set of flags. PopulateComboBox
 * turns the flags into at most two items, merging Spot with Forward and Straddle with Strangle
 * into combined entries, and enables the box only when there are two items. The selected item's
 * integer data is read back as StrategyType. A programmatic change of StrategyType and a user
 * commit both raise SelectionChanged and refresh the tooltip from the selected item's text.
 * LegalAccountStrategyTypes derives the strategy families from the account's instrument-type
 * flags.
 */
using System;
using System.Text;
using System.ComponentModel;
using Dalneza.Mits2.Communication;
using Dalneza.FrontEnd.ClientStation;
using Dalneza.Mits2.Communication.Clients;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
    public partial class StrategySelector : ComboBox
    {
        #region Constructor

        public StrategySelector()
        {
            // DropDownList rules out free text, so the value always comes from an item, or is
            // NotConfigured when none is selected.
            DropDownStyle = ComboBoxStyle.DropDownList;
            InitializeComponent();
        }

        #endregion

        #region Properties

        [DefaultValue(InstrumentTypes.NoInstrument)]
        [Browsable(true)]
        public InstrumentTypes LegalAccountInstrumentTypes { get; set; }

        public Dalneza.Mits2.Communication.ForexOptionStrategyTypes LegalAccountStrategyTypes
        {
            get 
            {
                // Example: Forex | Option yields Forex | Option, ArgusForex alone yields Forex,
                // and no matching bits leave NotConfigured.
                ForexOptionStrategyTypes result = ForexOptionStrategyTypes.NotConfigured;
                // Forex is granted by either the Forex or the ArgusForex bit, and options by any
                // option type.
                if ((LegalAccountInstrumentTypes & (InstrumentTypes.Forex | InstrumentTypes.ArgusForex)) != 0)
                {
                    result |= ForexOptionStrategyTypes.Forex;
                }
                if ((LegalAccountInstrumentTypes & InstrumentTypes.Option) != 0)
                {
                    result |= ForexOptionStrategyTypes.Option;
                }
                return result;
            }
        }

        /// <summary>
        /// The flags the list was last built from; a later call with the same flags does nothing.
        /// It starts at the enum's zero value, so a first call with that value builds no items.
        /// </summary>
        private ForexOptionStrategyTypes PopulatedStrategyTypes { get; set; }

        [DefaultValue(null)]
        [Browsable(true)]
        [Description("Tooltip provider to use")]
        public ToolTip ToolTipProvider
        {
            // Only this control reads the provider back; the setter also applies the current
            // selection's tooltip at once.
            private get
            {
                return _toolTip;
            }
            set
            {
                _toolTip = value;
                UpdateTooltips();
            }
        }

        #endregion

        #region Public Methods

        [Category("Behavior")]
        public event EventHandler SelectionChanged;
        
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Dalneza.Mits2.Communication.ForexOptionStrategyTypes StrategyType
        {
            get
            {
                return GetForexOptionStrategyType();
            }
            set
            {
                // Ignored when the value already matches the selection or in design mode;
                // otherwise the item is selected through UIHelper, and then listeners and the
                // tooltip are updated.
                if (GetForexOptionStrategyType() != value && !DesignMode)
                {
                    UIHelper.SelectComboBoxValueItem(this, (int)value, (int)ForexOptionStrategyTypes.NotConfigured);
                    SelectionChanged.SafeInvoke(this, EventArgs.Empty);
                    UpdateTooltips();
                }
            }
        }

        #endregion

        #region Private Methods

        private ForexOptionStrategyTypes GetForexOptionStrategyType()
        {
            ForexOptionStrategyTypes result = ForexOptionStrategyTypes.NotConfigured;
            SimpleComboItem combo = SelectedItem as SimpleComboItem;
            if (combo != null)
            {
                // IntData holds the enum value stored by PopulateComboBox, so the cast gives back
                // the item's strategy type.
                result = (ForexOptionStrategyTypes)combo.IntData;
            }
            return result;
        }

        public void PopulateComboBox(ForexOptionStrategyTypes forexOptionStrategyTypes)
        {
            if (PopulatedStrategyTypes == forexOptionStrategyTypes)
            {
                return;
            }
            PopulatedStrategyTypes = forexOptionStrategyTypes;

            // Clearing leaves no item selected, so StrategyType reads NotConfigured until a
            // selection is made.
            BeginUpdate();
            Items.Clear();
            ForexOptionStrategyTypes type;
            // Example: Spot | Forward | Straddle gives ForwardOrSpot and Straddle, two items, so
            // the box is enabled; Spot alone gives one item and a disabled box.
            if ((forexOptionStrategyTypes & ForexOptionStrategyTypes.Spot) != 0 && (forexOptionStrategyTypes & ForexOptionStrategyTypes.Forward) != 0)
            {
                type = ForexOptionStrategyTypes.ForwardOrSpot;
                Items.Add(new SimpleComboItem(StringHelper.GetString(type), (int)type));
            }
            else if ((forexOptionStrategyTypes & ForexOptionStrategyTypes.Spot) != 0)
            {
                type = ForexOptionStrategyTypes.Spot;
                Items.Add(new SimpleComboItem(StringHelper.GetString(type), (int)type));
            }
            else if ((forexOptionStrategyTypes & ForexOptionStrategyTypes.Forward) != 0)
            {
                type = ForexOptionStrategyTypes.Forward;
                Items.Add(new SimpleComboItem(StringHelper.GetString(type), (int)type));
            }

            // The option group follows the same rule on its own, so each group adds at most one
            // item.
            if ((forexOptionStrategyTypes & ForexOptionStrategyTypes.Straddle) != 0 && (forexOptionStrategyTypes & ForexOptionStrategyTypes.Strangle) != 0)
            {
                type = ForexOptionStrategyTypes.StraddleOrStrangle;
                Items.Add(new SimpleComboItem(StringHelper.GetString(type), (int)type));
            }
            else if ((forexOptionStrategyTypes & ForexOptionStrategyTypes.Straddle) != 0)
            {
                type = ForexOptionStrategyTypes.Straddle;
                Items.Add(new SimpleComboItem(StringHelper.GetString(type), (int)type));
            }
            else if ((forexOptionStrategyTypes & ForexOptionStrategyTypes.Strangle) != 0)
            {
                type = ForexOptionStrategyTypes.Strangle;
                Items.Add(new SimpleComboItem(StringHelper.GetString(type), (int)type));
            }
            // With a single item or none there is nothing to choose, so the box is disabled.
            Enabled = Items.Count > 1;
            DisplayMember = "Display";
            ValueMember = "IntData";
            EndUpdate();
            UpdateTooltips();
        }

        private void UpdateTooltips()
        {
            // Does nothing without a provider, in design mode or with no selected item, so an
            // earlier tooltip stays in place.
            if (ToolTipProvider != null && !DesignMode)
            {
                SimpleComboItem combo = SelectedItem as SimpleComboItem;
                if (combo != null)
                {
                    UIHelper.SetToolTip(ToolTipProvider, this, combo.Display);
                }
            }
        }

        protected override void OnSelectionChangeCommitted(EventArgs e)
        {
            // At design time neither SelectionChanged nor a tooltip update happens on a committed
            // selection.
            if (DesignMode)
            {
                return;
            }
            SelectionChanged.SafeInvoke(this, EventArgs.Empty);
            UpdateTooltips();
        }

        #endregion
    }
}
