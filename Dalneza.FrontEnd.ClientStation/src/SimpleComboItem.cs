using System;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// This class is used for populating a combo box with data. It propagates the capacity
    /// for holding display text as well as item data. This data may be among the various types
    /// limited to a string or int, which are accessible based on which constructor is used.
    /// </summary>
    public class SimpleComboItem : IComparable
    {
        #region Fields
        /// <summary>
        /// Fixed by the constructor; no property changes it, so later edits to the data do not
        /// change how the item sorts.
        /// </summary>
        private SortType       sortOrder;

        private String _display;
        public const string         DisplayPropertyName = "Display";

        private String _stringData;
        public const string         StringDataPropertyName = "StringData";

        private int _intData;
        public const string         IntegerDataPropertyName = "IntData";
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="SimpleComboItem"/> class.
        /// </summary>
        /// <param name="display">the display text for the combo box item</param>
        /// <param name="data">the item's underlying data for state management purposes (string version)</param>
        public SimpleComboItem( string display, string data ):this( display, data, SortType.ByDisplay )
        {
            // The chained constructor has already set this; the repeat does not change the result.
            this.IsStringData = true;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SimpleComboItem"/> class.
        /// </summary>
        /// <param name="display">the display text for the combo box item</param>
        /// <param name="data">the item's underlying data for state management purposes</param>
        public SimpleComboItem( string display, int data ):this( display, data, SortType.ByDisplay )
        {
            this.IsStringData = false;
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="SimpleComboItem"/> class.
        /// </summary>
        /// <param name="display">the display text for the combo box item</param>
        /// <param name="data">the item's underlying data for state management purposes (string version)</param>
        /// <param name="order">the sort order</param>
        public SimpleComboItem( string display, string data, SortType order )
        {
            if( display == null )
            {
                throw new ArgumentNullException( "display" );
            }

            // Only the string form rejects null data; the int form always has data.
            if( data == null )
            {
                throw new ArgumentNullException( "data" );
            }

            this._display = display;
            this._stringData = data;
            this.IsStringData = true;
            this.sortOrder = order;
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="SimpleComboItem"/> class.
        /// </summary>
        /// <param name="display">the display text for the combo box item</param>
        /// <param name="data">the item's underlying data for state management purposes</param>
        /// <param name="order">the sort order</param>
        public SimpleComboItem( string display, int data, SortType order )
        {
            if( display == null )
            {
                throw new ArgumentNullException( "display" );
            }

            this._display = display;
            this._intData = data;
            // The int form also fills StringData with the current-culture text of the number, so
            // string-based binding still works. Setting IntData later does not update this text.
            this._stringData = data.ToString();
            this.IsStringData = false;
            this.sortOrder = order;
        }

        /// <summary>
        /// Defines the different ways one can sort SimpleComboItems
        /// </summary>
        public enum SortType
        {
            /// <summary>
            /// Items are sorted by the displayed string
            /// </summary>
            ByDisplay,
            /// <summary>
            /// Items are sorted by the data value
            /// </summary>
            ByData,
            /// <summary>
            /// For lists kept in the order the items are added; sorted anyway, they compare by data
            /// </summary>
            Unsorted
        };
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the display text for the combo box item.
        /// This may be run-time visible through data binding UI interface.
        /// </summary>
        /// <value>The display text.</value>
        public string Display
        {
            // No null check here, unlike the constructors; a null Display makes CompareTo throw
            // when this item is on the left.
            get { return this._display; }
            set { this._display = value; }
        }
        /// <summary>
        /// Gets or sets the item's underlying data for state management purposes.
        /// This may be run-time visible through data binding UI interface.
        /// The string version.
        /// </summary>
        /// <value>The data.</value>
        public string StringData
        {
            get { return this._stringData; }
            set
            {
                this._stringData = value;
                // Assigning either data property switches which value IsStringData reports and
                // which one ByData sorting uses.
                this.IsStringData = true;
            }
        }
        /// <summary>
        /// Gets or sets the item's underlying data for state management purposes.
        /// This may be run-time visible through data binding UI interface.
        /// The integer version.
        /// </summary>
        /// <value>The data.</value>
        public int IntData
        {
            get { return this._intData; }
            set
            {
                this._intData = value;
                this.IsStringData = false;
            }
        }

        /// <summary>
        /// Denotes whether or not this SimpleComboItem contains StringData (true)
        /// or IntData(false).
        /// </summary>
        /// <value><c>true</c> if [is string data]; otherwise, <c>false</c>.</value>
        public bool IsStringData
        {
            get; private set;
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>A <see cref="System.String"/> that represents this instance.</returns>
        public override string ToString()
        {
            return this._display;
        }
        #endregion

        #region IComparable Members

        /// <summary>
        /// Compares to.
        /// </summary>
        /// <param name="obj">The obj.</param>
        /// <returns></returns>
        public virtual int CompareTo( object obj )
        {
            // A null obj also fails this test and ends in the ArgumentException.
            if( obj is SimpleComboItem )
            {
                SimpleComboItem si = (SimpleComboItem)obj;

                // The sort mode and data kind of this item decide the comparison, so a list that
                // mixes modes or kinds can sort inconsistently.
                if( this.sortOrder == SortType.ByDisplay )
                {
                    // Culture-sensitive string comparison of the display texts.
                    return this.Display.CompareTo( si.Display );
                }
                else    // SortType.ByData
                {
                    if( this.IsStringData )
                    {
                        // Culture-sensitive string comparison, so "10" sorts before "9"; use
                        // IntData for numeric order.
                        return this.StringData.CompareTo( si.StringData );
                    }
                    else
                    {
                        // Uses the other item's IntData even when that item holds string data, in
                        // which case its IntData is 0 unless it was set.
                        return this.IntData.CompareTo( si.IntData );
                    }
                }
            }

            throw new ArgumentException( "object compared to is not of type: class SimpleComboItem" );
        }

        #endregion
    }
}
