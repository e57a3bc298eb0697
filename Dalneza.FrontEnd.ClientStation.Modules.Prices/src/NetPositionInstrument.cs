/*
 * Tracks what each row of a net-position list view shows, and sorts those rows. Each instrument
 * row holds its net amount, average open price, the currencies split from its symbol, and counters
 * for change highlighting and icon flashing. A per-currency exposure row also tracks its amount.
 * Row objects link themselves to their ListViewItem through Tag and rewrite sub-item 1 when a
 * value changes. Callers set State to start or clear a highlight and then call CounterMinusMinus
 * until it reports OldChange. Flashing is started with Flashing and advanced by setting Flash, one
 * step per set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Windows.Forms;
using System.Globalization;

using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    /// <summary>
    /// One row of the net-position list: the position's values plus the highlight, alert-icon and
    /// flash state that decide how the row is drawn.
    /// </summary>
    public class NetPositionInstrument
       
    {
        /// <summary>
        /// Number of countdown steps a change highlight lasts; State and the initial field value
        /// both start the counter here.
        /// </summary>
        const int MaxChangeCounter = 10;

        /// <summary>
        /// A new row starts as JustChanged with a full counter, so it is highlighted like a fresh
        /// change until counted down.
        /// </summary>
        private NetPositionInstrumentUpdateState _updateState = NetPositionInstrumentUpdateState.JustChanged;
        private readonly ContractParameters _contractParamenters;
        private double _netPosition;
        private readonly InstrumentData _instrument;

        private int _changeCounter = MaxChangeCounter;

        private double _averageOpenPrice;

        private readonly string _tradeCurrency;
        private readonly string _priceCurrency;


        private ListViewItem _listViewItem = null;
        private NetPositionInstrumentState _state;
        /// <summary>
        /// -1 means the normal icon index has not been looked up yet; ImageIndex fills and caches
        /// it on first read.
        /// </summary>
        private int _imageIndex = -1;

        /// <summary>
        /// -1 means the alert icon index has not been looked up yet; ImageIndex caches it the first
        /// time an alert icon is needed.
        /// </summary>
        private int _tradeMakerImageIndex = -1;
        private int _tradeMakerRecommendationCount = 0;
        private bool _tradeMakerRecommendationInAlert = false;
        private string _tradeMakerToolTipText = string.Empty;
        
        /// <summary>
        /// Steps left in the current flash run; the run is active while this is above zero.
        /// </summary>
        private int _flashCounter = 0;
        private bool _flash = false;
        /// <summary>
        /// Set when a flash run counts out, and it keeps Flashing from starting another run until
        /// it is cleared through Flashed.
        /// </summary>
        private bool _flashed = false;



      

        public NetPositionInstrument(InstrumentData instrument, ContractParameters contract, double netPosition, double averageOpenPrice)
        {
            _instrument = instrument;
            _contractParamenters = contract;
            // The first three characters become the trade currency and the rest the price
            // currency, so "EURUSD" gives "EUR" and "USD". A symbol shorter than three characters
            // makes Substring throw, and a symbol of exactly three leaves the price currency
            // empty.
            _tradeCurrency = _instrument.Symbol.Substring(0, 3);
            _priceCurrency = _instrument.Symbol.Substring(3);

            _netPosition = netPosition;
            _averageOpenPrice = averageOpenPrice;

        }


        public double NetPosition
        {
            get
            {
                return _netPosition;
            }
            set
            {
                // Only a different value rewrites the row; the check is an exact double
                // comparison, so any difference at all counts.
                if (_netPosition != value)
                {
                    this._netPosition = value;
                    ReformatAmount();
                }
            }
        }

        public Instrument Instrument
        {
            get { return _instrument; }
        }

        public double AverageOpenPrice
        {
            get
            {
                return _averageOpenPrice;
            }
            set
            {
                if (_averageOpenPrice != value)
                {
                    _averageOpenPrice = value;
                    // ReformatAmount formats the net position, so the cell it rewrites shows the
                    // net amount, not this price.
                    ReformatAmount();
                }
            }
        }

        public string TradeCurrency
        {
            get { return _tradeCurrency; }
        }

        public string PriceCurrency
        {
            get { return _priceCurrency; }
        }

        public ContractParameters Contract
        {
            get { return _contractParamenters; }
        }


        public ListViewItem ListViewItem
        {
            get
            {
                return _listViewItem;
            }
            set
            {
                _listViewItem = value;
                if (_listViewItem != null)
                {
                    // This back-reference lets code that holds only the ListViewItem get this
                    // object back. Setting null does not clear the Tag on the item previously
                    // assigned.
                    _listViewItem.Tag = this;
                }
            }
        }


        public NetPositionInstrumentState State
        {
            get
            {
                return this._state;
            }
            set
            {
                this._state = value;

                // The four listed states restart a full-length highlight, and every other state
                // ends the highlight at once with a zero counter.
                if ((value == NetPositionInstrumentState.Expired) ||
                    (value == NetPositionInstrumentState.Normal) ||
                    (value == NetPositionInstrumentState.ToHide) ||
                    (value == NetPositionInstrumentState.Updated) 
                   )
                {
                    _changeCounter = MaxChangeCounter;
                    _updateState = NetPositionInstrumentUpdateState.JustChanged;
                }
                else
                {
                    _changeCounter = 0;
                    _updateState = NetPositionInstrumentUpdateState.Normal;
                }

            }
        }


        public NetPositionInstrumentUpdateState UpdateState
        {
            get
            {
                return _updateState;
            }
        }


        public int ChangeCounter
        {
            get
            {
                return _changeCounter;
            }
        }


        /// <summary>
        /// The normal icon is returned unless there are recommendations and the alert flag is set.
        /// When both hold, a running flash alternates between the alert and normal icons according
        /// to Flash, and once flashing stops the alert icon shows steadily.
        /// </summary>
        public int ImageIndex
        {
            get
            {
                int retval = _imageIndex;
                if (retval == -1)
                {
                   retval= UIHelper.GetInstrumentIconIndex(_instrument);
                   _imageIndex = retval;
                }

                // A zero count or an alert flag that is off both fall back to the plain icon,
                // whatever the flash state.
                if ((_tradeMakerRecommendationCount == 0) || (!_tradeMakerRecommendationInAlert))
                {
                    return retval;
                }

                if (_tradeMakerImageIndex == -1)
                {
                    _tradeMakerImageIndex = UIHelper.GetInstrumentIconIndex(_instrument, ContractIconType.TradeMakerAlert);
                }

                if (_flashCounter > 0)
                {
                    if (_flash)
                    {
                        return _tradeMakerImageIndex;
                    }
                    else
                    {
                        return retval;
                    }
                }
                else
                {
                    return _tradeMakerImageIndex;
                }
            }
        }

        public int TradeMakerRecommendationCount
        {
            get
            {
                return _tradeMakerRecommendationCount;
            }
            set
            {
                _tradeMakerRecommendationCount = value;
            }
        }

        public string TradeMakerToolTipText
        {
            get
            {
                return _tradeMakerToolTipText;
            }
            set
            {
                _tradeMakerToolTipText = value;
            }
        }

        public bool TradeMakerRecommendationInAlert
        {
            get
            {
                return _tradeMakerRecommendationInAlert;
            }
            set
            {
                _tradeMakerRecommendationInAlert = value;
            }
        }



        /// <summary>
        /// Takes one step off the highlight countdown and returns true if a step was taken. After
        /// State is set to Updated the counter is 10, so the tenth call brings it to 0, sets
        /// OldChange and still returns true. The eleventh call returns false and changes nothing.
        /// </summary>
        public bool CounterMinusMinus()
        {
            bool retval = false;

            if (_changeCounter > 0)
            {
                retval = true;
                _changeCounter--;
                // OldChange is reached only by counting down to zero here; it stays until State or
                // ResetUpdateState changes it.
                if (_changeCounter == 0)
                {
                    this._updateState = NetPositionInstrumentUpdateState.OldChange;
                }
            }

            return retval;
        }


        /// <summary>
        /// Needs the list item to have at least two sub-items, because sub-item 1 holds the
        /// formatted net amount.
        /// </summary>
        public void ReformatAmount()
        {
            if (_listViewItem != null)
            {
                _listViewItem.SubItems[1].Text=Formatting.FormatAmount(_netPosition);
            }
        }


        /// <summary>
        /// Ends any highlight at once and goes straight to Normal without passing through
        /// OldChange.
        /// </summary>
        public void ResetUpdateState()
        {
            _updateState = NetPositionInstrumentUpdateState.Normal;
            _changeCounter = 0;

        }

        /// <summary>
        /// Setting true starts a 20-step run only when no run is active and the last run is not
        /// marked Flashed. Setting false stops a run at once without marking it Flashed, so a later
        /// true can start again.
        /// </summary>
        public bool Flashing
        {
            get
            {
                return _flashCounter > 0;
            }
            set
            {

                if (value)
                {
                    // This check keeps a run already in progress from being restarted and
                    // lengthened by repeated true sets.
                    if ((_flashCounter <= 0)&&(!_flashed))
                    {
                        _flashCounter = 20;
                    }
                }
                else
                {
                    _flashCounter = 0;
                }
            }
        }

        /// <summary>
        /// Each set during a run stores the phase ImageIndex uses and takes one step off the run.
        /// After the twentieth set of a fresh run the counter reaches 0 and Flashed becomes true.
        /// Sets made while no run is active are ignored.
        /// </summary>
        public bool Flash
        {
            get
            {
                return _flash;
            }
            set
            {
                if (_flashCounter > 0)
                {
                    _flash = value;
                    if (--_flashCounter <= 0)
                    {
                        _flashed = true;
                    }
                }


            }
        }

        public bool Flashed
        {
            get
            {
                return _flashed;
            }
            // Clearing this lets the next Flashing = true begin a new run.
            set
            {
                _flashed = value;
            }
        }

    }


    /// <summary>
    /// One row of the per-currency exposure list: a currency and its total amount, kept in step
    /// with sub-item 1 of its ListViewItem.
    /// </summary>
    public class NetExposureCurrency
    {
        private double _amount = 0;
        private string _currency = string.Empty;
        private ListViewItem _listViewItem = null;

    
        public string Currency
        {
            get
            {
                return _currency;
            }
            set
            {
                _currency = value;
            }
        }


        public double Amount
        {
            get
            {
                return this._amount;
            }
            set
            {
                // As with NetPosition, only an exactly different value rewrites the displayed
                // text.
                if (_amount != value)
                {
                    this._amount = value;
                    ReformatAmount();
                }
            }
        }

        public ListViewItem ListViewItem
        {
            get
            {
                return _listViewItem;
            }
            set
            {
                _listViewItem = value;
                if (_listViewItem != null)
                {
                    _listViewItem.Tag = this;
                }
            }
        }


        public NetExposureCurrency(string currency)
        {
            this._currency = currency;
        }

        public void ReformatAmount()
        {
            if (_listViewItem != null)
            {
                // Needs the list item to have at least two sub-items.
                _listViewItem.SubItems[1].Text = Formatting.FormatAmount(_amount);
            }
        }
    }

    /// <summary>
    /// Orders price-list rows by symbol using string.CompareTo, which compares with the current
    /// culture.
    /// </summary>
    public class PriceListInstrumentSymbolComparer : IComparer<PriceListInstrument>
    {
        public PriceListInstrumentSymbolComparer() { }

        #region IComparer<PriceListInstrument> Members

        public int Compare(PriceListInstrument x, PriceListInstrument y)
        {
            // A null row or a row without InstrumentData counts as equal to anything, so such rows
            // end up in an unspecified position rather than causing an exception.
            if ((x == null) || (x.InstrumentData == null) || (y == null) || (y.InstrumentData == null))
            {
                return 0;
            }

            return x.InstrumentData.Symbol.CompareTo(y.InstrumentData.Symbol);
        }



        #endregion
    }

    /// <summary>
    /// Orders net-position rows by instrument symbol; only null rows are treated as equal, and
    /// Instrument itself is not checked.
    /// </summary>
    public class NetPositionInstrumentSymbolComparer : IComparer<NetPositionInstrument>
    {
        public NetPositionInstrumentSymbolComparer() { }

        #region IComparer<NetPositionInstrument> Members

        public int Compare(NetPositionInstrument x, NetPositionInstrument y)
        {
            if ((x == null) || (y == null))
            {
                return 0;
            }

            return x.Instrument.Symbol.CompareTo(y.Instrument.Symbol);
        }

        #endregion
    }



    /// <summary>
    /// This class is an implementation of the 'IComparer' interface.
    /// </summary>
    public class ListViewColumnSorter : IComparer
    {
        /// <summary>
        /// Specifies the column to be sorted
        /// </summary>
        private int _columnToSort;
        /// <summary>
        /// Specifies the order in which to sort (i.e. 'Ascending').
        /// </summary>
        private SortOrder _orderOfSort;
        /// <summary>
        /// Case insensitive comparer object
        /// </summary>
        private CaseInsensitiveComparer ObjectCompare;

        /// <summary>
        /// Class constructor.  Initializes various elements
        /// </summary>
        public ListViewColumnSorter()
        {
            // Initialize the column to '0'
            _columnToSort = 0;

            // Initialize the sort order to 'none'
            _orderOfSort = SortOrder.None;
            
            // Initialize the CaseInsensitiveComparer object
            ObjectCompare = new CaseInsensitiveComparer();
        }

        /// <summary>
        /// This method is inherited from the IComparer interface.  It compares the two objects passed numerically when both texts are numbers, otherwise using a case insensitive comparison.
        /// </summary>
        /// <param name="x">First object to be compared</param>
        /// <param name="y">Second object to be compared</param>
        /// <returns>The result of the comparison. "0" if equal, negative if 'x' is less than 'y' and positive if 'x' is greater than 'y'</returns>
        public int Compare(object x, object y)
        {

            
            // Compares the text of the chosen column in both rows and then applies the sort
            // direction to the result.
            int compareResult;
            ListViewItem listviewX, listviewY;

            // Cast the objects to be compared to ListViewItem objects
            listviewX = (ListViewItem)x;
            listviewY = (ListViewItem)y;

            // SortColumn must be a valid sub-item index for both rows, or the indexer throws.
            string sX = listviewX.SubItems[_columnToSort].Text;
            string sY = listviewY.SubItems[_columnToSort].Text;

            double dX;
            double dY;
            // The numeric path is taken only when both texts parse with the current culture. "9"
            // against "10" then gives 9 < 10, which a text comparison would reverse. "N/A" against
            // "5" falls back to text.
            if (double.TryParse(sX, out dX) && double.TryParse(sY, out dY))
            {
                if (dX > dY)
                {
                    compareResult = 1;
                }
                else
                {
                    if (dX < dY)
                    {
                        compareResult = -1;
                    }
                    else
                    {
                        compareResult = 0;
                    }

                }
            }
            else
            {
                // This is a case-insensitive comparison under the invariant culture, so "eur" and
                // "EUR" compare equal.
                compareResult = string.Compare(sX, sY, true, CultureInfo.InvariantCulture);
            }

            // Calculate correct return value based on object comparison
            if (_orderOfSort == SortOrder.Ascending)
            {
                // Ascending sort is selected, return normal result of compare operation
                return compareResult;
            }
            else if (_orderOfSort == SortOrder.Descending)
            {
                // Descending sort is selected, return negative result of compare operation
                return (-compareResult);
            }
            else
            {
                // Return '0' to indicate they are equal
                return 0;
            }
        }

        /// <summary>
        /// Gets or sets the number of the column to which to apply the sorting operation (Defaults to '0').
        /// </summary>
        public int SortColumn
        {
            // There is no range check; the new column takes effect the next time the list is
            // sorted.
            set
            {
                _columnToSort = value;
            }
            get
            {
                return _columnToSort;
            }
        }

        /// <summary>
        /// Gets or sets the order of sorting to apply (for example, 'Ascending' or 'Descending').
        /// </summary>
        public SortOrder Order  
        {
            // None makes Compare return 0 for every pair, which leaves no ordering between rows.
            set
            {
                _orderOfSort = value;
            }
            get
            {
                return _orderOfSort;
            }
        }

    }
}
