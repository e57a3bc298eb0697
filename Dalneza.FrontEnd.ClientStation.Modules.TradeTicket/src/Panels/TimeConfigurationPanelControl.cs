/*
 * Shows and edits an order's time settings through a view model: custom or default start and end
 * times, a checklist of excluded auctions, a target-schedule flag and a drop-down of included
 * auctions. Initialize creates the view model, wires control events and fills every section. From
 * then on, data moves both ways. User edits write view model properties and raise
 * UserChangedTradeData. View model PropertyChanged notifications refill only the affected
 * controls. Guard flags stop a refill from being echoed back as a user edit. Section visibility
 * and panel heights follow the view model's Supports flags, and GetPreferredSize sums those
 * heights.
 */
namespace Dalneza.FrontEnd.ClientStation.Modules.Panels
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using System.Windows.Forms.VisualStyles;
    using Dalneza.FrontEnd.ClientStation.AlgorithmicOrderEnums;
    using Dalneza.FrontEnd.ClientStation.Controls;
    using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
    using Dalneza.FrontEnd.ClientStation.Modules.Panels.Components;
    using Dalneza.FrontEnd.ClientStation.Modules.Panels.Interfaces;
    using Dalneza.FrontEnd.ClientStation.Modules.ViewModels.Interfaces;
    using Dalneza.Mits2.Communication.Clients.Enums;

    public class TimeConfigurationPanelControl : UserControl , IControlVisibility
    {
	    /// <summary>
	    /// Extra pixels added to the auctions panel height when it is resized for the number of
	    /// excluded-auction items.
	    /// </summary>
	    private readonly Int32 _excludeAuctionsHeaderFooterHeight =5;
	
		/// <summary>
		/// Created by the factory in Initialize and disposed with this control; null until
		/// Initialize runs.
		/// </summary>
		ITimeConfigurationViewModel _viewModel;
	    /// <summary>
	    /// True while code rebuilds or rechecks listExclude, so ListExcludeItemChecked ignores
	    /// ItemChecked events it did not come from the user.
	    /// </summary>
	    Boolean _updatingExcludedAuctionList;
	    /// <summary>
	    /// True while code refills or selects in comboIncludedAuctions, so the combo's
	    /// SelectedValueChanged handler does not write the view model.
	    /// </summary>
	    Boolean _updatingIncludedAuctionList;
	    /// <summary>
	    /// True while SetIncludedAuctionsEnabled copies UseIncludedAuctions into the label, so its
	    /// CheckedChanged handler does not write it back.
	    /// </summary>
	    Boolean _populatingIncludedAuctionsLabel;
	    /// <summary>
	    /// Design-time height of listExclude, taken in Initialize as the height of one row of
	    /// items; zero until then, which disables resizing.
	    /// </summary>
	    private Int32 _defaultSingleRowExcludeAuctionsHight;
	    private Int32 _defaultSingleRowPanelAuctionsHeight;
        /// <summary>
        /// Item under the mouse pointer in listExclude, or null; drawn with the hot check box
        /// state.
        /// </summary>
        private ListViewItem _mouseItem;

        private System.ComponentModel.IContainer components;
        private CollapsiblePanel panelContent;
        private System.Windows.Forms.Panel panelTight;
        private System.Windows.Forms.CheckBox checkTight;
        private System.Windows.Forms.Panel panelTimeBounds;
        private System.Windows.Forms.Panel panelAuctions;
        private System.Windows.Forms.Label lblExclude;
        private DoubleBufferedListView listExclude;
        private System.Windows.Forms.ColumnHeader AuctionHdr;
        private System.Windows.Forms.Panel panelEndOfDay;
        private TimeSelector tsEnd;
        private System.Windows.Forms.Panel panelStartOfDay;
        private TimeSelector tsStart;
        private System.Windows.Forms.Label labelTimeConfigurationNote;
        private System.Windows.Forms.RadioButton radioEndCustom;
        private System.Windows.Forms.RadioButton radioEnd;
        private System.Windows.Forms.RadioButton radioStartCustom;
        private System.Windows.Forms.RadioButton radioStart;
        private System.Windows.Forms.Panel panelIncludedAuctions;
        private System.Windows.Forms.ComboBox comboIncludedAuctions;
        private CheckLabel labelIncludedAuctions;

        public TimeConfigurationPanelControl()
        {
            InitializeComponent();

            this.DoubleBuffered = true;
	        _excludeAuctionsHeaderFooterHeight = 5;	
        }

        /// <summary>
        /// Must be called once before use, because most members read _viewModel without a null
        /// check. The order matters: the view model exists before handlers are hooked, and design
        /// heights are captured before PopulateAll resizes the panels. A null validationProvider
        /// only skips the error mappings.
        /// </summary>
        public void Initialize(ITimeConfigurationModel model, IViewModelFactory factory, ValidationProvider validationProvider)
        {
            if (model == null)
            {
                throw new ArgumentNullException("model");
            }

            if (factory == null)
            {
                throw new ArgumentNullException("factory");
            }

            // initialize the view model
            _viewModel = factory.CreateTimeConfigurationViewModel(model);
            // Subscribed before any population so later view model changes refresh the controls.
            _viewModel.PropertyChanged += ViewModelPropertyChanged;

            // hook the ui events so we can update the view model
            panelContent.CollapsedChanged += PanelCollapsedChanged;
            radioStart.CheckedChanged += radioStartCheckedChanged;
            radioEnd.CheckedChanged += radioEndCheckedChanged;
            tsStart.ValueChanged += TsStartValueChanged;
            tsEnd.ValueChanged += TsEndValueChanged;
            listExclude.ItemChecked += ListExcludeItemChecked;
            checkTight.CheckedChanged += CheckTightCheckedChanged;
            labelIncludedAuctions.CheckedChanged += labelIncludedAuctions_CheckedChanged;
            comboIncludedAuctions.SelectedValueChanged += comboIncludedAuctions_SelectedValueChanged;
	
			// Owner drawing lets ListViewDrawItem render the check box with a hover state.
			listExclude.OwnerDraw = true;
			listExclude.DrawItem += ListViewDrawItem;
			listExclude.MouseMove += ListViewMouseMove;
			listExclude.MouseLeave += ListViewMouseLeave;
            
			SetupUiValidation(validationProvider);
            SetPanelVisibility();

            // Setting Collapsed raises CollapsedChanged, already hooked above, which writes the
            // same value back to the view model.
            panelContent.Collapsed = _viewModel.IsCollapsed;

			//store default single row hights for making some dynamic change in PopulateExcludedAuctions()
			_defaultSingleRowExcludeAuctionsHight = listExclude.Height;
			// Read before PopulateAll changes panelAuctions.Height, so these are still the
			// designer values.
			_defaultSingleRowPanelAuctionsHeight = panelAuctions.Height;

            PopulateAll();
        }

	    public ToolTip ToolTipProvider { get; set; }	
	
        /// <summary>
        /// True only when the strategy supports an effective time and the user picked a custom
        /// start rather than the default.
        /// </summary>
        private Boolean IsStartTimeAvailable
        {
            get { return _viewModel != null && _viewModel.SupportsEffectiveTime && !_viewModel.UseDefaultStartTime; }
        }

        /// <summary>
        /// True only when the strategy supports an expire time and the user picked a custom end
        /// rather than the default.
        /// </summary>
        private Boolean IsEndTimeAvailable
        {
            get { return _viewModel != null && _viewModel.SupportsExpireTime && !_viewModel.UseDefaultEndTime; }
        }

        /// <summary>
        /// Returns whether or not this control is visible, which in turn determines whether
        /// not the parent container should also be visible.
        /// </summary>
        public bool IsControlVisible
        {
            get
            {
                return _viewModel != null && _viewModel.IsVisible;
            }
        }

        /// <summary>
        /// Override GetPreferredSize to automatically account for height we want to display
        /// </summary>
        /// <param name="proposedSize">Preferred contsraits</param>
        /// <returns>Adjusted preferred size</returns>
        public override Size GetPreferredSize(Size proposedSize)
        {
            // Only the width comes from the base calculation; the height is rebuilt from the
            // sections the strategy supports.
            var size = base.GetPreferredSize(proposedSize);
            // Starts from the collapsible panel's minimum height, so a collapsed panel reports
            // only that height.
            var height = panelContent.MinimumHeight;

            // Each section's height counts only when the view model says the strategy supports it,
            // matching SetPanelVisibility.
            if (!panelContent.Collapsed)
            {
                if (_viewModel != null && _viewModel.SupportsTimeBounds)
                {
                    height += panelTimeBounds.Height;
                }

                if (_viewModel != null && _viewModel.SupportsAuctionExclusion)
                {
                    height += panelAuctions.Height;
                }

                if (_viewModel != null && _viewModel.SupportsTargetSchedule)
                {
		            height += panelTight.Height;
                }

                if (_viewModel != null && _viewModel.SupportsAuctionInclusion)
                {
                    height += panelIncludedAuctions.Height;
                }
            }

            return new Size(size.Width, height);
        }

	    /// <summary>
	    /// Refills everything after Initialize or a strategy change. Lists are rebuilt before the
	    /// Set methods mark the checked and selected entries, because those methods only work on
	    /// items that already exist.
	    /// </summary>
	    private void PopulateAll()
	    {
		    SetPanelVisibility();
		    PopulateStartTime();
		    PopulateEndTime();
	        PopulateExcludedAuctions();
            PopulateIncludedAuctions();
		    SetExcludedAuctions();
		    SetIncludedAuctions();
		    SetTargetScheduleEnabled();
		    SetIncludedAuctionsEnabled();
	    }

	    private void ViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "IsVisible":
                    SetPanelVisibility();
                    // Raising SizeChanged lets the parent container re-measure after the control
                    // shows or hides.
                    OnSizeChanged(EventArgs.Empty);
                    break;
                case "IsCollapsed":
                    panelContent.Collapsed = _viewModel.IsCollapsed;
                    break;
		        // A new strategy can change the supported sections, the available auctions and the
		        // time limits, so everything is rebuilt.
		        case "Strategy":
                    PopulateAll();
                    break;
                case "UseDefaultStartTime":
                case "CustomStartTime":
                    PopulateStartTime();
                    break;
                case "UseDefaultEndTime":
                case "CustomEndTime":
                    PopulateEndTime();
                    break;
        	    case "ExcludedAuctions":
					SetExcludedAuctions();
		            break;
		        case "IncludedAuctions":
                    SetIncludedAuctions();
					break;
		        case "UseTargetSchedule":
					SetTargetScheduleEnabled();
		            break;
                case "UseIncludeAuctions":
                    SetIncludedAuctionsEnabled();
		            break;

		        // A change to the enabled parameters can affect either flag, so both are re-read.
		        case "EnabledParameter":
			        SetTargetScheduleEnabled();
			        SetIncludedAuctionsEnabled();
			        break;
            }
        }

        private void PanelCollapsedChanged(object sender, EventArgs e)
        {
            _viewModel.IsCollapsed = panelContent.Collapsed;
        }

        private void radioStartCheckedChanged(object sender, EventArgs e)
        {
            // Only the default radio is handled; the custom radio of the same group is its
            // complement.
            _viewModel.UseDefaultStartTime = radioStart.Checked;
            OnUserChangedTradeData();
        }

        private void radioEndCheckedChanged(object sender, EventArgs e)
        {
            _viewModel.UseDefaultEndTime = radioEnd.Checked;
            OnUserChangedTradeData();
        }

        /// <summary>
        /// Copies the new start into the view model, then keeps the end selector's lower bound at
        /// least one step after the start.
        /// </summary>
        private void TsStartValueChanged(object sender, EventArgs e)
        {
            _viewModel.CustomStartTime = tsStart.Value;

            // When the end uses its default, its selector is not constrained by the start time.
            if (IsEndTimeAvailable)
            {
                // adjust the min value of the expire time
                tsEnd.MinTimeSpan = GetStartTimeControlsPartedTime();
            }
            else
            {
                // just leave it unconstrained
                tsEnd.MinTimeSpan = TimeSpan.MinValue;
                tsEnd.MaxTimeSpan = TimeSpan.MaxValue;
            }

            OnUserChangedTradeData();
        }

        /// <summary>
        /// Mirror of TsStartValueChanged: the start selector's upper bound stays at least one step
        /// before a custom end.
        /// </summary>
        private void TsEndValueChanged(object sender, EventArgs e)
        {
            _viewModel.CustomEndTime = tsEnd.Value;

            if (IsStartTimeAvailable)
            {
                // adjust the max value of the effective time
                tsStart.MaxTimeSpan = GetEndTimeControlsPartedTime();
            }
            else
            {
                // just leave it unconstrained
                tsStart.MinTimeSpan = TimeSpan.MinValue;
                tsStart.MaxTimeSpan = TimeSpan.MaxValue;
            }

            OnUserChangedTradeData();
        }

        /// <summary>
        /// Calc the custom start time moved forward by one selector step less a minute.
        /// </summary>
        /// <returns>The new corrected value.</returns>
        private TimeSpan GetStartTimeControlsPartedTime()
        {
            return new TimeSpan(_viewModel.CustomStartTime.Hour, _viewModel.CustomStartTime.Minute, 0)
                .Add(new TimeSpan(0, TimeSelector.STEP - 1, 0));
        }

        /// <summary>
        /// Calc the custom end time moved back by one selector step less a minute.
        /// </summary>
        /// <returns>The new corrected value.</returns>
        private TimeSpan GetEndTimeControlsPartedTime()
        {
            return new TimeSpan(_viewModel.CustomEndTime.Hour, _viewModel.CustomEndTime.Minute, 0)
                .Add(new TimeSpan(0, -(TimeSelector.STEP - 1), 0));
        }
        
        /// <summary>
        /// Rebuilds the whole excluded set from every checked item rather than applying the single
        /// change in e.
        /// </summary>
        private void ListExcludeItemChecked(object sender, ItemCheckedEventArgs e)
        {
            if (_updatingExcludedAuctionList)
            {
                return;
            }

            var excluded = new System.Collections.Generic.List<AlgorithmicOrderStrategyExcludedAuction>();

            foreach (var item in listExclude.CheckedItems)
            {
                // Each item's Tag holds the auction key and display text pair set in
                // PopulateExcludedAuctions.
                var kvp = (System.Collections.Generic.KeyValuePair<AlgorithmicOrderStrategyExcludedAuction, string>)((ListViewItem)item).Tag;
                excluded.Add(kvp.Key);
            }

            // Assigning a new list raises ExcludedAuctions on the view model, which rechecks the
            // items under the guard flag.
            _viewModel.ExcludedAuctions = excluded;
            OnUserChangedTradeData();
        }

        private void CheckTightCheckedChanged(object sender, EventArgs e)
        {
            _viewModel.UseTargetSchedule = checkTight.Checked;
            OnUserChangedTradeData();
        }

        /// <summary>
        /// Repaints only when the hovered item changes, not on every mouse move; GetItemAt returns
        /// null over empty space.
        /// </summary>
        private void ListViewMouseMove(object sender, MouseEventArgs e)
        {
            var item = listExclude.GetItemAt(e.X, e.Y);

            if (item != _mouseItem)
            {
                _mouseItem = item;
                listExclude.Refresh();
            }
        }

        /// <summary>
        /// Clears the hover state so no item keeps its hot check box after the pointer leaves the
        /// list.
        /// </summary>
        private void ListViewMouseLeave(object sender, EventArgs e)
        {
            if (_mouseItem != null)
            {
                _mouseItem = null;
                listExclude.Refresh();
            }
        }

        /// <summary>
        /// Custom paint for each list item: background, focus rectangle, check box and
        /// right-aligned text.
        /// </summary>
        private void ListViewDrawItem(object sender, DrawListViewItemEventArgs e)
        {
            // Draw the background and focus rectangle.
            e.DrawBackground();
            e.DrawFocusRectangle();

            var isMouse = e.Item == _mouseItem;
            var idChecked = e.Item.Checked;
            // Chooses one of four check box states from hover and checked; for example, a checked
            // item under the mouse draws CheckedHot.
            var state = isMouse ? (idChecked ? CheckBoxState.CheckedHot : CheckBoxState.UncheckedHot) : (idChecked ? CheckBoxState.CheckedNormal : CheckBoxState.UncheckedNormal);

            // Draw the check box.
            var bounds = new Rectangle(e.Bounds.X + 2, e.Bounds.Y + 2, e.Bounds.Width - 4, e.Bounds.Height - 4);
            // Only the top-left of the 2-pixel inset rectangle is used; the renderer picks the
            // glyph size.
            CheckBoxRenderer.DrawCheckBox(e.Graphics, bounds.Location, state);

            // Draw the text.
            e.DrawText(TextFormatFlags.Right | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
        }
        private void comboIncludedAuctions_SelectedValueChanged(object sender, EventArgs e)
        {
            if (_updatingIncludedAuctionList)
            {
                return;
            }

            var comboBox = sender as ComboBox;
            // Items that are not SimpleComboItem, or no selection, leave the view model unchanged.
            var selectedItem = comboBox.SelectedItem as SimpleComboItem;

            if (selectedItem != null)
            {
		        // The item's StringData is the value stored; SetIncludedAuctions later matches it
		        // case-insensitively.
		        _viewModel.IncludedAuctions = selectedItem.StringData;
                OnUserChangedTradeData();
            }
        }

        private void labelIncludedAuctions_CheckedChanged(object sender, EventArgs e)
        {
            if (!_populatingIncludedAuctionsLabel)
            {
	            // Ignored while SetIncludedAuctionsEnabled is copying the view model value into
	            // the label.
	            _viewModel.UseIncludedAuctions = labelIncludedAuctions.Checked;
                OnUserChangedTradeData();
            }
        }

        /// <summary>
        /// Needs an initialized view model. Hides the whole control and each section whose feature
        /// the strategy does not support.
        /// </summary>
        private void SetPanelVisibility()
        {
            Visible = _viewModel.IsVisible;

            panelStartOfDay.Visible = _viewModel.SupportsEffectiveTime;
            panelEndOfDay.Visible = _viewModel.SupportsExpireTime;
            panelTimeBounds.Visible = _viewModel.SupportsTimeBounds;
            panelAuctions.Visible = _viewModel.SupportsAuctionExclusion;
            panelTight.Visible = _viewModel.SupportsTargetSchedule;
            panelIncludedAuctions.Visible = _viewModel.SupportsAuctionInclusion;
        }
        

        /// <summary>
        /// Sets the default/custom radios and enables the selector only for a custom start. The
        /// selector is bounded by the trading schedule and, when the end is custom, by the custom
        /// end.
        /// </summary>
        private void PopulateStartTime()
        {
            radioStart.Checked = _viewModel.UseDefaultStartTime;
            radioStartCustom.Checked = !_viewModel.UseDefaultStartTime;
            tsStart.Enabled = !_viewModel.UseDefaultStartTime;
            
            if (IsStartTimeAvailable)
            {
                // A DateTime.MinValue schedule time means there is no bound from the schedule, so
                // the selector keeps its previous limit.
                if (_viewModel.TradingScheduleStartTime != DateTime.MinValue)
                {
                    // adjust the min value
                    tsStart.MinTimeSpan = new TimeSpan(
                        _viewModel.TradingScheduleStartTime.Hour,
                        _viewModel.TradingScheduleStartTime.Minute, 
                        0)
                        .Subtract(System.TimeSpan.FromMinutes(1));
                }

                if (_viewModel.TradingScheduleEndTime != DateTime.MinValue)
                {
                    // adjust the max value
                    var maxSpan = GetEndTimeControlsPartedTime();
                    // Schedule end plus one minute: a schedule end of 17:30 gives 17:31.
                    var maxEffective = new TimeSpan(
                        _viewModel.TradingScheduleEndTime.Hour,
                        _viewModel.TradingScheduleEndTime.Minute,
                        0)
                        .Add(TimeSpan.FromMinutes(1));

                    var constrainedEffective = maxEffective;

                    // The tighter of the two limits wins, and the custom end counts only when it
                    // is in use. With a custom end of 16:00 and a STEP of 5, the limit is 15:56,
                    // which replaces 17:31.
                    if (maxSpan <= maxEffective && IsEndTimeAvailable)
                    {
                        constrainedEffective = maxSpan;
                    }

                    tsStart.MaxTimeSpan = constrainedEffective;
                }
            }
            else
            {
                // just leave it unconstrained
                tsStart.MinTimeSpan = TimeSpan.MinValue;
                tsStart.MaxTimeSpan = TimeSpan.MaxValue;
            }

            // The value is set after the bounds, so it is checked against the new limits.
            tsStart.Value = _viewModel.CustomStartTime;

            SetupPanelTimeBoundsSizeAndNote();
        }

        /// <summary>
        /// Mirror of PopulateStartTime for the end selector. Its lower bound is raised to one step
        /// after a custom start when that is later than the schedule start.
        /// </summary>
        private void PopulateEndTime()
        {
            radioEnd.Checked = _viewModel.UseDefaultEndTime;
            radioEndCustom.Checked = !_viewModel.UseDefaultEndTime;
            tsEnd.Enabled = !_viewModel.UseDefaultEndTime;
            
            if (IsEndTimeAvailable)
            {
                if (_viewModel.TradingScheduleStartTime != DateTime.MinValue)
                {
                    // adjust the min value
                    var minSpan = GetStartTimeControlsPartedTime();
                    var minEffective = new TimeSpan(
                        _viewModel.TradingScheduleStartTime.Hour,
                        _viewModel.TradingScheduleStartTime.Minute,
                        0)
                        .Subtract(System.TimeSpan.FromMinutes(1));

                    var constrainedExpire = minEffective;

                    // For a schedule start of 09:00 (08:59) and a custom start of 09:30 with a
                    // STEP of 5 (09:34), the bound becomes 09:34.
                    if (minSpan > minEffective && IsStartTimeAvailable)
                    {
                        constrainedExpire = minSpan;
                    }

                    tsEnd.MinTimeSpan = constrainedExpire;
                }

                if (_viewModel.TradingScheduleEndTime != DateTime.MinValue)
                {
                    // adjust the max value
                    tsEnd.MaxTimeSpan = new TimeSpan(
                        _viewModel.TradingScheduleEndTime.Hour,
                        _viewModel.TradingScheduleEndTime.Minute,
                        0)
                        .Add(System.TimeSpan.FromMinutes(1));
                }
            }
            else
            {
                // just leave it unconstrained
                tsEnd.MinTimeSpan = TimeSpan.MinValue;
                tsEnd.MaxTimeSpan = TimeSpan.MaxValue;
            }

            tsEnd.Value = _viewModel.CustomEndTime;

            SetupPanelTimeBoundsSizeAndNote();
        }

        /// <summary>
        /// Sizes panelTimeBounds so it holds only the visible time rows and the note, because
        /// GetPreferredSize adds this height.
        /// </summary>
        private void SetupPanelTimeBoundsSizeAndNote()
        {
            var height = panelStartOfDay.Padding.Top;

            if (_viewModel.SupportsEffectiveTime)
            {
                height += panelStartOfDay.Height;
            }

            if (_viewModel.SupportsExpireTime)
            {
                height += panelEndOfDay.Height;
            }

            if (_viewModel.SupportsEffectiveTime || _viewModel.SupportsExpireTime)
            {
                // The note text is formatted with the view model's time zone description and
                // appears only when at least one time row is supported.
                labelTimeConfigurationNote.Text = string
                    .Format(
                        Strings.StartEndTradingTimesTimeZoneNote1,
                        _viewModel.TimezoneDescription);

                height += labelTimeConfigurationNote.Height;
            }

            panelTimeBounds.Height = height;
        }

        /// <summary>
        /// Rebuilds listExclude from AvailableExcludedAuctions under the guard flag, so clearing
        /// and adding items does not change ExcludedAuctions. Check marks are applied afterwards by
        /// SetExcludedAuctions.
        /// </summary>
        private void PopulateExcludedAuctions()
        {
            _updatingExcludedAuctionList = true;

            listExclude.BeginUpdate();
            listExclude.Items.Clear();

            if (_viewModel.AvailableExcludedAuctions != null)
            {
                foreach (var key in _viewModel.AvailableExcludedAuctions.Keys)
                {
                    var value = _viewModel.AvailableExcludedAuctions[key];
                    var kvp = new System.Collections.Generic.KeyValuePair<AlgorithmicOrderStrategyExcludedAuction, string>(key, value);

                    // The item shows the description; the pair in Tag keeps the key that is
                    // written to the view model.
                    var lvItem = listExclude.Items.Add(kvp.Value);
                    lvItem.Tag = kvp;
                    lvItem.BackColor = Color.Transparent;
                }
            }

            listExclude.EndUpdate();
	        
			_updatingExcludedAuctionList = false;
			
			// Skipped until Initialize has captured the design heights.
			if (_defaultSingleRowExcludeAuctionsHight > 0 && _defaultSingleRowPanelAuctionsHeight > 0)
			{
				// One row height per two items, rounded up. Five items reserve 3 rows, so the
				// panel grows by 2 row heights plus the header/footer pixels. Zero items reserve 0
				// rows, which makes the panel one row height smaller than its design height.
				var itemsCountReserve = listExclude.Items.Count / 2 + listExclude.Items.Count % 2;
				var reserveDifference = _defaultSingleRowExcludeAuctionsHight * itemsCountReserve - _defaultSingleRowExcludeAuctionsHight;
				panelAuctions.Height = _defaultSingleRowPanelAuctionsHeight + reserveDifference + _excludeAuctionsHeaderFooterHeight;
			}
		}

        /// <summary>
        /// The combo is enabled only while included auctions are in use.
        /// </summary>
        private void SetIncludedAuctionsEnabled()
        {
            _populatingIncludedAuctionsLabel = true;
            labelIncludedAuctions.Checked = _viewModel.UseIncludedAuctions;
            comboIncludedAuctions.Enabled = _viewModel.UseIncludedAuctions;
            _populatingIncludedAuctionsLabel = false;
        }

        private void PopulateIncludedAuctionsLabel()
        {
            // A mandatory setting shows as a plain label, an optional one as a check box.
            labelIncludedAuctions.Mode = _viewModel.IsIncludedAuctionsMandatory ? CheckLabel.CheckLabelMode.Label : CheckLabel.CheckLabelMode.CheckBox;
        }

        /// <summary>
        /// Refills the combo under its guard flag; SetIncludedAuctions selects the current value
        /// afterwards.
        /// </summary>
        private void PopulateIncludedAuctions()
        {
            PopulateIncludedAuctionsLabel();

            _updatingIncludedAuctionList = true;
            comboIncludedAuctions.BeginUpdate();
            comboIncludedAuctions.Items.Clear();

            if (_viewModel.AvailableIncludedAuctions != null)
            {
                // Fixed display order of the codes. Available codes not in this list are never
                // shown, and listed codes missing from the dictionary are skipped.
                var itemOrder = new System.Collections.Generic.List<string>() { "NONE", "N", "OPEN", "O", "CLOSE", "C", "BOTH", "ALL", "A" };

                for (var i = 0; i < itemOrder.Count; i++)
                {
                    string value;

                    if (_viewModel.AvailableIncludedAuctions.TryGetValue(itemOrder[i], out value) == false)
                    {
                        continue;
                    }
				
					var auction=  new SimpleComboItem(value, itemOrder[i]);
					comboIncludedAuctions.Items.Add(auction);
                }
            }

            comboIncludedAuctions.EndUpdate();
            _updatingIncludedAuctionList = false;
        }

        /// <summary>
        /// Checks each list item whose key is in ExcludedAuctions and unchecks the others; a null
        /// set leaves the checks as they are. The guard makes the resulting ItemChecked events
        /// no-ops, and it also returns early if a rebuild is already running.
        /// </summary>
        private void SetExcludedAuctions()
        {
            if (_updatingExcludedAuctionList)
            {
                return;
            }

            _updatingExcludedAuctionList = true;

            if (_viewModel.ExcludedAuctions != null)
            {
                foreach (ListViewItem item in listExclude.Items)
                {
                    if (item != null && item.Tag != null)
                    {
                        var kvp = (System.Collections.Generic.KeyValuePair<AlgorithmicOrderStrategyExcludedAuction, string>)item.Tag;
                        // Setting Checked raises ItemChecked, which returns at once because the
                        // guard flag is set.
                        item.Checked = _viewModel.ExcludedAuctions.Contains(kvp.Key);
                    }
                }
            }

            _updatingExcludedAuctionList = false;
        }

        /// <summary>
        /// Selects the first combo item whose code equals IncludedAuctions, ignoring case. If
        /// nothing matches or the value is null, the selection is left as it was.
        /// </summary>
        private void SetIncludedAuctions()
        {
            if (_updatingIncludedAuctionList)
            {
                return;
            }

            _updatingIncludedAuctionList = true;

            if (_viewModel.IncludedAuctions != null)
            {
                foreach (SimpleComboItem item in comboIncludedAuctions.Items)
                {
                    if (string.Compare(item.StringData, _viewModel.IncludedAuctions, true) == 0)
                    {
                        comboIncludedAuctions.SelectedItem = item;
                        break;
                    }
                }
            }

            _updatingIncludedAuctionList = false;
        }

        private void SetTargetScheduleEnabled()
        {
            checkTight.Checked = _viewModel.UseTargetSchedule;
        }

        /// <summary>
        /// Links view model validation sources to the controls that show their errors; the
        /// default-time flags map to the default radios.
        /// </summary>
        private void SetupUiValidation(ValidationProvider validationProvider)
        {
            if (validationProvider != null)
            {
                // Visible validation mapping source is UseDefaultStartTime because we want teh visual validation (red outline etc.)
                //  to appear on the radio button associated with the customer start time.

                validationProvider.AddMapping("UseDefaultStartTime", radioStart, ErrorIconAlignment.MiddleRight);
                validationProvider.AddMapping(MetaParameterExtentions.ValidationSourceName(AlgorithmicOrderMetaParameter.CustomStartTime), tsStart, ErrorIconAlignment.MiddleRight);
                validationProvider.AddMapping("UseDefaultEndTime", radioEnd, ErrorIconAlignment.MiddleRight);
                validationProvider.AddMapping(MetaParameterExtentions.ValidationSourceName(AlgorithmicOrderMetaParameter.CustomEndTime), tsEnd, ErrorIconAlignment.MiddleRight);
                validationProvider.AddMapping(MetaParameterExtentions.ValidationSourceName(AlgorithmicOrderMetaParameter.ExcludedAuctions), listExclude, ErrorIconAlignment.MiddleRight);
                validationProvider.AddMapping(MetaParameterExtentions.ValidationSourceName(AlgorithmicOrderMetaParameter.IncludedAuctions), comboIncludedAuctions, ErrorIconAlignment.MiddleRight);
                validationProvider.AddMapping(MetaParameterExtentions.ValidationSourceName(AlgorithmicOrderMetaParameter.UseTargetSchedule), checkTight, ErrorIconAlignment.MiddleRight);
            }
        }

        #region events

        /// <summary>
        /// Called when the user changes the trade data so the parent form can do it's thing
        /// </summary>
        public event EventHandler UserChangedTradeData;
        /// <summary>
        /// Tells the parent form that the user has edited the time settings.
        /// </summary>
        private void OnUserChangedTradeData()
        {
            UserChangedTradeData.SafeInvoke(this, EventArgs.Empty);
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_viewModel != null)
                {
                    _viewModel.PropertyChanged -= ViewModelPropertyChanged;
                    _viewModel.Dispose();
                    _viewModel = null;
                }

                panelContent.CollapsedChanged -= PanelCollapsedChanged;
                radioStart.CheckedChanged -= radioStartCheckedChanged;
                radioEnd.CheckedChanged -= radioEndCheckedChanged;
                tsStart.ValueChanged -= TsStartValueChanged;
                tsEnd.ValueChanged -= TsEndValueChanged;
                listExclude.ItemChecked -= ListExcludeItemChecked;
                listExclude.DrawItem -= ListViewDrawItem;
                listExclude.MouseMove -= ListViewMouseMove;
                listExclude.MouseLeave -= ListViewMouseLeave;
                checkTight.CheckedChanged -= CheckTightCheckedChanged;
                labelIncludedAuctions.CheckedChanged -= labelIncludedAuctions_CheckedChanged;
                comboIncludedAuctions.SelectedValueChanged -= comboIncludedAuctions_SelectedValueChanged;

                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TimeConfigurationPanelControl));
            this.panelContent = new CollapsiblePanel();
            this.panelIncludedAuctions = new System.Windows.Forms.Panel();
            this.comboIncludedAuctions = new System.Windows.Forms.ComboBox();
            this.labelIncludedAuctions = new CheckLabel();
            this.panelTight = new System.Windows.Forms.Panel();
            this.checkTight = new System.Windows.Forms.CheckBox();
            this.panelAuctions = new System.Windows.Forms.Panel();
            this.listExclude = new DoubleBufferedListView();
            this.AuctionHdr = new System.Windows.Forms.ColumnHeader();
            this.lblExclude = new System.Windows.Forms.Label();
            this.panelTimeBounds = new System.Windows.Forms.Panel();
            this.labelTimeConfigurationNote = new System.Windows.Forms.Label();
            this.panelEndOfDay = new System.Windows.Forms.Panel();
            this.tsEnd = new TimeSelector();
            this.radioEndCustom = new System.Windows.Forms.RadioButton();
            this.radioEnd = new System.Windows.Forms.RadioButton();
            this.panelStartOfDay = new System.Windows.Forms.Panel();
            this.tsStart = new TimeSelector();
            this.radioStartCustom = new System.Windows.Forms.RadioButton();
            this.radioStart = new System.Windows.Forms.RadioButton();
            this.panelContent.SuspendLayout();
            this.panelIncludedAuctions.SuspendLayout();
            this.panelTight.SuspendLayout();
            this.panelAuctions.SuspendLayout();
            this.panelTimeBounds.SuspendLayout();
            this.panelEndOfDay.SuspendLayout();
            this.panelStartOfDay.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelContent
            // 
            resources.ApplyResources(this.panelContent, "panelContent");
            this.panelContent.Controls.Add(this.panelIncludedAuctions);
            this.panelContent.Controls.Add(this.panelTight);
            this.panelContent.Controls.Add(this.panelAuctions);
            this.panelContent.Controls.Add(this.panelTimeBounds);
            this.panelContent.HeaderStyle = PanelHeaderStyle.Secondary;
            this.panelContent.Name = "panelContent";
            this.panelContent.TabStop = true;
            // 
            // panelIncludedAuctions
            // 
            this.panelIncludedAuctions.Controls.Add(this.comboIncludedAuctions);
            this.panelIncludedAuctions.Controls.Add(this.labelIncludedAuctions);
            resources.ApplyResources(this.panelIncludedAuctions, "panelIncludedAuctions");
            this.panelIncludedAuctions.Name = "panelIncludedAuctions";
            // 
            // comboIncludedAuctions
            // 
            this.comboIncludedAuctions.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboIncludedAuctions.FormattingEnabled = true;
            resources.ApplyResources(this.comboIncludedAuctions, "comboIncludedAuctions");
            this.comboIncludedAuctions.Name = "comboIncludedAuctions";
            // 
            // labelIncludedAuctions
            // 
            resources.ApplyResources(this.labelIncludedAuctions, "labelIncludedAuctions");
            this.labelIncludedAuctions.Name = "labelIncludedAuctions";
            this.labelIncludedAuctions.TabStop = false;
            // 
            // panelTight
            // 
            this.panelTight.Controls.Add(this.checkTight);
            resources.ApplyResources(this.panelTight, "panelTight");
            this.panelTight.Name = "panelTight";
            // 
            // checkTight
            // 
            resources.ApplyResources(this.checkTight, "checkTight");
            this.checkTight.Name = "checkTight";
            this.checkTight.UseVisualStyleBackColor = true;
            // 
            // panelAuctions
            // 
            this.panelAuctions.Controls.Add(this.listExclude);
            this.panelAuctions.Controls.Add(this.lblExclude);
            resources.ApplyResources(this.panelAuctions, "panelAuctions");
            this.panelAuctions.Name = "panelAuctions";
            // 
            // listExclude
            // 
            resources.ApplyResources(this.listExclude, "listExclude");
            this.listExclude.CheckBoxes = true;
            this.listExclude.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.AuctionHdr});
            this.listExclude.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.listExclude.Name = "listExclude";
            this.listExclude.OwnerDraw = true;
            this.listExclude.UseCompatibleStateImageBehavior = false;
            this.listExclude.View = System.Windows.Forms.View.SmallIcon;
            // 
            // AuctionHdr
            // 
            resources.ApplyResources(this.AuctionHdr, "AuctionHdr");
            // 
            // lblExclude
            // 
            resources.ApplyResources(this.lblExclude, "lblExclude");
            this.lblExclude.Name = "lblExclude";
            // 
            // panelTimeBounds
            // 
            this.panelTimeBounds.Controls.Add(this.labelTimeConfigurationNote);
            this.panelTimeBounds.Controls.Add(this.panelEndOfDay);
            this.panelTimeBounds.Controls.Add(this.panelStartOfDay);
            resources.ApplyResources(this.panelTimeBounds, "panelTimeBounds");
            this.panelTimeBounds.Name = "panelTimeBounds";
            // 
            // labelTimeConfigurationNote
            // 
            resources.ApplyResources(this.labelTimeConfigurationNote, "labelTimeConfigurationNote");
            this.labelTimeConfigurationNote.Name = "labelTimeConfigurationNote";
            // 
            // panelEndOfDay
            // 
            this.panelEndOfDay.Controls.Add(this.tsEnd);
            this.panelEndOfDay.Controls.Add(this.radioEndCustom);
            this.panelEndOfDay.Controls.Add(this.radioEnd);
            resources.ApplyResources(this.panelEndOfDay, "panelEndOfDay");
            this.panelEndOfDay.Name = "panelEndOfDay";
            // 
            // tsEnd
            // 
            resources.ApplyResources(this.tsEnd, "tsEnd");
            this.tsEnd.MaxTimeSpan = System.TimeSpan.Parse("10675199.02:48:05.4775807");
            this.tsEnd.MinTimeSpan = System.TimeSpan.Parse("-10675199.02:48:05.4775808");
            this.tsEnd.Name = "tsEnd";
            // 
            // radioEndCustom
            // 
            resources.ApplyResources(this.radioEndCustom, "radioEndCustom");
            this.radioEndCustom.Name = "radioEndCustom";
            this.radioEndCustom.TabStop = true;
            this.radioEndCustom.UseVisualStyleBackColor = true;
            // 
            // radioEnd
            // 
            this.radioEnd.Checked = true;
            resources.ApplyResources(this.radioEnd, "radioEnd");
            this.radioEnd.Name = "radioEnd";
            this.radioEnd.TabStop = true;
            this.radioEnd.UseVisualStyleBackColor = true;
            this.radioEnd.CheckedChanged += new System.EventHandler(this.radioEndCheckedChanged);
            // 
            // panelStartOfDay
            // 
            this.panelStartOfDay.Controls.Add(this.tsStart);
            this.panelStartOfDay.Controls.Add(this.radioStartCustom);
            this.panelStartOfDay.Controls.Add(this.radioStart);
            resources.ApplyResources(this.panelStartOfDay, "panelStartOfDay");
            this.panelStartOfDay.Name = "panelStartOfDay";
            // 
            // tsStart
            // 
            resources.ApplyResources(this.tsStart, "tsStart");
            this.tsStart.MaxTimeSpan = System.TimeSpan.Parse("10675199.02:48:05.4775807");
            this.tsStart.MinTimeSpan = System.TimeSpan.Parse("-10675199.02:48:05.4775808");
            this.tsStart.Name = "tsStart";
            // 
            // radioStartCustom
            // 
            resources.ApplyResources(this.radioStartCustom, "radioStartCustom");
            this.radioStartCustom.Name = "radioStartCustom";
            this.radioStartCustom.TabStop = true;
            this.radioStartCustom.UseVisualStyleBackColor = true;
            // 
            // radioStart
            // 
            this.radioStart.Checked = true;
            resources.ApplyResources(this.radioStart, "radioStart");
            this.radioStart.Name = "radioStart";
            this.radioStart.TabStop = true;
            this.radioStart.UseVisualStyleBackColor = true;
            this.radioStart.CheckedChanged += new System.EventHandler(this.radioStartCheckedChanged);
            // 
            // TimeConfigurationPanelControl
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.panelContent);
            this.Name = "TimeConfigurationPanelControl";
            this.panelContent.ResumeLayout(false);
            this.panelIncludedAuctions.ResumeLayout(false);
            this.panelIncludedAuctions.PerformLayout();
            this.panelTight.ResumeLayout(false);
            this.panelTight.PerformLayout();
            this.panelAuctions.ResumeLayout(false);
            this.panelAuctions.PerformLayout();
            this.panelTimeBounds.ResumeLayout(false);
            this.panelEndOfDay.ResumeLayout(false);
            this.panelEndOfDay.PerformLayout();
            this.panelStartOfDay.ResumeLayout(false);
            this.panelStartOfDay.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        #region private classes
		/*
		 * It is a fix in order to solve the problem described below.
		 * Listview has two states : Enabled = false (appereance = grayed) and Enabled = true (appereance = normal).
		 * If property listview Enabled = false, user can't apply listview properties such as CheckBoxes.
		 * Second property listview Enabled = true is viewable but draws it's item as individual focusable elements which
		 * can't receive Tab/Shift Tab events disorder us when pressing Tab/Shift Tab
		 * from other focusable elements on form.
		 * The listView_ProcessCmdKey and listView_OnkeyDown overrided below modify the routine how ListView elements react on the Tab keystrokes.
		 */

        /// <summary>
        /// Listview with double-buffering used for increased control redraw performance
        /// </summary>
        private sealed class DoubleBufferedListView : System.Windows.Forms.ListView
        {
            /// <summary>
            /// Initializes a new instance of the DoubleBufferedListView class.
            /// </summary>
            public DoubleBufferedListView()
            {
                // Double buffering reduces flicker from the Refresh calls made on hover changes.
                this.DoubleBuffered = true;
                OwnerDraw = true;

            }

            /// <summary>
            /// Override default handling on some keys, i.e. tab and space
            /// </summary>
            /// <param name="msg">Msg to handle</param>
            /// <param name="keyData">Key data to handle</param>
            /// <returns>True if handled</returns>
            protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
            {
                bool isFocusChanged = false;

                if ((keyData & Keys.KeyCode) == Keys.Tab)
                {
                    var shift = (keyData & Keys.Shift) != 0;
                    var selectedItem = this.FocusedItem;
                    var selectedItemIndex = Items.IndexOf(selectedItem);
                    if ((selectedItemIndex > 0 && shift) || (selectedItemIndex < this.Items.Count - 1 && !shift))
                    {
                        this.FocusedItem = shift ? this.Items[selectedItemIndex - 1] : this.Items[selectedItemIndex + 1];
                        isFocusChanged = true;
                    }
                }
                if(isFocusChanged)
                {
                    return true;
                }
                else
                {
                    return base.ProcessCmdKey(ref msg, keyData);
                }
            }

            /// <summary>
            /// Override default handling on some keys, i.e. tab and space
            /// </summary>
            /// <param name="e"><see cref="KeyEventArgs"/></param>
            protected override void OnKeyDown(KeyEventArgs e)
            {
                if (e.KeyData == Keys.Space && FocusedItem != null)
                {
                    FocusedItem.Checked = !FocusedItem.Checked;
                    e.Handled = true;
                    e.SuppressKeyPress = true;
                }
                else
                {
                    base.OnKeyDown(e);
                }
            }
        }
        #endregion
    }
}
