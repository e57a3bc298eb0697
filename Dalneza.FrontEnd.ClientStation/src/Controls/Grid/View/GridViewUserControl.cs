/*
 * Wraps one GridView that fills the control and is configured in the constructor. Initialize then
 * wires the grid's zoom, context-menu, column-selector and persistence events, so it must run
 * before any of them reach this control. Context-menu and persistence events are raised again from
 * this control, so consumers subscribe here. Mouse-wheel zoom steps one font shared by the cells
 * and the headers. Export methods fetch views from the grid and pass them through virtual
 * customisation hooks, and SetDataToClipboard puts the selected rows on the clipboard as CSV,
 * tab-separated text and HTML. The user-group methods move items in or out of user groups and keep
 * grouping by the user-group property in step.
 */
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.Properties;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;

#pragma warning disable CA2201, CA2214, CA2101, CA1275, CS8765, CS8767  // Loosen up!

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
	{
	public class GridViewUserControl : UserControl
		{
		#region Private data members...

		private readonly GridView _gridView;

		#endregion Private data members...

		#region Constructor...

		public GridViewUserControl()
			{
			this._gridView = new GridView();
			// BeginInit and SuspendLayout bracket the property setup below, and EndInit and
			// ResumeLayout close it once the grid has been added.
			this._gridView.BeginInit();
			this.SuspendLayout();

			// _gridView
			this._gridView.AllowUserToDragRows = true;
			this._gridView.AllowUserToOrderColumns = true;
			this._gridView.BackColor = SystemColors.ControlDark;
			this._gridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
			this._gridView.Dock = DockStyle.Fill;
			this._gridView.DoubleBuffering = true;
#pragma warning disable S4275
			this._gridView.Location = new Point(0, 0);

#pragma warning restore S4275
			this._gridView.TabIndex = 0;
			this._gridView.ContextMenuStrip = new ContextMenuStrip();

			// GridViewUserControl
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this._gridView);

			this._gridView.EndInit();
			this.ResumeLayout(false);
			}

		/// <summary>
		/// Each call adds another subscription to every grid event, so calling it twice makes each
		/// handler run twice; an override should call this base version or the events are not
		/// forwarded.
		/// </summary>
		public virtual void Initialize()
			{
			UIHelper.SetupGridView(this._gridView);

			this._gridView.MouseWheelZoomEnabled = true;
			this._gridView.MouseWheelZoom += this.GridView_MouseWheelZoom;
			this._gridView.ContextMenuNeeded += this.GridView_ContextMenuNeeded;
			this._gridView.ColumnHeaderContextMenuNeeded += this.GridView_ColumnHeaderContextMenuNeeded;
			this._gridView.ColumnAndGroupSelectorNeeded += this.GridView_ColumnAndGroupSelectorNeeded;
			this._gridView.PersistenceStateChanged += this.GridView_PersistenceStateChanged;
			}

		#endregion Constructor...

		#region IGridView implementation...

		public GridView GridView
			{
			get
				{
				return this._gridView;
				}
			}

		public Font CurrentFont
			{
			get
				{
				// Falls back to the grid's own Font when the cell style has no font of its own.
				return this._gridView.DefaultCellStyle.Font ?? this._gridView.DataGridView.Font;
				}
			set
				{
				// Headers and cells get the same font, so zooming scales both together.
				this._gridView.ColumnHeadersDefaultCellStyle.Font = value;
				this._gridView.DefaultCellStyle.Font = value;
				}
			}

		/// <summary>
		/// Gathers the DataPropertyName of every text and price column, going down into grouped
		/// columns; any other column type is left out. A text column "Name" next to a group holding
		/// a price column "Bid" gives ["Name", "Bid"].
		/// </summary>
		public virtual void SetupFilterHighlightControl(FilterAndHighlightControl filterHighlightControl)
			{
			List<string> fields = new();
			GridViewColumnCollection columns = this.GridView.Columns;
			AddFilterColumns(columns, fields);

			this.SetupFilterHighlightControl(filterHighlightControl, fields.ToArray());
			}

		private static void AddFilterColumns(IEnumerable<GridViewColumn> columns, List<string> fields)
			{
			foreach (GridViewColumn column in columns)
				{
				if (column is GridViewTextBoxColumn || column is GridViewPriceColumn)
					{
					fields.Add(column.DataPropertyName);
					}
				else
					{
					if (column is GridViewGroupedColumn)
						{
						var groupedColumn = (GridViewGroupedColumn)column;
						AddFilterColumns(groupedColumn.Columns, fields);
						}
					}
				}
			}

		public virtual void SetupFilterHighlightControl(FilterAndHighlightControl filterHighlightControl, string[] fields)
			{
			filterHighlightControl.ViewModel = this.GridView.ViewModel;
			filterHighlightControl.GridView = this.GridView;
			filterHighlightControl.MatchedProperty = fields;

			// The highlighter is not stored; this method keeps no reference to it.
			_ = new CellTextHighlighter(this.GridView, filterHighlightControl, fields);
			}

		public ExportView GetGridExportViewForHTML()
			{
			// The on-screen HTML view goes through CustomiseExportViewForHtml, and the copy and
			// CSV views go through CustomiseExportView. By default the first calls the second, so
			// all three get the same changes unless the HTML hook is overridden.
			ExportView view = this.GridView.GetExportViewForHTML();
			this.CustomiseExportViewForHtml(view);
			return view;
			}

		public ExportView GetGridExportViewForHTMLForCopy()
			{
			ExportView view = this.GridView.GetExportViewForHTML();
			this.CustomiseExportView(view);
			return view;
			}

		public ExportView GetGridExportViewForCSV()
			{
			ExportView view = this.GridView.GetExportViewForCSV();
			this.CustomiseExportView(view);
			return view;
			}

		public void SetDataToClipboard(IDataObject clipboardData)
			{
#pragma warning disable S1905
			IEnumerable<IGridItem> selectedItems = this.GridView.ViewModel.SelectedRowItems;
#pragma warning restore S1905
			// With nothing selected, clipboardData is left untouched.
			if (!selectedItems.Any())
				{
				return;
				}

			ExportView view = this.GetGridExportViewForHTMLForCopy();
			// The null separator leaves the choice to GetCSV's default; the next line asks for
			// tabs.
			string csvString = view.GetCSV(selectedItems, null);
			string tabSeparatedString = view.GetCSV(selectedItems, "\t");
			string htmlString = view.GetHTMLTable(selectedItems, false);

			StringBuilder sb = new();
			// Clipboard HTML header; its markers are replaced below by the UTF-8 byte offsets of the
			// HTML and of the rows, in nine digits as long as the markers. The text before the rows
			// is ASCII, so its length in characters is its length in bytes.
			sb.AppendLine("Version:0.9 \r\n\t\t\t\t\t\t\t\t\tStartHTML:<<<<<<<<1 \r\n\t\t\t\t\t\t\t\t\tEndHTML:<<<<<<<<2 \r\n\t\t\t\t\t\t\t\t\tStartFragment:<<<<<<<<3 \r\n\t\t\t\t\t\t\t\t\tEndFragment:<<<<<<<<4 \r\n\t\t\t\t\t\t\t\t\tStartSelection:<<<<<<<<3 \r\n\t\t\t\t\t\t\t\t\tEndSelection:<<<<<<<<4");
			// startHtml is the header length, including its trailing newline.
			int startHtml = sb.Length;
			sb.AppendLine("<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.0 Transitional//EN\">");
			sb.Append("<html><body>");
			int startFragment = sb.Length;
			// Measured in UTF-8 bytes before the rows are appended, because offsets are byte
			// counts: rows holding a single "é" (1 char, 2 bytes) give endFragment = startFragment
			// + 2.
			int endFragment = startFragment + Encoding.UTF8.GetByteCount(htmlString);
			sb.Append(htmlString);
			sb.Append("</body></html>");
			// Each Replace searches only the first startHtml characters, so marker text inside the
			// rows is never touched. Markers 3 and 4 each appear twice and both copies are
			// replaced. EndHTML adds the 14 characters of "</body></html>": an endFragment of 300
			// gives "000000314".
			sb.Replace("<<<<<<<<1", startHtml.ToString("D9"), 0, startHtml).Replace("<<<<<<<<2", (endFragment + "</body></html>".Length).ToString("D9"), 0, startHtml)
				.Replace("<<<<<<<<3", startFragment.ToString("D9"), 0, startHtml).Replace("<<<<<<<<4", endFragment.ToString("D9"), 0, startHtml);
			htmlString = sb.ToString();

			// Plain-text targets get tab-separated columns, CSV consumers get the
			// default-separator form, and HTML targets get the table with the header built above.
			clipboardData.SetData(DataFormats.CommaSeparatedValue, csvString);
			clipboardData.SetData(DataFormats.UnicodeText, tabSeparatedString);
			clipboardData.SetData(DataFormats.Text, true, tabSeparatedString);
			clipboardData.SetData(DataFormats.Html, htmlString);
			}

		#endregion IGridView implementation...

		#region Virtual methods...

		public virtual void CustomiseExportView(ExportView view)
			{
			}

		public virtual void CustomiseExportViewForHtml(ExportView view)
			{
			this.CustomiseExportView(view);
			}

		#endregion Virtual methods...

		#region Protected and Virtual methods...

		/// <summary>
		/// Whether the group exists is checked before the items move, because adding items can
		/// create it. Only a newly created group has its header opened for editing. Adding to a
		/// missing "Group A" runs the callback first and then EditUserGroup("Group A"); removal
		/// ignores groupName.
		/// </summary>
		public void ProcessUserGroupAdditionOrRemoval(IEnumerable items, string groupName, bool needRemoval, ThreadStart? groupProcessingNotificationCallback)
			{
			bool doesGroupAlreadyExists = DoesGroupExists(groupName);

			if (needRemoval)
				RemoveItemsFromUserGroup(items);
			else
				AddItemsToUserGroup(items, groupName);

			if (groupProcessingNotificationCallback != null)
				groupProcessingNotificationCallback();

			if (!needRemoval && !doesGroupAlreadyExists)
				EditUserGroup(groupName);
			}

		private void GridView_MouseWheelZoom(object? sender, MouseEventArgs e)
			{
			// A positive wheel delta grows the font one step, and zero or a negative delta shrinks
			// it.
			bool bigger = e.Delta > 0;
			float pointSize = this.CurrentFont.SizeInPoints;
			float newPointSize;
			if (bigger)
				{
				newPointSize = GridUtils.GetLargerFontSize(pointSize, 1);
				}
			else
				{
				newPointSize = GridUtils.GetSmallerFontSize(pointSize, 1);
				}

			// When GridUtils returns the same size, the font object is kept, but
			// CurrentFontChanged is still raised below.
			if (newPointSize != pointSize)
				{
				// Keeps the family and style and sets the new size in points.
				Font newFont = new(this.CurrentFont.FontFamily, newPointSize, this.CurrentFont.Style, GraphicsUnit.Point);
				this.CurrentFont = newFont;
				}

			this.OnCurrentFontChanged();
			}

		public event EventHandler<EventArgs>? CurrentFontChanged;

		protected virtual void OnCurrentFontChanged()
			{
			this.CurrentFontChanged.SafeInvoke(this, EventArgs.Empty);
			}

		public event EventHandler<ContextMenuEventArgs>? ContextMenuNeeded;

		protected virtual void OnContextMenuNeeded(ContextMenuEventArgs args)
			{
			this.ContextMenuNeeded.SafeInvoke(this, args);
			}

		private void GridView_ContextMenuNeeded(object? sender, ContextMenuEventArgs e)
			{
			this.OnContextMenuNeeded(e);
			}

		public event EventHandler<ContextMenuEventArgs>? ColumnHeaderContextMenuNeeded;

		protected virtual void OnColumnHeaderContextMenuNeeded(ContextMenuEventArgs args)
			{
			this.ColumnHeaderContextMenuNeeded.SafeInvoke(this, args);
			}

		private void GridView_ColumnHeaderContextMenuNeeded(object? sender, ContextMenuEventArgs e)
			{
			this.OnColumnHeaderContextMenuNeeded(e);
			}

		private void GridView_ColumnAndGroupSelectorNeeded(object? sender, EventArgs e)
			{
			this.ShowColumnAndGroupSelector(ClientStation.Strings.SettingsTabVisibleColumns);
			}

		/// <summary>
		/// This base version throws, so a subclass whose grid can raise
		/// ColumnAndGroupSelectorNeeded has to override it.
		/// </summary>
		public virtual void ShowColumnAndGroupSelector(string settingsTabPage)
			{
			throw new NotImplementedException("Implement ShowColumnAndGroupSelector()!");
			}

		public event EventHandler<EventArgs>? PersistenceStateChanged;

		protected void OnPersistenceStateChanged(EventArgs args)
			{
			this.PersistenceStateChanged.SafeInvoke(this, args);
			}

		private void GridView_PersistenceStateChanged(object? sender, EventArgs e)
			{
			this.OnPersistenceStateChanged(e);
			}

		/// <summary>
		/// Scans the displayed items for a non-null user group whose value text equals name, then
		/// focuses and edits the first match; with no match, nothing happens.
		/// </summary>
		protected void EditUserGroup(string name)
			{
			// See if the newly added group exists in the Grid...
			foreach (IGridItem item in this.GridView.ViewModel.DisplayList)
				{
				if (item is IGridGroupItem)
					{
					IGridGroupItem groupItem = (IGridGroupItem)item;

					if (groupItem.IsNonNullUserGroupItem)
						{
						if (groupItem.GroupInstanceValue.Value.ToString() == name)
							{
							this.GridView.SetFocusAt(groupItem);
							this.GridView.EditGroupHeader(groupItem);
							return;
							}
						}
					}
				}
			}

		private bool DoesGroupExists(string name)
			{
			bool doesGroupExists = this.GridView.ViewModel.GetAllUserGroupNames().Contains(name);
			return doesGroupExists;
			}

		/// <summary>
		/// Removes given set of items from User Group.
		/// </summary>
		/// <param name="items"></param>
		private void RemoveItemsFromUserGroup(IEnumerable items)
			{
			// Passing a null group name is what moves the items out of their user group here.
			this.GridView.ViewModel.AddItemsToUserGroup(items, null);

			// If we removed all of groups, we need to irase user grop filter.
			if (this.GridView.ViewModel.GetAllUserGroupNames().Count == 0)
				{
				GridGroupDescriptions? groupDescriptions = this.GridView.ViewModel.GroupDescriptions;
				if (groupDescriptions != null)
					{
					for (int i = 0; i < groupDescriptions.Count; i++)
						{
						if (groupDescriptions[i].PropertyName == this.GridView.ViewModel.UserGroupPropertyName)
							{
							groupDescriptions.RemoveAt(i);
							this.GridView.ViewModel.ApplyGroups(groupDescriptions);
							return;
							}
						}
					}
				}
			}

		private void AddItemsToUserGroup(IEnumerable items, string? groupName)
			{
			this.GridView.ViewModel.AddItemsToUserGroup(items, groupName);
#pragma warning disable RCS1104
			// Set user grouping into Insert into group descriptions property.
			if (this.GridView.ViewModel.GroupDescriptions == null || !this.GridView.ViewModel.GroupDescriptions.IsGroupingByPropertyName(this.GridView.ViewModel.UserGroupPropertyName))
				{
				GridGroupDescriptions? groupDescriptions = this.GridView.ViewModel.GroupDescriptions;
				if (groupDescriptions == null)
					{
					groupDescriptions = new GridGroupDescriptions();
					}

				// The user-group grouping goes in at index 0, first in the grouping order, sorted
				// ascending.
				groupDescriptions.Insert(0, new GridGroupDescription() { PropertyName = this.GridView.ViewModel.UserGroupPropertyName, SortOrder = System.Windows.Forms.SortOrder.Ascending });

				this.GridView.ViewModel.ApplyGroups(groupDescriptions);
				}
#pragma warning restore RCS1104
			}

		#endregion Protected and Virtual methods...
		}
	}
