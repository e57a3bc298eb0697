/*
 * Keeps an options board view model fed from a forex options board feed, and keeps call and put
 * boards showing the client's net positions. OptionsBoardFeedManager first asks for a layout for
 * the view model's symbol, strategy and account. It waits for the layout and a spot mid price,
 * then subscribes to price data for the window the view model reports as visible. View model
 * property changes trigger a resubscribe, or a window move held back by a 200 ms timer, and feed
 * errors are counted into ErrorState. OptionsBoardNetPositionManager reads net positions from a
 * positions cache for the call board's account and symbol, and writes them into the matching items
 * on both boards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalneza.FrontEnd.ClientStation.UI;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Clients.ForexOptionsBoard;
using JetBrains.Annotations;

namespace Dalneza.FrontEnd.ClientStation.Modules.Forex.OptionsBoard
{
	public class OptionsBoardFeedManager : IDisposable, IOptionsBoardFeedManager
	{
		public event EventHandler<EventArgs> ErrorStateChanged;
		protected void OnErrorStateChanged()
		{
			ErrorStateChanged.SafeInvoke(this, EventArgs.Empty);
		}
		/// <summary>
		/// Timer interval in milliseconds; each scroll or resize change restarts the timer, so a
		/// burst of changes sends one window change 200 ms after the last.
		/// </summary>
		public const int SubscriptionUpdateDelay = 200;
		/// <summary>
		/// ErrorState turns true only when the consecutive data error count exceeds this, i.e. on
		/// the third error without a successful update in between.
		/// </summary>
		public const int MaxDataUpdateErrors = 2;

		private readonly IForexOptionsBoardFeed _feed;
		private readonly IOptionsBoardViewModel _viewModel;

		/// <summary>
		/// When false, RefreshLayoutAndDataSubscriptions does nothing; setting it back to true runs
		/// one refresh at once.
		/// </summary>
		private bool _allowRefreshLayoutAndDataSubscriptions = true;
		/// <summary>
		/// Null when there is no layout subscription; a negative id returned by the feed is reset
		/// to null.
		/// </summary>
		private int? _layoutSubscriptionId;
		/// <summary>
		/// Version of the last layout received; SubscribeData needs it, and a layout error clears
		/// it.
		/// </summary>
		private int? _layoutVersion;
		private int? _dataSubscriptionId;
		private readonly System.Windows.Forms.Timer _subscriptionTimer;
		private bool _layoutSubscriptionError;
		/// <summary>
		/// Reset to zero by any successful contract update and by every SubscribeLayout call.
		/// </summary>
		private int _dataSubscriptionErrorCount;
		/// <summary>
		/// Gate for SubscribeData, because the data window can only be chosen once the spot price
		/// is known.
		/// </summary>
		private bool _hasReceivedSpotPriceSinceLayoutRequest;
		private bool _isDisposed;
		/// <summary>
		/// Set by a BestExecutionFallout error, which keeps the data subscription; cleared by the
		/// next data update for that subscription.
		/// </summary>
		private bool _priceSubscriptionFallout;

		/// <summary>
		/// Feed and view model events are hooked before SubscribeLayout runs; if the view model is
		/// not yet complete, that call returns and later property changes retry it.
		/// </summary>
		public OptionsBoardFeedManager(IForexOptionsBoardFeed feed, IOptionsBoardViewModel viewModel)
		{
			_viewModel = viewModel;
			_feed = feed;
			feed.LayoutUpdate += Feed_LayoutUpdate;
			feed.BoardDataUpdate += Feed_BoardDataUpdate;
			feed.SpotMidPriceUpdate += Feed_SpotMidPriceUpdate;
			feed.LayoutUpdateError += Feed_LayoutUpdateError;
			feed.BoardDataUpdateError += Feed_BoardDataUpdateError;

			viewModel.PropertyChanged += ViewModel_PropertyChanged;

			_subscriptionTimer = new System.Windows.Forms.Timer
			{
				Interval = SubscriptionUpdateDelay
			};
			_subscriptionTimer.Tick += SubscriptionTimer_Tick;

			SubscribeLayout();
		}

		/// <summary>
		/// The disposing flag keeps the view model's layout in place. _isDisposed is set last, and
		/// from then on every feed handler and both subscribe methods return early.
		/// </summary>
		public void Dispose()
		{
			_subscriptionTimer.Dispose();

			UnsubscribeData(true);
			UnsubscribeLayout(true);
			_isDisposed = true;
		}

		internal bool IsSubscribedToLayout
		{
			get { return _layoutSubscriptionId.HasValue; }
		}

		internal bool IsSubscribedToData
		{
			get { return _dataSubscriptionId.HasValue; }
		}

		public bool ErrorState
		{
			// True on a layout error, a best-execution fallout, or more than MaxDataUpdateErrors
			// data errors; while true, scroll and resize changes do not start new subscriptions.
			get { return _layoutSubscriptionError || _priceSubscriptionFallout || _dataSubscriptionErrorCount > MaxDataUpdateErrors; }
		}

		/// <summary>
		/// Drops both subscriptions and clears the board and prices; unlike Dispose it leaves the
		/// manager usable, so a later property change can subscribe again.
		/// </summary>
		public void Unsubscribe()
		{
			_viewModel.ClearLayout();
			UnsubscribeData(true);
			UnsubscribeLayout(false);
		}

		/// <summary>
		/// Raises ErrorStateChanged when setting the error, or when clearing one that was set;
		/// clearing an unset error stays silent.
		/// </summary>
		private void SetLayoutError(bool error)
		{
			if (error || _layoutSubscriptionError)
			{
				_layoutSubscriptionError = error;
				OnErrorStateChanged();
			}
		}

		/// <summary>
		/// Example: count 0 with error true goes to 1 and raises the event; count 0 with error
		/// false does nothing; count 2 with error false resets to 0 and raises.
		/// </summary>
		private void SetDataError(bool error)
		{
			if (error || _dataSubscriptionErrorCount != 0)
			{
				if (error)
					_dataSubscriptionErrorCount++;
				else
					_dataSubscriptionErrorCount = 0;
				OnErrorStateChanged();
			}
		}

		private void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				// Symbol, strategy or account changes can invalidate the layout itself, so both
				// subscriptions may be rebuilt.
				case "Symbol":
				case "Strategy":
				case "AccountId":
					RefreshLayoutAndDataSubscriptions();
					break;
				case "FirstDisplayedExpiryDateIndex":
				case "FirstDisplayedStrikePriceIndex":
				case "BoardSize":
					// Scroll or resize: restart the debounce timer if data is already flowing;
					// otherwise subscribe whichever piece is missing, unless the manager is in an
					// error state.
					if (IsSubscribedToLayout)
					{
						if (IsSubscribedToData)
						{
							_subscriptionTimer.Stop();
							_subscriptionTimer.Start();
						}
						else if (!ErrorState)
							SubscribeData();
					}
					else if (!ErrorState)
						SubscribeLayout();
					break;
				// Amount only changes data parameters, so an existing data subscription is renewed
				// with its prices kept on screen.
				case "Amount":
					RefreshDataSubscription(false, false);
					break;
				// A new field set changes what the tiles show, so prices are cleared while the
				// subscription is renewed.
				case "VisibleTileFields":
					RefreshDataSubscription(false, true);
					break;
			}
		}

		private void SubscriptionTimer_Tick(object sender, EventArgs e)
		{
			// Stopping after the call makes the timer fire once per restart.
			ChangeSubscriptionWindow();
			_subscriptionTimer.Stop();
		}

		/// <summary>
		/// Moves the live data subscription to the current visible bounds. With no bounds the data
		/// subscription is dropped, and with no subscription one is created.
		/// </summary>
		private void ChangeSubscriptionWindow()
		{
			if (_dataSubscriptionId.HasValue)
			{
				PriceSubscriptionBounds bounds = _viewModel.GetActiveBounds();

				if (null != bounds)
				{
					LayoutWindow window = ConvertToLayoutWindow(bounds);

					bool success = _feed.ChangeSubscriptionWindow(_dataSubscriptionId.Value, window);
					if (!success)
					{
						ClientStation.Log.ErrorFormat("FXO Board: False returned from ChangeSubscriptionWindow for subscription ID {0}",
							_dataSubscriptionId.Value);
						HandleDataUpdateError();
					}
				}
				else
					UnsubscribeData(true);
			}
			else
				SubscribeData();
		}

		/// <summary>
		/// With disposing true the view model's layout is left untouched. The id is cleared even
		/// when the feed reports that the unsubscribe failed.
		/// </summary>
		private void UnsubscribeLayout(bool disposing)
		{
			if (!disposing)
				_viewModel.ClearLayout();

			if (_layoutSubscriptionId.HasValue)
			{
				bool success = _feed.UnsubscribeLayout(_layoutSubscriptionId.Value);
				if (!success)
				{
					ClientStation.Log.Error($"FXO Board: Unsubscribe layout failed for subscription ID: {_layoutSubscriptionId.Value}");
				}
				_layoutSubscriptionId = null;
			}
		}

		public bool AllowRefreshLayoutAndDataSubscriptions
		{
			get { return _allowRefreshLayoutAndDataSubscriptions; }
			set
			{
				if (_allowRefreshLayoutAndDataSubscriptions != value)
				{
					_allowRefreshLayoutAndDataSubscriptions = value;
					if (_allowRefreshLayoutAndDataSubscriptions)
						RefreshLayoutAndDataSubscriptions();
				}
			}
		}

		/// <summary>
		/// Rebuilds both subscriptions unless the feed confirms that the current layout
		/// subscription already matches the view model's symbol, strategy and account.
		/// </summary>
		private void RefreshLayoutAndDataSubscriptions()
		{
			if(!AllowRefreshLayoutAndDataSubscriptions)
				return;
			//only refresh if the subscription properties have changed
			if (_layoutSubscriptionId.HasValue && (_viewModel.Instrument != null && _feed.IsSubscribed(_layoutSubscriptionId.Value, _viewModel.Instrument.Symbol, _viewModel.Strategy, _viewModel.AccountId)))
				return;

			//the existing subscriptions do not match the new Symbol/Strategy values so we need to
			//unsubscribe and resubscribe
			UnsubscribeData(true);
			// Data goes first because the data subscription refers to the layout version being
			// dropped.
			UnsubscribeLayout(false);
			SubscribeLayout();
		}

		/// <summary>
		/// Returns without subscribing until the view model has a valid instrument, an account, a
		/// strategy other than ALL and a non-empty board size.
		/// </summary>
		private void SubscribeLayout()
		{
			if (_isDisposed)
				return;

			if (_viewModel.Instrument == null || !_viewModel.Instrument.IsValid || string.IsNullOrEmpty(_viewModel.AccountId) || _viewModel.Strategy == ForexOptionStrategyTypes.ALL || _viewModel.BoardSize.IsEmpty)
				return;

			_layoutSubscriptionId = _feed.SubscribeLayout(_viewModel.Instrument.Symbol, _viewModel.Strategy, _viewModel.AccountId);
			// A comparison on a nullable int is false for null, so only a negative id returned by
			// the feed counts as a failure.
			if (_layoutSubscriptionId < 0)
			{
				ClientStation.Log.Error($"FXO Board: Could not subscribe to layout for {_viewModel.Instrument.Symbol} / {_viewModel.Strategy}, request returned {_layoutSubscriptionId}");
				_layoutSubscriptionId = null;
				HandleLayoutUpdateError();
			}

			// Runs even after a failed request: the data error count resets, and data waits for
			// the next spot price of this layout request.
			SetDataError(false);
			_hasReceivedSpotPriceSinceLayoutRequest = false;
		}

		/// <summary>
		/// HandleDataUpdateError passes force true, so it resubscribes even when the failed data
		/// request left no id.
		/// </summary>
		private void RefreshDataSubscription(bool forceResubscribeIfNoActiveSubscription, bool clearPrices)
		{
			if (IsSubscribedToData || forceResubscribeIfNoActiveSubscription)
			{
				UnsubscribeData(clearPrices);
				SubscribeData();
			}
		}

		/// <summary>
		/// Returns silently when any input is missing: spot price, layout version, bounds, valid
		/// instrument, account, amount, or a strategy other than ALL. A later spot price, layout or
		/// property change calls it again.
		/// </summary>
		private void SubscribeData()
		{
			if (_isDisposed)
				return;

			if(!_hasReceivedSpotPriceSinceLayoutRequest)
				return; //don't subscribe for data until we know the spot price (we need it to determine the window)

			// A new subscription already carries the current window, so a pending window move is
			// dropped.
			_subscriptionTimer.Stop();

			PriceSubscriptionBounds bounds = _viewModel.GetActiveBounds();

			if (_layoutVersion.HasValue && null != bounds && _viewModel.Instrument != null && _viewModel.Instrument.IsValid && _viewModel.AccountId != null)
			{
				if (_viewModel.Amount != null && _viewModel.Strategy != ForexOptionStrategyTypes.ALL)
				{
					var parameters = new BoardSubscriptionParameters(_layoutVersion.Value, _viewModel.Instrument.Symbol, _viewModel.Strategy)
					{
						AccountId = _viewModel.AccountId,
						Amount = _viewModel.Amount.Value,
						Window = ConvertToLayoutWindow(bounds),
						Fields = ConvertToBoardFieldList(_viewModel.VisibleTileFields),
					};

					// A negative id means the request failed; it is logged, cleared and counted as
					// a data error, which may retry.
					_dataSubscriptionId = _feed.SubscribeData(parameters);
					if (_dataSubscriptionId < 0)
					{
						ClientStation.Log.ErrorFormat("FXO Board: Could not subscribe to data for {0} / {1} / layout version {2}, request returned {3}",
							_viewModel.Instrument.Symbol, _viewModel.Strategy.ToString(), _layoutVersion.Value, _dataSubscriptionId);
						_dataSubscriptionId = null;
						HandleDataUpdateError();
					}
				}
			}
		}

		/// <summary>
		/// The id is always cleared, even when the feed reports that the unsubscribe failed.
		/// </summary>
		private void UnsubscribeData(bool clearPrices)
		{
			_subscriptionTimer.Stop();
			if (_dataSubscriptionId.HasValue &&
				_dataSubscriptionId.Value >= 0) // don't cancel a request with an error-code 
			{
				bool success = _feed.UnsubscribeData(_dataSubscriptionId.Value);
				if (!success)
				{
					ClientStation.Log.Error($"FXO Board: Unsubscribe data failed for subscription ID: {_dataSubscriptionId.Value}");
				}
			}

			_dataSubscriptionId = null;

			if (clearPrices)
				_viewModel.InvalidatePrices(PriceType.ALL, true);
		}

		private void Feed_LayoutUpdate(object sender, BoardLayoutUpdateEventArgs e)
		{
			if (_isDisposed)
				return;

			// Events for other subscriptions are ignored; while _layoutSubscriptionId is null, no
			// id matches.
			if (e.SubscriptionId == _layoutSubscriptionId)
			{
				_layoutVersion = e.LayoutInfo.Version;

				try
				{
					_viewModel.ContractSize = e.LayoutInfo.ContractSize;

					// Old prices refer to the previous layout, so they are cleared and the data
					// subscription is dropped before the new grid is set.
					UnsubscribeData(true);

					// Only the first date dimension and the first value dimension are used; each
					// contract's DateIndex and ValueIndex point into these two lists.
					IList<DateTime> expiryDates = e.LayoutInfo.DateDimensionInfos[0].Data;
					IList<double> strikePrices = e.LayoutInfo.ValueDimensionInfos[0].Data;
					IList<OptionViewModelItem> instrumentsAndStrikePrices = new List<OptionViewModelItem>();

					foreach (BoardLayoutInfo.ContractInfo contractInfo in e.LayoutInfo.ContractInfos)
					{
						var item = new OptionViewModelItem(_viewModel)
						{
							ExpiryDateAxisIndex = contractInfo.DateIndex,
							StrikePriceAxisIndex = contractInfo.ValueIndex,
							ContractID = contractInfo.ContractId
						};

						instrumentsAndStrikePrices.Add(item);
					}

					List<TileField> supportedFields = ConvertToTileFieldList(e.LayoutInfo.SupportedFields);

					_viewModel.SetLayout(expiryDates, strikePrices, instrumentsAndStrikePrices, supportedFields);

					// A successful layout is the only place that clears a layout error.
					SetLayoutError(false);

					// Data still waits here until a spot price has arrived for this layout
					// request.
					if (!IsSubscribedToData)
						SubscribeData();
				}
				catch (DuplicateContractDetailsException duplicateContracts)
				{
					// Logs the id and both axis indexes of each of the two contracts carried by
					// the exception.
					ClientStation.Log.ErrorFormat("FXO Board: Duplicate contracts received for layout subscription ID {0} (symbol: {1}): Initial contract: ID={2},strike={3},expiry={4}; duplicate contract: ID={5},strike={6},expiry={7}",
						e.SubscriptionId, e.LayoutInfo.Symbol,
						duplicateContracts.Item1.ContractID, duplicateContracts.Item1.StrikePriceAxisIndex, duplicateContracts.Item1.ExpiryDateAxisIndex,
						duplicateContracts.Item2.ContractID, duplicateContracts.Item2.StrikePriceAxisIndex, duplicateContracts.Item2.ExpiryDateAxisIndex);
					HandleLayoutUpdateError();
				}
				catch (Exception ex)
				{
					ClientStation.Log.ErrorFormat("FXO Board: Error while processing new layout for subscription ID {0} (symbol: {1}): {2}",
						e.SubscriptionId, e.LayoutInfo.Symbol, ex);
					HandleLayoutUpdateError();
				}
			}
		}

		private void Feed_LayoutUpdateError(object sender, BoardLayoutUpdateErrorEventArgs e)
		{
			if (_isDisposed)
				return;

			if (e.SubscriptionId == _layoutSubscriptionId)
			{
				ClientStation.Log.ErrorFormat("FXO Board: BoardLayoutUpdateError received for subscription ID {0}, with message: {1}",
					e.SubscriptionId, e.ErrorCode.ToString());
				HandleLayoutUpdateError();
			}
		}

		/// <summary>
		/// Clearing the version stops SubscribeData, and dropping the layout subscription means
		/// ErrorState stays true until a symbol, strategy or account change leads to a layout that
		/// succeeds.
		/// </summary>
		private void HandleLayoutUpdateError()
		{
			_layoutVersion = null;
			_viewModel.ClearLayout();
			UnsubscribeLayout(false);
			SetLayoutError(true);
		}

		private void Feed_BoardDataUpdate(object sender, BoardDataUpdateEventArgs e)
		{
			if (_isDisposed)
				return;

			if (e.SubscriptionId == _dataSubscriptionId)
			{
				try
				{
					// Any update for the current subscription ends a best-execution fallout.
					if (_priceSubscriptionFallout)
					{
						_priceSubscriptionFallout = false;
						OnErrorStateChanged();
					}
					_viewModel.SpotPrice = e.MidPrice;

					foreach (BoardContractData contractData in e.ContractData)
					{
						// The view model calls below can lead to Dispose, so the loop stops as
						// soon as the manager is disposed.
						if (_isDisposed)
							break;

						int contractId = contractData.ContractId;
						IOptionViewModelItem item = _viewModel[contractId];

						// Contracts the view model does not know are skipped and do not reset the
						// error count.
						if (item != null)
						{
							bool isBuySideValueSet = false;
							bool isSellSideValueSet = false;
							// Starting from the item's current prices means a side missing from
							// this update keeps its old price when only the price type changes.
							double buyPrice = item.BidPrice;
							double sellPrice = item.AskPrice;
							// Without a PriceType field, the prices are set with PriceType.ALL.
							PriceType priceType = PriceType.ALL;
							foreach (BoardFieldData boardFieldData in contractData.FieldData)
							{
								switch (boardFieldData.Field)
								{
									case BoardField.Sell:
										sellPrice = boardFieldData.Value;
										isSellSideValueSet = true;
										// Return if bought is 1 / sell − 1, rounded to 2 decimals.
										// Example: a sell of 0.25 gives 3.00, and 0.8 gives 0.25.
										item[TileField.ReturnIfBuy] = Rounding.RoundToDecimals(1 / boardFieldData.Value - 1, 2);
										break;
									case BoardField.Buy:
										buyPrice = boardFieldData.Value;
										isBuySideValueSet = true;
										break;
									case BoardField.PriceType:
										// The price type applies to both sides, so both are pushed
										// again even if no new price value came with it.
										priceType = (PriceType) boardFieldData.Value;
										isBuySideValueSet = true;
										isSellSideValueSet = true;
										break;
									case BoardField.OpenInterest:
										item[TileField.OpenInterest] = boardFieldData.Value;
										break;
									case BoardField.Delta:
										item[TileField.Delta] = boardFieldData.Value;
										break;
									case BoardField.MidVolatility:
										item[TileField.MidVolatility] = boardFieldData.Value;
										break;
								}
							}

							if (isBuySideValueSet)
								item.SetBidPrice(buyPrice, priceType);
							if (isSellSideValueSet)
								item.SetAskPrice(sellPrice, priceType);

							// Each updated contract counts as a success and resets the consecutive
							// error count.
							SetDataError(false);

							_viewModel.SetDataReceivedForLayout();
						}
					}
				}
				catch (Exception ex)
				{
					ClientStation.Log.ErrorFormat("FXO Board: Error while processing data update for subscription ID {0} (symbol: {1}): {2}",
						e.SubscriptionId, e.Symbol, ex);
					HandleDataUpdateError();
				}
			}
		}

		private void Feed_BoardDataUpdateError(object sender, BoardDataErrorEventArgs e)
		{
			if (_isDisposed)
				return;

			if (e.SubscriptionId == _dataSubscriptionId)
			{
				// A fallout clears prices and flags an error but keeps the subscription, so prices
				// come back with the next update.
				if (e.Error == BoardSubscriptionError.BestExecutionFallout)
				{
					ClientStation.Log.WarnFormat("FXO Board: BoardDataUpdateError received for subscription ID {0}, with message: {1}",
						e.SubscriptionId, e.Error.ToString());
					_viewModel.InvalidatePrices(PriceType.ALL, true);
					_priceSubscriptionFallout = true;
					OnErrorStateChanged();
					return;
				}
				ClientStation.Log.ErrorFormat("FXO Board: BoardDataUpdateError received for subscription ID {0}, with message: {1}",
					e.SubscriptionId, e.Error.ToString());
				HandleDataUpdateError();
			}
		}

		/// <summary>
		/// Example: count 0 becomes 1, ErrorState is false and the data is resubscribed; count 2
		/// becomes 3, ErrorState turns true and the data is dropped. During a fallout, the first
		/// error already drops it.
		/// </summary>
		private void HandleDataUpdateError()
		{
			_viewModel.InvalidatePrices(PriceType.ALL, true);
			SetDataError(true);

			if (ErrorState)
				UnsubscribeData(true);
			else
				RefreshDataSubscription(true, true);
		}

		private void Feed_SpotMidPriceUpdate(object sender, SpotMidPriceUpdateEventArgs e)
		{
			if (_isDisposed)
				return;

			// The spot price arrives on the layout subscription, not the data one.
			if (e.SubscriptionId == _layoutSubscriptionId)
			{
				// The board has updated so set the SpotPrice
				_viewModel.SpotPrice = e.SpotMidPrice;

				// Only the first spot price after a layout request recentres the board and starts
				// the data subscription; later ones just update SpotPrice.
				if(!_hasReceivedSpotPriceSinceLayoutRequest)
				{
					// ensure the appropriate row / column ends up under the crosshair / target
					_viewModel.ResetScrollToHighlight();
					_hasReceivedSpotPriceSinceLayoutRequest = true;
					SubscribeData();
				}
			}
		}

		/// <summary>
		/// Translates the window specified by the <see cref="PriceSubscriptionBounds"/> into the structure 
		/// expected by the Forex server.
		/// </summary>
		/// <param name="subscriptionBounds">The subscription bounds</param>
		/// <returns>The same bounds, but as a <see cref="LayoutWindow"/></returns>
		private LayoutWindow ConvertToLayoutWindow(PriceSubscriptionBounds subscriptionBounds)
		{
			// Dates map to the server's date axis and strike prices to its value axis; both ends
			// of each range are copied as given.
			return new LayoutWindow
			{
				FirstDateIndex = subscriptionBounds.FirstExpiryDateIndex,
				LastDateIndex = subscriptionBounds.LastExpiryDateIndex,
				FirstValueIndex = subscriptionBounds.FirstStrikePriceIndex,
				LastValueIndex = subscriptionBounds.LastStrikePriceIndex
			};
		}

		/// <summary>
		/// Converts the <see cref="BoardField"/>s sent from the Forex server into the format
		/// expected by the Options Board view
		/// </summary>
		/// <param name="boardFields">The list of board fields received from the Forex server</param>
		/// <returns><paramref name="boardFields"/> in the format expected by the Options Board view</returns>
		private List<TileField> ConvertToTileFieldList(IEnumerable<BoardField> boardFields)
		{
			// Builds the fields the layout supports in tile form; fields with no tile mapping,
			// such as Buy, are left out.
			var viewFields = new List<TileField>();

			foreach (BoardField field in boardFields)
			{
				switch (field)
				{
					case BoardField.Delta:
						viewFields.Add(TileField.Delta);
						break;
					case BoardField.MidVolatility:
						viewFields.Add(TileField.MidVolatility);
						break;
					case BoardField.OpenInterest:
						viewFields.Add(TileField.OpenInterest);
						break;
					// A Sell field becomes a ReturnIfBuy tile only for CallSpread or PutSpread
					// strategies.
					case BoardField.Sell:
						// Needs to be Call or Put Spread to count as a Return if Buy
						if (_viewModel.Strategy == ForexOptionStrategyTypes.CallSpread || _viewModel.Strategy == ForexOptionStrategyTypes.PutSpread)
							viewFields.Add(TileField.ReturnIfBuy);
						break;
				}
			}

			return viewFields;
		}

		/// <summary>
		/// Converts the <see cref="TileField"/>s requested by the OptionsBoard view into the format
		/// required by the Forex server.
		/// </summary>
		/// <param name="visibleTileFields">The list of <see cref="TileField"/>s visible on the view</param>
		/// <returns><paramref name="visibleTileFields"/> in the <see cref="BoardField"/> format expected by the Forex server</returns>
		private List<BoardField> ConvertToBoardFieldList(IList<TileField> visibleTileFields)
		{
			// Buy, Sell and PriceType are always requested because prices and the ReturnIfBuy
			// value come from them; the other fields are requested only when their tile is
			// visible.
			var boardFields = new List<BoardField>
			{
				BoardField.Buy,
				BoardField.Sell,
				BoardField.PriceType
			};

			if (visibleTileFields.Contains(TileField.Delta))
				boardFields.Add(BoardField.Delta);

			if (visibleTileFields.Contains(TileField.MidVolatility))
				boardFields.Add(BoardField.MidVolatility);

			if (visibleTileFields.Contains(TileField.OpenInterest))
				boardFields.Add(BoardField.OpenInterest);

			return boardFields;
		}
	}

	/// <summary>
	/// Responsible for keeping a <see cref="IOptionsBoardViewModel"/> informed about changes in the client's net positions.
	/// </summary>
	internal class OptionsBoardNetPositionManager : IDisposable
	{
		/// <summary>
		/// Positions are read with the call board's account and symbol and then applied to both
		/// boards.
		/// </summary>
		private readonly IOptionsBoardViewModel _callViewModel;
		private readonly IOptionsBoardViewModel _putViewModel;
		private readonly IPositionsAndOrdersCache _positionsAndOrdersCache;
		/// <summary>
		/// Set once a refresh request has been made, so that UnsubscribeToNetPositionsUpdates knows
		/// to release it.
		/// </summary>
		private bool _subscribedToNetPosUpdates;

		public OptionsBoardNetPositionManager([NotNull]IOptionsBoardViewModel callViewModel, [NotNull]IOptionsBoardViewModel putViewModel, [NotNull]IPositionsAndOrdersCache positionsAndOrdersCache)
		{
			_callViewModel = callViewModel;
			_putViewModel = putViewModel;
			_positionsAndOrdersCache = positionsAndOrdersCache;

			_callViewModel.PropertyChanged += ViewModel_PropertyChanged;
			_callViewModel.LayoutChanged += ViewModel_LayoutChanged;
			_putViewModel.PropertyChanged += ViewModel_PropertyChanged;
			_putViewModel.LayoutChanged += ViewModel_LayoutChanged;

			SubscribeToNetPositionsUpdatesForAccount();
		}

		/// <summary>
		/// Disposes the positions cache as well, so this manager ends that cache's use.
		/// </summary>
		public void Dispose()
		{
			UnsubscribeToNetPositionsUpdates();
			_positionsAndOrdersCache.Dispose();
		}

		private void UnsubscribeToNetPositionsUpdates()
		{
			if (_subscribedToNetPosUpdates && _positionsAndOrdersCache != null)
			{
				_positionsAndOrdersCache.UnsubscribeAll(this);
			}
		}

		/// <summary>
		/// Releases any earlier request, then asks the cache for the call board's account. An empty
		/// account leaves the manager unsubscribed until the AccountId changes.
		/// </summary>
		private void SubscribeToNetPositionsUpdatesForAccount()
		{
			UnsubscribeToNetPositionsUpdates();

			string account = _callViewModel.AccountId;
			if (String.IsNullOrEmpty(account))
				return;

			CacheResult result = _positionsAndOrdersCache.RefreshNetPositionsList(account, PositionAndOrderCacheUpdated, false, -1);
			_subscribedToNetPosUpdates = true;

			switch(result)
			{
				// No data yet; PositionAndOrderCacheUpdated fills the boards once the cache
				// delivers.
				case CacheResult.DataIncomming: //no positions for account at this time ... we get updates so do nothing
					return;
				case CacheResult.DataAvailable:
					UpdateViewModelNetPositions();
					return;
				case CacheResult.Error:
				case CacheResult.OperationCanceled:
				case CacheResult.ServiceNotYetSubscribed:
					//not good ...
					ClientStation.Log.Error("ForexBoardOptionsBoard.SubscribeToNetPositionsUpdatesForAccount(): Unable to refresh net position list for account '" + account + "'. Cache result = " + result);
					return;
			}
		}

		private void UpdateViewModelNetPositions()
		{
			if (_callViewModel.Instrument == null)
				return;
			int result;
			string account = _callViewModel.AccountId;
			string symbol = _callViewModel.Instrument.Symbol;

			NetPositionInfoList position = _positionsAndOrdersCache.GetNetPositionInfoList(account, symbol, ForexOptionsBoard.CodeCompatibleInstrumentTypes, out result, -1);
			// A non-zero result is a server error code; its text is logged and the boards are left
			// as they were.
			if (result != 0)
			{
				string error = UIHelper.GetServerErrorCodeText(result);
				ClientStation.Log.Error(error);
				return;
			}

			if (position != null)
			{
				// Zeroing first makes contracts that no longer appear in the list show a net
				// position of 0.
				_callViewModel.ZeroNetPositions();
				_putViewModel.ZeroNetPositions();

				foreach (NetPositionInfo p in position)
				{
					// Each position goes to whichever board has a matching item; a lookup that
					// finds no item is skipped.
					IOptionViewModelItem model = _putViewModel.GetOptionViewModelItem(p);
					if (model != null)
						model[TileField.NetPosition] = p.Amount;
					
					model = _callViewModel.GetOptionViewModelItem(p);
					if (model != null)
						model[TileField.NetPosition] = p.Amount;
				}
			}
		}

		// Calls and Puts Share the same net positions so do a full refresh
		private void PositionAndOrderCacheUpdated(object sender, CacheUpdatedEventArgs e)
		{
			UpdateViewModelNetPositions();
		}

		private void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			OptionsBoardViewModel vm = sender as OptionsBoardViewModel;

			// Only a sender of type OptionsBoardViewModel has its positions zeroed on a symbol
			// change; the layout that follows refills them.
			if (e.PropertyName == "Symbol" && vm != null)
				vm.ZeroNetPositions();

			// A new account needs a new cache request, and the request reads the call board's
			// account.
			if (e.PropertyName == "AccountId")
				SubscribeToNetPositionsUpdatesForAccount();
		}

		private void ViewModel_LayoutChanged(object sender, EventArgs e)
		{
			// A new layout brings new items with no positions, so positions are read again and
			// refilled.
			UpdateViewModelNetPositions();
		}
	}
}
