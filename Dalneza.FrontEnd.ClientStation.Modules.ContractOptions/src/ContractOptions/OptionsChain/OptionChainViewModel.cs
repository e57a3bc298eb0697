/*
 * Drives an option chain screen. It takes a list of option roots, checks them against the chosen
 * account, and asks the option cache to expand each root into its options. From the result it
 * builds two grids: one for underlyings, and one for expiries grouped by contract size and sorted
 * by strike. Two price managers stream prices into those lists, and the first usable underlying
 * price opens and highlights the matching expiry groups around the at-the-money strike. Expansion
 * results are moved onto the connection's synchronizing thread before the model is touched, and a
 * counter of outstanding roots decides when to report empty results.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.Base;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.ObjectModel;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.Properties;
using Dalneza.FrontEnd.ClientStation.PriceManager;
using Dalneza.FrontEnd.Utils;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.ContractOptions.OptionsChain
{
	public class OptionChainViewModel : NotifyPropertyChangedBase, IDisposable, IValidator
	{
		#region Signal View Caption Binding
		public const string StrikesProperty = "Strikes";
		public const string OptionRootListProperty = "OptionRootList";
		public const string AccountProperty = "Account";
		public const string IsEnabledProperty = "IsEnabled";
		public const string TradingStateProperty = "TradingState";
		#endregion

		/// <summary>
		/// ValidateList uses this to add account checks to the same result as its own
		/// instrument-type check.
		/// </summary>
		private ContractOptionTradeValidator _tradeValidator = new ContractOptionTradeValidator();

		/// <summary>
		/// createSuspended is passed to both price managers and kept in _suspended, so
		/// UpdateAccountForModelItems does not resume managers that were created paused.
		/// </summary>
		public OptionChainViewModel(IOptionCache optionCache, IClientInformation clientInformation, IServiceProviderExt serviceProvider, bool createSuspended)
		{
			_optionCache = optionCache;
			_optionCache.RootExpansionError += OptionCache_RootExpansionError;
			_clientInformation = clientInformation;
			// Used by ExpandOptionRoot to marshal option cache callbacks onto the thread that owns
			// the grids.
			_synchronizeInvoke = serviceProvider.GetService<IConnection>().SynchronizingObject;
			_suspended = createSuspended;
			_expiryModelItems = new OptionChainExpirySubscriptionList();

			// _strikes already holds its initializer value of 20 (s_strikeDropDown[1]) here,
			// because field initializers run before the constructor body.
			_expiryGridViewModel = new OptionChainExpiryGridViewModel(new OptionChainExpiryModelItemAccessor()) { WindowSize = _strikes };
			// Rows are grouped by expiry contract size and sorted by ascending strike within each
			// group; ExpandGroupForUnderlying and GetExpiryForGroup cast top-level items to groups
			// and rely on this grouping.
			_expiryGridViewModel.ApplyGroups(new GridGroupDescriptions { new GridGroupDescription(OptionChainExpiryGridColumn.ExpiryContractSize.ToString(), System.Windows.Forms.SortOrder.Ascending) });
			_expiryGridViewModel.ApplySorts(new GridSortDescriptions { new GridSortDescription(OptionChainExpiryGridColumn.Strike.ToString(), System.Windows.Forms.SortOrder.Ascending) });

			_underlyingModelItems = new PriceSubscriptionList<OptionChainUnderlyingModelItem>(s_underlyingDataFieldSubscriptions);
			_underlyingGridViewModel = new ObjectViewModel<OptionChainUnderlyingModelItem>(new OptionChainUnderlyingModelItemAccessor());
			_underlyingModelItemsDictionary = new Dictionary<string, OptionChainUnderlyingModelItem>();

			_underlyingPriceManager = new PriceManager<OptionChainUnderlyingModelItem>(_underlyingModelItems, serviceProvider, false, createSuspended);
			// Both PriceChanged handlers forward streamed updates to the matching grid so only the
			// changed rows refresh.
			_underlyingModelItems.PriceChanged += UnderlyingModelItems_PriceChanged;

			_expiryPriceManager = new PriceManager<OptionChainExpirySideModelItem>(_expiryModelItems, serviceProvider, true, createSuspended);
			_expiryModelItems.PriceChanged += ExpiryModelItems_PriceChanged;

			_expiryGridViewModel.SelectionChanged += ExpiryGridViewModel_SelectionChanged;
			_underlyingGridViewModel.SelectionChanged += UnderlyingGridViewModel_SelectionChanged;
			// The ValidationResult setter also maps null to Empty, so the property never returns
			// null.
			_validationResult = Dalneza.FrontEnd.ClientStation.ValidationResult.Empty;
		}

		public event EventHandler<UserMessageEventArgs> DisplayUserMessage;
		protected void RaiseDisplayUserMessage(UserMessageEventArgs args)
		{
			DisplayUserMessage.SafeInvoke(this, args);
		}

		#region Public properties

		public List<int> StrikeDropDown
		{
			get { return s_strikeDropDown; }
		}

		public List<InstrumentData> SelectedUnderlyingInstruments
		{
			get
			{
				// Each row's wrapped object is cast to OptionChainUnderlyingModelItem, because the
				// underlying grid is only ever bound to lists of that type.
				return UnderlyingGridViewModel.SelectedRowItems
					.Select(rowItem => (OptionChainUnderlyingModelItem)rowItem.WrappedObject)
					.Select(item => item.InstrumentData)
					.ToList();
			}
		}

		public IEnumerable<OptionChainExpiryModelItem> VisibleExpiryItems
		{
			set
			{
				// The incoming sequence is copied into a new list, so later changes to the
				// caller's collection are not seen.
				_expiryModelItems.ExpiryModeItemsInView = new List<OptionChainExpiryModelItem>(value);
			}
		}

		private bool _isEnabled = true;
		public bool IsEnabled
		{
			get { return _isEnabled; }
			private set { SetField(ref _isEnabled, value, IsEnabledProperty); }
		}

		private TradingState _tradingState;
		public TradingState TradingState
		{
			get { return _tradingState; }
			set { SetField(ref _tradingState, value, TradingStateProperty); }
		}

		private int _strikes = s_strikeDropDown[1];
		public int Strikes
		{
			get { return _strikes; }
			set
			{
				// A new window size re-centres the expiry grid on the at-the-money strike.
				SetField(ref _strikes, value, StrikesProperty, () =>
				{
					_expiryGridViewModel.WindowSize = value;
					ResetAtTheMoney();
				});
			}
		}

		private InstrumentDataList _optionRootList;
		public InstrumentDataList OptionRootList
		{
			get { return _optionRootList; }
			set
			{
				// The user message is cleared and validation runs first. On error the grids are
				// emptied instead of expanded; the empty callback means no account work follows
				// expansion.
				SetField(ref _optionRootList, value, OptionRootListProperty, () =>
				{
					RaiseDisplayUserMessage(UserMessageEventArgs.NoMessage);
					ValidateList();
					if (ValidationResult.Status != ValidationStatus.Error)
						ExpandOptionRootList(() => { });
					else
						ClearUnderlyingAndExpiryGrids();
				});
			}
		}

		private Account _account;
		public Account Account
		{
			get { return _account; }
			set
			{
				// Validity is compared before and after validation. Going from error to valid
				// re-expands the roots and sets account ids once each root's options arrive. Going
				// from valid to error clears the grids and then updates ids. No change only
				// updates ids on the existing items. Example: a valid account replaced by one that
				// rejects an instrument type gives true then false, so the grids are cleared.
				SetField(ref _account, value, AccountProperty, () =>
				{
					RaiseDisplayUserMessage(UserMessageEventArgs.NoMessage);
					var previousValidationStatus = ValidationResult.Status != ValidationStatus.Error;
					ValidateList();
					var thisValidationStatus = ValidationResult.Status != ValidationStatus.Error;

					if (previousValidationStatus != thisValidationStatus)
					{
						if (thisValidationStatus)
							ExpandOptionRootList(UpdateAccountForModelItems);
						else
						{
							ClearUnderlyingAndExpiryGrids();
							UpdateAccountForModelItems();
						}
					}
					else
						UpdateAccountForModelItems();
				});
			}
		}

		public IClientInformation ClientInformation
		{
			get { return _clientInformation; }
		}

		public InstrumentData SelectedOptionRoot { get; set; }

		public List<Account> AllocatedAccounts { get; set; }

		public OptionChainExpiryGridViewModel ExpiryGridViewModel
		{
			get { return _expiryGridViewModel; }
		}

		public ObjectViewModel<OptionChainUnderlyingModelItem> UnderlyingGridViewModel
		{
			get { return _underlyingGridViewModel; }
		}

		#endregion

		#region Event handlers

		/// <summary>
		/// At-the-money flags on every expiry item are cleared before both price managers pause.
		/// </summary>
		public void Suspend()
		{
			_suspended = true;
			foreach (var expiryModelItem in _expiryModelItems)
				expiryModelItem.AtTheMoney = false;
			_expiryPriceManager.Suspend();
			_underlyingPriceManager.Suspend();
		}

		public void Resume()
		{
			_suspended = false;
			_underlyingPriceManager.Resume();
			_expiryPriceManager.Resume();
		}

		/// <summary>
		/// The scroll indicator is switched off during the programmatic scroll and switched back on
		/// afterwards.
		/// </summary>
		public void ResetAtTheMoney()
		{
			ExpiryGridViewModel.ScrollIndicatorEnabled = false;
			ExpiryGridViewModel.ScrollToAtTheMoney();
			ExpiryGridViewModel.ScrollIndicatorEnabled = true;
		}

		// Sets the account Id for each underlying model item
		private void UpdateAccountForModelItems()
		{
			// With no underlyings there are no items to update, so the expiry at-the-money flags
			// are also left untouched.
			if (!_underlyingModelItems.Any())
				return;

			// When running, both managers are paused while account ids change and resumed
			// afterwards; when already suspended they stay paused.
			if (!_suspended)
			{
				_expiryPriceManager.Suspend();
				_underlyingPriceManager.Suspend();
			}

			foreach (var underlyingModelItem in _underlyingModelItems)
				underlyingModelItem.AccountID = Account.AccountId;

			foreach (var expiryModelItem in _expiryModelItems)
				expiryModelItem.AtTheMoney = false;

			if (!_suspended)
			{
				_expiryPriceManager.Resume();
				_underlyingPriceManager.Resume();
			}
		}

		/// <summary>
		/// The row is refreshed for every update. A NaN last price stops there. The first usable
		/// price opens that underlying's groups, marks the item so this happens only once,
		/// highlights at-the-money strikes and scrolls to them. Later prices only re-highlight.
		/// </summary>
		private void UnderlyingModelItems_PriceChanged(object sender, ItemUpdatedEventArgs<OptionChainUnderlyingModelItem> e)
		{
			_underlyingGridViewModel.ItemPropertyChanged(e.UpdatedItem);

			var item = e.UpdatedItem;
			if (double.IsNaN(item.LastValue))
				return;

			if (item.GroupHasBeenExpanded == false)
			{
				ExpandGroupForUnderlying(item.Key);
				item.GroupHasBeenExpanded = true;
				_expiryGridViewModel.HighlightATMStrikes(item);
				_expiryGridViewModel.ScrollGroupToAtTheMoney(item);

			}
			else
			{
				_expiryGridViewModel.HighlightATMStrikes(item);
			}
		}

		private void OptionCache_RootExpansionError(object sender, OptionRootExpansionErrorEventArgs e)
		{
			try
			{
				// Single throws when zero or several roots match the id, and OptionRootList being
				// null also throws; every such exception is caught and only logged, and the
				// counter is left unchanged.
				var root = OptionRootList.Single(option => option.OptionRootId == e.OptionRootId);
				if (root != null && root.IsValid)
				{
					// A failed valid root will not deliver options, so it is removed from the
					// outstanding count before the error is shown.
					_optionListCount--;
					RaiseDisplayUserMessage(new UserMessageEventArgs(Strings.RootExpansionFailure, StatusIcon.Error));
				}
			}
			catch
			{
				ClientStation.Log.Warn(string.Format("OptionRootList has  more than  one option root that has optionRootId = {0}", e.OptionRootId));
			}
		}
		
		#endregion

		#region Helper methods
		/// <summary>
		/// Opens every top-level group whose first row belongs to the given underlying key.
		/// </summary>
		private void ExpandGroupForUnderlying(string underlyingKey)
		{
			var groupsRows = _expiryGridViewModel.TopLevelItems
				.Cast<IGridGroupItem>()
				.Where(group => GetUnderlyingForGroup(group).Key == underlyingKey)
				.ToList();

			foreach (var groupsRow in groupsRows)
				groupsRow.Collapsed = false;
		}

		public static OptionChainUnderlyingModelItem GetUnderlyingForGroup(IGridGroupItem @group)
		{
			var expiry = GetExpiryForGroup(@group);
			return expiry.UnderlyingModel;
		}

		/// <summary>
		/// Takes the first row of the group, so First throws if the group has no row children.
		/// </summary>
		public static OptionChainExpiryModelItem GetExpiryForGroup(IGridGroupItem @group)
		{
			return @group
				.ChildItems
				.OfType<IGridRowItem>()
				.Select(row => (OptionChainExpiryModelItem)row.WrappedObject)
				.First();
		}

		private void ExpiryGridViewModel_SelectionChanged(object sender, EventArgs e)
		{
			// The flag stops UnderlyingGridViewModel_SelectionChanged from clearing the expiry
			// selection while the underlying grid is updated to match it.
			_expirySelectionChanging = true;
			var selectedExpiry = _expiryGridViewModel.SelectedModelObjects
				.Cast<OptionChainExpiryModelItem>()
				.FirstOrDefault();
			if (selectedExpiry != null)
			{
				var underlyingModelItem = selectedExpiry.UnderlyingModel;
				// Single throws if the selected expiry's underlying has no row, or more than one
				// row, in the underlying grid.
				var underlyingRow = _underlyingGridViewModel.DisplayList
					.Cast<IGridRowItem>()
					.Single(row => row.WrappedObject == underlyingModelItem);

				foreach (var gridRowItem in _underlyingGridViewModel.DisplayList.Cast<IGridRowItem>())
					gridRowItem.IsSelected = (gridRowItem == underlyingRow);
			}
			_expirySelectionChanging = false;
		}

		/// <summary>
		/// A selection made directly in the underlying grid deselects every expiry row; changes
		/// caused by the expiry handler are ignored.
		/// </summary>
		private void UnderlyingGridViewModel_SelectionChanged(object sender, EventArgs e)
		{
			if (_expirySelectionChanging)
				return;

			var expiryGridRowItems = _expiryGridViewModel.DisplayList.OfType<IGridRowItem>().ToList();
			foreach (var expiryGridRow in expiryGridRowItems)
				expiryGridRow.IsSelected = false;
		}

		private void ExpiryModelItems_PriceChanged(object sender, ItemUpdatedEventArgs<OptionChainExpirySideModelItem> e)
		{
			// Only the call-side or put-side property names of the parent row are refreshed,
			// depending on which side's price changed.
			_expiryGridViewModel.ItemPropertiesChanged(
				e.UpdatedItem.Parent,
				e.UpdatedItem.PutCallType == PutCallType.Call
					? OptionChainExpirySubscriptionList.CallPropertyNames
					: OptionChainExpirySubscriptionList.PutPropertyNames);
		}

		/// <summary>
		/// With no root list the grids are emptied and the callback runs once. Otherwise ClearModel
		/// resets the counter to zero and the view is disabled. Each root adds one to the counter
		/// before its expansion starts, and its callback runs after its own options arrive.
		/// Example: three roots give a count of 3, and each completion lowers it until the
		/// empty-result checks run at 0.
		/// </summary>
		private void ExpandOptionRootList(Action callback)
		{
			if (OptionRootList == null)
			{
				ClearUnderlyingAndExpiryGrids();
				callback();
				return;
			}

			ClearModel();
			IsEnabled = false;

			foreach (var root in OptionRootList)
			{
				_optionListCount++;
				ExpandOptionRoot(root, callback);
			}
		}

		private void ExpandOptionRoot(InstrumentData optionRoot, Action callback)
		{
			_optionCache.ExpandRoot(optionRoot.OptionRootId,
				options =>
				{
					// The cache may answer on another thread. BeginInvoke posts the work without
					// waiting, so model updates and the callback run on the synchronizing object's
					// thread.
					if (_synchronizeInvoke.InvokeRequired)
					{
						_synchronizeInvoke.BeginInvoke(new Action<IList<IOptionInfo>>(o =>
						{
							ExpandedOptionsReceived(o, optionRoot);
							callback();
						}), new object[] { options });
					}
					else
					{
						ExpandedOptionsReceived(options, optionRoot);
						callback();
					}
				});
		}

		private void ClearUnderlyingAndExpiryGrids()
		{
			// Only the grid bindings are dropped; the model lists and the counter are left as they
			// are.
			_underlyingGridViewModel.DataSource = null;
			_expiryGridViewModel.DataSource = null;
		}

		private void ClearModel()
		{
			// The subscription lists, the dictionary and the outstanding counter are reset, and
			// the grids are rebound to the now empty lists.
			_expiryModelItems.Clear();
			_underlyingModelItems.Clear();
			_underlyingModelItemsDictionary.Clear();
			_optionListCount = 0;

			_expiryGridViewModel.DataSource = _expiryModelItems;
			_underlyingGridViewModel.DataSource = _underlyingModelItems.AllItems;
		}

		private void PopulateUnderlyingModel(IEnumerable<IOptionInfo> options, InstrumentData optionRoot)
		{
			// Underlyings are resolved once per distinct UIC using the root's base instrument
			// type. Invalid ones are logged and skipped. The dictionary keeps one item per key
			// across every root; the whole set is re-sorted by expiry date and rebound on each
			// call. A null root skips resolving but still rebinds.
			var underlyingUics = options.Select(o => o.UnderlyingUic).Distinct();

			// Populate a set of unique underlyings
			if (optionRoot != null)
			{
				foreach (var underlyingUic in underlyingUics)
				{
					var underlyingInstrument = ClientStation.Shell.Instruments.GetInstrument(underlyingUic, optionRoot.BaseInstrumentType);
					if (!underlyingInstrument.IsValid)
					{
						ClientStation.Log.Warn(string.Format("The option has an invalid underlying UIC. underlyingUIC={0}, root={1}", underlyingUic,
							optionRoot));
						continue;
					}
					var newUnderlyingModelItem = new OptionChainUnderlyingModelItem(underlyingInstrument, _account);

					if (!_underlyingModelItemsDictionary.ContainsKey(newUnderlyingModelItem.Key))
						_underlyingModelItemsDictionary.Add(newUnderlyingModelItem.Key, newUnderlyingModelItem);
				}
			}

			// Sort them by expiry date and add them
			var underlyingModelItems = _underlyingModelItemsDictionary.Values.ToList();
			underlyingModelItems.Sort(OptionChainUnderlyingModelItemComparer.Instance);
			_underlyingGridViewModel.DataSource = underlyingModelItems;

			// Add underlying model items to subscriptions
			_underlyingModelItems.AddRange(underlyingModelItems);
		}

		private OptionChainUnderlyingModelItem GetUnderlyingForOption(IOptionInfo option)
		{
			// Single throws unless exactly one underlying has the option's UIC, so callers first
			// filter options to those with a known underlying.
			return _underlyingModelItemsDictionary
				.Single(underlying => underlying.Value.InstrumentData.Uic == option.UnderlyingUic)
				.Value;
		}

		private void PopulateExpiryModel(IEnumerable<IOptionInfo> options, InstrumentData optionRoot)
		{
			// Collect the options for which we actually have underlying instruments
			var optionsWithExistingUnderlying = options.Where(option => _underlyingModelItemsDictionary
				                                    .SingleOrDefault(underlying => underlying.Value.InstrumentData.Uic == option.UnderlyingUic).Value !=
			                                    null).ToList();

			var combinedOptions = optionsWithExistingUnderlying
				.Select(option => new OptionModelItem(option, GetUnderlyingForOption(option), optionRoot))
				.ToList();

			var pureCallOptions = combinedOptions
				.Where(option => option.OptionInfo.PutCallType == PutCallType.Call).ToList();

			var purePutOptions = combinedOptions
				.Where(option => option.OptionInfo.PutCallType == PutCallType.Put).ToList();
				
			var strikeExpiryKeys = combinedOptions.Select(option => option.StrikeExpiryKey).Distinct();

			// Each distinct strike/expiry key becomes one row pairing its put and call. A missing
			// side is passed as null. Example: strike 100 with only a call gives a row of (null,
			// call).
			foreach (var key in strikeExpiryKeys)
			{
				var purePutOption = GetOptionForStrikeKey(purePutOptions, key);
				var pureCallOption = GetOptionForStrikeKey(pureCallOptions, key);
				var optionChainExpiryModelItem = new OptionChainExpiryModelItem(purePutOption, pureCallOption);
				_expiryModelItems.Add(optionChainExpiryModelItem);
			}
			_expiryGridViewModel.DataSource = _expiryModelItems;
		}

		/// <summary>
		/// Returns the first option with the key, or null when that side has none.
		/// </summary>
		private OptionModelItem GetOptionForStrikeKey(IEnumerable<OptionModelItem> options, StrikeExpiryKey key)
		{
			return options.FirstOrDefault(option => option.StrikeExpiryKey.Equals(key));
		}

		private void ExpandedOptionsReceived(IList<IOptionInfo> options, InstrumentData instrument)
		{
			// Results arriving after Dispose are ignored.
			if (_isDisposed)
				return;

			_optionListCount--;
			// Underlyings must be populated first, because PopulateExpiryModel looks each option's
			// underlying up in the dictionary.
			PopulateUnderlyingModel(options, instrument);
			PopulateExpiryModel(options, instrument);

			// Once no roots are outstanding, an empty expiry list is reported first; otherwise an
			// empty underlying list is reported.
			if (_optionListCount == 0)
			{
				if (_expiryModelItems.AllItems.Count() == 0)
					RaiseDisplayUserMessage(new UserMessageEventArgs(Strings.NoOptions, StatusIcon.Error));
				else if (_underlyingModelItems == null || !_underlyingModelItems.Any())
					RaiseDisplayUserMessage(new UserMessageEventArgs(Strings.NoUnderlyingInstruments, StatusIcon.Error));
			}

			// The view is re-enabled after every delivered root, not only the last one.
			IsEnabled = true;
		}
		#endregion

		#region IDisposable Members
		/// <summary>
		/// Marks the instance disposed so late expansion results are dropped, stops listening for
		/// root errors and disposes both price managers.
		/// </summary>
		public void Dispose()
		{
			_isDisposed = true;
			_optionCache.RootExpansionError -= OptionCache_RootExpansionError;
			_expiryPriceManager.Dispose();
			_underlyingPriceManager.Dispose();
		}
		#endregion

		#region IValidator Members
		/// <summary>
		/// A fresh result is built on every call. Checks run only when both the root list and the
		/// account are set; otherwise the result has no entries.
		/// </summary>
		private void ValidateList()
		{
			var validationResult = new ValidationResult(null, null);

			if (OptionRootList != null && Account != null)
			{
				foreach (InstrumentData instrument in OptionRootList)
				{
					// An instrument is rejected when its type flags share no bit with the
					// account's legal types. The first rejected instrument adds one error and
					// stops the loop, and the trade validator then adds its own account checks.
					if ((instrument.Type & Account.LegalInstrumentTypes) == InstrumentTypes.None)
					{
						validationResult.AddEntry(ValidationStatus.Error, "Instrument", Strings.InstrumentNotAllowed);
						break;
					}
				}
				_tradeValidator.ValidateAccount(Account, SelectedOptionRoot, AllocatedAccounts, validationResult);
			}
			ValidationResult = validationResult;
		}

		public IValidator Validator
		{
			get { return this; }
		}

		private IValidationResult _validationResult;
		public IValidationResult ValidationResult
		{
			get { return _validationResult; }
			private set
			{
				// Null becomes Empty, and the change event fires only for a different reference;
				// since ValidateList always builds a new object, every validation raises it.
				IValidationResult newValidationResult = value ?? Dalneza.FrontEnd.ClientStation.ValidationResult.Empty;
				if (_validationResult != newValidationResult)
				{
					_validationResult = newValidationResult;
					OnValidationResultChanged();
				}
			}
		}

		public event EventHandler ValidationResultChanged;
		private void OnValidationResultChanged()
		{
			ValidationResultChanged.SafeInvoke(this, EventArgs.Empty);
		}
		#endregion

		#region Private Members

		private bool _expirySelectionChanging;
		private readonly OptionChainExpirySubscriptionList _expiryModelItems;
		private readonly OptionChainExpiryGridViewModel _expiryGridViewModel;
		private readonly PriceSubscriptionList<OptionChainUnderlyingModelItem> _underlyingModelItems;
		private readonly Dictionary<string, OptionChainUnderlyingModelItem> _underlyingModelItemsDictionary;
		private readonly ObjectViewModel<OptionChainUnderlyingModelItem> _underlyingGridViewModel;
		private readonly IOptionCache _optionCache;
		private readonly IClientInformation _clientInformation;
		private readonly ISynchronizeInvoke _synchronizeInvoke;
		private readonly PriceManager<OptionChainUnderlyingModelItem> _underlyingPriceManager;
		private readonly PriceManager<OptionChainExpirySideModelItem> _expiryPriceManager;
		private bool _isDisposed;

		/// <summary>
		/// Price fields subscribed for each underlying row.
		/// </summary>
		private static readonly TradeFeedField[] s_underlyingDataFieldSubscriptions = new[]
			{
				TradeFeedField.LastPrice,
				TradeFeedField.AskPrice,
				TradeFeedField.BidPrice,
				TradeFeedField.PriceTypeBid,
				TradeFeedField.PriceTypeAsk
			};

		/// <summary>
		/// Strike window sizes offered to the user, from 10 to 100 in steps of 10.
		/// </summary>
		private static readonly List<int> s_strikeDropDown = new List<int>
			{
				10,
				20,
				30,
				40,
				50,
				60,
				70,
				80,
				90,
				100
			};
		/// <summary>
		/// Number of root expansions still waiting for results; ExpandedOptionsReceived checks it
		/// to know when the last root has finished.
		/// </summary>
		private int _optionListCount = 0;
		private bool _suspended;
		#endregion

		#region Private class

		/// <summary>
		/// Orders underlyings by ascending expiry date for the underlying grid.
		/// </summary>
		private class OptionChainUnderlyingModelItemComparer : IComparer<OptionChainUnderlyingModelItem>
		{
			public static readonly OptionChainUnderlyingModelItemComparer Instance = new OptionChainUnderlyingModelItemComparer();
			public int Compare(OptionChainUnderlyingModelItem x, OptionChainUnderlyingModelItem y)
			{
				return x.InstrumentData.ExpiryDate.CompareTo(y.InstrumentData.ExpiryDate);
			}
		}
		#endregion
	}
}
