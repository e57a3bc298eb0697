using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Dalneza.Mits2.Communication;
using Dalneza.FrontEnd.Utils;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
	/// <summary>
	/// User control for selecting Buy/Sell types
	/// </summary>
	[DefaultEvent("SelectionChanged")]
	public class BuySellSelector : UserControl
	{
		/// <summary>
		/// Current buy/sell
		/// </summary>
		public OrderBuySellType OrderBuySell { get; private set; } = OrderBuySellType.None;

		/// <summary>
		/// Event for when the buy/sell selection changes
		/// </summary>
		[Category("Behavior")]
		public event EventHandler SelectionChanged = delegate { };

		/// <summary>
		/// Nesting depth of BeginUpdate calls; while above zero, SelectionChanged is postponed
		/// rather than raised.
		/// </summary>
		private int _initModeCount;
		private BuySellType _buySell;
		private OpenCloseType _openClose;
		/// <summary>
		/// Defaults to plain Buy and Sell with no open/close, so _regularBuySellTypes starts true
		/// and the open/close row stays hidden.
		/// </summary>
		private OrderBuySellType[] _supportedBuySellTypes = new[] { OrderBuySellType.Buy, OrderBuySellType.Sell };
		private bool _useRadioButtons;
		private ToolTip _toolTip;

		/// <summary>
		/// Set while PopulateRadioButtons checks buttons, so CheckedChanged only records that an
		/// update is due instead of writing back into the selection.
		/// </summary>
		private bool _deferRadioButtonUpdates;
		private bool _radioButtonUpdateRequired;
		/// <summary>
		/// Records that SelectionChanged was suppressed in init mode so EndUpdate can raise it once
		/// afterwards.
		/// </summary>
		private bool _selectionChangedEventPostponed;
		/// <summary>
		/// False once any supported type carries an open/close part; this decides whether the
		/// open/close radio row is shown and how combo ids are resolved.
		/// </summary>
		private bool _regularBuySellTypes = true;

		/// <summary>
		/// Constructor
		/// </summary>
		public BuySellSelector()
		{
			InitializeComponent();

			// LostFocus is not wired by the designer, so it is hooked here to snap the combo back
			// to the committed value.
			comboBoxBuySell.LostFocus += comboBoxBuySell_LostFocus;
			// Mono's combo box raises no SelectionChangeCommitted for a choice made with the keys (.NET does), so
			// such a choice is committed when its key is released.
			comboBoxBuySell.KeyUp += comboBoxBuySell_KeyUp;
		}

		/// <summary>
		/// Dispose
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				UIHelper.SetToolTip(_toolTip, comboBoxBuySell, null);

				if (components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Public Properties

		/// <summary>
		/// Current buy/sell
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("Data")]
		public BuySellType BuySell
		{
			get { return OrderBuySell.BuySell; }
			set
			{
				if (_buySell != value && !DesignMode)
				{
					bool triggerSelectionChanged;
					// Accepted only if the new side combined with the current open/close is one of
					// the supported types.
					if (BuySellTypeInArray(SupportedBuySellTypes, OrderBuySellType.LookUp(value, _openClose)))
					{
						triggerSelectionChanged = true;
						_buySell = value;
						OrderBuySell = OrderBuySellType.LookUp(value, _openClose);
						if (!IsInInitMode())
						{
							PopulateComboBox(OrderBuySell);
							PopulateRadioButtons(OrderBuySell);
						}
					}
					else
					{
						// An unsupported side is still stored and shown, but only a reset to None
						// raises SelectionChanged.
						triggerSelectionChanged = value == BuySellType.None;
						_buySell = value;
						OrderBuySell = OrderBuySellType.LookUp(value, _openClose);
						if (!IsInInitMode())
						{
							PopulateComboBox(OrderBuySell);
							PopulateRadioButtons(OrderBuySell);
						}
					}

					// even if we're initting, we need to keep the switch updated
					if (IsInInitMode())
					{
						PopulateComboBox(OrderBuySell);
						PopulateRadioButtons(OrderBuySell);
					}

					if (triggerSelectionChanged)
						DoSelectionChanged();
				}
			}
		}

		/// <summary>
		/// Current "OpenClose"
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("Data")]
		public OpenCloseType OpenClose
		{
			get { return OrderBuySell.OpenClose; }
			set
			{
				if (_openClose != value && !DesignMode)
				{
					var triggerSelectionChanged = false;

					// Unlike BuySell, an unsupported open/close value is ignored entirely and
					// _openClose is left unchanged.
					if (BuySellTypeInArray(SupportedBuySellTypes, OrderBuySellType.LookUp(OrderBuySell.BuySell, value)))
					{
						triggerSelectionChanged = true;
						_openClose = value;
						OrderBuySell = OrderBuySellType.LookUp(_buySell, value);
						if (!IsInInitMode())
						{
							PopulateComboBox(OrderBuySell);
							PopulateRadioButtons(OrderBuySell);
						}
					}

					// even if we're initting, we need to keep the switch updated
					if (IsInInitMode())
					{
						PopulateComboBox(OrderBuySell);
						PopulateRadioButtons(OrderBuySell);
					}

					if (triggerSelectionChanged)
						DoSelectionChanged();
				}
			}
		}

		/// <summary>
		/// A listing of the supported Buy/Sell types that the user is allowed
		/// to select
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("Data")]
		public OrderBuySellType[] SupportedBuySellTypes
		{
			get
			{
				return _supportedBuySellTypes;
			}

			set
			{
				// Skips work when the new array has the same contents, which avoids needless
				// repopulation and relayout.
				if (!Algorithms.ArrayEquals(_supportedBuySellTypes, value) && !DesignMode)
				{
					_supportedBuySellTypes = value;

					// if there are any openclose differences found, just break since we already
					// have our answer.
					_regularBuySellTypes = true;
					foreach (var orderBuySellType in _supportedBuySellTypes)
					{
						if (orderBuySellType.OpenClose != OpenCloseType.None)
						{
							_regularBuySellTypes = false;
							break;
						}
					}

					// Repopulated because the combo list mirrors the supported array item by item.
					PopulateComboBox(OrderBuySell);
					PopulateRadioButtons(OrderBuySell);
					UpdateVisibility();
					SetRadioButtonsLayout();
				}
			}
		}

		/// <summary>
		/// Tooltip provider, if any
		/// </summary>
		[Browsable(true)]
		[DefaultValue(null)]
		[Description("Tooltip provider to use")]
		public ToolTip ToolTipProvider
		{
			get
			{
				return _toolTip;
			}
			set
			{
				_toolTip = value;
				UpdateTooltips();
			}
		}

		/// <summary>
		/// No provided scroll
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override bool AutoScroll
		{
			get
			{
				return base.AutoScroll;
			}

			set
			{
				base.AutoScroll = value;
			}
		}

		/// <summary>
		/// Not applicable
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new Size AutoScrollMinSize
		{
			get
			{
				return base.AutoScrollMinSize;
			}

			set
			{
				base.AutoScrollMinSize = value;
			}
		}

		/// <summary>
		/// Not applicable
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new Size AutoScrollMargin
		{
			get
			{
				return base.AutoScrollMargin;
			}

			set
			{
				base.AutoScrollMargin = value;
			}
		}

		/// <summary>
		/// Not applicable
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override Image BackgroundImage
		{
			get
			{
				return base.BackgroundImage;
			}

			set
			{
				base.BackgroundImage = value;
			}
		}

		/// <summary>
		/// Set to true to use radio buttons
		/// </summary>
		[Browsable(true)]
		[DefaultValue(false)]
		[Description("Uses Radio Buttons to determine Sell or Buy")]
		public bool UseRadioButtons
		{
			get
			{
				return _useRadioButtons;
			}

			set
			{
				if (_useRadioButtons != value)
				{
					_useRadioButtons = value;
					UpdateVisibility();
					SetRadioButtonsLayout();
				}
			}
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Raises the event immediately outside init mode; otherwise marks it pending for
		/// EndUpdate.
		/// </summary>
		private void DoSelectionChanged()
		{
			if (!IsInInitMode())
			{
				_selectionChangedEventPostponed = false;
				OnSelectionChanged(EventArgs.Empty);
			}
			else
			{
				_selectionChangedEventPostponed = true;
			}
		}

		/// <summary>
		/// Called when the selection changes
		/// </summary>
		/// <param name="e">event args</param>
		protected void OnSelectionChanged(EventArgs e)
		{
			if (!DesignMode)
				SelectionChanged(this, e);
		}

		/// <summary>
		/// Updates the visibility of the user interface
		/// </summary>
		private void UpdateVisibility()
		{
			panelComboBox.Visible = !_useRadioButtons;
			panelBuySellRadioButtons.Visible = _useRadioButtons;
			panelOpenCloseRadioButtons.Visible = _useRadioButtons && !_regularBuySellTypes;

			if (_useRadioButtons && !_regularBuySellTypes)
			{
				// what kind of BuySell types are supported?
				bool buy = false, sell = false, open = false, close = false;
				foreach (var orderBuySellType in SupportedBuySellTypes)
				{
					switch (orderBuySellType.BuySell)
					{
						case BuySellType.Buy:
							buy = true;
							break;

						case BuySellType.Sell:
							sell = true;
							break;
					}

					switch (orderBuySellType.OpenClose)
					{
						case OpenCloseType.ToClose:
							close = true;
							break;

						case OpenCloseType.ToOpen:
							open = true;
							break;
					}
				}

				// Each pair is enabled only when both of its choices occur among the supported
				// types, so a fixed side or a fixed open/close cannot be toggled.
				radioButtonBuy.Enabled = (buy && sell);
				radioButtonSell.Enabled = (buy && sell);

				radioButtonToOpen.Enabled = (open && close);
				radioButtonToClose.Enabled = (open && close);
			}
		}

		/// <summary>
		/// sets up the radio buttons if they are being used
		/// assumes that _regularBuySellTypes == false (otherwise 
		/// the radio buttons will not be being used at all)
		/// </summary>
		private void SetRadioButtonsLayout()
		{
			// Only acts when both radio rows are visible; otherwise the docked layout from the
			// designer stays in place.
			if (!_regularBuySellTypes && _useRadioButtons)
			{
				// 2 "groups" of buttons. each group is 2 wide,
				// so the total panel needs to be
				// <width of "to close"> + <width of "to open">
				// wide to accomodate both groups
				int newWidth = radioButtonToClose.Width + radioButtonToOpen.Width;
				// For example, with ToClose 70 wide, ToOpen 65 wide and the control 104 wide, the
				// new width is 135 and the control moves 31 pixels left, keeping its right edge
				// fixed.
				int widthDifference = newWidth - Width;
				Width = newWidth;
				// move the location of this control so it looks like
				// the groups are the same size.
				Left -= widthDifference;

				// the dock property must be changed because changing the width
				// of this control doesn't change the width of it's parent panel
				// so the size doesn't look right if the buttons
				// are docked to the edge.
				radioButtonBuy.Dock = DockStyle.None;
				radioButtonSell.Dock = DockStyle.None;
				radioButtonBuy.Location = new Point(radioButtonToOpen.Location.X, radioButtonBuy.Location.Y);
				radioButtonSell.Location = new Point(radioButtonToClose.Location.X, radioButtonSell.Location.Y);
			}
		}

		/// <summary>
		/// Disables event triggering and population of the combobox
		/// - Call this in performance critical situations
		/// - Must be called with EndUpdate
		/// - The caller is NOT responsible for suspending screen updates
		/// </summary>
		public void BeginUpdate()
		{
			_initModeCount++;
		}

		/// <summary>
		/// Reverses the BeginUpdate() call
		/// </summary>
		/// <returns>True if completed init mode, False otherwise.</returns>
		public bool EndUpdate()
		{
			// Clamped at zero, so an extra EndUpdate does not leave the count negative and
			// blocking the next BeginUpdate.
			_initModeCount--;
			if (_initModeCount < 0)
				_initModeCount = 0;

			// fire selection changed event if it was postponed
			if (_selectionChangedEventPostponed)
				DoSelectionChanged();

			return (_initModeCount == 0);
		}

		/// <summary>
		/// Returns whether or not we're in "init" mode.  This mode prevents updates
		/// to the control until it's finished.
		/// </summary>
		/// <returns></returns>
		private bool IsInInitMode()
		{
			return (_initModeCount > 0);
		}

		/// <summary>
		/// Populates the combo box with supported values
		/// </summary>
		/// <param name="currentBuySell">Current buy/sell value</param>
		private void PopulateComboBox(OrderBuySellType currentBuySell)
		{
			// A current value outside the supported list is added as an extra first item, so the
			// combo can still show it.
			bool memberOutsideSupportedBuySellTypes = OrderBuySell != OrderBuySellType.None && !IsSupportedBuySellType(OrderBuySell.BuySell, OrderBuySell.OpenClose);

			// determine if we need to repopulate
			bool repopulate = true;
			// Repopulation is skipped only when the items match the supported ids in the same
			// order, so the list is not rebuilt on every selection.
			if (comboBoxBuySell.Items.Count == _supportedBuySellTypes.Length && !memberOutsideSupportedBuySellTypes)
			{
				repopulate = false;
				var count = comboBoxBuySell.Items.Count;
				for (var i = 0; i < count; i++)
				{
					if (comboBoxBuySell.Items[i] is SimpleComboItem item && item.IntData == _supportedBuySellTypes[i].Id)
						continue;

					repopulate = true;
					break;
				}
			}

			if (repopulate)
			{
				comboBoxBuySell.BeginUpdate();
				comboBoxBuySell.Items.Clear();
				if (memberOutsideSupportedBuySellTypes)
					comboBoxBuySell.Items.Add(new SimpleComboItem(StringHelper.GetString(OrderBuySell), OrderBuySell.Id));
				foreach (var current in _supportedBuySellTypes)
					comboBoxBuySell.Items.Add(new SimpleComboItem(StringHelper.GetString(current), current.Id));
				comboBoxBuySell.DisplayMember = "Display";
				comboBoxBuySell.ValueMember = "IntData";
				comboBoxBuySell.EndUpdate();
			}

			// select appropriate value
			UIHelper.SelectComboBoxValueItem(comboBoxBuySell, currentBuySell.Id, -1);

			// tooltips
			UpdateTooltips();
		}

		/// <summary>
		/// Populates the radio buttons with supported values
		/// </summary>
		/// <param name="currentOrderBuySellType">Current buy/sell value</param>
		private void PopulateRadioButtons(OrderBuySellType currentOrderBuySellType)
		{
			try
			{
				// ignore buy/sell changed events
				_deferRadioButtonUpdates = true;

				// update buy/sell part
				if (currentOrderBuySellType.BuySell == BuySellType.Sell)
					radioButtonSell.Checked = true;
				else
					radioButtonBuy.Checked = true;

				// update open/close part
				if (currentOrderBuySellType.OpenClose == OpenCloseType.ToClose)
					radioButtonToClose.Checked = true;
				else
					radioButtonToOpen.Checked = true;
			}
			finally
			{
				// Reset in finally so an exception while checking buttons cannot leave
				// CheckedChanged ignored for good.
				_deferRadioButtonUpdates = false;
				// Radio changes made during the deferred window come from the checks above and
				// are not written back into the selection.
				_radioButtonUpdateRequired = false;
			}
		}

		/// <summary>
		/// Determines if the specified buy/sell type is in the list of buy/sell types
		/// </summary>
		/// <param name="buySellTypes">list of buySellTypes to match against</param>
		/// <param name="searchForBuySellType">The buy/sell type to find</param>
		/// <returns>true if it was found in the buySellTypes array, false otherwise</returns>
		private bool BuySellTypeInArray(IEnumerable<OrderBuySellType> buySellTypes, OrderBuySellType searchForBuySellType)
		{
			if (buySellTypes is null)
				return false;

			foreach (var buySellType in buySellTypes)
				if (buySellType == searchForBuySellType)
					return true;

			return false;
		}

		/// <summary>
		/// Updates the tooltips
		/// </summary>
		private void UpdateTooltips()
		{
			if (_toolTip != null && !DesignMode)
			{
				var item = comboBoxBuySell.SelectedItem as SimpleComboItem;
				if (item != null)
				{
					UIHelper.SetToolTip(_toolTip, comboBoxBuySell, item.Display);
				}
			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Checks if a buySell/openClose pair is one of the <see cref="BuySellSelector.SupportedBuySellTypes"/>
		/// </summary>
		/// <param name="buySell">the buy/sell type to search for</param>
		/// <param name="openClose">the openclose type to search for</param>
		/// <returns>true if the pair is supported, false otherwise</returns>
		public bool IsSupportedBuySellType(BuySellType buySell, OpenCloseType openClose)
		{
			return BuySellTypeInArray(SupportedBuySellTypes, OrderBuySellType.LookUp(buySell, openClose));
		}

		#endregion

		#region Control Event Handlers

		private void comboBoxBuySell_DropDown(object sender, EventArgs e)
		{
			if (DesignMode)
				return;

			var comboBox = (ComboBox)sender;

			var comboBoxItems = new string[comboBox.Items.Count];

			for (var comboBoxItemsIndex = 0; comboBoxItemsIndex < comboBox.Items.Count; comboBoxItemsIndex++)
			{
				var item = (SimpleComboItem)comboBox.Items[comboBoxItemsIndex];

				comboBoxItems[comboBoxItemsIndex] = item.Display;
			}

			UIHelper.AdjustComboBoxDropDownWidth(ref comboBox, comboBoxItems);
		}

		/// <summary>
		/// Updates the control when the user makes a selection change
		/// </summary>
		private void comboBoxBuySell_SelectionChangeCommitted(object sender, EventArgs e)
		{
			bool triggerSelectionChanged = false;
			var selectedId = ((SimpleComboItem)comboBoxBuySell.SelectedItem).IntData;
			// The id is resolved with _regularBuySellTypes, so the same id can map differently
			// depending on whether open/close types are supported.
			var newSelection = OrderBuySell.GetOrderBuySellTypeFromId(selectedId, _regularBuySellTypes);

			if (_buySell != newSelection.BuySell)
			{
				_buySell = newSelection.BuySell;
				triggerSelectionChanged = true;
			}
			if (_openClose != newSelection.OpenClose)
			{
				_openClose = newSelection.OpenClose;
				triggerSelectionChanged = true;
			}

			OrderBuySell = OrderBuySellType.LookUp(_buySell, _openClose);

			if (triggerSelectionChanged)
				DoSelectionChanged();

			// Rebuilt after the commit so that an extra unsupported item added earlier goes away
			// once a supported value is chosen.
			PopulateComboBox(newSelection);
			PopulateRadioButtons(OrderBuySell);
			UpdateTooltips();
		}

		/// <summary>
		/// When the combo box loses the focus, force it back to our select value
		/// </summary>
		private void comboBoxBuySell_LostFocus(object sender, EventArgs e)
		{
			// Resets the combo if the visible item differs from the committed OrderBuySell,
			// discarding an uncommitted choice.
			if (comboBoxBuySell.SelectedIndex != -1 && ((SimpleComboItem)comboBoxBuySell.Items[comboBoxBuySell.SelectedIndex]).IntData != OrderBuySell.Id)
				UIHelper.SelectComboBoxValueItem(comboBoxBuySell, OrderBuySell.Id, 0);
		}

		/// <summary>
		/// Commits a choice made with the keys once the list is closed, unless it is the committed value already
		/// </summary>
		private void comboBoxBuySell_KeyUp(object sender, KeyEventArgs e)
		{
			if (!comboBoxBuySell.DroppedDown && comboBoxBuySell.SelectedIndex != -1 && ((SimpleComboItem)comboBoxBuySell.SelectedItem).IntData != OrderBuySell.Id)
				comboBoxBuySell_SelectionChangeCommitted(sender, e);
		}

		/// <summary>
		/// Updates the buy/sell
		/// </summary>
		private void radioButton_CheckedChanged(object sender, EventArgs e)
		{
			// Each click raises CheckedChanged for both the cleared and the checked button; only
			// the Buy and ToOpen buttons are wired, so each pair reports once.
			if (_deferRadioButtonUpdates)
			{
				_radioButtonUpdateRequired = true;
				return;
			}

			// Any sender other than radioButtonBuy came from the open/close row.
			bool isBuy = (radioButtonBuy == sender);

			UpdateFromRadioButtons(isBuy);
		}

		/// <summary>
		/// Updates the control when the buy/sell/open/close radio buttons change
		/// </summary>
		/// <param name="changedBuySell">True if the buy/sell setting changed, false if the open/close did</param>
		private void UpdateFromRadioButtons(bool changedBuySell)
		{
			bool triggerSelectionChanged = false;

			// process BuySell
			var newBuySell = (radioButtonBuy.Checked) ? BuySellType.Buy : BuySellType.Sell;
			if (_buySell != newBuySell)
			{
				_buySell = newBuySell;
				triggerSelectionChanged = true;
			}

			// process OpenClose
			bool otherControlNeedsToUpdate = false;
			if (!_regularBuySellTypes)
			{
				var newOpenClose = (radioButtonToClose.Checked) ? OpenCloseType.ToClose : OpenCloseType.ToOpen;

				// if the current setting is invalid
				if (!IsSupportedBuySellType(_buySell, newOpenClose))
				{
					// get the alternative open/closed setting
					var newOpenClose2 = (newOpenClose == OpenCloseType.ToClose) ? OpenCloseType.ToOpen : OpenCloseType.ToClose;

					// get the alternative buySell setting
					var newBuySell2 = (newBuySell == BuySellType.Buy) ? BuySellType.Sell : BuySellType.Buy;

					// if it was the buy/sell that changed, we need to update the open/close
					// and if this control is valid with the alternative open/close,
					// then we need to be sure that other control updates its buysell
					// in addition to its open/close
					if (IsSupportedBuySellType(_buySell, newOpenClose2) && changedBuySell)
					{
						_openClose = newOpenClose2;
						otherControlNeedsToUpdate = true;
						triggerSelectionChanged = true;
					}

					// if it was the open/close that changed, we need to update the buysell
					// and if this control is valid with the alternative buysell,
					// then we need to be sure that other control updates its open/close
					// in addition to its buysell
					if (IsSupportedBuySellType(newBuySell2, newOpenClose) && !changedBuySell)
					{
						_openClose = newOpenClose;
						_buySell = newBuySell2;
						otherControlNeedsToUpdate = true;
						triggerSelectionChanged = true;
					}
				}
				else
				{
					if (_openClose != newOpenClose)
					{
						_openClose = newOpenClose;
						triggerSelectionChanged = true;
					}
				}
			}

			OrderBuySell = OrderBuySellType.LookUp(_buySell, _openClose);

			// The buttons are updated to show the half that was changed here rather than by the
			// user.
			if (otherControlNeedsToUpdate)
				PopulateRadioButtons(OrderBuySell);
			if (triggerSelectionChanged)
				DoSelectionChanged();
			PopulateComboBox(OrderBuySell);
			UpdateTooltips();
			// Cleared last, because the PopulateRadioButtons call above may set it again.
			_radioButtonUpdateRequired = false;
		}

		private void panelBuySellRadioButtons_Layout(object sender, LayoutEventArgs e)
		{
			// The button height is used as room for the round check glyph next to the measured
			// text.
			var space = radioButtonSell.Height;

			// size the sell button
			var sellSize = TextRenderer.MeasureText(radioButtonSell.Text, radioButtonSell.Font);
			radioButtonSell.Width = sellSize.Width + space;

			// size the buy button
			var buySize = TextRenderer.MeasureText(radioButtonBuy.Text, radioButtonBuy.Font);
			radioButtonBuy.Width = buySize.Width + space;
		}

		private void panelOpenCloseRadioButtons_Layout(object sender, LayoutEventArgs e)
		{
			var space = radioButtonToOpen.Height;

			// size the "to open" button
			var sellSize = TextRenderer.MeasureText(radioButtonToOpen.Text, radioButtonToOpen.Font);
			radioButtonToOpen.Width = sellSize.Width + space;

			// size the "to close" button
			var buySize = TextRenderer.MeasureText(radioButtonToClose.Text, radioButtonToClose.Font);
			radioButtonToClose.Width = buySize.Width + space;
		}

		#endregion

		#region Windows Form Designer generated code

		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.ComboBox comboBoxBuySell;
		private System.Windows.Forms.Panel panelComboBox;
		private System.Windows.Forms.Panel panelBuySellRadioButtons;
		private System.Windows.Forms.Panel panelOpenCloseRadioButtons;
		private System.Windows.Forms.RadioButton radioButtonBuy;
		private System.Windows.Forms.RadioButton radioButtonSell;
		private System.Windows.Forms.RadioButton radioButtonToOpen;
		private System.Windows.Forms.RadioButton radioButtonToClose;

		/// <summary>
		/// Windows-generated code
		/// </summary>
		private void InitializeComponent()
		{
			this.comboBoxBuySell = new System.Windows.Forms.ComboBox();
			this.panelComboBox = new System.Windows.Forms.Panel();
			this.panelBuySellRadioButtons = new System.Windows.Forms.Panel();
			this.radioButtonBuy = new System.Windows.Forms.RadioButton();
			this.radioButtonSell = new System.Windows.Forms.RadioButton();
			this.panelOpenCloseRadioButtons = new System.Windows.Forms.Panel();
			this.radioButtonToOpen = new System.Windows.Forms.RadioButton();
			this.radioButtonToClose = new System.Windows.Forms.RadioButton();
			this.panelComboBox.SuspendLayout();
			this.panelBuySellRadioButtons.SuspendLayout();
			this.panelOpenCloseRadioButtons.SuspendLayout();
			this.SuspendLayout();
			// 
			// comboBoxBuySell
			// 
			this.comboBoxBuySell.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxBuySell.Dock = System.Windows.Forms.DockStyle.Fill;
			this.comboBoxBuySell.Location = new System.Drawing.Point(0, 0);
			this.comboBoxBuySell.Name = "comboBoxBuySell";
			this.comboBoxBuySell.Size = new System.Drawing.Size(104, 21);
			this.comboBoxBuySell.TabIndex = 1;
			this.comboBoxBuySell.DropDown += new System.EventHandler(this.comboBoxBuySell_DropDown);
			this.comboBoxBuySell.SelectionChangeCommitted += new System.EventHandler(this.comboBoxBuySell_SelectionChangeCommitted);
			// 
			// panelComboBox
			// 
			this.panelComboBox.Controls.Add(this.comboBoxBuySell);
			this.panelComboBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelComboBox.Location = new System.Drawing.Point(0, 21);
			this.panelComboBox.Margin = new System.Windows.Forms.Padding(0);
			this.panelComboBox.Name = "panelComboBox";
			this.panelComboBox.Size = new System.Drawing.Size(104, 0);
			this.panelComboBox.TabIndex = 0;
			// 
			// panelBuySellRadioButtons
			// 
			this.panelBuySellRadioButtons.Controls.Add(this.radioButtonBuy);
			this.panelBuySellRadioButtons.Controls.Add(this.radioButtonSell);
			this.panelBuySellRadioButtons.Dock = System.Windows.Forms.DockStyle.Top;
			this.panelBuySellRadioButtons.Location = new System.Drawing.Point(0, 0);
			this.panelBuySellRadioButtons.Margin = new System.Windows.Forms.Padding(0);
			this.panelBuySellRadioButtons.Name = "panelBuySellRadioButtons";
			this.panelBuySellRadioButtons.Size = new System.Drawing.Size(104, 21);
			this.panelBuySellRadioButtons.TabIndex = 0;
			this.panelBuySellRadioButtons.Visible = false;
			this.panelBuySellRadioButtons.Layout += new System.Windows.Forms.LayoutEventHandler(this.panelBuySellRadioButtons_Layout);
			// 
			// radioButtonBuy
			// 
			this.radioButtonBuy.Dock = System.Windows.Forms.DockStyle.Right;
			this.radioButtonBuy.Location = new System.Drawing.Point(12, 0);
			this.radioButtonBuy.Name = "radioButtonBuy";
			this.radioButtonBuy.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.radioButtonBuy.Size = new System.Drawing.Size(46, 21);
			this.radioButtonBuy.TabIndex = 2;
			this.radioButtonBuy.Text = "Buy";
			this.radioButtonBuy.UseVisualStyleBackColor = true;
			this.radioButtonBuy.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
			// 
			// radioButtonSell
			// 
			this.radioButtonSell.Dock = System.Windows.Forms.DockStyle.Right;
			this.radioButtonSell.Location = new System.Drawing.Point(58, 0);
			this.radioButtonSell.Name = "radioButtonSell";
			this.radioButtonSell.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.radioButtonSell.Size = new System.Drawing.Size(46, 21);
			this.radioButtonSell.TabIndex = 3;
			this.radioButtonSell.Text = "Sell";
			this.radioButtonSell.UseVisualStyleBackColor = true;
			// 
			// panelOpenCloseRadioButtons
			// 
			this.panelOpenCloseRadioButtons.Controls.Add(this.radioButtonToOpen);
			this.panelOpenCloseRadioButtons.Controls.Add(this.radioButtonToClose);
			this.panelOpenCloseRadioButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panelOpenCloseRadioButtons.Location = new System.Drawing.Point(0, 0);
			this.panelOpenCloseRadioButtons.Margin = new System.Windows.Forms.Padding(0);
			this.panelOpenCloseRadioButtons.Name = "panelOpenCloseRadioButtons";
			this.panelOpenCloseRadioButtons.Size = new System.Drawing.Size(104, 21);
			this.panelOpenCloseRadioButtons.TabIndex = 0;
			this.panelOpenCloseRadioButtons.Visible = false;
			this.panelOpenCloseRadioButtons.Layout += new System.Windows.Forms.LayoutEventHandler(this.panelOpenCloseRadioButtons_Layout);
			// 
			// radioButtonToOpen
			// 
			this.radioButtonToOpen.Dock = System.Windows.Forms.DockStyle.Right;
			this.radioButtonToOpen.Location = new System.Drawing.Point(12, 0);
			this.radioButtonToOpen.Name = "radioButtonToOpen";
			this.radioButtonToOpen.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.radioButtonToOpen.Size = new System.Drawing.Size(46, 21);
			this.radioButtonToOpen.TabIndex = 4;
			this.radioButtonToOpen.Text = "To Open";
			this.radioButtonToOpen.UseVisualStyleBackColor = true;
			this.radioButtonToOpen.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
			// 
			// radioButtonToClose
			// 
			this.radioButtonToClose.Dock = System.Windows.Forms.DockStyle.Right;
			this.radioButtonToClose.Location = new System.Drawing.Point(58, 0);
			this.radioButtonToClose.Name = "radioButtonToClose";
			this.radioButtonToClose.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.radioButtonToClose.Size = new System.Drawing.Size(46, 21);
			this.radioButtonToClose.TabIndex = 5;
			this.radioButtonToClose.Text = "To Close";
			this.radioButtonToClose.UseVisualStyleBackColor = true;
			// 
			// BuySellSelector
			// 
			this.Controls.Add(this.panelComboBox);
			this.Controls.Add(this.panelBuySellRadioButtons);
			this.Controls.Add(this.panelOpenCloseRadioButtons);
			this.Name = "BuySellSelector";
			this.Size = new System.Drawing.Size(104, 21);
			this.panelComboBox.ResumeLayout(false);
			this.panelBuySellRadioButtons.ResumeLayout(false);
			this.panelOpenCloseRadioButtons.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion
	}
}
