using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.Properties;
using System;
using System.Windows.Forms;

#pragma warning disable CA1303, CA2000  // Loosen up...

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
	{
	/// <summary>
	/// Shows a temporary sort glyph on one column after a single-column sort, clearing it two
	/// seconds later; the current order is kept as the manual order.
	/// </summary>
	public class OneOffColumnSortHelper : IDisposable
		{
		#region Private data members...

		private IGridViewModel? _viewModel;

		private readonly GridViewColumn _column;
		private readonly System.Windows.Forms.Timer _timer;
		#endregion Private data members...

		#region Constructor...

		public OneOffColumnSortHelper(GridViewColumn column, IGridViewModel viewModel)
			{
			if (column == null)
				{
				throw new ArgumentNullException(nameof(column));
				}

			if (viewModel == null)
				{
				throw new ArgumentNullException(nameof(viewModel));
				}

			this._column = column;
			this._timer = new System.Windows.Forms.Timer();
			this._timer.Tick += this.Timer_Tick;
			// Two seconds, in milliseconds, before the glyph override is cleared.
			this._timer.Interval = 2000;

			this.ViewModel = viewModel!;
			}

		/// <summary>
		/// Clearing the view model unsubscribes from its change event so the model no longer keeps
		/// this helper alive.
		/// </summary>
		public void Dispose()
			{
			this.ViewModel = null;
			this._timer.Tick -= this.Timer_Tick;
			this._timer.Dispose();
			}
		#endregion Constructor...

		#region Event Handlers...

		private IGridViewModel? ViewModel
			{
			get
				{
				return this._viewModel;
				}
			// Moves the ViewModelChanged subscription from the old model to the new one.
			set
				{
				if (this._viewModel != null)
					{
					this._viewModel.ViewModelChanged -= this.ViewModel_ViewModelChanged;
					}

				this._viewModel = value;
				if (this._viewModel != null)
					{
					this._viewModel.ViewModelChanged += this.ViewModel_ViewModelChanged;
					}
				}
			}

		/// <summary>
		/// See if the model was sorted on this column...
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ViewModel_ViewModelChanged(object? sender, ViewModelChangedEventArgs e)
			{
			if (e.ChangeType == ViewModelChangeType.Sort)
				{
				// Sorting can be related to this column, or we can be multi-sorting under normal use...
				if (e.SortDescriptions != null && e.SortDescriptions.Count > 1 && e.SortDescriptions.IsSortingByPropertyName(this._column.DataPropertyName))
					{
					// Multi-sorting is in action, so we have to prevent the setting of SortGlyphOverrideOrderclear SortGlyphOverride,
					// so seek out our sorting, leave that one in, but kill all the other sorts, as the Manage Sort will clear them too!
					var desc = e.SortDescriptions.GetSortDescriptionForProperty(this._column.DataPropertyName);
					// Reapplying a single sort raises another Sort change, which then takes the
					// single-column branch below.
					this.ViewModel!.ApplySorts(new GridSortDescriptions { desc });
					}
				else
					{
					if (e.SortDescriptions != null && e.SortDescriptions.Count == 1 && e.SortDescriptions[0].PropertyName == this._column.DataPropertyName)
						{
						this._column.SortGlyphOverrideOrder = e.SortDescriptions[0].SortOrder;
						this.ViewModel!.RetainCurrentOrderAsManualOrder(true);
						// Stop then Start restarts the two-second countdown on repeated sorts.
						this._timer.Stop();
						this._timer.Start();
						}
					}
				}
			}

		private void Timer_Tick(object? sender, EventArgs e)
			{
			this._timer.Stop();
			this._column.SortGlyphOverrideOrder = SortOrder.None;
			}

		#endregion Event Handlers...
		}
	}
