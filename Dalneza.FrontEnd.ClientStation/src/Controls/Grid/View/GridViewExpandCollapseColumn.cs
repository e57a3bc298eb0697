using System;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel;
using System.Drawing;
using System.ComponentModel;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
	/// <summary>
	/// Column that shows +/- expanders and tree lines for groups and linked rows. Its width follows
	/// the deepest group indent, and it hides itself when there is nothing to indent.
	/// </summary>
	public class GridViewExpandCollapseColumn : GridViewColumn
	{
		public const string SColumnName = "Expand/Collapse";
		private const int WidthPerIndent = 12;
		/// <summary>
		/// Fixed padding added once, whatever the depth. With three indent levels the width is 12 *
		/// 3 + 6 = 42 pixels.
		/// </summary>
		private const int WidthPadding = 2 + 2 + 2;
	
		public GridViewExpandCollapseColumn(GridView gridView) : base(new DataGridViewExpandCollapseColumn())
		{
			Name = SColumnName;
			HeaderText = null;
			ReadOnly = true;
			SortMode = GridViewColumnSortMode.ProgrammaticNoGlyph;
			IsAutoSized = false;
			Frozen = false;
			AppearsInColumnSelector = false;
			AppearsInGroupSelector = false;
			FixedDisplayIndex = 0;
			
			// Width and visibility depend on the view model, so they are recalculated whenever it
			// changes, as well as once here.
			gridView.ViewModelChanged += ViewModel_ViewModelChanged;
			RecalculateColumnWidth(gridView);
			// The header cell is replaced so the header can expand or collapse all top-level
			// groups.
			DataGridColumn.HeaderCell = new ColumnHeaderCell(this);
		}
		
		public override GridViewColumn.CellDragMode GetCellDragMode(int rowIndex)
		{
			return CellDragMode.Always;
		}
		
		/// <summary>
		/// Width of a column that holds exactly one indent level: 6 + 12 = 18.
		/// </summary>
		public static int WidthWithOneLevel { get { return WidthPadding + WidthPerIndent; } }
		
		#region Event handling

		// We recalculate and repaint when the view model or its groups change or when items are added
		private void ViewModel_ViewModelChanged(object sender, ViewModelChangedEventArgs e)
		{
			switch (e.ChangeType)
			{
				case ViewModelChangeType.Viewmodel:
				case ViewModelChangeType.Group:
				case ViewModelChangeType.ItemsAdded:
					RecalculateColumnWidth((GridView) sender);
					// Row index -1 targets the header cell, whose icon depends on the group state.
					this.GridView.InvalidateCell(Name, -1);
					break;
			}					
		}
		#endregion
		
		/// <summary>
		/// Sets Visible and Width from the group nesting depth. Nothing changes while the view
		/// model is null.
		/// </summary>
		internal void RecalculateColumnWidth(GridView gridView)
		{
			var viewModel = gridView.ViewModel;
			if (viewModel != null)
			{
				int maximumIndent = gridView.GroupHeaderStyles.GetMaximumIndentForCurrentGroups(viewModel.GroupDescriptions);
				
				if (viewModel.ItemLinkageProvider != null && viewModel.ItemLinkageProvider.HasLinkedItems)
				{
					// If linkage enabled: If there are no group descriptors, or more than one group descriptor, or the 
					// first descriptor's group type is not full width, then show extra indent to account for linked items.
					if (viewModel.GroupDescriptions == null || viewModel.GroupDescriptions.Count == 0 ||
					    viewModel.GroupDescriptions.Count > 1 || gridView.GroupHeaderStyles[0].HeaderType != GroupHeaderType.FullWidth)
					{
						// This extra level must match the one added in ComputeIconBounds, or icons
						// and tree lines land in the wrong slot.
						maximumIndent++;
					}
				}

				if (maximumIndent == 0)
				{
					// No groups or indents. Do not show expand/collapse column
					Visible = false;

					// The hidden column takes the minimum width of 2: a width under MinimumWidth is
					// raised to it by .NET and refused by Mono.
					DataGridViewColumn.MinimumWidth = 2;
					DataGridViewColumn.Width = DataGridViewColumn.MinimumWidth;
				}
				else
				{
					// Show column and compute the width
					Visible = gridView.ExpandCollapseColumnVisible;

					// Indenting = # of indents * margin + constant padding
					DataGridViewColumn.Width = WidthPerIndent * maximumIndent + WidthPadding;
				}
			}
		}

		protected class DataGridViewExpandCollapseColumn : DataGridViewColumn
		{
			internal DataGridViewExpandCollapseColumn() : base(new DataGridViewExpandCollapseCell()) {}
		}
		internal class DataGridViewExpandCollapseCell : DataGridViewTextBoxCell, IPaintableCell
		{
			private static readonly ImageList s_imageListSmall;
			private static readonly ImageList s_imageListLarge;
			private static Size s_imageDimensions;

			static DataGridViewExpandCollapseCell()
			{
				s_imageListSmall = GridUtils.LoadImageList("grid-exp-col-small.png", new Size(10, 10));
				s_imageListLarge = GridUtils.LoadImageList("grid-exp-col-large.png", new Size(16, 16));

				// Sample an image to compute our sizing constants
				Image sampleImage = s_imageListSmall.Images[0];
				s_imageDimensions = new Size(sampleImage.Width, sampleImage.Height);
			}

			#region IPaintableCell Members
			public object GetClipboardContentForCellInternal(int rowIndex, bool firstCell, bool lastCell, bool inFirstRow,
			                                                 bool inLastRow, string format)
			{
				return GetClipboardContent(rowIndex, firstCell, lastCell, inFirstRow, inLastRow, format);
			}

			public Size GetPreferredSizeInternal(Graphics graphics, DataGridViewCellStyle cellStyle, int rowIndex, Size constraintSize)
			{
			    return GetPreferredSize(graphics, cellStyle, rowIndex, constraintSize);
			}

		    protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState,
			                              object value, object formattedValue, string errorText,
			                              DataGridViewCellStyle dgvCellStyle, DataGridViewAdvancedBorderStyle dgvAdvancedBorderStyle,
			                              DataGridViewPaintParts paintParts)
			{
				GridUtils.CellPaint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText,
				                          dgvCellStyle, dgvAdvancedBorderStyle, paintParts, this, this, true);
			}

			public void PaintInternal(CellPaintMethodArgs args)
			{
				GridView gridView = DataGridView.Tag as GridView;
				// The cell's row index is taken as an index into DisplayList, so the grid rows
				// must stay in step with that list.
				IGridItem gridModelItem = gridView.ViewModel.DisplayList[args.RowIndex];
				var groupItem = gridModelItem as IGridGroupItem;
				var rowItem = gridModelItem as IGridRowItem;

				// Change the border rendering for full width rows: We don't render anything to the left, since the
				// tree renderer will render the vertical bar from the cell above
				GridViewCellStyle cellStyle = args.DgvCellStyle.Tag as GridViewCellStyle;
				args.DgvAdvancedBorderStyle = GridUtils.GetDGVBorderStyle(cellStyle, args.DgvAdvancedBorderStyle);
				if (groupItem != null && args.DgvAdvancedBorderStyle.Right == DataGridViewAdvancedCellBorderStyle.Single)
				{
					var gridStyle = args.DgvCellStyle.Tag as GridViewStyle;
					var headerType = (GroupHeaderType) (gridStyle.GetProperty(GridViewStyle.StyleProperty.GroupHeaderType));
					if (headerType != GroupHeaderType.SummaryData)
						args.DgvAdvancedBorderStyle.Right = DataGridViewAdvancedCellBorderStyle.None;
				}


				// Remove selection from what the base implementation renders
				var paintParts = GridUtils.RemoveContentAndSelectionPaintParts(args.PaintParts);
				base.Paint(args.Graphics, args.ClipBounds, args.CellBounds, args.RowIndex, args.CellState,
				           args.Value, args.FormattedValue, args.ErrorText,
				           args.DgvCellStyle, args.DgvAdvancedBorderStyle,
				           paintParts);

				// Render +/- or collapse/expand state if applicable
				if (GridUtils.IsRenderingContent(args.PaintParts))
				{
					// Here rowItem is assumed non-null whenever groupItem is null, since every
					// displayed item is one of the two kinds.
					if (groupItem != null || rowItem.IsLinkedParentItem)	// Parent linked child items show the +/- expander
					{
						int rowIndex = args.RowIndex;

	                    Rectangle rowBounds = DataGridView.GetRowDisplayRectangle(rowIndex, false);
						// Row bounds are shifted by the scroll offset so they line up with the
						// client cursor position used for the hover test.
						rowBounds.X -= DataGridView.HorizontalScrollingOffset;
						Point cursorPosition = DataGridView.PointToClient(Cursor.Position);

						bool isMouseOverIcon = HitTest(cursorPosition, rowBounds, gridModelItem, gridView, args.RowIndex);
						// Image lists run in pairs of expanded and collapsed: indices 0 and 1 are
						// normal, 2 and 3 are hover. Adding 1 picks the collapsed image.
						int candidateIndex = isMouseOverIcon ? 2 : 0;
						// Only level-1 groups get the 16-pixel icons. Deeper groups and linked
						// rows use the 10-pixel ones.
						bool isLargeImage = (groupItem != null && groupItem.GroupInstanceValue.Level == 1);

						Image img;
						if (gridModelItem.Collapsed)
							img = isLargeImage ? s_imageListLarge.Images[candidateIndex + 1] : s_imageListSmall.Images[candidateIndex + 1];
						else
							img = isLargeImage ? s_imageListLarge.Images[candidateIndex] : s_imageListSmall.Images[candidateIndex];

						Rectangle imageBounds = ComputeIconBounds(img, gridModelItem, gridView, args.CellBounds);
						args.Graphics.DrawImageUnscaled(img, imageBounds.Location);
					}
				}

				// Render vertical and horizontal lines from this column
				if (gridView.DisplayGroupTree && GridUtils.IsRenderingContent(args.PaintParts))
				{
					RenderTree(gridView, args.CellBounds, args.Graphics, gridModelItem);
				}
			}

			/// <summary>
			/// Finds where the expander icon goes inside the cell. A row item is placed by its
			/// parent group's level.
			/// </summary>
			private Rectangle ComputeIconBounds(Image img, IGridItem item, GridView gridView, Rectangle cellBounds)
			{
				bool isRowItem = false;
				var groupItem = item as IGridGroupItem;
				if (groupItem == null)
				{
					isRowItem = true;
					// Item is a row item, so what we really care about its parent group
					groupItem = item.ParentItem as IGridGroupItem;
					if (groupItem == null)
					{
						// This must be a row in a linked item in a fullwidth group
						groupItem = item.ParentItem.ParentItem as IGridGroupItem;
					}
				}
				int level = groupItem.GroupInstanceValue.Level;
				// A group looks up the indent of the level above itself, while a row uses its
				// parent's own level. The result is that groups sit one indent left of their rows.
				int currentIndent = gridView.GroupHeaderStyles.GetIndentForGroup(level - (isRowItem ? 0 : 1));
				int totalIndent = gridView.GroupHeaderStyles.GetMaximumIndentForCurrentGroups(
					gridView.ViewModel.GroupDescriptions);

				// Mirrors the linked-item extra indent in RecalculateColumnWidth, so both compute
				// the same number of regions.
				if (gridView.ViewModel.ItemLinkageProvider != null && gridView.ViewModel.ItemLinkageProvider.HasLinkedItems)
					if (gridView.ViewModel.GroupDescriptions == null || gridView.ViewModel.GroupDescriptions.Count == 0 ||
						gridView.ViewModel.GroupDescriptions.Count > 1 || gridView.GroupHeaderStyles[0].HeaderType != GroupHeaderType.FullWidth)
						totalIndent++;

				// Rows indent fully, groups indent one level less

					// Shell out columns so that the tree's horizontal branch begins on the mid point of the PREVIOUS
					// indent level tree's expand/collapse rectangle
					if (currentIndent > 0)
						currentIndent--;

				// Build a region for the tab-stop we're working with
				Rectangle effectiveCellBounds = ComputeRegion(cellBounds, currentIndent, totalIndent);
				
				// Middle of that icon		
				int x = effectiveCellBounds.X + effectiveCellBounds.Width / 2 - img.Size.Width / 2 - 1;
				// Centres the icon in its region. For a 20-pixel-wide region and a 10-pixel icon,
				// x = X + 10 - 5 - 1 = X + 4.
				int y = effectiveCellBounds.Y + effectiveCellBounds.Height / 2 - img.Size.Height / 2;

				// Render the icon in the region, after adjusting Y for full width parents.
				if (groupItem != null && level > 0)
				{
					GridViewGroupHeaderStyle parentStyle = gridView.GroupHeaderStyles.GetConfiguredStyleForGroup(level - 1);
					// A full-width parent header shifts the child icon down by one pixel.
					if (parentStyle != null && parentStyle.HeaderType == GroupHeaderType.FullWidth)
						y++;
				}

				return new Rectangle(x, y, img.Size.Width, img.Size.Height);
			}

			/// <summary>
			/// Splits the cell, minus a 2-pixel margin on each side, into totalRegions equal slots.
			/// totalRegions must be nonzero. With a 42-pixel cell and 3 regions, each slot is 12
			/// wide and slot 1 starts at X + 2 + 38 * 1 / 3 = X + 14.
			/// </summary>
			private Rectangle ComputeRegion(Rectangle cellBounds, int regionNumber, int totalRegions)
			{
				// Tree lines offset =	1 for left edge + 1 for rtl.
				// Indent multiplier = The width we set aside for each indent level multiplied by which one we're at.
				int offset = 2;
				int indentMultiplier = offset + (cellBounds.Width - 2*offset) * regionNumber / totalRegions;

				return new Rectangle(cellBounds.X + indentMultiplier, cellBounds.Y, (cellBounds.Width - 2*offset) / totalRegions,
				                     cellBounds.Height);
			}

			private void RenderTree(GridView gridView, Rectangle cellBounds, Graphics graphics, IGridItem item)
			{
				IGridItem currentItem = item;
				var itemIsGroup = currentItem as IGridGroupItem;
				IGridViewModel viewModel = gridView.ViewModel;
				int maximumIndent = gridView.GroupHeaderStyles.GetMaximumIndentForCurrentGroups(viewModel.GroupDescriptions);
				// Rows use the full maximum indent, so their branch lines are drawn at the deepest
				// level.
				int level = itemIsGroup != null ? itemIsGroup.GroupInstanceValue.Level - 1 : maximumIndent;
				int iteratorIndent = gridView.GroupHeaderStyles.GetIndentForGroup(level - 1);
				if (viewModel.ItemLinkageProvider != null && viewModel.ItemLinkageProvider.HasLinkedItems)
					if (viewModel.GroupDescriptions == null || viewModel.GroupDescriptions.Count == 0 ||
						viewModel.GroupDescriptions.Count > 1 || gridView.GroupHeaderStyles[0].HeaderType != GroupHeaderType.FullWidth)
						maximumIndent++;

				// If this item is a group and it's not collapsed, then draw a vertical line from our box's bottom to the bottom
				// of the cell to let the first child of this group to draw its vertical line freely
				if (currentItem is IGridGroupItem)
				{
					IGridGroupItem gridGroupItem = currentItem as IGridGroupItem;

					if (!gridGroupItem.Collapsed)
					{
						// +/- bounds
						Rectangle iconBounds = ComputeRegion(cellBounds, iteratorIndent, maximumIndent);
						Point pt1 = new Point(iconBounds.X + iconBounds.Width / 2, iconBounds.Y + iconBounds.Height);
						Point pt2 = new Point(iconBounds.X + iconBounds.Width / 2, iconBounds.Y + iconBounds.Height / 2);
						// Starts the line just below the icon's bottom edge, half the image height
						// plus 2 below the centre, so it does not cross the +/- image.
						pt2.Y += s_imageDimensions.Height / 2 + 2;

						// If this group is expanded, draw a vertical line from the icon rect's bottom through the cell's
						// bottom
						graphics.DrawLine(Pens.Black, pt2, pt1);
					}
				}

				// Now climb back up to the root-most element drawing vertical lines atrribute to us, going backwards from our
				// indentation till zero
				for (int i = iteratorIndent - 1; i >= 0; i--)
				{
					// Find the middle of our cell bounds
					Rectangle regionBounds = ComputeRegion(cellBounds, i, maximumIndent);
					Point pt1 = new Point(regionBounds.X + regionBounds.Width / 2, regionBounds.Y);
					Point pt2 = new Point(regionBounds.X + regionBounds.Width / 2, regionBounds.Y + regionBounds.Height);
					Point pt3 = new Point(regionBounds.X + regionBounds.Width / 2,
					                      regionBounds.Y + regionBounds.Height / 2);
					Point pt4 = new Point(regionBounds.X + regionBounds.Width, regionBounds.Y + regionBounds.Height / 2);

					bool isItemLast = IsItemLastInGroup(currentItem);
					if (currentItem == item)
					{
						// The last child gets an L-shaped elbow. Other children get a T, with the
						// vertical line running through the full cell height.
						if (isItemLast)
						{
							graphics.DrawLine(Pens.Black, pt1, pt3);
							graphics.DrawLine(Pens.Black, pt3, pt4);
						}
						else
						{
							graphics.DrawLine(Pens.Black, pt1, pt2);
							graphics.DrawLine(Pens.Black, pt3, pt4);
						}
					}
					else // Not our current item
					{
						// An ancestor's vertical line continues only while that ancestor still has
						// visible siblings below it.
						if (!isItemLast)
							graphics.DrawLine(Pens.Black, pt1, pt2);
					}

					currentItem = currentItem.ParentItem;
				}
			}
			
			/// <summary>
			/// Returns true when every later sibling is filtered out, so a filtered tail does not
			/// leave a dangling vertical line.
			/// </summary>
			private bool IsItemLastInGroup(IGridItem item)
			{
				if (item.ParentItem != null)
				{
					// Assumes every parent is a group item. Any other parent type would make this
					// cast null.
					var parentGroup = (item.ParentItem as IGridGroupItem);
					int itemIndex = parentGroup.ChildItems.IndexOf(item);
					if (itemIndex == parentGroup.ChildItems.Count - 1)
						return true;
					while (itemIndex < parentGroup.ChildItems.Count - 1)
					{
						itemIndex++;
						IGridItem childItem = (parentGroup.ChildItems[itemIndex]);
						if (!childItem.Filtered)
							return false;
					}
					return true;
				} // If the item has no parent including ROOT, we don't draw. This shouldn't ever be the case.
				return true;
			}

			protected override void OnMouseUp(DataGridViewCellMouseEventArgs e)
			{
				Rectangle rowBounds = DataGridView.GetRowDisplayRectangle(e.RowIndex, false);
				rowBounds.X -= DataGridView.HorizontalScrollingOffset;
				Point cursorPosition = DataGridView.PointToClient(Cursor.Position);

				GridView gridView = DataGridView.Tag as GridView;

				var modelItem = (gridView.ViewModel.DisplayList[e.RowIndex]);
				
				bool isOverIcon = HitTest(cursorPosition, rowBounds, modelItem, gridView, e.RowIndex);
				if (isOverIcon)
				{
					// Toggling is only done when the click lands within the icon bounds, not
					// anywhere else in the cell.
					modelItem.Collapsed = !modelItem.Collapsed;
				}
			}

			private bool HitTest(Point location, Rectangle rowBounds, IGridItem item, GridView gridView, int rowIndex)
			{
				var groupItem = item as IGridGroupItem;

				GridViewGroupHeaderStyle computedStyle = groupItem != null ? gridView.GroupHeaderStyles.GetComputedStyleForGroup(gridView, groupItem) : null;
				// Headers of type CustomDrawnFullWidth have no indented expander here, so clicks
				// on them are never hit.
				if ((computedStyle != null && computedStyle.UsesIndentedExpandCollapseTree) || item is IGridRowItem)
				{
					rowBounds = gridView.ComputeRowBoundsNotIncHeader(rowIndex, rowBounds);
					int currentWidth = DataGridView.Columns[ColumnIndex].Width;
					Rectangle cellBounds = new Rectangle(rowBounds.X, rowBounds.Y, currentWidth, rowBounds.Height);
					bool isLargeImage = (groupItem != null && groupItem.GroupInstanceValue.Level == 1 && computedStyle.HeaderType == GroupHeaderType.FullWidth);
					// The hit area is measured with the first, expanded image of the chosen size,
					// since all images in a list share the same size.
					return ComputeIconBounds(isLargeImage ? s_imageListLarge.Images[0] : s_imageListSmall.Images[0], item, gridView, cellBounds).Contains(location);
				}
				return false;
			}

			private int CalculateIndent(IGridGroupItem groupItem, GridView gridView)
			{
				int level = groupItem.GroupInstanceValue.Level;
				int indentPerLabel = gridView.GroupHeaderStyles.GetIndentForGroup(level - 1);
				int iteratorIndent = 0;
				if (indentPerLabel > 0)
					iteratorIndent = WidthPerIndent * (indentPerLabel - 1);
				return 5 + iteratorIndent;
			}

			protected override object GetClipboardContent(int rowIndex, bool firstCell, bool lastCell, bool inFirstRow,
			                                              bool inLastRow, string format)
			{
				GridView gridView = DataGridView.Tag as GridView;

				object cellValue = GetEditedFormattedValue(rowIndex, DataGridViewDataErrorContexts.Formatting | DataGridViewDataErrorContexts.ClipboardContent);
				return ExportUtils.GetClipboardContentForCell(gridView, this, cellValue, rowIndex, firstCell, lastCell, inFirstRow, inLastRow, format);
			}
			#endregion
		}

		internal class ColumnHeaderCell : GridViewColumnHeaderCell
		{
			internal ColumnHeaderCell(GridViewColumn column) : base(column) {}
			
			protected override void OnMouseEnter(int rowIndex)
			{
				base.OnMouseEnter(rowIndex);
				DataGridView.InvalidateCell(ColumnIndex, rowIndex);
			}

			protected override void OnMouseLeave(int rowIndex)
			{
				base.OnMouseLeave(rowIndex);
				DataGridView.InvalidateCell(ColumnIndex, rowIndex);
			}

			protected override void OnMouseClick(DataGridViewCellMouseEventArgs e)
			{
				base.OnMouseClick(e);
				if (!IsEnabled) return;

				var viewModel = ViewModel;
				// Suppression is turned on before the visit so collapsing many groups does not
				// rebuild the display list or raise events for each one. A single group-state
				// event is fired at the end.
				viewModel.StateHelper.SuppressDisplayListConstruction(true);
				viewModel.StateHelper.SuppressRaisedEvents(true);
				ViewModelHelper.VisitViewModel(ViewModel, new ViewModelHelper.GroupItemCollapser(!ExpandOnClick));
				viewModel.StateHelper.SuppressDisplayListConstruction(false);
				viewModel.StateHelper.SuppressRaisedEvents(false);
				viewModel.FireGroupStateChanged();
			}

			// We toggle when more than one group item is displayed
			private bool IsEnabled
			{
				get
				{
					IGridViewModel viewModel = ViewModel;
					if (viewModel != null)
					{
						// With only one group displayed, the header toggle is disabled and its
						// icon is hidden.
						return viewModel.DisplayList.FindAll(item => item is IGridGroupItem).Count > 1;
					}
					return false;
				}
			}

		    private IGridViewModel ViewModel
		    {
		        get
		        {
		            var gridView = DataGridView.Tag as GridView;
		            return gridView.ViewModel;
		        }
		    }

		    private bool ExpandOnClick
		    {
		        get
		        {
		            IGridViewModel viewModel = ViewModel;
		            // Expand all when no top-level group is expanded, otherwise collapse all
		            var expandCandidates = viewModel.TopLevelItems.FindAll(group => !((IGridGroupItem) group).Collapsed);

		            return expandCandidates.Count == 0;
		        }
		    }

			protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState,
			                              object value, object formattedValue, string errorText,
			                              DataGridViewCellStyle dgvCellStyle, DataGridViewAdvancedBorderStyle dgvAdvancedBorderStyle,
			                              DataGridViewPaintParts paintParts)
			{
				// Remove selection from what the base implementation renders
				var paintParts2 = GridUtils.RemoveContentAndSelectionPaintParts(paintParts);
				base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText, dgvCellStyle, dgvAdvancedBorderStyle, paintParts2);

					// If nothing to toggle, hide the icon
					if (IsEnabled)
					{
						Point cursorPosition = DataGridView.PointToClient(Cursor.Position);
						bool isMouseOverButton = cellBounds.Contains(cursorPosition);
						int startIndex = isMouseOverButton ? 2 : 0;

						// The icon reflects whether a click will expand or collapse all
						var icon = BaseGroupHeaderRowRenderer.LargeExpandCollapseImageList.Images[startIndex + (ExpandOnClick ? 1 : 0)];
						
						// Y is taken from the cell height alone, so the icon is centred on the
						// assumption that the header cell starts at the top of the grid.
						Point location = new Point(cellBounds.X, (cellBounds.Height - icon.Height) / 2);
						graphics.DrawImageUnscaled(icon, location);
					}
			}
			
		}
	}
}
