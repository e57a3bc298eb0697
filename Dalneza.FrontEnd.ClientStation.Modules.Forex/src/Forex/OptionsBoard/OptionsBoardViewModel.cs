/*
 * Holds the state behind an options board: a grid of option items addressed by expiry-date column
 * and strike or barrier row, plus display settings such as amount, strategy and tile fields.
 * SetLayout replaces the axes and items, copies each item's date and price from the axes, and then
 * recomputes the centre and highlighted strikes, scrolls to the highlight and marks which tiles
 * are active. The visible window comes from the first displayed expiry and strike indices and a
 * BoardSize measured from the hosting panel. Changing any of these re-marks tile activity, and
 * GetActiveBounds reports the same window as clamped index ranges. Most setters raise change
 * notifications through the base class.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using Dalneza.FrontEnd.Utils;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.Forex.OptionsBoard
{
  public class OptionsBoardViewModel : NotifyPropertyChangedBase, IOptionsBoardViewModel
  {
    /// <summary>
    /// Measured once from a tile control built with null arguments; TileSize keeps its width and
    /// rebuilds its height from the visible field count.
    /// </summary>
    private static readonly Size s_defaultTileSize = new OptionTileControl(null, null).Size;

    /// <summary>
    /// Upper limit of 20 columns by 100 rows, applied by the BoardSize setter.
    /// </summary>
    private static readonly BoardSize s_maxBoardSize = new BoardSize(20, 100);

    /// <summary>
    ///   The decimal places to show on premium buttons.
    /// </summary>
    private const int PremiumButtonDisplayDecimals = 0;

    /// <summary>
    ///   The decimal places to show on percentage buttons.
    /// </summary>
    private const int PercentageButtonDisplayDecimals = 1;

    /// <summary>
    /// Height of one field region in a default tile; TileSize subtracts it once to get the tile's
    /// base height and adds it back once per visible field.
    /// </summary>
    public static readonly int DefaultTileFieldRegionHeight = new OptionTileControl(null, null).FieldRegionHeight;

    /// <summary>
    /// Keyed by Point(expiry index, strike index), so X is the column and Y the row; the this[row,
    /// column] indexer builds its point in that order.
    /// </summary>
    private readonly Dictionary<Point, OptionViewModelItem> _itemsByCoordinates = new Dictionary<Point, OptionViewModelItem>();

    /// <summary>
    /// SetLayout rejects a second item with the same contract id, and a second item in the same
    /// grid cell in _itemsByCoordinates.
    /// </summary>
    private readonly Dictionary<int, OptionViewModelItem> _itemsByContractId = new Dictionary<int, OptionViewModelItem>();

    private int _firstDisplayedExpiryDateIndex;

    private int _firstDisplayedStrikePriceIndex;

    private double _spotPrice;

    private IList<double> _strikePriceAxis = new List<double>();

    private IList<DateTime> _expiryDateAxis = new List<DateTime>();

    /// <summary>
    /// -1 means no strike is highlighted, which is the case when the spot price is not positive or
    /// the strike axis is empty.
    /// </summary>
    private int _highlightedStrikePriceIndex = -1;

    /// <summary>
    /// Stays -1 until the first SetLayout, which sets it to 0 or to a midpoint row.
    /// </summary>
    private int _centerStrikePriceIndex = -1;

    private DiscreteScalingPanel _sizingControl;

    /// <summary>
    /// Starts empty, so GetActiveBounds returns null until a sizing panel is attached.
    /// </summary>
    private BoardSize _boardSize = new BoardSize(0, 0);

    private bool _displayPriceMovement = true;

    private double? _amount;

    private double _contractSize;

    private ReadOnlyCollection<TileField> _selectedTileFields = new ReadOnlyCollection<TileField>(new List<TileField>());

    private IList<TileField> _availableFeedTileFields = new List<TileField>();

    private string _accountId;

    private ForexOptionStrategyTypes _strategy;

    private ButtonValueType _buttonValueType;

    private InstrumentData _instrument;

    private TradingState _tradingState;

    private bool _tradingValid;

    private readonly PutCallType _putCallType;

    /// <summary>
    /// Cleared by SetLayout and set by SetDataReceivedForLayout.
    /// </summary>
    private bool _hasReceivedDataForLayout;

    /// <summary>
    /// Sorted intersection of the selected and available fields, rebuilt by
    /// UpdateVisibleTileFields.
    /// </summary>
    private IList<TileField> _visibleTileFields;

    /// <summary>
    /// Builds the visible field list at once so VisibleTileFields is not null before a selection
    /// arrives, without raising a notification.
    /// </summary>
    public OptionsBoardViewModel(PutCallType putCallType)
    {
      _putCallType = putCallType;
      UpdateVisibleTileFields(false);
    }

    public bool DisplayPriceMovement
    {
      get { return _displayPriceMovement; }
      set
      {
        if (_displayPriceMovement == value)
        {
          return;
        }

        _displayPriceMovement = value;
        OnPropertyChanged("DisplayPriceMovement");
      }
    }

    public ReadOnlyCollection<TileField> SelectedTileFields
    {
      get { return _selectedTileFields; }
      // Every assignment recomputes the visible fields and raises VisibleTileFields, even for the
      // same collection; no notification is raised under the SelectedTileFields name.
      set
      {
        _selectedTileFields = value;
        UpdateVisibleTileFields(true);
      }
    }

    private void UpdateVisibleTileFields(bool notifyPropertyChange)
    {
      // Keeps only selected fields that are also available, then sorts them with the default
      // comparer for TileField.
      var availableFields = new List<TileField>(Algorithms.Intersection(_selectedTileFields, AvailableTileFields));
      availableFields.Sort();
      _visibleTileFields = availableFields;

      if (notifyPropertyChange)
      {
        OnPropertyChanged("VisibleTileFields");
      }
    }

    public IList<TileField> AvailableTileFields
    {
      // Builds a new list on every call and appends NetPosition, so NetPosition can be shown even
      // when the feed offers no fields.
      get { return new List<TileField>(_availableFeedTileFields) { TileField.NetPosition }; }
    }

    public IList<TileField> VisibleTileFields
    {
      get { return _visibleTileFields; }
    }

    public PutCallType PutCallType
    {
      get { return _putCallType; }
    }

    public double? Amount
    {
      get { return _amount; }
      // Button values are refreshed before listeners hear of the new amount.
      set
      {
        if (_amount != value)
        {
          _amount = value;
          RefreshAllPriceButtonValues();
          OnPropertyChanged("Amount");
        }
      }
    }

    /// <summary>
    ///   When the value of Amount is needed, this property should be used.
    /// </summary>
    public double AmountNotNull
    {
      // A null amount counts as zero.
      get
      {
        if (!Amount.HasValue)
        {
          return 0;
        }

        return Amount.Value;
      }
    }

    public double ContractSize
    {
      get { return _contractSize; }
      set
      {
        // double.Equals treats NaN as equal to NaN, so assigning NaN twice raises only one
        // notification.
        if (!_contractSize.Equals(value))
        {
          _contractSize = value;
          OnPropertyChanged("ContractSize");
        }
      }
    }

    public string AccountId
    {
      get { return _accountId; }
      set
      {
        if (_accountId != value)
        {
          _accountId = value;
          OnPropertyChanged("AccountId");
        }
      }
    }

    public ForexOptionStrategyTypes Strategy
    {
      get { return _strategy; }
      set
      {
        if (_strategy != value)
        {
          _strategy = value;
          OnPropertyChanged("Strategy");
        }
      }
    }

    public InstrumentTypes InstrumentType
    {
      get
      {
        // Any strategy not named in these cases falls to the default and counts as a vanilla
        // option.
        switch (Strategy)
        {
        case ForexOptionStrategyTypes.ForexVanillaOption_SellCall:
        case ForexOptionStrategyTypes.ForexVanillaOption_BuyPut:
        case ForexOptionStrategyTypes.ForexVanillaOption_SellPut:

          return InstrumentTypes.FX_VANILLA_OPTION;

        case ForexOptionStrategyTypes.ForexSingleBarrierOption_UpAndIn:
        case ForexOptionStrategyTypes.ForexSingleBarrierOption_DownAndIn:

          return InstrumentTypes.FOREX_SINGLE_BARRIER_OPTION;

        case ForexOptionStrategyTypes.ForexDoubleBarrierOption:

          return InstrumentTypes.FOREX_DOUBLE_BARRIER_OPTION;

        default:

          return InstrumentTypes.FX_VANILLA_OPTION;
        }
      }
    }

    public DiscreteScalingPanel SizingPanel
    {
      get { return _sizingControl; }
      // Detaches from the previous panel so its resizes no longer reach this board, sizes the
      // board from the new panel at once, and only then subscribes to the new panel.
      set
      {
        if (_sizingControl != null)
        {
          _sizingControl.SizeChanged -= SizingControl_SizeChanged;
        }

        _sizingControl = value;
        UpdateBoardSize();
        _sizingControl.SizeChanged += SizingControl_SizeChanged;
      }
    }

    public BoardSize BoardSize
    {
      get { return _boardSize; }
      private set
      {
        // A size equal to the current one returns early with no notification and no tile update.
        if (value.Equals(_boardSize))
        {
          return;
        }

        var oldSize = _boardSize;

        // Clamps each count separately, so a 30 by 150 request becomes 20 by 100.
        _boardSize = new BoardSize(
          Math.Min(s_maxBoardSize.HorizontalCount, value.HorizontalCount),
          Math.Min(s_maxBoardSize.VerticalCount, value.VerticalCount));

        OnPropertyChanged("BoardSize");

        // Passes the previous size so the incremental update can compare the old window with the
        // new one.
        UpdateActiveTiles(_firstDisplayedStrikePriceIndex, _firstDisplayedExpiryDateIndex, oldSize);
      }
    }

    public int FirstDisplayedExpiryDateIndex
    {
      get { return _firstDisplayedExpiryDateIndex; }
      set
      {
        if (value != _firstDisplayedExpiryDateIndex)
        {
          // The previous first column defines the old window for the incremental tile update.
          var originalValue = _firstDisplayedExpiryDateIndex;
          _firstDisplayedExpiryDateIndex = value;
          OnPropertyChanged("FirstDisplayedExpiryDateIndex");

          UpdateActiveTiles(_firstDisplayedStrikePriceIndex, originalValue, _boardSize);
        }
      }
    }

    public double SpotPrice
    {
      get { return _spotPrice; }
      set
      {
        // A new spot price can move the highlighted strike, so the highlight is recomputed after
        // the notification.
        if (value != _spotPrice)
        {
          _spotPrice = value;
          OnPropertyChanged("SpotPrice");
          UpdateHighlightedStrikePriceIndex();
        }
      }
    }

    public int HighlightedStrikePriceIndex
    {
      get { return _highlightedStrikePriceIndex; }
    }

    public int FirstDisplayedStrikePriceIndex
    {
      get { return _firstDisplayedStrikePriceIndex; }
      set
      {
        if (value != _firstDisplayedStrikePriceIndex)
        {
          var originalValue = _firstDisplayedStrikePriceIndex;
          _firstDisplayedStrikePriceIndex = value;
          OnPropertyChanged("FirstDisplayedStrikePriceIndex");

          UpdateActiveTiles(originalValue, _firstDisplayedExpiryDateIndex, _boardSize);
        }
      }
    }

    public IList<double> StrikePriceAxis
    {
      get { return _strikePriceAxis; }
    }

    public IList<DateTime> ExpiryDateAxis
    {
      get { return _expiryDateAxis; }
    }

    public ButtonValueType ButtonValueType
    {
      get { return _buttonValueType; }
      set
      {
        _buttonValueType = value;
        RefreshAllPriceButtonValues();
        OnPropertyChanged("ButtonValueType");
      }
    }

    public InstrumentData Instrument
    {
      get { return _instrument; }
      set
      {
        if (_instrument != value)
        {
          _instrument = value;
          // The change is announced under the property name Symbol.
          OnPropertyChanged("Symbol");
        }
      }
    }

    public string TradeCurrency
    {
      get
      {
        if (_instrument == null)
        {
          return string.Empty;
        }

        return _instrument.GetTradeCurrency();
      }
    }

    public int Decimals
    {
      get
      {
        if (Instrument != null)
        {
          return Instrument.Decimals;
        }
        else
        {
          return 0;
        }
      }
    }

    public TradingState TradingState
    {
      get { return _tradingState; }
      set
      {
        _tradingState = value;
        OnPropertyChanged("TradingState");
      }
    }

    public bool TradingValid
    {
      get { return _tradingValid; }
      set
      {
        _tradingValid = value;
        OnPropertyChanged("TradingValid");
      }
    }

    public int ButtonDisplayDecimals
    {
      get
      {
        // Premium shows 0 decimals; percent shows 1 decimal for digital and barrier instrument
        // types; every other case uses the instrument's decimals, or 0 without an instrument.
        if (ButtonValueType == ButtonValueType.Premium)
        {
          return PremiumButtonDisplayDecimals;
        }

        if (ButtonValueType == ButtonValueType.Percent)
        {
          switch (InstrumentType)
          {
          case InstrumentTypes.FOREX_DIGITAL_OPTION:
          case InstrumentTypes.FOREX_SINGLE_BARRIER_OPTION:
          case InstrumentTypes.FOREX_DOUBLE_BARRIER_OPTION:
            return PercentageButtonDisplayDecimals;
          }
        }

        return Decimals;
      }
    }

    public IOptionViewModelItem this[int row, int column]
    {
      // Row is the strike index and column the expiry index; an empty cell yields null.
      get
      {
        OptionViewModelItem result;
        _itemsByCoordinates.TryGetValue(new Point(column, row), out result);
        return result;
      }
    }

    public IOptionViewModelItem this[int contractId]
    {
      get
      {
        OptionViewModelItem result;
        _itemsByContractId.TryGetValue(contractId, out result);
        return result;
      }
    }

    public IOptionViewModelItem GetOptionViewModelItem(NetPositionInfo netPosition)
    {
      // Scans all items in turn. An item matches on the same instrument and expiry, and then
      // either it is a barrier type and either barrier of the position is AlmostEqual2 to its
      // barrier price, or it is a vanilla option with the same put/call type and a strike
      // AlmostEqual2 to its strike. The first match is returned, or null when none matches.
      return _itemsByContractId.Values.FirstOrDefault(item =>
      {
        return
          netPosition.Instrument == item.ViewModel.Instrument &&
          netPosition.Contract.ExpiryDate == item.ExpiryDate &&
          (
          (item.ViewModel.InstrumentType == InstrumentTypes.FOREX_SINGLE_BARRIER_OPTION ||
               item.ViewModel.InstrumentType == InstrumentTypes.FOREX_DOUBLE_BARRIER_OPTION) &&
              (MathHelper.AlmostEqual2(netPosition.Contract.UpperBarrier, item.BarrierPrice, 2) 
              || MathHelper.AlmostEqual2(netPosition.Contract.LowerBarrier, item.BarrierPrice, 2))
              ||
              (item.ViewModel.InstrumentType == InstrumentTypes.FX_VANILLA_OPTION &&
              netPosition.Contract.PutCallType == item.ViewModel.PutCallType &&
              MathHelper.AlmostEqual2(netPosition.Contract.Strike, item.StrikePrice, 2))
          );
      });
    }

    public bool HasContracts
    {
      get { return _itemsByContractId.Count > 0; }
    }

    public Size TileSize
    {
      get
      {
        // The base height is the default tile without its one field region. With, say, a default
        // height of 100, a region of 20, a spacing of 4 and 3 fields, the result is 80 + 60 + 16 =
        // 156.
        var height = s_defaultTileSize.Height - DefaultTileFieldRegionHeight;
        var fieldCount = 1;
        // With no visible fields the tile still reserves room for one field.
        if (VisibleTileFields.Count > 0)
        {
          fieldCount = VisibleTileFields.Count;
        }

        if (fieldCount > 0)
        {
          height += (DefaultTileFieldRegionHeight * fieldCount) + ((fieldCount + 1) * OptionTileControl.FieldSpacing);

        }
        else
        {
          height++;
        }

        return new Size
        {
          Width = s_defaultTileSize.Width,
          Height = height
        };
      }
    }

    public void ClearLayout()
    {
      // A zero spot price clears the highlight to -1 through the SpotPrice setter.
      ContractSize = 0;
      SpotPrice = 0;

      // An already empty board skips SetLayout, so no LayoutChanged event is raised.
      if (_expiryDateAxis.Count != 0 || _strikePriceAxis.Count != 0 || _itemsByContractId.Count != 0)
      {
        // The empty field list leaves NetPosition as the only available tile field.
        SetLayout(new List<DateTime>(), new List<double>(), new List<OptionViewModelItem>(), new List<TileField>());
      }
    }
    public event EventHandler<EventArgs> LayoutChanged;

    public void SetLayout(
        IList<DateTime> expiryDateAxis,
        IList<double> strikePriceAxis,
        IList<OptionViewModelItem> contracts,
        IList<TileField> availableFields)
    {
      // Both maps are emptied and refilled. On a duplicate contract id or cell the exception stops
      // the loop, so the new axes are already in place and the maps hold only the items added
      // before it. On a duplicate cell, the clashing item has already been added to the
      // contract-id map.
      _hasReceivedDataForLayout = false;

      _expiryDateAxis = expiryDateAxis;
      _strikePriceAxis = strikePriceAxis;
      _itemsByContractId.Clear();
      _itemsByCoordinates.Clear();
      foreach (var g in contracts)
      {
        if (_itemsByContractId.ContainsKey(g.ContractID))
        {
          throw new DuplicateContractDetailsException(_itemsByContractId[g.ContractID], g);
        }

        _itemsByContractId.Add(g.ContractID, g);
        var coordinates = new Point(g.ExpiryDateAxisIndex, g.StrikePriceAxisIndex);
        if (_itemsByCoordinates.ContainsKey(coordinates))
        {
          throw new DuplicateContractDetailsException(_itemsByCoordinates[coordinates], g);
        }

        _itemsByCoordinates.Add(coordinates, g);

        // Each item's axis indices must lie within the new axes, or the list indexer throws.
        g.ExpiryDate = _expiryDateAxis[g.ExpiryDateAxisIndex];
        // Reads the current strategy, so Strategy must be set before SetLayout. Barrier strategies
        // take the row value as the barrier price with a zero strike; all others take it as the
        // strike with a zero barrier.
        switch (_strategy)
        {
        case ForexOptionStrategyTypes.ForexSingleBarrierOption_UpAndIn:
        case ForexOptionStrategyTypes.ForexSingleBarrierOption_DownAndIn:
        case ForexOptionStrategyTypes.ForexDoubleBarrierOption:
          g.BarrierPrice = _strikePriceAxis[g.StrikePriceAxisIndex];
          g.StrikePrice = 0;
          break;

        default:
          g.StrikePrice = _strikePriceAxis[g.StrikePriceAxisIndex];
          g.BarrierPrice = 0;
          break;
        }
      }
      // The visible fields are recomputed without a VisibleTileFields notification.
      _availableFeedTileFields = availableFields;
      UpdateVisibleTileFields(false);

      // The centre depends on the new cells, and the scroll uses the highlight, which depends on
      // the new strike axis, so this order is required.
      UpdateCenterStrikePriceIndex();

      OnLayoutChanged();

      UpdateHighlightedStrikePriceIndex();

      ResetScrollToHighlight();

      // A full pass is still needed because the scroll setters skip the tile update when the
      // indices do not change, which would leave new items with whatever Active value they already
      // had.
      UpdateActiveTiles();
    }

    public void SetDataReceivedForLayout()
    {
      if (_hasReceivedDataForLayout != true)
      {
        _hasReceivedDataForLayout = true;
      }
    }

    public void ResetScrollToCenter()
    {
      ResetScrollTo(_centerStrikePriceIndex);
    }

    public void ResetScrollToHighlight()
    {
      ResetScrollTo(_highlightedStrikePriceIndex);
    }

    /// <summary>
    /// Always returns to the first expiry column. A focus index outside the strike axis, including
    /// -1, scrolls to the top row.
    /// </summary>
    private void ResetScrollTo(int focusStrikePriceIndex)
    {
      FirstDisplayedExpiryDateIndex = 0;
      if (focusStrikePriceIndex >= 0 && focusStrikePriceIndex < _strikePriceAxis.Count)
      {
        // Places the focus row in the middle of the window. For focus 10 with 7 rows, first is 7
        // and rows 7 to 13 show. With 6 rows, first is 10 - 3 + 1 = 8, so rows 8 to 13 show and
        // the focus is the upper of the two middle rows. First may be negative near the top;
        // GetActiveBoundsFor clamps it.
        var first = focusStrikePriceIndex - (BoardSize.VerticalCount / 2);
        if ((BoardSize.VerticalCount % 2) == 0)
        {
          first++;
        }

        FirstDisplayedStrikePriceIndex = first;
      }
      else
      {
        FirstDisplayedStrikePriceIndex = 0;
      }
    }

    /// <summary>
    /// Returns null when the board or either axis is empty; otherwise returns inclusive ranges
    /// clamped into the axes.
    /// </summary>
    private PriceSubscriptionBounds GetActiveBoundsFor(int firstDisplayedStrikePriceIndex, int firstDisplayedExpiryDateIndex, BoardSize boardSize)
    {
      if (boardSize.HorizontalCount == 0 || boardSize.VerticalCount == 0 || _expiryDateAxis.Count == 0 || _strikePriceAxis.Count == 0)
      {
        return null;
      }

      // Argument order is first expiry, first strike, last expiry, last strike. For a first strike
      // of -2 with 7 rows and 30 strikes, the strike range is 0 to min(4, 29), which is 0 to 4.
      return new PriceSubscriptionBounds(
        Math.Max(firstDisplayedExpiryDateIndex, 0),
        Math.Max(firstDisplayedStrikePriceIndex, 0),
        Math.Min(firstDisplayedExpiryDateIndex + boardSize.HorizontalCount - 1, _expiryDateAxis.Count - 1),
        Math.Min(firstDisplayedStrikePriceIndex + boardSize.VerticalCount - 1, _strikePriceAxis.Count - 1));
    }

    public PriceSubscriptionBounds GetActiveBounds()
    {
      return GetActiveBoundsFor(FirstDisplayedStrikePriceIndex, FirstDisplayedExpiryDateIndex, BoardSize);
    }

    public void InvalidatePrices(PriceType priceType,
      bool clearPrices)
    {
      // When clearPrices is true every item drops its prices of that type; otherwise every item
      // only switches to that price type.
      foreach (var contractViewModel in _itemsByContractId.Values)
      {
        if (clearPrices)
        {
          contractViewModel.ClearPrices(priceType);
        }
        else
        {
          contractViewModel.SetPriceType(priceType);
        }
      }
    }

    public void ZeroNetPositions()
    {
      foreach (var optionViewModelItem in _itemsByContractId.Values)
      {
        optionViewModelItem[TileField.NetPosition] = 0d;
      }
    }

    public void RefreshAllPriceButtonValues()
    {
      foreach (var contractViewModel in _itemsByContractId.Values)
      {
        contractViewModel.RefreshPriceButtonValues(true);
      }
    }

    /// <summary>
    /// Fewer than two strikes, or no expiries, centres on row 0.
    /// </summary>
    private void UpdateCenterStrikePriceIndex()
    {
      if (_strikePriceAxis.Count <= 1 || _expiryDateAxis.Count < 1)
      {
        _centerStrikePriceIndex = 0;
        return;
      }

      // Starting first at the last row and last at row 0 means an empty first column gives a
      // midpoint of (count - 1) / 2; for 10 strikes that is row 4.
      var firstActiveIndex = _strikePriceAxis.Count - 1;
      var lastActiveIndex = 0;
      for (var i = 0;
          i < _strikePriceAxis.Count; i++)
      {
        var point = new Point(0, i);
        if (_itemsByCoordinates.ContainsKey(point))
        {
          if (i < firstActiveIndex)
          {
            firstActiveIndex = i;
          }
          if (i > lastActiveIndex)
          {
            lastActiveIndex = i;
          }
        }
      }

      // Looks only at the first expiry column. If its items occupy rows 3 to 8, the centre is
      // floor(11 / 2), which is row 5.
      _centerStrikePriceIndex = (int)Math.Floor((firstActiveIndex + lastActiveIndex) / 2.0);
    }

    private void UpdateHighlightedStrikePriceIndex()
    {
      // Stays at -1 unless the spot price is positive.
      var close = double.MaxValue;
      var newIndex = -1;
      if (SpotPrice > 0)
      {
        for (var i = 0; i < _strikePriceAxis.Count; i++)
        {
          var distance =
            Math.Abs(_strikePriceAxis[i] - SpotPrice);
          // Stops as soon as the distance stops shrinking, which finds the nearest strike only on
          // a sorted axis; a tie keeps the earlier row. For strikes 1.10, 1.20 and 1.30 with spot
          // 1.22, the distances are 0.12, 0.02 and 0.08, so row 1 is chosen.
          if (distance >= close)
          {
            break;
          }

          close = distance;
          newIndex = i;
        }
      }

      if (newIndex != _highlightedStrikePriceIndex)
      {
        _highlightedStrikePriceIndex = newIndex;
        OnPropertyChanged("HighlightedStrikePriceIndex");
      }
    }

    /// <summary>
    /// Counts up until the tiles cover the area, then steps back one. For a tile width of 100 and
    /// an area width of 350, the loop stops at 4 and the result is 3 columns. An area of zero or
    /// less gives 0.
    /// </summary>
    private BoardSize ComputeBoardSizeForDisplayArea(Size clientArea)
    {
      var horizontal = 0;
      var vertical = 0;

      while ((horizontal * TileSize.Width) < clientArea.Width)
      {
        horizontal++;
      }

      while ((vertical * TileSize.Height) < clientArea.Height)
      {
        vertical++;
      }

      // The last counted tile reaches past or to the edge, so it is dropped.
      if (vertical > 0)
      {
        vertical--;
      }

      if (horizontal > 0)
      {
        horizontal--;
      }

      return new BoardSize(horizontal, vertical);
    }

    private void SizingControl_SizeChanged(object sender, EventArgs e)
    {
      UpdateBoardSize();
    }

    /// <summary>
    /// Takes the panel's display rectangle and removes the hosted control's frame, which is its
    /// Size minus its DisplayRectangle, before counting tiles.
    /// </summary>
    private void UpdateBoardSize()
    {
      //need to exclude scroll bar widths
      var clientArea = _sizingControl.DisplayRectangle.Size;
      var hostedControl = _sizingControl.HostedControl;
      var uiUnits = new Size(
        hostedControl.Size.Width - hostedControl.DisplayRectangle.Width,
        hostedControl.Size.Height - hostedControl.DisplayRectangle.Height);

      // Size subtraction is done per dimension, width from width and height from height.
      clientArea -= uiUnits;

      BoardSize = ComputeBoardSizeForDisplayArea(clientArea);
    }

    /// <summary>
    /// Visits every cell and sets each item active only inside the current bounds; null bounds make
    /// every item inactive.
    /// </summary>
    private void UpdateActiveTiles()
    {
      var activeBounds = GetActiveBounds();

      var firstStrikeIndex = -1;
      var lastStrikeIndex = -1;
      var firstDateIndex = -1;
      var lastDateIndex = -1;
      if (activeBounds != null)
      {
        firstStrikeIndex = activeBounds.FirstStrikePriceIndex;
        lastStrikeIndex = activeBounds.LastStrikePriceIndex;
        firstDateIndex = activeBounds.FirstExpiryDateIndex;
        lastDateIndex = activeBounds.LastExpiryDateIndex;
      }

      for (var strikeIndex = 0; strikeIndex < StrikePriceAxis.Count; strikeIndex++)
      {
        var strikeIndexMatches = activeBounds != null && strikeIndex >= firstStrikeIndex && strikeIndex <= lastStrikeIndex;
        for (var expiryDateIndex = 0; expiryDateIndex < ExpiryDateAxis.Count; expiryDateIndex++)
        {
          var tile = this[strikeIndex, expiryDateIndex];
          if (tile != null)
          {
            var expiryDateIndexMatches = expiryDateIndex >= firstDateIndex && expiryDateIndex <= lastDateIndex;
            tile.Active = strikeIndexMatches && expiryDateIndexMatches;
          }
        }
      }
    }
    /// <summary>
    /// Touches only the strips between the edges of the old and new windows and leaves cells inside
    /// both windows unchanged. For example, moving strikes 5-14 to 8-17 over expiries 0-3
    /// deactivates rows 5-7 and activates rows 15-17.
    /// </summary>
    private void UpdateActiveTiles(int oldFirstDisplayedStrikeIndex, int oldFirstDisplayedExpiryDateIndex, BoardSize oldBoardSize)
    {
      var oldActiveBounds = GetActiveBoundsFor(oldFirstDisplayedStrikeIndex, oldFirstDisplayedExpiryDateIndex, oldBoardSize);

      var activeBounds = GetActiveBounds();
      var firstStrikeIndex = -1;
      var lastStrikeIndex = -1;
      var firstDateIndex = -1;
      var lastDateIndex = -1;
      if (oldActiveBounds != null)
      {
        firstStrikeIndex = oldActiveBounds.FirstStrikePriceIndex;
        lastStrikeIndex = oldActiveBounds.LastStrikePriceIndex;
        firstDateIndex = oldActiveBounds.FirstExpiryDateIndex;
        lastDateIndex = oldActiveBounds.LastExpiryDateIndex;
      }

      var newFirstStrikeIndex = -1;
      var newLastStrikeIndex = -1;
      var newFirstDateIndex = -1;
      var newLastDateIndex = -1;
      if (activeBounds != null)
      {
        newFirstStrikeIndex = activeBounds.FirstStrikePriceIndex;
        newLastStrikeIndex = activeBounds.LastStrikePriceIndex;
        newFirstDateIndex = activeBounds.FirstExpiryDateIndex;
        newLastDateIndex = activeBounds.LastExpiryDateIndex;
      }

      // Without both windows there are no edges to compare, so every cell is recomputed.
      if (oldActiveBounds == null || activeBounds == null)
      {
        UpdateActiveTiles();
        return;
      }

      // Rows between the old and new first strikes, across the union of both expiry ranges.
      for (var strikeIndex = Math.Min(firstStrikeIndex, newFirstStrikeIndex); strikeIndex < Math.Max(firstStrikeIndex, newFirstStrikeIndex); strikeIndex++)
      {
        // top horizontal edge
        var strikeIndexMatches = strikeIndex >= newFirstStrikeIndex && strikeIndex <= newLastStrikeIndex;
        for (var expiryDateIndex = Math.Min(firstDateIndex, newFirstDateIndex); expiryDateIndex <= Math.Max(lastDateIndex, newLastDateIndex); expiryDateIndex++)
        {
          var tile = this[strikeIndex, expiryDateIndex];
          if (tile != null)
          {
            var expiryDateIndexMatches = expiryDateIndex >= newFirstDateIndex && expiryDateIndex <= newLastDateIndex;
            tile.Active = strikeIndexMatches && expiryDateIndexMatches;
          }
        }
      }

      // Rows between the old and new last strikes; the outer variable named expiryDateIndex steps
      // through strike rows here, and the inner one named strikeIndex steps through expiry
      // columns.
      for (var expiryDateIndex = Math.Min(lastStrikeIndex, newLastStrikeIndex) + 1; expiryDateIndex <= Math.Max(lastStrikeIndex, newLastStrikeIndex); expiryDateIndex++)
      {
        // bottom horizontal edge
        var expiryDateIndexMatches = expiryDateIndex >= newFirstStrikeIndex && expiryDateIndex <= newLastStrikeIndex;
        for (var strikeIndex = Math.Min(firstDateIndex, newFirstDateIndex); strikeIndex <= Math.Max(lastDateIndex, newLastDateIndex); strikeIndex++)
        {
          var tile = this[expiryDateIndex, strikeIndex];
          if (tile != null)
          {
            var strikematches = strikeIndex >= newFirstDateIndex && strikeIndex <= newLastDateIndex;
            tile.Active = expiryDateIndexMatches && strikematches;
          }
        }
      }

      // Columns between the old and new first expiries, limited to the new strike rows;
      // strikeIndex here steps through expiry columns.
      for (var strikeIndex = Math.Min(firstDateIndex, newFirstDateIndex); strikeIndex < Math.Max(firstDateIndex, newFirstDateIndex); strikeIndex++)
      {
        // left vertical edge
        var strikeIndexMatches = strikeIndex >= newFirstDateIndex && strikeIndex <= newLastDateIndex;
        for (var dateIndex = newFirstStrikeIndex; dateIndex <= newLastStrikeIndex; dateIndex++)
        {
          var tile = this[dateIndex, strikeIndex];
          if (tile != null)
          {
            tile.Active = strikeIndexMatches;
          }
        }
      }

      // Columns between the old and new last expiries, limited to the new strike rows.
      for (var strikeIndex = Math.Min(lastDateIndex, newLastDateIndex) + 1; strikeIndex <= Math.Max(lastDateIndex, newLastDateIndex); strikeIndex++)
      {
        // right vertical edge
        var strikeIndexMatches = strikeIndex >= newFirstDateIndex && strikeIndex <= newLastDateIndex;
        for (var dateIndex = newFirstStrikeIndex; dateIndex <= newLastStrikeIndex; dateIndex++)
        {
          var tile = this[dateIndex, strikeIndex];
          if (tile != null)
          {
            tile.Active = strikeIndexMatches;
          }
        }
      }
    }
    /// <summary>
    /// Raised from SetLayout after the axes, items and centre row are rebuilt, but before the
    /// highlight, scroll position and tile activity are updated.
    /// </summary>
    private void OnLayoutChanged()
    {
      EventsHandlerExtensions.SafeInvoke(LayoutChanged, this, EventArgs.Empty);
    }
  }
}
