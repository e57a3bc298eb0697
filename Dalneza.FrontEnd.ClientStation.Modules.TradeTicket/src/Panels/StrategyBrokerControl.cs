/*
 * Keeps a strategy group combo and a broker combo in step with a strategy/broker view model built
 * in Initialize. Changes in the view model refill or reselect the combos, and user selections are
 * sent back through SetStrategyGroup and SetBroker. The _updating flags are raised while code
 * itself sets SelectedItem, so the SelectedIndexChanged handlers do not echo that change back. An
 * info icon shows the current description as a tooltip and is hidden when there is none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.ViewModels.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.AlgorithmicOrderModels.Interfaces;
using Dalneza.FrontEnd.ClientStation.Controls;
using System.Drawing;

namespace Dalneza.FrontEnd.ClientStation.Modules.Panels
{
    public partial class StrategyBrokerControl : UserControl
    {
        private IStrategyBrokerViewModel _viewModel = null;
        /// <summary>
        /// True only while SelectedItem is assigned from code, so
        /// BrokerComboBox_SelectedIndexChanged ignores that change.
        /// </summary>
        private bool _updatingBroker;
        private bool _updatingStrategyGroup;

        #region Constructors

        public StrategyBrokerControl()
        {
            InitializeComponent();
        }

        #endregion

        #region Public methods
        public void Initialize(IAlgorithmicOrderModel model, IViewModelFactory factory, ValidationProvider validationProvider)
        {
            if (model == null) {
                throw new ArgumentNullException("model");
            }

            if (factory == null) {
                throw new ArgumentNullException("factory");
            }

            // The icon image is set before any description tooltip, but a missing image does not
            // stop initialization.
            InitInfoIcon();

            _viewModel = factory.CreateStrategyBrokerViewModel(model.StrategyBrokerModel);
            _viewModel.PropertyChanged += ViewModelPropertyChanged;

            // The strategy list is filled and selected before the broker list, because
            // SetBrokerEnabled depends on the view model's current StrategyGroup.
            PopulateStrategyGroupList();
            SetSelectedStrategyGroup();

            PopulateBrokerList();

            // A null validationProvider skips validation mapping without an error.
            SetupUiValidation(validationProvider);

            this.Visible = _viewModel.IsVisible;
        }

        private void InitInfoIcon()
        {
            if (ClientStation.Resources == null || ClientStation.Resources.Icons == null || ClientStation.Resources.Icons.Images == null) return;
            var index = ClientStation.Resources.GetIconIndex(StatusIcon.InfoGray);
            // An out-of-range index leaves imgInfo without an image instead of throwing.
            if (index < 0 || index >= ClientStation.Resources.Icons.Images.Count) return;
            var img = ClientStation.Resources.Icons.Images[index];

            if (img == null) return;

            imgInfo.Image = img;
        }

        #endregion

        #region Event handlers

        void ViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName) {
                case "Instrument":
                // A new instrument or group set can change the groups, the selected group and the
                // brokers, so all three are refreshed in that order.
                case "ValidStrategyGroups":
                    PopulateStrategyGroupList();
                    SetSelectedStrategyGroup();
                    PopulateBrokerList();
                    break;
                case "Account":
                    PopulateBrokerList();
                    break;
                case "StrategyGroup":
                    SetSelectedStrategyGroup();
                    PopulateBrokerList();
                    break;
                case "Broker":
                    SetSelectedBroker();
                    break;
                case "Strategy":
                    SetSelectedStrategyGroup();
                    break;
            }
        }

        void StrategyComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Selections made before Initialize, before the view model is initialized, or while
            // code is updating the combo are not passed on.
            if (_viewModel == null ||
                !_viewModel.Initialized ||
                _updatingStrategyGroup) {
                return;
            }

            // The 'as' cast yields null when there is no selection, and that null is passed to
            // SetStrategyGroup.
            _viewModel.SetStrategyGroup(cbStrategy.SelectedItem as IAlgorithmicOrderStrategyGroup);
        }

        void BrokerComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_viewModel == null ||
                !_viewModel.Initialized ||
                _updatingBroker) {
                return;
            }

            _viewModel.SetBroker(cbBroker.SelectedItem as IAlgorithmicOrderBroker);
        }

        #endregion

        #region Private methods

        private void SetSelectedStrategyGroup()
        {
            try {
                _updatingStrategyGroup = true;
                // The flag is reset in finally, so an exception in the setter cannot leave user
                // selections permanently ignored.
                cbStrategy.SelectedItem = _viewModel.StrategyGroup;
            }
            finally {
                _updatingStrategyGroup = false;
            }
            SetStrategyDescriptionToolTip();
        }

        private void SetStrategyDescriptionToolTip()
        {
            // An empty or null description hides the icon and clears its tooltip text.
            if (String.IsNullOrEmpty(_viewModel.Description)) {
                imgInfo.Visible = false;
                UIHelper.SetToolTip(toolTip, imgInfo, string.Empty);
            }
            else {
                imgInfo.Visible = true;
                UIHelper.SetToolTip(toolTip, imgInfo, _viewModel.Description);
            }
        }

        private void SetSelectedBroker()
        {
            // A null broker leaves the current combo selection unchanged.
            if (_viewModel.Broker == null) {
                return;
            }

            foreach (IAlgorithmicOrderBroker broker in cbBroker.Items) {
                // Matches by name ignoring case rather than by reference, so an equal-named broker
                // of another instance still selects; the first match wins, and no match leaves the
                // selection as it was.
                if (String.Compare(broker.Name, _viewModel.Broker.Name, StringComparison.OrdinalIgnoreCase) == 0) {
                    try {
                        _updatingBroker = true;
                        cbBroker.SelectedItem = broker;
                    }
                    finally {
                        _updatingBroker = false;
                    }
                    SetStrategyDescriptionToolTip();
                    break;
                }
            }
        }

        private void SetBrokerEnabled(bool newState)
        {
            // The broker combo is enabled only if a strategy group is selected and the list has
            // entries, e.g. a group with zero brokers gives a disabled combo.
            bool useState = _viewModel.StrategyGroup != null && newState;

            labelProvider.Enabled = useState;
            cbBroker.Enabled = useState;
        }

        private void PopulateStrategyGroupList()
        {
            cbStrategy.Items.Clear();

            if (_viewModel.StrategyGroups == null) {
                return;
            }

            // Without an exchange name the strategy list stays empty even when groups exist.
            if (string.IsNullOrEmpty(_viewModel.ExchangeName)) {
                return;
            }

            IList<IAlgorithmicOrderStrategyGroup> strategyGroups = _viewModel.StrategyGroups;
            cbStrategy.Items.AddRange(strategyGroups.ToArray());
            cbStrategy.DisplayMember = "Name";

            if (_viewModel != null &&
                _viewModel.Initialized && strategyGroups.Count > 0) {
                // A missing or stale group is replaced by the first combo item, which follows the
                // combo's sorted order rather than the list order, and the view model is asked to
                // adopt it instead of selecting it here.
                if (_viewModel.StrategyGroup == null || !strategyGroups.Contains(_viewModel.StrategyGroup)) {
                    var item = cbStrategy.Items[0] as IAlgorithmicOrderStrategyGroup;
                    if (item != null) {
                        _viewModel.SetStrategyGroup(item);
                    }
                }
                else {
                    try {
                        _updatingStrategyGroup = true;
                        cbStrategy.SelectedItem = _viewModel.StrategyGroup;
                    }
                    finally {
                        _updatingStrategyGroup = false;
                    }
                }
            }
        }

        private void PopulateBrokerList()
        {
            cbBroker.Items.Clear();

            // A null broker list leaves the combo empty, which disables it below.
            var brokers = _viewModel.Brokers;
            if (brokers != null) {
                cbBroker.Items.AddRange(brokers.ToArray());
                cbBroker.DisplayMember = "Name";
            }

            SetBrokerEnabled(cbBroker.Items.Count > 0);

            // Reselects the view model's broker in the new list, since Clear dropped the old
            // selection.
            SetSelectedBroker();
        }

        private void SetupUiValidation(ValidationProvider validationProvider)
        {
            if (validationProvider == null) {
                return;
            }

            // Validation errors reported under "Strategy" and "Broker" are shown next to the
            // respective combo.
            validationProvider.AddMapping("Strategy", cbStrategy, ErrorIconAlignment.MiddleRight, 2);
            validationProvider.AddMapping("Broker", cbBroker, ErrorIconAlignment.MiddleRight, 2);
        }

        #endregion
    }
}
