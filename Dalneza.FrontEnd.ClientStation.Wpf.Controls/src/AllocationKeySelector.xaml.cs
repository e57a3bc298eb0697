/*
 * Wraps an inner allocation-key selector element (allocationKeySelector, hosted through host) as a
 * WPF control with bindable dependency properties. Property-changed callbacks push bound values
 * into the inner selector, and the inner selector's events write its state (auto check, position
 * build-up check, selection) back into dependency properties, so values move both ways. Selection
 * sync is gated by _initialized: until the inner selector raises AllocationKeysReady, a bound
 * SelectedAllocationKey is only marked pending and the inner selector's selection events are
 * ignored. Once ready, the pending value is applied. Setting AllocationKeySelectorModel supplies
 * the client information and tooltip provider, and Dispose detaches the five event handlers and
 * disposes the host.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Wpf.Controls
{
	/// <summary>
	/// Interaction logic for AllocationKeySelector.xaml
	/// </summary>
	public partial class AllocationKeySelector : IDisposable
	{
		#region Instance Data Members
		/// <summary>
		/// Becomes true only in the AllocationKeysReady handler and is never cleared; it gates
		/// selection sync in both directions.
		/// </summary>
		private bool _initialized;
		/// <summary>
		/// Set when SelectedAllocationKey changes before the keys are ready, so the
		/// AllocationKeysReady handler knows to apply the bound value then.
		/// </summary>
		private bool _selectionPending;
		#endregion Instance Data Members
		/// <summary>
		/// Hides the position build-up checkbox and the preview arrow, then subscribes the same
		/// five events that Dispose removes, and hands the host to the inner selector.
		/// </summary>
		public AllocationKeySelector()
		{
			InitializeComponent();
			allocationKeySelector.CheckboxPositionBuildupVisible = false;
			allocationKeySelector.PreviewButtonShowArrow = false;
			allocationKeySelector.AllocationKeySelectionChanged += AllocationKeySelector_AllocationKeySelectionChanged;
			allocationKeySelector.AutoCheckChanged += AllocationKeySelector_AutoCheckChanged;
			allocationKeySelector.PositionBuildUpCheckChanged += AllocationKeySelector_PositionBuildUpCheckChanged;
			allocationKeySelector.PreviewItemClicked += AllocationKeySelector_PreviewItemClicked;
			allocationKeySelector.AllocationKeysReady += AllocationKeySelector_AllocationKeysReady;
			allocationKeySelector.WpfHost = host;
		}
		#region IDisposable Members
		/// <summary>
		/// Handlers are removed and the host disposed only on the first call; any later call just
		/// sets IsDisposed again.
		/// </summary>
		public void Dispose()
		{
			if (!IsDisposed)
			{
				allocationKeySelector.AllocationKeySelectionChanged -= AllocationKeySelector_AllocationKeySelectionChanged;
				allocationKeySelector.AutoCheckChanged -= AllocationKeySelector_AutoCheckChanged;
				allocationKeySelector.PositionBuildUpCheckChanged -= AllocationKeySelector_PositionBuildUpCheckChanged;
				allocationKeySelector.PreviewItemClicked -= AllocationKeySelector_PreviewItemClicked;
				allocationKeySelector.AllocationKeysReady -= AllocationKeySelector_AllocationKeysReady;
				host.Dispose();
			}
			IsDisposed = true;
		}

		public bool IsDisposed { get; private set; }
		#endregion IDisposable Members

		#region Dependency Properties
		/// <summary>
		/// Two-way by default; every change is forwarded to the inner selector through SetAccount.
		/// </summary>
		public static readonly DependencyProperty AccountProperty = DependencyProperty.Register("Account",
			typeof(Account),
			typeof(AllocationKeySelector),
			new FrameworkPropertyMetadata { PropertyChangedCallback = OnAccountChanged, BindsTwoWayByDefault = true });

		public Account Account
		{
			get => (Account)GetValue(AccountProperty);
			set => SetValue(AccountProperty, value);
		}

		/// <summary>
		/// Handles the property changed event for the Account property.
		/// </summary>
		/// <param name="d">Context object upon which this event occurs.</param>
		/// <param name="e">Event parameters pertaining to this event.</param>
		private static void OnAccountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var control = d as AllocationKeySelector;
			// A null new value passes this check and reaches SetAccount as null, clearing the
			// inner selector's account.
			if (control != null && e.NewValue != e.OldValue)
				control.SetAccount(e.NewValue as Account);
		}

		private void SetAccount(Account account)
		{
			allocationKeySelector.Account = account;
		}

		/// <summary>
		/// Has no change callback; it is read only when the inner selector reports that its create
		/// item was selected.
		/// </summary>
		public static readonly DependencyProperty AllocationKeyEditorCommandProperty = DependencyProperty.Register("AllocationKeyEditorCommand",
			typeof(ICommand),
			typeof(AllocationKeySelector),
			new PropertyMetadata(null));

		public ICommand AllocationKeyEditorCommand
		{
			get => (ICommand)GetValue(AllocationKeyEditorCommandProperty);
			set => SetValue(AllocationKeyEditorCommandProperty, value);
		}

		/// <summary>
		/// One-way by default; the callback initializes the inner selector only when a non-null
		/// model is set.
		/// </summary>
		public static readonly DependencyProperty AllocationKeySelectorModelProperty = DependencyProperty.Register("AllocationKeySelectorModel",
			typeof(IAllocationKeySelectorModel),
			typeof(AllocationKeySelector),
			new FrameworkPropertyMetadata { PropertyChangedCallback = OnAllocationKeySelectorModelChanged, BindsTwoWayByDefault = false });

		public IAllocationKeySelectorModel AllocationKeySelectorModel
		{
			get => (IAllocationKeySelectorModel)GetValue(AllocationKeySelectorModelProperty);
			set => SetValue(AllocationKeySelectorModelProperty, value);
		}

		/// <summary>
		/// Handles the property changed event for the Model property.
		/// </summary>
		/// <param name="d">Context object upon which this event occurs.</param>
		/// <param name="e">Event parameters pertaining to this event.</param>
		private static void OnAllocationKeySelectorModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var control = d as AllocationKeySelector;
			// Initialize reads the model's members directly, so it runs only for a non-null
			// model.
			if (control != null && e.NewValue != null && e.NewValue != e.OldValue)
				control.Initialize();
		}

		/// <summary>
		/// Copies the model's client information and tooltip provider to the inner selector, then
		/// pushes the current PreviewButtonVisibility again, so a visibility set before the model
		/// is still applied.
		/// </summary>
		private void Initialize()
		{
			allocationKeySelector.ClientInformation = AllocationKeySelectorModel.ClientInformation;
			allocationKeySelector.ToolTipProvider = AllocationKeySelectorModel.ToolTipProvider;
			SetPreviewButtonVisibility();
		}

		/// <summary>
		/// Only Visible counts as visible: Hidden and Collapsed both hide the inner auto checkbox.
		/// The default value does not run the callback, so the inner checkbox is untouched until a
		/// value is actually set.
		/// </summary>
		public static readonly DependencyProperty AutoButtonVisibilityProperty = DependencyProperty.Register("AutoButtonVisibility",
			typeof(Visibility),
			typeof(AllocationKeySelector),
			new FrameworkPropertyMetadata
			{
				BindsTwoWayByDefault = true,
				DefaultValue = Visibility.Visible,
				PropertyChangedCallback = OnAutoButtonVisibilityChanged
			});

		public Visibility AutoButtonVisibility
		{
			get => (Visibility)GetValue(AutoButtonVisibilityProperty);
			set => SetValue(AutoButtonVisibilityProperty, value);
		}

		private static void OnAutoButtonVisibilityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var control = d as AllocationKeySelector;
			if (control != null && e.NewValue != e.OldValue)
				control.SetAutoButtonVisibility();
		}

		private void SetAutoButtonVisibility()
		{
			allocationKeySelector.AutoCheckboxVisible = (AutoButtonVisibility == Visibility.Visible);
		}

		/// <summary>
		/// Has no change callback, so setting it from a binding does not reach the inner selector;
		/// it only mirrors the inner AutoChecked value when AutoCheckChanged fires.
		/// </summary>
		public static readonly DependencyProperty IsAutoCheckedProperty = DependencyProperty.Register("IsAutoChecked",
			typeof(bool),
			typeof(AllocationKeySelector),
			new PropertyMetadata(false));

		public bool IsAutoChecked
		{
			get => (bool)GetValue(IsAutoCheckedProperty);
			set => SetValue(IsAutoCheckedProperty, value);
		}

		/// <summary>
		/// Handle the AutoCheckChanged event
		/// </summary>
		/// <param name="sender">reference to the sender object</param>
		/// <param name="e">event args</param>
		private void AllocationKeySelector_AutoCheckChanged(object sender, EventArgs e)
		{
			IsAutoChecked = allocationKeySelector.AutoChecked;
		}

		/// <summary>
		/// Like IsAutoChecked, this only mirrors the inner PositionBuildUpChecked value on
		/// PositionBuildUpCheckChanged; writing it does not reach the inner selector.
		/// </summary>
		public static readonly DependencyProperty IsPositionBuildUpCheckedProperty = DependencyProperty.Register("IsPositionBuildUpChecked",
			typeof(bool),
			typeof(AllocationKeySelector),
			new PropertyMetadata(false));

		public bool IsPositionBuildUpChecked
		{
			get => (bool)GetValue(IsPositionBuildUpCheckedProperty);
			set => SetValue(IsPositionBuildUpCheckedProperty, value);
		}

		/// <summary>
		/// Handle the PositionBuildUpCheckChanged event
		/// </summary>
		/// <param name="sender">reference to the sender object</param>
		/// <param name="e">event args</param>
		private void AllocationKeySelector_PositionBuildUpCheckChanged(object sender, EventArgs e)
		{
			IsPositionBuildUpChecked = allocationKeySelector.PositionBuildUpChecked;
		}

		/// <summary>
		/// Uses the same Visible-only mapping as AutoButtonVisibility, and Initialize re-applies it
		/// when a model arrives.
		/// </summary>
		public static readonly DependencyProperty PreviewButtonVisibilityProperty = DependencyProperty.Register("PreviewButtonVisibility",
			typeof(Visibility),
			typeof(AllocationKeySelector),
			new FrameworkPropertyMetadata
			{
				BindsTwoWayByDefault = true,
				DefaultValue = Visibility.Visible,
				PropertyChangedCallback = OnPreviewButtonVisibilityChanged
			});

		public Visibility PreviewButtonVisibility
		{
			get => (Visibility)GetValue(PreviewButtonVisibilityProperty);
			set => SetValue(PreviewButtonVisibilityProperty, value);
		}

		private static void OnPreviewButtonVisibilityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var control = d as AllocationKeySelector;
			if (control != null && e.NewValue != e.OldValue)
				control.SetPreviewButtonVisibility();
		}

		private void SetPreviewButtonVisibility()
		{
			allocationKeySelector.PreviewButtonVisible = (PreviewButtonVisibility == Visibility.Visible);
		}

		/// <summary>
		/// The new value goes straight to the inner button. PreviewButtonCommand_CanExecuteChanged
		/// also sets the inner button's state but does not write this property, so the two can
		/// differ.
		/// </summary>
		public static readonly DependencyProperty PreviewButtonEnableStateProperty = DependencyProperty.Register("PreviewButtonEnableState",
			typeof(bool),
			typeof(AllocationKeySelector),
			new FrameworkPropertyMetadata
			{
				PropertyChangedCallback = OnPreviewButtonEnableStateChanged,
				BindsTwoWayByDefault = true
			});

		public bool PreviewButtonEnableState
		{
			get => (bool)GetValue(PreviewButtonEnableStateProperty);
			set => SetValue(PreviewButtonEnableStateProperty, value);
		}

		private static void OnPreviewButtonEnableStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var control = d as AllocationKeySelector;
			if (control != null && e.NewValue != e.OldValue)
				control.SetPreviewButtonEnableState((bool)e.NewValue);
		}

		private void SetPreviewButtonEnableState(bool enabled)
		{
			allocationKeySelector.SetPreviewButtonEnableState(enabled);
		}

		/// <summary>
		/// The callback runs on every change, including to or from null, so the CanExecuteChanged
		/// subscription always follows the current command.
		/// </summary>
		public static readonly DependencyProperty PreviewButtonCommandProperty = DependencyProperty.Register("PreviewButtonCommand",
			typeof(ICommand),
			typeof(AllocationKeySelector),
			new FrameworkPropertyMetadata { PropertyChangedCallback = OnPreviewButtonCommandChanged, BindsTwoWayByDefault = false });

		public ICommand PreviewButtonCommand
		{
			get => (ICommand)GetValue(PreviewButtonCommandProperty);
			set => SetValue(PreviewButtonCommandProperty, value);
		}

		private static void OnPreviewButtonCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var control = d as AllocationKeySelector;
			if (control != null)
				control.SubscribePreviewButtonCommand(e.OldValue as ICommand, e.NewValue as ICommand);
		}

		/// <summary>
		/// Detaching from the old command first means a replaced command can no longer enable or
		/// disable the inner preview button.
		/// </summary>
		private void SubscribePreviewButtonCommand(ICommand oldCommand, ICommand command)
		{
			if (oldCommand != null)
				oldCommand.CanExecuteChanged -= PreviewButtonCommand_CanExecuteChanged;
			if (command != null)
				command.CanExecuteChanged += PreviewButtonCommand_CanExecuteChanged;
		}

		/// <summary>
		/// All four conditions must hold. For example, with PreviewButtonVisibility set to
		/// Collapsed, the button is disabled even when CanExecute(null) returns true.
		/// </summary>
		private void PreviewButtonCommand_CanExecuteChanged(object sender, EventArgs e)
		{
			var enabled = (AllocationKeySelectorModel != null) && (PreviewButtonVisibility == Visibility.Visible) && (PreviewButtonCommand != null) && PreviewButtonCommand.CanExecute(null);
			allocationKeySelector.SetPreviewButtonEnableState(enabled);
		}

		/// <summary>
		/// The clicked item's value is cast to BuySellType and passed as the command parameter;
		/// with no command, the click does nothing.
		/// </summary>
		private void AllocationKeySelector_PreviewItemClicked(object sender, PreviewItemClieckedEventArgs e)
		{
			if (PreviewButtonCommand != null)
				PreviewButtonCommand.Execute((BuySellType)e.Value);
		}

		/// <summary>
		/// Two-way by default with a null default; writes are held back until the inner selector
		/// reports its keys are ready.
		/// </summary>
		public static readonly DependencyProperty SelectedAllocationKeyProperty = DependencyProperty.Register("SelectedAllocationKey",
			typeof(AllocationKeyInfo),
			typeof(AllocationKeySelector),
			new FrameworkPropertyMetadata
			{
				DefaultValue = null,
				BindsTwoWayByDefault = true,
				PropertyChangedCallback = OnAllocationKeySelectionChanged
			});

		public AllocationKeyInfo SelectedAllocationKey
		{
			get => (AllocationKeyInfo)GetValue(SelectedAllocationKeyProperty);
			set => SetValue(SelectedAllocationKeyProperty, value);
		}

		/// <summary>
		/// Handle a change of the SelectedAllocationKey dependency value.
		/// </summary>
		/// <param name="d">AllocationKeySelector control instance.</param>
		/// <param name="e">PropertyChanged event arguments.</param>
		private static void OnAllocationKeySelectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var control = d as AllocationKeySelector;
			if (control != null && e.NewValue != e.OldValue)
				control.SetSelectedAllocationKey(e.NewValue as AllocationKeyInfo);
		}

		/// <summary>
		/// Before the keys are ready, the value stays only in the dependency property;
		/// AllocationKeysReady applies it to the inner selector later.
		/// </summary>
		private void SetSelectedAllocationKey(AllocationKeyInfo allocationKey)
		{
			if (!_initialized)
			{
				_selectionPending = true;
				return;
			}
			allocationKeySelector.SelectedAllocationKey = allocationKey;
		}

		/// <summary>
		/// Handle the AllocationKeySelectionChanged event
		/// </summary>
		/// <param name="sender">reference to the sender object</param>
		/// <param name="e">event args</param>
		private void AllocationKeySelector_AllocationKeySelectionChanged(object sender, AllocationKeyChangedEventArgs e)
		{
			// Without this guard, selection events raised while the inner selector loads would
			// overwrite the bound SelectedAllocationKey.
			if (!_initialized)
				return;
			// The editor command runs with a null parameter before the inner selection is copied
			// back. That write re-enters OnAllocationKeySelectionChanged, which hands the value to
			// the inner selector again only if it differs.
			if (e.IsCreateItemSelected && AllocationKeyEditorCommand != null)
				AllocationKeyEditorCommand.Execute(null);
			SelectedAllocationKey = allocationKeySelector.SelectedAllocationKey;
		}

		/// <summary>
		/// Handle the AllocationKeysReady event
		/// </summary>
		/// <param name="sender">reference to the sender object</param>
		/// <param name="e">event args</param>
		private void AllocationKeySelector_AllocationKeysReady(object sender, EventArgs e)
		{
			// The flag is set before the pending value is applied, so a selection event the inner
			// selector raises in response is copied back instead of ignored.
			_initialized = true;
			if (_selectionPending)
				allocationKeySelector.SelectedAllocationKey = SelectedAllocationKey;
		}
		#endregion Dependency Properties
	}
}
