#region Using directives

using System;
using System.Collections;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;

#endregion

namespace Dalneza.FrontEnd.ClientStation.Modules
{
	/// <summary>
	/// This class is an implementation of the 'IComparer' interface.
	/// </summary>
	internal sealed class ListViewColumnSorter : IComparer
	{
		#region Constructors

		/// <summary>
		/// Class constructor.  Initializes various elements
		/// </summary>
		public ListViewColumnSorter()
		{
			// Initialize the column to '6'
            SortColumn = 6;

			// Initialize the sort order to 'none'
			Order = SortOrder.None;
			
			// Initialize the CaseInsensitiveComparer object
			_objectCompare = new CaseInsensitiveComparer();
		}

		#endregion

		#region Private Fields

		/// <summary>
		/// Specifies the column to be sorted
		/// </summary>
		private int _columnToSort;

		/// <summary>
		/// Specifies the order in which to sort (i.e. 'Ascending').
		/// </summary>
		private SortOrder _orderOfSort;

		/// <summary>
		/// Case insensitive comparer object.
		/// </summary>
		private readonly CaseInsensitiveComparer _objectCompare;

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the number of the column to which to apply the sorting operation (Defaults to '6').
		/// </summary>
		public int SortColumn
		{
			// No range check here. Compare indexes SubItems with this value, so with the default
			// of 6 every item needs at least seven subitems.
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
			set
			{
				_orderOfSort = value;
			}
			get
			{
				return _orderOfSort;
			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// This method is inherited from the IComparer interface.
		/// It compares the two objects passed using a case insensitive comparison.
		/// </summary>
		/// <param name="x">First object to be compared</param>
		/// <param name="y">Second object to be compared</param>
		/// <returns>The result of the comparison. "0" if equal, negative 
		/// if 'x' is less than 'y' and positive if 'x is greater than 'y'</returns>
		public int Compare(object x, object y)
		{
			int compareResult;
			DateTime dateX, dateY;

			ListViewItem listviewX = (ListViewItem) x;
			ListViewItem listviewY = (ListViewItem) y;
			
			// Tags are the tie-breaker. A null Tag converts to 0, and a non-numeric string Tag
			// throws.
			int xTag = Convert.ToInt32(listviewX.Tag);
			int yTag = Convert.ToInt32(listviewY.Tag);

			// Parsing tries the current culture's general formats first, then the application's
			// custom date-time format.
			bool isDateX = DateTime.TryParse(listviewX.SubItems[_columnToSort].Text,
			                                 Thread.CurrentThread.CurrentCulture,
			                                 DateTimeStyles.None, out dateX);
			if (!isDateX)
			    isDateX = DateTime.TryParseExact(listviewX.SubItems[_columnToSort].Text,
			                                     Formatting.GetDateTimeCustomFormat(Thread.CurrentThread.CurrentCulture),
			                                     Thread.CurrentThread.CurrentCulture,
			                                     DateTimeStyles.None, out dateX);

			bool isDateY = DateTime.TryParse(listviewY.SubItems[_columnToSort].Text,
			                                 Thread.CurrentThread.CurrentCulture,
			                                 DateTimeStyles.None, out dateY);
			if (!isDateY)
			    isDateY = DateTime.TryParseExact(listviewY.SubItems[_columnToSort].Text,
			                                     Formatting.GetDateTimeCustomFormat(Thread.CurrentThread.CurrentCulture),
			                                     Thread.CurrentThread.CurrentCulture,
			                                     DateTimeStyles.None, out dateY);

			// Cells are compared as dates only when both parse. If either fails, both are compared
			// as text.
			if (isDateX && isDateY)
			{
				// Equal dates fall back to the Tag order, with the larger Tag sorting after.
				if (dateX > dateY)
					compareResult = 1;
				else if (dateX < dateY)
					compareResult = -1;
				else
					if (xTag > yTag)
						compareResult = 1;
					else
						compareResult = -1;
			}
			else
			{
				// Text compare is case-insensitive and character-wise, so "10" sorts before "9".
				compareResult = _objectCompare.Compare(listviewX.SubItems[_columnToSort].Text,
				                                       listviewY.SubItems[_columnToSort].Text);
				if (compareResult == 0)
				{
					if (xTag > yTag)
						compareResult = 1;
					else
						compareResult = -1;
				}
			}
			
			// With SortOrder.None every pair compares equal, so the sort imposes no order.
			if (_orderOfSort == SortOrder.Ascending)
				// Return the result of the comparison
				return compareResult;
			else if (_orderOfSort == SortOrder.Descending)
				// Return the negative of the result of the comparison
				return (-compareResult);
			else
				// Return '0' to indicate they are equal
				return 0;
		}

		#endregion
	}
}
