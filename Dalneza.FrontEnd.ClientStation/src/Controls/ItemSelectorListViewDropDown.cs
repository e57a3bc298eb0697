/*
 * Shows the item selector's items in a virtual, owner-drawn ListView and filters them by the text
 * the user types. Initialize copies the controller's items, filters them, preselects the
 * controller's selected item and sizes the window. ApplyTextFilter filters again and lets the
 * behavior pick a default item. The current item is _selectedIndex, a position in _filteredItems.
 * It is shown by row colors in ListViewRetrieveVirtualItem, not by the ListView's own selection,
 * which is cleared at once. Forwarded keys, mouse hover and clicks move it and raise
 * SelectedItemChanged; Enter, activation and a left click close the list with reason Selected.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
	public class ItemSelectorListViewDropDown : DropDownBase, IItemSelectorListViewDropDown
	{
		#region fields

		private const int NoIndex = -1;
		/// <summary>
		/// Indexes _filteredItems, not _items. Every ApplyFilter call resets it to NoIndex.
		/// </summary>
		private int _selectedIndex = NoIndex;
		/// <summary>
		/// When the filter is empty this is the same list instance as _items.
		/// </summary>
		private List<object> _filteredItems;
		private readonly List<object> _items;
		private IItemSelectorController _itemSelectorController;
		private IItemSelectorBehavior _itemSelectorBehavior;
		private IComparer<object> _itemsComparer;
		/// <summary>
		/// The number of leading filtered items that came from the favorites. A separator line is
		/// drawn above the row at this index when it is above zero.
		/// </summary>
		private int _itemIndexToDrawLineBefore;

		#endregion

		#region constructors

		/// <summary>
		/// In virtual mode, rows are built on request in ListViewRetrieveVirtualItem; owner drawing
		/// lets listView_DrawItem add the separator.
		/// </summary>
		public ItemSelectorListViewDropDown()
		{
			InitializeComponent();
			SetStyle(ControlStyles.SupportsTransparentBackColor, true);
			listView.VirtualMode = true;
			listView.ShowItemToolTips = true;
			listView.OwnerDraw = true;
			_items = new List<object>();
		}

		#endregion

		#region public methods

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string TextFilter { get; private set; }

		/// <summary>
		/// Every call filters again and replaces the current item.
		/// </summary>
		public void ApplyTextFilter(string textFilter)
		{
			TextFilter = textFilter;
			OnTextFilterChanged();
		}

		#endregion

		#region IItemSelectorDropDown Members

		public event EventHandler<EventArgs> SelectedItemChanged;

		/// <summary>
		/// Null whenever _selectedIndex lies outside the current virtual list size.
		/// </summary>
		public object SelectedItem
		{
			get
			{
				if (CheckIndex(_selectedIndex))
				{
					return _filteredItems[_selectedIndex];
				}
				else
				{
					return null;
				}
			}
		}


		/// <summary>
		/// ItemSelectorDropDownHandler calls this once on each new instance. The filter must run
		/// before SetSelectedItem, which searches _filteredItems. TextFilter is still null here, so
		/// all items are shown.
		/// </summary>
		public void Initialize(IItemSelectorController itemSelectorController, IItemSelectorBehavior itemSelectorBehavior, IComparer<object> itemsComparer)
		{
			if (itemSelectorController == null)
			{
				throw new ArgumentNullException("itemSelectorController");
			}
			if (itemSelectorBehavior == null)
			{
				throw new ArgumentNullException("itemSelectorBehavior");
			}

			_itemSelectorController = itemSelectorController;
			_itemSelectorBehavior = itemSelectorBehavior;
			_itemsComparer = itemsComparer;

			listView.SmallImageList = _itemSelectorController.ImageList;
			_items.AddRange(_itemSelectorController.Items);
			ApplyFilter();
			SetSelectedItem();
			AdjustHeightAndWidth();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
					components.Dispose();
				listView.SmallImageList = null;
				listView.Dispose();
			}
			base.Dispose(disposing);
		}

		#region IMessageMapExtender Members

		public override MessageHandleMapping[] GetMessageHandleMap()
		{
			// Reading listView.Handle creates the list's window if it does not exist yet.
			var listViewMessageMapping = new MessageHandleMapping(0x020A, listView.Handle);
			return new [] {listViewMessageMapping};
		}

		#endregion

		#region IKeyHandlerDropDown Members

		/// <summary>
		/// The page size is rows that fit, minus one. For example, a client height of 200 and rows
		/// of 16 give 200/16 - 1 = 11. Down from NoIndex (-1) lands on 0. Enter closes the list but
		/// still runs the highlight step below. Keys not listed, and any key on an empty list,
		/// return false.
		/// </summary>
		public override bool KeysFromMaster(Keys key)
		{
			bool handled = false;

			int index = _selectedIndex;
			int pageSizeItems = 0;

			bool movingForward;

			if (listView.VirtualListSize > 0)
			{
				Rectangle itemRectangle = listView.GetItemRect(0);
				pageSizeItems = (listView.ClientRectangle.Height/itemRectangle.Height) - 1;
			}

			// Each key sets the direction used to step past unselectable items.
			movingForward = true;

			switch (key)
			{
				case Keys.Home | Keys.Control:
					index = 0;
					handled = true;
					break;
				case Keys.End | Keys.Control:
					index = listView.VirtualListSize - 1;
					movingForward = false;
					handled = true;
					break;
				case Keys.Enter:
					CloseDropDown(DropDownCloseReason.Selected);
					handled = true;
					break;
				case Keys.Down:
					index++;
					handled = true;
					break;
				case Keys.PageDown:
					index += pageSizeItems;
					movingForward = false;
					handled = true;
					break;
				case Keys.PageUp:
					index -= pageSizeItems;
					handled = true;
					break;
				case Keys.Up:
					index--;
					movingForward = false;
					handled = true;
					break;
			}

			if (handled && listView.VirtualListSize > 0)
			{
				index = MathHelper.Clamp(index, 0, listView.VirtualListSize - 1);

				// If only unselectable items lie ahead in the chosen direction, the key is
				// consumed and the current item is left unchanged.
				while (!_itemSelectorBehavior.IsSelectable(_filteredItems[index]))
				{
					if (movingForward)
					{
						if (index == listView.VirtualListSize - 1)
						{
							return true;
						}
						index++;
					}
					else
					{
						if (index == 0)
						{
							return true;
						}
						index--;
					}
				}

				// Both rows are redrawn so ListViewRetrieveVirtualItem rebuilds them with the old
				// and new colors.
				if (_selectedIndex != index)
				{
					//remove tone from previously selected index
					if ((_selectedIndex >= 0) && (_selectedIndex < listView.VirtualListSize))
					{
						listView.RedrawItems(_selectedIndex, _selectedIndex, true);
					}
					//add tone
					listView.RedrawItems(index, index, true);
				}

				_selectedIndex = index;
				// Raises SelectedItemChanged even when the index did not move.
				ScrollToSelectedIndex(_selectedIndex, true);

				return true; // mark our message handled
			}
			return false;
		}

		#endregion

		#endregion

		/// <summary>
		/// Empty text leaves nothing selected. Otherwise the behavior picks the index, given the
		/// filtered list and the favorites boundary, and the event is raised unless it returns
		/// NoIndex.
		/// </summary>
		protected internal void SetSelectedItemFromText(string searchText)
		{
			_selectedIndex = -1;
			if (!string.IsNullOrEmpty(searchText))
			{
				_selectedIndex = _itemSelectorBehavior.GetDefaultSelectedItemIndex(searchText, _filteredItems, _itemIndexToDrawLineBefore);
				ScrollToSelectedIndex();
			}
		}

		#region protected methods

		/// <summary>
		/// Keeps the single column as wide as the client area minus a vertical scroll bar. This is
		/// skipped when the client area is not wider than the scroll bar.
		/// </summary>
		protected override void OnSizeChanged(EventArgs e)
		{
			int clientRectangleWidth = ClientSize.Width;
			if (columnHeaderText != null && clientRectangleWidth > SystemInformation.VerticalScrollBarWidth)
			{
				columnHeaderText.Width = clientRectangleWidth - SystemInformation.VerticalScrollBarWidth;
			}
			base.OnSizeChanged(e);
		}

		protected virtual void OnTextFilterChanged()
		{
			ApplyFilter();
			SetSelectedItemFromText(TextFilter);
		}

		/// <summary>
		/// Method is protected internal for testing purpose
		/// </summary>
		protected internal void ApplyFilter(string filter)
		{
			// No filter shows every item, unsorted, with the separator at FavoriteItemCount.
			if (string.IsNullOrEmpty(filter))
			{
				_filteredItems = _items;
				_itemIndexToDrawLineBefore = _itemSelectorController.FavoriteItemCount;
			}
			else
			{
				_filteredItems = null;
				if (_items != null)
				{
					_filteredItems = new List<object>();
					_itemIndexToDrawLineBefore = 0;
					if (_itemSelectorBehavior.HandleFilter)
					{
						// The behavior fills _filteredItems itself and returns the favorites
						// boundary.
						_itemIndexToDrawLineBefore = _itemSelectorBehavior.ApplyFilter(filter, _filteredItems);
					}
					else
					{
						for (int i = 0; i < _items.Count; i++)
						{
							var item = _items[i];
							if ((item != null) && (_itemSelectorBehavior.IsPartOfFilteredList(item, filter)))
							{
								_filteredItems.Add(item);
								// For example, with FavoriteItemCount 3, keeping items 1, 2 and 4
								// gives a boundary of 2.
								if (i < _itemSelectorController.FavoriteItemCount)
								{
									_itemIndexToDrawLineBefore++;
								}
							}
						}
					}
					if (_itemsComparer != null)
					{
						var comparerWithPattern = _itemsComparer as IComparerWithPattern;
						if (comparerWithPattern != null)
						{
							comparerWithPattern.Pattern = filter;
						}

						// Each group is sorted on its own and then joined, so favorites stay above
						// the separator.
						List<object> listToDraw = _filteredItems.GetRange(0, _itemIndexToDrawLineBefore);
						List<object> listNotToDraw = _filteredItems.GetRange(_itemIndexToDrawLineBefore, _filteredItems.Count - _itemIndexToDrawLineBefore);
						listToDraw.Sort(_itemsComparer);
						listNotToDraw.Sort(_itemsComparer);
						listToDraw.AddRange(listNotToDraw);
						_filteredItems = listToDraw;
					}
				}
			}
			listView.BeginUpdate();
			// Changing the virtual size makes the list request its rows again.
			listView.VirtualListSize = _filteredItems != null ? _filteredItems.Count : 0;
			listView.EndUpdate();
			_selectedIndex = NoIndex;
		}

		#endregion

		#region private methods

		private void ListViewItemActivate(object sender, EventArgs e)
		{
			CloseDropDown(DropDownCloseReason.Selected);
		}

		/// <summary>
		/// The ListView's own selection is cleared at once, so rows are highlighted only through
		/// the colors in ListViewRetrieveVirtualItem.
		/// </summary>
		private void ListViewItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
		{
			if (e.IsSelected)
			{
				_selectedIndex = e.ItemIndex;
				listView.SelectedIndices.Clear(); // unselect
				OnSelectedItemChanged();
			}
		}

		/// <summary>
		/// Hovering moves the current item. Adding the row to SelectedIndices goes through
		/// ListViewItemSelectionChanged, which raises SelectedItemChanged and clears the selection
		/// again.
		/// </summary>
		private void ListViewMouseMove(object sender, MouseEventArgs e)
		{
			ListViewHitTestInfo info = listView.HitTest(e.Location);
			if ((info.Item != null) && (info.Item.Index >= 0))
			{
				int tempIndex = _selectedIndex;
				_selectedIndex = info.Item.Index;
				if (tempIndex != _selectedIndex)
				{
					listView.SelectedIndices.Add(_selectedIndex);
				}
				if (tempIndex != _selectedIndex)
				{
					//remove tone
					if (CheckIndex(tempIndex))
					{
						listView.RedrawItems(tempIndex, tempIndex, true);
					}
					//add tone
					if (CheckIndex(_selectedIndex))
					{
						listView.RedrawItems(_selectedIndex, _selectedIndex, true);
					}
				}
			}
		}

		private void ListViewMouseUp(object sender, MouseEventArgs e)
		{
			ListViewItem lvi = listView.GetItemAt(e.X, e.Y);
			bool leftClicked = (e.Button == MouseButtons.Left);
			if ((lvi != null) && leftClicked)
			{
				_selectedIndex = lvi.Index;
				// Closing is queued on the message loop rather than done inside the mouse event.
				this.BeginInvoke(new CloseDropDownDelegate(CloseDropDown), DropDownCloseReason.Selected);
			}
		}

		/// <summary>
		/// Rows outside _filteredItems get placeholder text. Unselectable items are grayed and
		/// never highlighted.
		/// </summary>
		private void ListViewRetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e)
		{
			string text = null;
			string toolTip = null;
			var lvI = new ListViewItem();
			bool notSelectable = false;

			if ((_filteredItems != null) && (e.ItemIndex < _filteredItems.Count))
			{
				object listViewItem = _filteredItems[e.ItemIndex];
				text = _itemSelectorBehavior.GetItemTextForList(listViewItem);
				if (_itemSelectorController.ShowItemIcons)
				{
					lvI.ImageIndex = _itemSelectorBehavior.GetItemImageIndex(listViewItem);
				}
				toolTip = _itemSelectorBehavior.GetItemToolTipForList(listViewItem);
				if (!_itemSelectorBehavior.IsSelectable(listViewItem))
				{
					lvI.ForeColor = SystemColors.GrayText;
					notSelectable = true;
				}
				FontStyle fontStyle = _itemSelectorBehavior.GetItemFontStyle(listViewItem);
				lvI.Font = new Font(lvI.Font, fontStyle);
			}
			lvI.Text = text ?? "?";
			lvI.ToolTipText = toolTip ?? "Tooltip?";

			if (!notSelectable && (e.ItemIndex == _selectedIndex))
			{
				lvI.BackColor = SystemColors.Highlight;
				lvI.ForeColor = SystemColors.HighlightText;
			}
			e.Item = lvI;
		}

		private void ApplyFilter()
		{
			ApplyFilter(TextFilter);
		}

		private bool CheckIndex(int index)
		{
			return (index >= 0) && (index < listView.VirtualListSize);
		}

		private void ScrollToSelectedIndex()
		{
			ScrollToSelectedIndex(_selectedIndex, true);
		}

		/// <summary>
		/// Width is the widest text plus 20, two 3D borders and a scroll bar. It is never less than
		/// the selector's width and is capped by GetDesiredWidth when that is positive. Height is
		/// the first row's height times the row count plus the 3D border height, and it only ever
		/// shrinks. For example, 5 rows of 16 with a border of 2 gives 82, which replaces a Height
		/// of 206.
		/// </summary>
		private void AdjustHeightAndWidth()
		{
			int selectorControlWidth = _itemSelectorController.GetSelectorControlWidth();
			int width = selectorControlWidth;
			int height = 0;
			// Rows are measured by the list's window: make it first (Windows makes it on the first
			// measure, Mono answers empty bounds without it).
			IntPtr listViewHandle = listView.Handle;
			if (listView.Items.Count > 0)
			{
				height = listView.Items[0].Bounds.Height*listView.Items.Count;
				height += SystemInformation.Border3DSize.Height;
				using (Graphics g = listView.CreateGraphics())
				{
					for (int i = 0; i < listView.Items.Count; i++)
					{
						int colWidth = Convert.ToInt32(g.MeasureString(listView.Items[i].Text, listView.Font).Width);
						colWidth += 20;
						colWidth += SystemInformation.Border3DSize.Width*2;
						colWidth += SystemInformation.VerticalScrollBarWidth;
						width = Math.Max(width, colWidth);
					}
				}
			}
			if (width > selectorControlWidth)
			{
				if (_itemSelectorBehavior.GetDesiredWidth() > 0)
				{
					Width = Math.Min(width, _itemSelectorBehavior.GetDesiredWidth());
				}
				else
				{
					Width = width;
				}
			}
			else
			{
				Width = selectorControlWidth;
			}
			if (height < Height)
			{
				Height = height;
			}
		}

		private void ScrollToSelectedIndex(int index, bool selectedChanged)
		{
			// With NoIndex nothing is scrolled and no event is raised.
			if (index != NoIndex)
			{
				EnsureVirtualItemVisible(index);
				if (selectedChanged)
				{
					OnSelectedItemChanged();
				}
			}
		}

		private void OnSelectedItemChanged()
		{
			SelectedItemChanged.SafeInvoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Picks the first filtered item the controller reports as selected.
		/// </summary>
		private void SetSelectedItem()
		{
			_selectedIndex = NoIndex;
			foreach (object item in _filteredItems)
			{
				if (_itemSelectorController.IsItemSelected(item))
				{
					_selectedIndex = _filteredItems.IndexOf(item);
					break;
				}
			}
			ScrollToSelectedIndex();
		}

		private void EnsureVirtualItemVisible(int index)
		{
			if (listView.IsDisposed)
			{
				return;
			}
			else
			{
				// FindItemWithText on a virtual list is answered by listView_SearchForVirtualItem,
				// using the selected item's list text.
				ListViewItem item = listView.FindItemWithText(_itemSelectorBehavior.GetItemTextForList(SelectedItem));
				if (item != null)
				{
					item.EnsureVisible();
				}
			}
		}

		/// <summary>
		/// Matches the whole text exactly, by ordinal comparison. Down scans from StartIndex to the
		/// end, and Up scans from the end back to StartIndex. e.Index stays unset when nothing
		/// matches.
		/// </summary>
		private void listView_SearchForVirtualItem(object sender, SearchForVirtualItemEventArgs e)
		{
			if (e.Direction == SearchDirectionHint.Down)
			{
				for (int i = e.StartIndex; i < _filteredItems.Count; i++)
				{
					string parkingNumber = _itemSelectorBehavior.GetItemTextForList(_filteredItems[i]);

					if (string.CompareOrdinal(e.Text, parkingNumber) == 0)
					{
						e.Index = i;
						break;
					}
				}
			}
			else if (e.Direction == SearchDirectionHint.Up)
			{
				for (int i = _filteredItems.Count - 1; i >= e.StartIndex; i--)
				{
					string parkingNumber = _itemSelectorBehavior.GetItemTextForList(_filteredItems[i]);

					if (string.CompareOrdinal(e.Text, parkingNumber) == 0)
					{
						e.Index = i;
						break;
					}
				}
			}
		}

		private void listView_DrawItem(object sender, DrawListViewItemEventArgs e)
		{
			Graphics gr = e.Graphics;

			e.DrawDefault = true;
			// Draws a black line one pixel above the first row after the favorites, across the
			// drop-down's width.
			if (_itemIndexToDrawLineBefore > 0 && e.ItemIndex == _itemIndexToDrawLineBefore)
			{
				var p1 = new Point(e.Bounds.X, (e.Bounds.Y - 1));
				var p2 = new Point(Width, (e.Bounds.Y - 1));
				using (var pen = new Pen(Brushes.Black))
				{
					gr.DrawLine(pen, p1, p2);
				}
			}
		}

		#endregion

		#region private generated code

		private IContainer components;
		private ListView listView;
		private ColumnHeader columnHeaderText;

		private void InitializeComponent()
		{
			listView = new ListView();
			columnHeaderText = new ColumnHeader();
			SuspendLayout();
			// 
			// listView
			// 
			listView.BorderStyle = BorderStyle.None;
			listView.Columns.AddRange(new ColumnHeader[] {columnHeaderText});
			listView.Dock = DockStyle.Fill;
			listView.FullRowSelect = true;
			listView.HeaderStyle = ColumnHeaderStyle.None;
			listView.HideSelection = false;
			listView.Location = new Point(0, 0);
			listView.Margin = new Padding(2);
			listView.MultiSelect = false;
			listView.Name = "listView";
			listView.Size = new Size(123, 206);
			listView.TabIndex = 0;
			listView.UseCompatibleStateImageBehavior = false;
			listView.View = View.Details;
			listView.VirtualMode = true;
			listView.ItemActivate += ListViewItemActivate;
			listView.ItemSelectionChanged += ListViewItemSelectionChanged;
			listView.RetrieveVirtualItem += ListViewRetrieveVirtualItem;
			listView.SearchForVirtualItem += listView_SearchForVirtualItem;
			listView.MouseMove += ListViewMouseMove;
			listView.MouseUp += ListViewMouseUp;
			listView.DrawItem += listView_DrawItem;
			// 
			// columnHeaderText
			// 
			columnHeaderText.Text = "Text";
			// 
			// ItemSelectorListViewDropDown
			// 
			AutoScaleDimensions = new SizeF(96F, 96F);
			this.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
			BackColor = SystemColors.Window;
			AutoScaleMode = AutoScaleMode.Dpi;
			ClientSize = new Size(123, 206);
			Controls.Add(listView);
			DoubleBuffered = true;
			Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
			Margin = new Padding(2);
			Name = "ItemSelectorListViewDropDown";
			ResumeLayout(false);
		}

		#endregion

		#region IItemSelectorListViewDropDown members

		/// <summary>
		/// Lets ItemSelectorDropDownHandler check the control's disposed state before disposing it.
		/// </summary>
		bool IItemSelectorListViewDropDown.IsDisposed { get { return IsDisposed; } }

		#endregion
	}
}
