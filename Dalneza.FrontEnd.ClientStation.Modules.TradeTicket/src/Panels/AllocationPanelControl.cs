/*
 * Hosts an allocation key selector and keeps it in step with an allocation view model created in
 * Initialize. View-model property changes and preview-state updates are copied onto the selector,
 * while the selector's events (key choice, auto, position build-up, preview click) are passed back
 * to the view model or turned into ModuleLaunchRequired requests for other modules. Initialize
 * must run before any handler or IsControlVisible, since all of them read _viewModel.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.ViewModels.Interfaces;
using Dalneza.FrontEnd.ClientStation.Types;
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Modules.Panels.Interfaces;
using Dalneza.Mits2.Communication;

namespace Dalneza.FrontEnd.ClientStation.Modules.Panels
{
    /// <summary>
    /// Allocation panel
    /// </summary>
    public partial class AllocationPanelControl : UserControl, IControlVisibility
    {
        /// <summary>
        /// Used only in Initialize, to decide whether the preview button is shown.
        /// </summary>
        private readonly IShell _shell = null;
        /// <summary>
        /// Null until Initialize runs; the Designer Dispose detaches its handlers, disposes it and
        /// clears it again.
        /// </summary>
        private IAllocationViewModel _viewModel;

        // preview
        private bool _allocationPreviewSell = false;
        /// <summary>
        /// Last preview flags pushed to the selector, so repeated updates with the same values do
        /// not rebuild the preview items.
        /// </summary>
        private bool _allocationPreviewBuy = false;


        #region Constructors

        /// <summary>
        /// Parameterless constructor. Uses the application shell
        /// </summary>
        public AllocationPanelControl() : this(ClientStation.Shell)
        {
        }

        /// <summary>
        /// Constructor that takes the shell
        /// </summary>
        /// <param name="shell">shell object</param>
        public AllocationPanelControl(IShell shell)
        {
            // Applies to both constructors, so a null ClientStation.Shell also throws here.
            if (shell == null) {
                throw new ArgumentNullException("shell");
            }

            _shell = shell;

            InitializeComponent();
        }

        #endregion

        #region Public methods

        public ToolTip ToolTipProvider { get; set; }

        public AllocationKeySelector AllocationKeySelector
        {
            get { return allocationKeySelector; }
        }
        
        /// <summary>
        /// Initializes the panel
        /// </summary>
        /// <param name="model">allocation model</param>
        /// <param name="factory">module viewmodel factory - used to instantiate the viewmodel for this control</param>
        public void Initialize(IAllocationModel model, IViewModelFactory factory)
        {
            if (model == null) {
                throw new ArgumentNullException("model");
            }

            if (factory == null) {
                throw new ArgumentNullException("factory");
            }

            _viewModel = factory.CreateAllocationViewModel(model);
            _viewModel.PropertyChanged += ViewModelPropertyChanged;
            _viewModel.AllocationPreviewStateUpdated += ViewModelAllocationPreviewStateUpdated;

            allocationKeySelector.PositionBuildUpCheckChanged += AllocationKeySelectorPositionBuildUpCheckChanged;
            allocationKeySelector.AutoCheckChanged += AllocationKeySelectorAutoCheckChanged;
            allocationKeySelector.AllocationKeySelectionChanged += AllocationKeySelectorAllocationKeySelectionChanged;
            allocationKeySelector.PreviewItemClicked += AllocationKeySelectorPreviewItemClicked;

            allocationKeySelector.Account = _viewModel.Account;
            allocationKeySelector.CheckboxPositionBuildupVisible = _viewModel.PositionBuildUpVisible;
            allocationKeySelector.ClientInformation = _viewModel.ClientInformation;
            // The preview button is shown only when the EnableTac feature is on; whether it is
            // enabled is set separately from the preview state.
            allocationKeySelector.PreviewButtonVisible = _shell.IsFeatureEnabled(ClientStationFeature.EnableTac);
            // Applies the view model's IsVisible right away instead of waiting for the first
            // "IsVisible" change.
            UpdateVisualState();
        }

        #endregion

        #region Event handlers
        void ViewModelAllocationPreviewStateUpdated(object sender, EventArgs e)
        {
            // Nothing changes in the selector unless at least one of the two flags differs from
            // the cached pair.
            if (_viewModel.AllocationPreviewSell == _allocationPreviewSell && _viewModel.AllocationPreviewBuy == _allocationPreviewBuy)
                return;

            _allocationPreviewSell = _viewModel.AllocationPreviewSell;
            _allocationPreviewBuy = _viewModel.AllocationPreviewBuy;

            // The button stays enabled while either side can be previewed, e.g. buy true and sell
            // false gives an enabled button with the single item Buy.
            allocationKeySelector.SetPreviewButtonEnableState(_allocationPreviewBuy || _allocationPreviewSell);
            // The list is rebuilt from scratch, Buy before Sell, and each item carries its
            // BuySellType as an int that AllocationKeySelectorPreviewItemClicked casts back.
            allocationKeySelector.ClearPreviewItems();

            if (_allocationPreviewBuy)
                allocationKeySelector.AddPreviewItem((int)BuySellType.Buy, ClientStation.Strings.AllocationKeySelectorPreviewItemBuy);

            if (_allocationPreviewSell)
                allocationKeySelector.AddPreviewItem((int)BuySellType.Sell, ClientStation.Strings.AllocationKeySelectorPreviewItemSell);
        }

        void ViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Property names not listed here are ignored.
            switch (e.PropertyName) {
                case "Account":
                    allocationKeySelector.Account = _viewModel.Account;
                    break;
                case "IsVisible":
                    UpdateVisualState();
                    break;
                case "PositionBuildUpEnabled":
                    allocationKeySelector.CheckboxPositionBuildupEnabled = _viewModel.SupportsPositionBuildUp;
                    allocationKeySelector.PositionBuildUpChecked = _viewModel.PositionBuildUp;
                    break;
                case "Allocation":
                    allocationKeySelector.Account = _viewModel.Account;
                    // Auto is forced off for accounts without allocation support, whatever
                    // AllocationKeyAuto holds.
                    if (!_viewModel.CurrentAccountSupportsAllocation) {
                        allocationKeySelector.AutoChecked = false;
                    }
                    else {
                        allocationKeySelector.AutoChecked = _viewModel.AllocationKeyAuto;
                    }
                    allocationKeySelector.PositionBuildUpChecked = _viewModel.PositionBuildUp;
                    allocationKeySelector.SelectedAllocationKey = _viewModel.AllocationKey;
                    allocationKeySelector.CheckboxPositionBuildupEnabled = _viewModel.SupportsPositionBuildUp;
                    break;
            }
        }

        void AllocationKeySelectorAllocationKeySelectionChanged(object sender, Controls.AllocationKeyChangedEventArgs e)
        {
            // The editor is launched with no parameters, and the selected key is still passed to
            // the view model afterwards.
            if (e.IsCreateItemSelected) {
                OnModuleLaunchRequired("TradeAllocation.AllocationKeyEditor.Display",
                    null,
                    LaunchState.Default);
            }

            _viewModel.SetAllocationKey(allocationKeySelector.SelectedAllocationKey);
        }

        void AllocationKeySelectorAutoCheckChanged(object sender, EventArgs e)
        {
            _viewModel.AllocationAutoCheckChanged(allocationKeySelector.AutoChecked);
        }
        #endregion

        /// <summary>
        /// Launches the preview window with preselected items
        /// </summary>
        void AllocationKeySelectorPreviewItemClicked(object sender, Controls.PreviewItemClieckedEventArgs e)
        {
            // Reverses the int value stored in AddPreviewItem, so Buy or Sell picks which side's
            // parameters are built.
            var allocationSide = (BuySellType)e.Value;
            var allocationModuleParameters = _viewModel.GetAllocationModuleParametersForCurrentTradeLogic(allocationSide);

            OnModuleLaunchRequired("TradeAllocation.Preview.Display",
                allocationModuleParameters,
                LaunchState.SelectionChanged);
        }

        /// <summary>
        /// Triggers execution of a command when position buildup checkbox is clicked
        /// </summary>
        void AllocationKeySelectorPositionBuildUpCheckChanged(object sender, EventArgs e)
        {
            _viewModel.SetPositionBuildUp(allocationKeySelector.PositionBuildUpChecked);
        }

        private void UpdateVisualState()
        {
            // Also raises SizeChanged even though the size is unchanged, so handlers of that event
            // see the new visibility.
            Visible = _viewModel.IsVisible;
            OnSizeChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Reads the view model directly, so it reflects the current value even before the
        /// "IsVisible" change has been handled.
        /// </summary>
        public bool IsControlVisible { get { return _viewModel.IsVisible; } }

        /// <summary>
        /// Fires event that launches specified module
        /// </summary>
        public event EventHandler<ModuleLaunchEventArgs> ModuleLaunchRequired;
        private void OnModuleLaunchRequired(string name, ModuleParameters parameters, LaunchState state)
        {
            // With no subscribers the launch request is dropped silently.
            if (ModuleLaunchRequired != null) {
                var args = new ModuleLaunchEventArgs(name, parameters, state);
                ModuleLaunchRequired(this, args);
            }
        }
    }

    /// <summary>
    /// Carries a mutable amount, set once by the constructor.
    /// </summary>
    public class SetAmountEventArgs : EventArgs
    {
        public SetAmountEventArgs(double amount)
        {
            Amount = amount;
        }

        public double Amount { get; set; }
    }
}
