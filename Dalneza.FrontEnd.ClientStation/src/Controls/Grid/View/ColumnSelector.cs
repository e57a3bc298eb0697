/*
 * Lets the user choose which grid columns are visible, using a multi-column checked list headed by
 * a select-all entry. ConfigureFromGridView loads the columns into a working collection and a
 * separate baseline copy; check clicks change the working states, and ConfigureToGridView writes
 * them back to a GridView. List changes on the working collection either rebuild the list box or
 * update one check box and raise ColumnStateChanged. HasChanges compares the working collection
 * with the baseline, item by item in order. AlwaysVisible columns stay checked, are drawn in gray
 * text, and are skipped by select-all.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Dalneza.FrontEnd.Utils;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
	public class ColumnSelector : UserControl
	{
		private static Dalneza.FrontEnd.ClientStation.Resources.Strings Strings => ClientStation.Strings;
		public class ColumnStateCollection : BindingList< ColumnState >
		{
            public ColumnStateCollection()
            {
            }

            public ColumnStateCollection(IList<ColumnState> state) : base(state)
            {
            }

			/// <summary>
			/// Returns the first state whose ColumnName matches, or null when none does.
			/// </summary>
			public ColumnState FindByName( string columnName )
			{
				return this.FirstOrDefault( colState => colState.ColumnName == columnName );
			}
		}

		public class ColumnState : NotifyPropertyChangedBase
		{
			private readonly string _columnName;
			private ColumnVisibility _visibility;

			/// <summary>
			/// Visibility is stored directly here, so an AlwaysVisible state can be created even
			/// though SetVisible can never produce one.
			/// </summary>
			public ColumnState( string columnName, string displayName, ColumnVisibility visibility )
			{
				_columnName = columnName;
				DisplayName = displayName;
				_visibility = visibility;
			}

		    public ColumnState(string columnName, string displayName, bool isVisible)
		    {
		        _columnName = columnName;
		        DisplayName = displayName;
		        _visibility = isVisible ? ColumnVisibility.Visible : ColumnVisibility.Hidden;
            }

		    public ColumnVisibility Visibility
			{
				get
				{
					return _visibility;
				}
				set
				{
					_visibility = value;
					OnPropertyChanged("Visibility");
				}
			}

		    /// <summary>
		    /// AlwaysVisible counts as visible, so these columns stay shown in the grid and checked
		    /// in the list.
		    /// </summary>
		    public bool IsVisible
		    {
		        get { return _visibility == ColumnVisibility.Visible || _visibility == ColumnVisibility.AlwaysVisible; }
		    }

            public string ColumnName
			{
				get
				{
					return _columnName;
				}
			}

			public string DisplayName { get; set; }

			/// <summary>
			/// Set column visibility.
			/// </summary>
			/// <param name="visible">Set column visible (true) or hide it (false). Does not affect AlwaysVisible columns.</param>
			public void SetVisible( bool visible )
			{
				if( Visibility != ColumnVisibility.AlwaysVisible )
				{
					Visibility = visible ? ColumnVisibility.Visible : ColumnVisibility.Hidden;
				}
			}

			/// <summary>
			/// Null checks cast to object so that they do not call this operator again. Two nulls
			/// are equal, and one null against a state is unequal.
			/// </summary>
			public static bool operator ==( ColumnState lhs, ColumnState rhs )
			{
				if( (object)rhs == null )
				{
					return (object)lhs == null;
				}
				if( (object)lhs == null )
				{
					return false;
				}
				return lhs.Equals( rhs );
			}

			public static bool operator !=( ColumnState lhs, ColumnState rhs )
			{
				return !( lhs == rhs );
			}

			public override bool Equals( object obj )
			{
				return Equals( obj as ColumnState );
			}

			public bool Equals( ColumnState other )
			{
				if( (object)other == null )
				{
					return false;
				}
				if( (object)this == (object)other )
				{
					return true;
				}
				// Value equality over name, display text and visibility; HasChanges relies on it
				// to spot edited states.
				return other.ColumnName == ColumnName && other.DisplayName == DisplayName && other.Visibility == Visibility;
			}

			public override int GetHashCode()
			{
				return ColumnName.GetHashCode() ^ DisplayName.GetHashCode() ^ Visibility.GetHashCode();
			}
		}

		public enum ColumnVisibility
		{
			Visible,
			Hidden,
			AlwaysVisible
		}

		public class ColumnStateChangedEventArgs : EventArgs
		{
			readonly ColumnState _columnState;

			public ColumnState ColumnState { get { return _columnState; } }

			/// <summary>
			/// Copies the state, so a handler that changes the argument does not alter the
			/// collection's item.
			/// </summary>
			public ColumnStateChangedEventArgs( ColumnState columnState )
			{
				_columnState = new ColumnState( columnState.ColumnName, columnState.DisplayName, columnState.Visibility );
			}
		}

		public event EventHandler< ColumnStateChangedEventArgs > ColumnStateChanged;

		protected void OnColumnStateChanged(ColumnState colState)
		{
			if( ColumnStateChanged != null )
			{
				ColumnStateChanged( this, new ColumnStateChangedEventArgs(colState) );
			}
		}

        private const int MinColumnWidth = 120;
		private const int ColumnPadding = 20;

		private IContainer components;
		private ColouredCheckedListBox _columnList;

		/// <summary>
		/// Working collection bound to the list box; replaced through the Columns setter.
		/// </summary>
		private ColumnStateCollection _columnState = new ColumnStateCollection();
        /// <summary>
        /// Baseline taken at ConfigureFromGridView, holding separate instances so edits to the
        /// working states never reach it.
        /// </summary>
        private readonly ColumnStateCollection _columnStateOriginal = new ColumnStateCollection();
        private readonly SimpleComboItem _selectAllCheckbox = new SimpleComboItem(Strings.SettingsSelectAllColumn, Int32.MinValue);

		/// <summary>
		/// Set while the code checks a box itself, so ColumnList_ItemCheck ignores that change.
		/// </summary>
		private bool _suppressViewEventHandling = false;

		public ColumnSelector()
        {
			InitializeComponent();

			_columnList.DisplayMember = "DisplayName";
			_columnList.ItemCheck += ColumnList_ItemCheck;

			_columnState.ListChanged += Columns_ListChanged;
			_columnList.ColumnStates = _columnState;
		}

		/// <summary>
		/// The setter moves the ListChanged subscription from the old collection to the new one,
		/// rebinds the list's draw states, and rebuilds the list.
		/// </summary>
		public ColumnStateCollection Columns
		{
			get
			{
				return _columnState;
			}
			set
			{
				if( _columnState != null )
				{
					_columnState.ListChanged -= Columns_ListChanged;
				}
				_columnState = value;
				if( _columnState != null )
				{
					_columnState.ListChanged += Columns_ListChanged;
				}
				_columnList.ColumnStates = _columnState;
				UpdateView();
			}
		}

        public void ConfigureFromGridView(IEnumerable<IGridViewColumnState> columns)
        {
            // Both lists are cleared together so the baseline and working collection stay
            // index-aligned for HasChanges.
            _columnState.Clear();
            _columnStateOriginal.Clear();

            // Columns are ordered by their selector text, so list order follows display text and
            // not grid order.
            foreach (var col in columns.OrderBy(o => o.DisplayTextForColumnSelector))
            {
                if (!col.AppearsInColumnSelector)
                    continue;

		        var colVisiblility = col.AlwaysCheckedInColumnSelector
		            ? ColumnVisibility.AlwaysVisible
		            : (col.Visible ? ColumnVisibility.Visible : ColumnVisibility.Hidden);

		        var item = new ColumnState(col.Name, col.DisplayTextForColumnSelector, colVisiblility);
                var itemForOriginalState = new ColumnState(col.Name, col.DisplayTextForColumnSelector, colVisiblility);

				_columnState.Add(item);
                _columnStateOriginal.Add(itemForOriginalState);
            }
        }

		public void ConfigureToGridView( GridView gridView )
		{
			foreach( var colState in _columnState )
			{
				GridViewColumn col = gridView.Columns.GetByName( colState.ColumnName );
				if( col != null )
				{
					// Both the user preference and the current Visible flag are set. Names not
					// found in the grid are skipped.
					col.UserPrefferedVisibility = colState.IsVisible;
					col.Visible = colState.IsVisible;
				}
			}
        }

		public bool HasChanges()
		{
            // A different count is already a change. Otherwise states are compared by position, so
            // reordering alone also counts as a change.
            bool result = _columnState.Count != _columnStateOriginal.Count;

            if (!result)
            {
                for (int i = 0; i < _columnState.Count; i++)
                {
                    if (_columnState[i] != _columnStateOriginal[i])
                    {
                        result = true;
                        break;
                    }
                }
            }

            return result;
		}

		private void ColumnList_ItemCheck(object sender, ItemCheckEventArgs e)
		{
			if( _suppressViewEventHandling ) return;

			// Only the select-all entry is a SimpleComboItem; every other item is a ColumnState.
			var selectAllCheckbox = _columnList.Items[e.Index] as SimpleComboItem;
			if( selectAllCheckbox != null )
			{
				PropagateColumnState( e.NewValue == CheckState.Checked );
			}
			else
			{
				var colState = _columnList.Items[e.Index] as ColumnState;
				if( colState.Visibility == ColumnVisibility.AlwaysVisible )
				{
					// Changing NewValue overrides the click, so the check box cannot be unchecked.
					e.NewValue = CheckState.Indeterminate; // Keep the CheckBox in indeterminate mode. Cannot set new value if CheckBox.ThreeState = false...
				}
				else
				{
					colState.Visibility = ( e.NewValue == CheckState.Checked ) ? ColumnVisibility.Visible : ColumnVisibility.Hidden;
				}
			}
		    // Raised after every handled click, including select-all and clicks on AlwaysVisible
		    // items.
		    ColumnVisibilityChanged.SafeInvoke( this, EventArgs.Empty );
		}

		private class ColouredCheckedListBox : CheckedListBox
		{
			public ColumnStateCollection ColumnStates { get; set; }
			protected override void OnDrawItem( DrawItemEventArgs e )
			{
				if( ColumnStates != null )
				{
					// List item 0 is the select-all entry, so item 3 maps to ColumnStates[2]; item
					// 0 gives -1 and fails the range check.
					int indexInColumnStates = e.Index - 1;
					if( indexInColumnStates >= 0 && indexInColumnStates < ColumnStates.Count )
					{
						ColumnState state = ColumnStates[ indexInColumnStates ];
                        if( state.Visibility == ColumnVisibility.AlwaysVisible )
						{
							// Same item, redrawn with the system gray-text colour so fixed columns
							// look disabled.
							e = new DrawItemEventArgs( e.Graphics, e.Font, new Rectangle( e.Bounds.Location, e.Bounds.Size ), e.Index, e.State, SystemColors.GrayText, e.BackColor );
						}
					}
				}
				base.OnDrawItem( e );
			}
		}

		private void PropagateColumnState( bool isVisible )
		{
			foreach( var colState in _columnState )
			{
				if( colState.Visibility != ColumnVisibility.AlwaysVisible )
				{
					// Each assignment raises PropertyChanged, so ColumnStateChanged may fire once
					// per changed column. AlwaysVisible columns keep their state.
					colState.Visibility = isVisible ? ColumnVisibility.Visible : ColumnVisibility.Hidden;
				}
			}
			_columnList.Refresh();
		}

		private void Columns_ListChanged( object sender, ListChangedEventArgs e )
		{
			switch( e.ListChangedType )
			{
				// Structural changes rebuild the whole list, so loading N columns rebuilds it once
				// per added item.
				case ListChangedType.Reset:
				case ListChangedType.ItemAdded:
				case ListChangedType.ItemDeleted:
					UpdateView();
					break;
				case ListChangedType.ItemChanged:
					ColumnState colState = _columnState[ e.NewIndex ];
					// Looked up by object, not by NewIndex, because the select-all entry shifts
					// list positions by one.
					int indexInListBox = _columnList.Items.IndexOf( colState );
					// SetItemChecked raises ItemCheck, so without this flag the handler would
					// write the state back and raise ColumnVisibilityChanged again.
					_suppressViewEventHandling = true;
					_columnList.SetItemChecked( indexInListBox, colState.IsVisible );
					_suppressViewEventHandling = false;
					OnColumnStateChanged( _columnState[ e.NewIndex ] );
					break;
			}
		}

		private void UpdateView()
		{
			// The select-all entry is re-added first on every rebuild, which keeps it at index 0
			// as OnDrawItem expects.
			_columnList.Items.Clear();

			using( Graphics g = _columnList.CreateGraphics() )
			{
				int maxColumnWidth = MinColumnWidth;

				_columnList.Items.Add( _selectAllCheckbox );

				foreach( var elem in _columnState )
				{
					int width = GetTextWidth( elem.DisplayName, g );
					if( width > maxColumnWidth )
					{
						maxColumnWidth = width;
					}
					_columnList.Items.Add( elem, elem.IsVisible );
				}

				// Width is the widest label, or at least MinColumnWidth, plus padding. A 150-pixel
				// label gives 170; if every label is narrower, the result is 140.
				_columnList.ColumnWidth = maxColumnWidth + ColumnPadding;
			}
		}

		private int GetTextWidth( string text, Graphics graphics )
		{
			try
			{
				StringFormat fmt = new StringFormat( StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoWrap | StringFormatFlags.NoClip, CultureInfo.CurrentCulture.LCID );
				fmt.SetDigitSubstitution( CultureInfo.CurrentCulture.LCID, StringDigitSubstitute.None );
				fmt.Trimming = StringTrimming.None;
				fmt.Alignment = StringAlignment.Near;
				fmt.LineAlignment = StringAlignment.Near;

				CharacterRange[] charRangeArr = { new CharacterRange( 0, text.Length ) };
				fmt.SetMeasurableCharacterRanges( charRangeArr );

				// An empty layout rectangle leaves the single range unbounded, which NoWrap and
				// NoClip also need to measure the whole string.
				Region[] regionArr = graphics.MeasureCharacterRanges( text, _columnList.Font, Rectangle.Empty, fmt );

				RectangleF rectF = ( regionArr.Length > 0 ? regionArr[ 0 ].GetBounds( graphics ) : Rectangle.Empty );

				// Uses the right edge and rounds it up; X 2.0 and Width 87.3 give 90.
				return (int)Math.Ceiling( rectF.X + rectF.Width );
			}
			catch( Exception ex )
			{
				ClientStation.Log.ErrorFormat( "Error while measuring text for column selector: {0}", ex );
				// Returning 0 on error means that label never raises the column width above the
				// minimum.
				return 0;
			}
		}

		protected override void Dispose( bool disposing )
		{
			// Only the designer container is disposed here; the list box is released as a child
			// control by base.Dispose.
			if( disposing && ( components != null ) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this._columnList = new ColouredCheckedListBox();
			this.SuspendLayout();
			// 
			// _columnList
			// 
			this._columnList.CheckOnClick = true;
			this._columnList.Dock = DockStyle.Fill;
			this._columnList.FormattingEnabled = true;
			this._columnList.IntegralHeight = false;
			this._columnList.Location = new Point( 3, 3 );
			this._columnList.MultiColumn = true;
			this._columnList.Name = "_columnList";
			this._columnList.Size = new Size( 551, 264 );
			this._columnList.TabIndex = 0;
			// 
			// ColumnSelector
			// 
			this.AutoScaleDimensions = new SizeF( 6F, 13F );
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add( this._columnList );
			this.Name = "ColumnSelector";
			this.Padding = new Padding( 3 );
			this.Size = new Size( 557, 270 );
			this.ResumeLayout( false );
		}

        /// <summary>
        /// Raised from ColumnList_ItemCheck after a user click; it is not raised when the code
        /// checks boxes itself.
        /// </summary>
        public event EventHandler<EventArgs> ColumnVisibilityChanged;
	}
}
