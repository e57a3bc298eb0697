/*
 * A single-instrument picker control built on a generic item selector. It fills its item list from
 * an instrument handler, tracks one selected instrument, and shows alert icons and tooltips that
 * an instrument state controller raises. The constructor only wires the behavior's drag events and
 * sets defaults; nothing is listed until Initialize runs with an initialized handler. After that,
 * changing types, strategy, filter or display mode rebuilds the list through
 * RefreshAvailableInstruments, and calls made between BeginInit and EndInit are deferred and
 * replayed once. Selection changes flow back to the state controller and raise InstrumentSelected
 * unless they came through SetSelectedInstrumentData.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using Dalneza.FrontEnd.ClientStation.Instruments;
using Dalneza.FrontEnd.ClientStation.Resources;
using Dalneza.FrontEnd.ClientStation.UI;
using Dalneza.FrontEnd.Utils;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
    public class InstrumentSelectorSingle : ItemSelectorEx, IInstrumentSelector
    {
        /// <summary>
        /// Set once Initialize completes its checks; the refresh methods return early while it is
        /// false.
        /// </summary>
        private volatile bool _initialized;
        /// <summary>
        /// True between BeginInit and EndInit; refreshes requested then only set
        /// _refreshAvailableInstrumentsSuspended, so EndInit can replay one of them.
        /// </summary>
        private bool _isInInit;
        private bool _refreshAvailableInstrumentsSuspended;
        /// <summary>
        /// The last list handed to SetItems, kept so RefreshRecentlyTradedInstruments can update it
        /// in place instead of rebuilding it.
        /// </summary>
        private InstrumentDataList _instrumentDataList;
        private IInstrumentHandler _instrumentHandler;
        private IInstrumentStateController _instrumentStateController;
        /// <summary>
        /// Alert text and icon index from the latest OnInstrumentAlert, reset to empty and -1 when
        /// the alert ends; flashes and tooltips reuse them.
        /// </summary>
        private string _toolTipAlertText;
        private int _alertIconIndex;
        /// <summary>
        /// True only inside SetSelectedInstrumentData, so OnSelectionChanged can tell a
        /// programmatic selection from a user one.
        /// </summary>
        private bool _instrumentBeingSetByExternalCode;
        private IModuleLinkingGroup _moduleLinkingGroup;

        public InstrumentSelectorSingle() : this(new ShellAccessor(), new UIControlHelper())
        {
        }

        /// <summary>
        /// The casts below and in UpdateInstrumentCategory assume ItemSelectorBehavior is the
        /// InstrumentSelectorSingleBehavior passed to the base constructor.
        /// </summary>
        public InstrumentSelectorSingle(IShellAccessor shellAccessor, IUIControlHelper uiControlHelper) 
        : base(new InstrumentSelectorSingleBehavior(shellAccessor), uiControlHelper, false, new InstrumentDataPatternComparer())
        {
            ((InstrumentSelectorSingleBehavior)ItemSelectorBehavior).DragImageDoubleClicked += BehaviorDragImageDoubleClicked;
            ((InstrumentSelectorSingleBehavior)ItemSelectorBehavior).BeforeDragAndDrop += InstrumentSelectorSingle_BeforeDragAndDrop;
            // Defaults before Initialize: no instrument types, no strategy types and a filter that
            // accepts every instrument.
            StrategyTypes = ForexOptionStrategyTypes.None;
            InstrumentTypes = InstrumentTypes.None;
            Filter = new InstrumentFilterPassAll();
            Load += InstrumentSelectorSingleLoad;
            TrimInputText = false;
            ShowItemIcons = true;
            ShowCurrentItemIcon = true;
            ShowDialogButton = true;
            ShowDropDownButton = true;
            SetImageList(ClientStation.Resources.Icons);
            SetDialogButtonToolTip(ClientStation.Strings.TooltipBrowseForInstrument);
        }

        /// <summary>
        /// The controller is null if Initialize never got past its handler check, hence the null
        /// test; handlers are removed before the controller is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_instrumentStateController != null)
                {
                    _instrumentStateController.OnInstrumentAlert -= OnInstrumentAlert;
                    _instrumentStateController.OnInstrumentAlertOver -= OnInstrumentAlertOver;
                    _instrumentStateController.OnInstrumentFlash -= OnInstrumentFlash;
                    _instrumentStateController.Dispose();
                }
                if (ItemSelectorBehavior != null)
                {
                    ItemSelectorBehavior.OnSelectionChanged -= OnSelectionChanged;
                }
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Returning false leaves stepping to the next or previous item unsupported in this
        /// selector.
        /// </summary>
        protected override bool TrySelectNextItem(bool backwards)
        {
            return false;
        }

        /// <summary>
        /// Anything that is not an InstrumentData, including null, gets an empty description.
        /// </summary>
        protected override string GetSelectedItemDescription(object selectedItem)
        {
            var description = string.Empty;
            var instrument = selectedItem as InstrumentData;
            if (instrument != null)
            {
                description = UIHelper.GetInstrumentDescriptionDisplayTextWithType(instrument);
            }
            return description;
        }

        public event System.ComponentModel.CancelEventHandler InstrumentSelected;

        public event EventHandler<BeforeDragAndDropEventArgs> BeforeDragAndDrop;

        private void OnBeforeDragAndDrop(BeforeDragAndDropEventArgs e)
        {
            BeforeDragAndDrop.SafeInvoke(this, e);
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public InstrumentTypes InstrumentTypes { get; private set; }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IInstrumentFilter Filter { get; private set; }

        [DefaultValue(typeof(InstrumentDisplayMode), "Tradable")]
        [Category("Appearance")]
        public InstrumentDisplayMode DisplayMode { get; private set; }

        [DefaultValue(typeof(ForexOptionStrategyTypes), "None")]
        [Category("Behavior")]
        public ForexOptionStrategyTypes StrategyTypes { get; private set; }

        [Browsable(false)]
        public bool IsInitialized
        {
            get
            {
                return _initialized;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string DialogTitle { get; set; }

        /// <summary>
        /// Only the first selected item counts; the cast expects every item to be an
        /// InstrumentData, which SetInstrumentDataList ensures.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public InstrumentData SelectedInstrumentData
        {
            get
            {
                var items = GetSelectedItems();
                return items.Count > 0 ? (InstrumentData) items[0] : null;
            }
        }

        /// <summary>
        /// Redeclared only to give the designer a default of false, matching the constructor.
        /// </summary>
        [DefaultValue(false)]
        public new bool TrimInputText
        {
            get { return base.TrimInputText; }
            set { base.TrimInputText = value; }
        }

        [Category("Appearance")]
        [DefaultValue(true)]
        public new bool ShowItemIcons
        {
            get
            {
                return base.ShowItemIcons;
            }
            set
            {
                base.ShowItemIcons = value;
            }
        }

        /// <summary>
        /// Assigning the same group does nothing; null clears the highlight to transparent and
        /// removes the linked tooltip.
        /// </summary>
        [Browsable(false)]
        [DefaultValue(null)]
        public IModuleLinkingGroup ModuleLinkingGroup
        {
            get { return _moduleLinkingGroup; }
            set
            {
                if (_moduleLinkingGroup != value)
                {
                    _moduleLinkingGroup = value;
                    HighLightColor = _moduleLinkingGroup == null ? Color.Transparent : _moduleLinkingGroup.Color;
                    HighLightToolTip = _moduleLinkingGroup == null ? null : String.Format(ClientStation.Strings.TooltipModuleLinked1, _moduleLinkingGroup.Name);
                }
            }
        }

        #region Intializing and current selection.

        /// <summary>
        /// Null shell or handler throws even when already initialized. An uninitialized handler
        /// makes the call return without changing state, so it can be repeated later. A supplied
        /// instruments list is shown as is, skipping BuildSearch and leaving the favorite count
        /// unchanged.
        /// </summary>
        public void Initialize(IShell shell, IInstrumentStateProvider instrumentStateProvider, IInstrumentHandler instrumentHandler, InstrumentTypes instrumentTypes, ForexOptionStrategyTypes strategyTypes = ForexOptionStrategyTypes.None, InstrumentDisplayMode displayMode = InstrumentDisplayMode.Tradable, InstrumentDataList instruments = null)
        {
            if (shell == null) 
                throw new ArgumentNullException("shell");

            if (instrumentHandler == null)
                throw new ArgumentNullException("instrumentHandler");

            if (_initialized) return;

            if (!instrumentHandler.IsInitialized) return;

            _instrumentHandler = instrumentHandler;

            // Substituting a no-op provider means the controller is never null once initialization
            // gets past this point.
            if (instrumentStateProvider == null)
            {
                _instrumentStateController = new InstrumentStateController(new NoInstrumentStateProvider(new ShellAccessor()), shell);
            }
            else
            {
                _instrumentStateController = new InstrumentStateController(instrumentStateProvider, shell);
            }
            
            InstrumentTypes = instrumentTypes;
            UpdateInstrumentCategory();
            StrategyTypes = strategyTypes;
            SetEditMode(shell.EditMode);
            // Types, strategy and display mode are overwritten here, whereas Filter keeps any
            // value set through ChangeFilter beforehand.
            DisplayMode = displayMode;
            _instrumentStateController.OnInstrumentAlert += OnInstrumentAlert;
            _instrumentStateController.OnInstrumentAlertOver += OnInstrumentAlertOver;
            _instrumentStateController.OnInstrumentFlash += OnInstrumentFlash;
            ItemSelectorBehavior.OnSelectionChanged += OnSelectionChanged;
            // Must come before loading the list, since RefreshAvailableInstruments returns
            // immediately while the flag is false.
            _initialized = true;
            if (instruments != null)
            {
                SetInstrumentDataList(instruments);
            }
            else
            {
                RefreshAvailableInstruments();
            }
        }


        /// <summary>
        /// The favorite count goes in by reference, so whatever value the handler leaves in it
        /// becomes the new count. The same list is then handed to SetItems again so the display
        /// picks up the in-place changes. Without a list yet, a full rebuild is done instead.
        /// </summary>
        public void RefreshRecentlyTradedInstruments()
        {
            if (!_initialized) return;
            if (_instrumentDataList != null)
            {
                var favoriteItemCount = GetFavoriteItemCount();
                _instrumentHandler.UpdateMRUInstruments(_instrumentDataList, InstrumentTypes, DisplayMode, string.Empty, Filter, StrategyTypes, ref favoriteItemCount);
                SetFavoriteItemCount(favoriteItemCount);
                SetInstrumentDataList(_instrumentDataList);
            }
            else
            {
                RefreshAvailableInstruments();
            }
        }

        /// <summary>
        /// A null list is stored but SetItems is skipped, so the items already shown stay visible.
        /// </summary>
        private void SetInstrumentDataList(InstrumentDataList instrumentDataList)
        {
            _instrumentDataList = instrumentDataList;
            if (_instrumentDataList != null)
            {
                SetItems(_instrumentDataList.Cast<object>().ToList());
            }
        }

        /// <summary>
        /// Opens the browse dialog exactly as clicking the dialog button does.
        /// </summary>
        public void ShowSelector()
        {
            ItemSelectorBehavior.DialogButtonClick();
        }

        /// <summary>
        /// The finally block clears the flag even if selection throws, so later user selections
        /// still raise InstrumentSelected.
        /// </summary>
        public void SetSelectedInstrumentData(InstrumentData selection)
        {
            try
            {
                _instrumentBeingSetByExternalCode = true;
                InternalSetSelectedInstrumentData(selection);
            }
            finally
            {
                _instrumentBeingSetByExternalCode = false;
            }
        }

        /// <summary>
        /// Reselecting the current instrument is a no-op. The tooltip is prepared before the
        /// selection changes. When this is called directly rather than through
        /// SetSelectedInstrumentData, the flag is false, so InstrumentSelected is raised.
        /// </summary>
        public void InternalSetSelectedInstrumentData(InstrumentData selection)
        {
            if (selection == SelectedInstrumentData) return;
            UpdateToolTipWithAlert(selection);
            SetSelectedItems(selection);
        }

        /// <summary>
        /// Each Change method ignores an unchanged value. Before Initialize it only stores the
        /// value, because RefreshAvailableInstruments returns early.
        /// </summary>
        public void ChangeInstrumentTypes(InstrumentTypes instrumentTypes)
        {
            if (InstrumentTypes != instrumentTypes)
            {
                InstrumentTypes = instrumentTypes;
                UpdateInstrumentCategory();
                RefreshAvailableInstruments();
            }
        }

        public void ChangeStrategyTypes(ForexOptionStrategyTypes strategyTypes)
        {
            if (StrategyTypes != strategyTypes)
            {
                StrategyTypes = strategyTypes;
                RefreshAvailableInstruments();
            }
        }

        /// <summary>
        /// Null is rejected here because Filter is passed to every later search.
        /// </summary>
        public void ChangeFilter(IInstrumentFilter instrumentFilter)
        {
            if (instrumentFilter == null)
                throw new ArgumentNullException("instrumentFilter");
            if (Filter != instrumentFilter)
            {
                Filter = instrumentFilter;
                RefreshAvailableInstruments();
            }
        }

        public void SetDisplayMode(InstrumentDisplayMode newMode)
        {
            if (DisplayMode != newMode)
            {
                DisplayMode = newMode;
                RefreshAvailableInstruments();
            }
        }
        #endregion

        #region Instrument Event Handlers

        private void InstrumentSelectorSingle_BeforeDragAndDrop(object sender, BeforeDragAndDropEventArgs e)
        {
            OnBeforeDragAndDrop(e);
        }

        /// <summary>
        /// Double-clicking the drag image passes the current selection to the state controller's
        /// DoAction.
        /// </summary>
        private void BehaviorDragImageDoubleClicked(object sender, EventArgs e)
        {
            _instrumentStateController.DoAction(SelectedInstrumentData);
        }

        #endregion

        #region Instrument State Controller Event Handlers

        /// <summary>
        /// The alert icon replaces the current item's icon, and the alert text is appended to the
        /// tooltip of the selected instrument.
        /// </summary>
        private void OnInstrumentAlert(object sender, InstrumentAlertArgs e)
        {
            _toolTipAlertText = e.AlertText;
            _alertIconIndex = e.AlertIconIndex;
            SetCurrentItemImageIndex(e.AlertIconIndex);
            UpdateToolTipWithAlert(SelectedInstrumentData);
        }

        /// <summary>
        /// With nothing selected, only the stored alert state is reset and the icon and tooltip are
        /// left as they are.
        /// </summary>
        private void OnInstrumentAlertOver(object sender, EventArgs e)
        {
            _toolTipAlertText = string.Empty;
            _alertIconIndex = -1;
            if (SelectedInstrumentData != null)
            {
                SetCurrentItemImageIndex(ItemSelectorBehavior.GetCurrentItemImageIndex(SelectedInstrumentData));
                UpdateToolTipWithAlert(SelectedInstrumentData);
            }
        }

        /// <summary>
        /// A flash switches between the stored alert icon and the selected item's normal icon,
        /// depending on ShowAlertIcon.
        /// </summary>
        private void OnInstrumentFlash(object sender, InstrumentFlashArgs e)
        {
            int icon = e.ShowAlertIcon ? _alertIconIndex : ItemSelectorBehavior.GetCurrentItemImageIndex(GetSelectedItems()[0]);
            SetCurrentItemImageIndex(icon);
        }

        #endregion
        
        #region UI Event Handlers

        /// <summary>
        /// Only the height changes: text box plus description label plus 8 pixels, for example 20 +
        /// 15 + 8 = 43.
        /// </summary>
        void InstrumentSelectorSingleLoad(object sender, EventArgs e)
        {
            Size = new Size(Width, GetInputTextBoxHeight() + GetDescriptionLabelHeight() + 8);
        }

        /// <summary>
        /// The controller is told about every selection change, so its alerts follow the current
        /// instrument whether or not InstrumentSelected is raised.
        /// </summary>
        private void OnSelectionChanged(object sender, EventArgs e)
        {
            _instrumentStateController.SetSelectedInstrument(SelectedInstrumentData);
            UpdateInstrumentCategory();
            if (!_instrumentBeingSetByExternalCode)
            {
                InvokeInstrumentSelected();
            }
        }


        #endregion

        #region Private and protected methods

        /// <summary>
        /// The tooltip is the drag hint for the symbol, with the alert text on a second line while
        /// an alert is active. A null selection leaves the tooltip unchanged.
        /// </summary>
        private void UpdateToolTipWithAlert(InstrumentData selection)
        {
            if (selection != null)
            {
                var s = String.Format(ClientStation.Strings.TooltipDragStartIcon1, selection.Symbol);
                if (!string.IsNullOrEmpty(_toolTipAlertText))
                {
                    s = s + Environment.NewLine + _toolTipAlertText;
                }

                SetCurrentItemImageToolTip(s);
            }
        }

        private void InvokeInstrumentSelected()
        {
            // Copying the delegate keeps a handler removed on another thread from leaving a null
            // between the check and the call.
            var handler = InstrumentSelected;
            if (handler != null)
            {
                handler(this, new CancelEventArgs());
            }
        }

        /// <summary>
        /// Maps the current InstrumentTypes to a category and passes it to the behavior, so it
        /// stays in step with type changes and selection changes.
        /// </summary>
        private void UpdateInstrumentCategory()
        {
            ((IInstrumentSelectorSingleBehavior)ItemSelectorBehavior).ChangeInstrumentCategory(InstrumentData.GetInstrumentCategory(InstrumentTypes));
        }

        /// <summary>
        /// Builds the full list with empty search text. BuildSearch returns the number of favorite
        /// items and hands back the list through its out parameter.
        /// </summary>
        private void RefreshAvailableInstruments()
        {
            if (!_initialized) return;
            if (_isInInit)
            {
                _refreshAvailableInstrumentsSuspended = true;
                return;
            }
            _refreshAvailableInstrumentsSuspended = false;
            InstrumentDataList instruments;
            int favoriteCount = _instrumentHandler.BuildSearch(string.Empty, InstrumentTypes, true, DisplayMode, Filter, StrategyTypes, out instruments);
            SetFavoriteItemCount(favoriteCount);
            SetInstrumentDataList(instruments);
        }

        public bool IsTextFilterMatch(InstrumentData instrument, string matchString)
        {
            return _instrumentHandler.IsTextFilterMatch(instrument, matchString);
        }

        /// <summary>
        /// However many refreshes were requested during initialization, only one is run.
        /// </summary>
        private void DoSuspendedJob()
        {
            if (_refreshAvailableInstrumentsSuspended)
            {
                RefreshAvailableInstruments();
            }
        }

        #endregion

        #region BeginInit and EndInit

        public void BeginInit()
        {
            _isInInit = true;
        }

        /// <summary>
        /// _isInInit must be cleared first, or the replayed refresh would only be suspended again.
        /// </summary>
        public void EndInit()
        {
            _isInInit = false;
            DoSuspendedJob();
        }

        #endregion

        #region Implementation of IInstrumentSelector

        /// <summary>
        /// Maps the interface's Enabled onto the control's own Enabled property.
        /// </summary>
        bool IInstrumentSelector.Enabled { get { return Enabled; } set { Enabled = value; } }

        #endregion
    }
}
