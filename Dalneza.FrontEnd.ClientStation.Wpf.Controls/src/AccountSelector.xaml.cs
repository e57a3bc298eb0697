/*
 * Wraps a hosted account selector (clientAccountSelector, placed in the XAML host) behind WPF
 * dependency properties, so a view can bind the account id, model and label width and read back
 * the selected account and the non-group accounts. Setting AccountSelectorModel initializes the
 * hosted selector from the model; any SelectedAccountId bound before that is held in
 * _pendingAccountId and replayed afterwards. When the hosted selector raises AccountSelected, the
 * handler writes SelectedAccount, SelectedAccountId and AllocatedAccounts, and the id can flow out
 * through its two-way binding. Sizing runs once when the hosted selector asks for it and again on
 * each LabelWidth change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Forms.Integration;

using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;


namespace Dalneza.FrontEnd.ClientStation.Wpf.Controls
{
    /// <summary>
    /// Interaction logic for AccountSelector.xaml
    /// </summary>
    public partial class AccountSelector : UserControl, IDisposable
    {

        #region De-/Constructors

        public AccountSelector()
        {
            InitializeComponent();

            clientAccountSelector.WpfHost = host;
        }

        public void Dispose()
        {
            // Handlers are removed and the host is disposed only on the first call; later calls
            // just set the flag again.
            if (IsDisposed == false)
            {
                clientAccountSelector.ManualSizingRequired -= ClientAccountSelector_ManualSizingRequired;
                clientAccountSelector.AccountSelected -= ClientAccountSelector_AccountSelected;
                host.Dispose();
            }

            IsDisposed = true;
        }

        #endregion


        #region Public Properties

        public bool IsDisposed
        {
            get; private set;
        }

        #endregion


        #region SelectedAccountId Property

        /// <summary>
        /// Two-way by default, so a binding both pushes ids into the hosted selector and receives
        /// the id the user picks in ClientAccountSelector_AccountSelected.
        /// </summary>
        public static readonly DependencyProperty SelectedAccountIdProperty =
            DependencyProperty.Register(
                nameof(SelectedAccountId),
                typeof(string),
                typeof(AccountSelector),
                new FrameworkPropertyMetadata(OnAccountIdChanged) { BindsTwoWayByDefault = true });

        public string SelectedAccountId
        {
            get { return (string)GetValue(SelectedAccountIdProperty); }
            set { SetValue(SelectedAccountIdProperty, value); }
        }

        private static void OnAccountIdChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            if (dependencyObject is AccountSelector acs && e.NewValue != e.OldValue)
            {
                // string.Concat turns a null new value into "" (null gives "", "A1" stays "A1"),
                // so SetSelectedAccountId always gets a non-null string from here.
                acs.SetSelectedAccountId(string.Concat(e.NewValue));
            }
        }

        /// <summary>
        /// The hosted selector takes the id only once a model is set and the selector is
        /// initialized; before that the id is parked as a non-null string for Initialize to replay.
        /// Initialize replays it only when non-empty, so a parked "" selects nothing.
        /// </summary>
        private void SetSelectedAccountId(string accountId)
        {
            if (AccountSelectorModel != null && clientAccountSelector.IsInitialized)
            {
                _pendingAccountId = null;
                clientAccountSelector.SetSelectedAccountId(accountId, allowNoAccount: false);
            }
            else
            {
                _pendingAccountId = accountId ?? "";
            }
        }

        private string _pendingAccountId;

        #endregion


        #region AccountSelectorModel Property

        /// <summary>
        /// Each new model value runs Initialize. The hosted selector loads accounts and subscribes
        /// only the first time; a later model only resets its selection to the default id "".
        /// </summary>
        public static readonly DependencyProperty AccountSelectorModelProperty =
            DependencyProperty.Register(
                nameof(AccountSelectorModel),
                typeof(IAccountSelectorModel),
                typeof(AccountSelector),
                new FrameworkPropertyMetadata(OnAccountSelectorModelChanged) { BindsTwoWayByDefault = false });

        public IAccountSelectorModel AccountSelectorModel
        {
            get { return (IAccountSelectorModel)GetValue(AccountSelectorModelProperty); }
            set { SetValue(AccountSelectorModelProperty, value); }
        }

        private static void OnAccountSelectorModelChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            if (dependencyObject is AccountSelector acs && e.NewValue != e.OldValue)
            {
                acs.Initialize();
            }
        }

        #endregion


        #region InstrumentTypes Property

        public static readonly DependencyProperty InstrumentTypesProperty =
            DependencyProperty.Register(
                nameof(InstrumentTypes),
                typeof(InstrumentTypes),
                typeof(AccountSelector),
                new FrameworkPropertyMetadata(OnInstrumentTypesChanged) { BindsTwoWayByDefault = false });

        public InstrumentTypes InstrumentTypes
        {
            get { return (InstrumentTypes)GetValue(InstrumentTypesProperty); }
            set { SetValue(InstrumentTypesProperty, value); }
        }

        private static void OnInstrumentTypesChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            if (dependencyObject is AccountSelector acs && e.NewValue != e.OldValue)
            {
            }
        }
        #endregion


        #region LabelWidth Property

        /// <summary>
        /// In device-independent units; each change reruns AdjustSize, which recomputes both pixel
        /// widths and the height.
        /// </summary>
        public static readonly DependencyProperty LabelWidthProperty =
            DependencyProperty.Register(
                nameof(LabelWidth),
                typeof(double),
                typeof(AccountSelector),
                new FrameworkPropertyMetadata(OnLabelWidthChanged) { BindsTwoWayByDefault = true });

        public double LabelWidth
        {
            get { return (double)GetValue(LabelWidthProperty); }
            set { SetValue(LabelWidthProperty, value); }
        }

        private static void OnLabelWidthChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            if (dependencyObject is AccountSelector acs && e.NewValue != e.OldValue)
            {
                acs.AdjustSize();
            }
        }
        #endregion


        #region SelectedAccount Property

        /// <summary>
        /// Written by ClientAccountSelector_AccountSelected from the hosted selector's state; it
        /// has no change callback, so setting it from outside does not change the selection.
        /// </summary>
        public static readonly DependencyProperty SelectedAccountProperty = DependencyProperty.Register(
                nameof(SelectedAccount),
                typeof(Account),
                typeof(AccountSelector));

        public Account SelectedAccount
        {
            get { return (Account)GetValue(SelectedAccountProperty); }
            set { SetValue(SelectedAccountProperty, value); }
        }

        #endregion


        #region AllocatedAccount Property

        /// <summary>
        /// Set in Initialize and again after each selection, always filtered to accounts whose
        /// IsGroup is false.
        /// </summary>
        public static readonly DependencyProperty AllocatedAccountsProperty = DependencyProperty.Register(
                nameof(AllocatedAccounts),
                typeof(List<Account>),
                typeof(AccountSelector));

        public List<Account> AllocatedAccounts
        {
            get { return (List<Account>)GetValue(AllocatedAccountsProperty); }
            set { SetValue(AllocatedAccountsProperty, value); }
        }

        #endregion


        #region Private Methods

        private void Initialize()
        {
            if (AccountSelectorModel != null)
            {
              // The default account and client ids are fixed at "" and -1. A bound id is applied
              // afterwards through the pending replay below.
              Initialize(AccountSelectorModel.ClientInformation, AccountSelectorModel.SupportedInstrumentTypes, AccountSelectorModel.ToolTipProvider, "", -1);

              // Replays an id that was bound before the model was set; SetSelectedAccountId clears
              // the pending value once the hosted selector takes it.
              if (string.IsNullOrEmpty(_pendingAccountId) == false)
                {
                    SetSelectedAccountId(_pendingAccountId);
                }
            }
        }

        /// <summary>
        /// On the first call, the handlers are attached before the hosted Initialize, so any
        /// AccountSelected or ManualSizingRequired raised during initialization already reaches
        /// this control. After that, group, trial group and individually margined group selection
        /// are switched off and both tooltip providers are set. Later calls only reset the
        /// selection to defaultAccountId.
        /// </summary>
        private void Initialize(IClientInformation clientInformation, InstrumentTypes instrumentTypes, System.Windows.Forms.ToolTip tooltipProvider, string defaultAccountId, int defaultClientId)
        {
            if (clientAccountSelector.IsInitialized == false)
            {
                clientAccountSelector.ManualSizingRequired += ClientAccountSelector_ManualSizingRequired;
                clientAccountSelector.AccountSelected += ClientAccountSelector_AccountSelected;
                clientAccountSelector.Initialize(clientInformation, instrumentTypes, defaultAccountId, defaultClientId, -3);
                // filtering out group accounts for allocation
                AllocatedAccounts = clientAccountSelector.Accounts.Where(acc => !acc.IsGroup).ToList();

                clientAccountSelector.EnableGroupSelection = false;
                clientAccountSelector.EnableTrialGroupSelection = false;
                clientAccountSelector.EnableIndividuallyMarginedGroupSelection = false;
                clientAccountSelector.ClientSelectorToolTipProvider = tooltipProvider;
                clientAccountSelector.AccountSelectorToolTipProvider = tooltipProvider;
            }
            else
            {
                clientAccountSelector.SetSelectedAccountId(defaultAccountId, false);
            }
        }

        private void ClientAccountSelector_AccountSelected(object sender, EventArgs e)
        {
            // Falls back to Account.None when the hosted selector has no selection, so
            // SelectedAccount is never null and the AccountId read on the next line cannot throw.
            // Setting SelectedAccountId then runs OnAccountIdChanged, which passes the id back to
            // the hosted selector if it differs.
            SelectedAccount = clientAccountSelector?.SelectedAccount ?? Account.None;
            SelectedAccountId = SelectedAccount.AccountId;
            AllocatedAccounts = clientAccountSelector?.Accounts.Where(acc => !acc.IsGroup).ToList();
        }

        private void ClientAccountSelector_ManualSizingRequired(object sender, EventArgs e)
        {
            // The handler unsubscribes itself first, so a sizing request from the hosted selector
            // is served only once. Later resizing comes only from LabelWidth changes.
            clientAccountSelector.ManualSizingRequired -= ClientAccountSelector_ManualSizingRequired;
            AdjustSize();
        }

        /// <summary>
        /// Converts WPF units to pixels with the 96-DPI scale factor. For example, LabelWidth 80,
        /// Width 300 and factor 1.25 give a label width of 100 px and a selector width of
        /// (300-80)*1.25 = 275 px. The widths are applied even when no model is set.
        /// </summary>
        private void AdjustSize()
        {
            float zoomFactor = Dalneza.FrontEnd.ClientStation.UIHelper.Get96DpiScaleFactor(clientAccountSelector).Width;
            clientAccountSelector.SetLabelWidth((int)(LabelWidth * zoomFactor));
            clientAccountSelector.SetSelectorWidth((int)((Width - LabelWidth) * zoomFactor));

            var clientInformation = AccountSelectorModel?.ClientInformation;
            if (clientInformation == null)
            {
                return;
            }

            // Converts the hosted selector's pixel height back to WPF units, rounding up (25 px at
            // factor 1.25 gives 20). The factor > 0 guard avoids dividing by zero and then uses
            // the raw height.
            double controlHeightInPixels = zoomFactor > 0 ? Math.Ceiling(clientAccountSelector.Height / zoomFactor) : clientAccountSelector.Height;

            // With more than one client, Height grows by one selector row. With at most one
            // account and one client and no shared account, it shrinks by one row, clamped at 0.
            if (clientInformation.Clients?.Count > 1)
            {
                // Client Selector is visible
                Height += controlHeightInPixels;
            }
            else if (clientInformation.Accounts != null && clientInformation.Clients != null && clientInformation.Accounts.Count <= 1 && clientInformation.Clients.Count <= 1)
            {
                // Both selectors are not visible
                bool hasSharedAccounts = clientInformation.Accounts.Any(account => account.IsSharedAccount);
                if (!hasSharedAccounts)
                {
                    Height = Math.Max(0, Height - controlHeightInPixels);
                }
            }

            // The control collapses once its height reaches 0, for example after shrinking a
            // 20-unit height by one 20-unit row.
            Visibility = Height > 0 ? Visibility.Visible : Visibility.Collapsed;
        }


        #endregion
    }

    /// <summary>
    /// Holds the client information and instrument types that AccountSelector.Initialize reads. A
    /// null clientInformation is rejected at construction, and the tooltip provider is handed to
    /// the LegacyControlModel base.
    /// </summary>
    public class AccountSelectorModel : LegacyControlModel, IAccountSelectorModel
    {
        public AccountSelectorModel(IClientInformation clientInformation, InstrumentTypes instrumentTypes, System.Windows.Forms.ToolTip tooltipProvider = null) : base(tooltipProvider)
        {
            ClientInformation = clientInformation ?? throw new ArgumentNullException(nameof(clientInformation));
            SupportedInstrumentTypes = instrumentTypes;
        }

        public InstrumentTypes SupportedInstrumentTypes { get; private set; }
        public IClientInformation ClientInformation { get; private set; }
    }
}
