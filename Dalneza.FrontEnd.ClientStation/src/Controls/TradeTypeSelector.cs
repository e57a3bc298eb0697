/*
 * A checkable list of trade-type rows lets the user pick instrument types; each row stands for a
 * set of InstrumentTypes flags, and the checked rows are OR-ed into one value. Setting
 * AllowedInstrumentTypes, SelectedInstrumentTypes, Related or Editable rebuilds the rows through
 * PopulateItems, and nothing is built until AllowedInstrumentTypes holds some type, so it has to
 * be set first. The ItemCheck handler keeps parent and child rows consistent. The shared
 * _initializingListViewItems flag stops check changes made by code from cascading or raising
 * SelectionChanged. The list handlers are hooked only on Load.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Dalneza.Mits2.Communication;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
	/// <summary>
	/// TradeTypeSelector
	/// </summary>
	[DefaultEvent("SelectionChanged")]
	public class TradeTypeSelector : System.Windows.Forms.UserControl
	{
		private static Dalneza.FrontEnd.ClientStation.Resources.Strings Strings => ClientStation.Strings;
		#region TradeTypeItem
		/// <summary>
		/// A list row that carries the flags it stands for and, in related mode, the top-level row
		/// it sits under.
		/// </summary>
		private class TradeTypeItem : ListViewItem
		{
			#region Data Members
			private InstrumentTypes _legalTypes;
			private TradeTypeItem _parent;
			#endregion

			#region Instance
			internal InstrumentTypes LegalTypes
			{
				get
				{
					return _legalTypes;
				}
				set
				{
					_legalTypes = value;
				}
			}

			internal TradeTypeItem Parent
			{
				get
				{
					return _parent;
				}
				set
				{
					_parent = value;
					// The two-space indent is prepended to whatever Text holds at that moment, so
					// Text has to be set before Parent.
					if (_parent != null)
					{
						Text = "  " + Text;
					}
				}
			}
			#endregion
		}
		#endregion

		#region Private Variables

		/// <summary>
		/// While true, ItemCheck skips its parent/child cascade and ItemChecked raises no
		/// SelectionChanged; it is set around every check change made by code.
		/// </summary>
		private bool _initializingListViewItems = false;
		private string _text = null;
		/// <summary>
		/// Header text from the designer, shown whenever Text is null or empty.
		/// </summary>
		private string _defaultText;
		private bool _related = false;
		private bool _editable = false;
		private InstrumentTypes _allowedInstrumentTypes = InstrumentTypes.NoInstruments;
		/// <summary>
		/// Last selection assigned or read; GetSelection returns it unchanged when the list is not
		/// editable.
		/// </summary>
		private InstrumentTypes _selectedInstrumentTypes = InstrumentTypes.NoInstruments;

		#endregion

		#region Components

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ListView listViewTradeTypes;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		#endregion Components

		#region Events

		/// <summary>
		/// <para>This event occurs when a checkbox in the list has changed its check-state.</para>
		/// </summary>
		[Category("Behavior"), Description("Fired when a checkbox in the list has changed its check-state.")]
		public event System.EventHandler SelectionChanged;

		#endregion Events

		/// <summary>
		/// When editable, the result is built from the rows, not from the cache: with Forex and
		/// CFDs checked it is Currency | CFD | ExchangeTrades, and with no row checked it is 0.
		/// </summary>
		private InstrumentTypes GetSelection()
		{
			if (!_editable)
			{
				return _selectedInstrumentTypes;
			}
			InstrumentTypes value = 0;
			foreach (TradeTypeItem item in listViewTradeTypes.Items)
			{
				if (item.Checked)
				{
					value |= item.LegalTypes;
				}
			}
			return value;
		}

		/// <summary>
		/// Construct the items object and initialize the necessary components
		/// </summary>
		public TradeTypeSelector()
		{
			//
			// Required for Windows.Forms Class Composition Designer support
			//
			InitializeComponent();

			// Caches the designer's header text before any Text assignment can overwrite it.
			if (listViewTradeTypes.Columns.Count > 0)
			{
				_defaultText = listViewTradeTypes.Columns[0].Text;
			}
			else
			{
				_defaultText = "";
			}
		}

		private void InitializeTradeTypeSelector()
		{
			// Adjust the size of the first column.
			listViewTradeTypes.Columns[0].Width = listViewTradeTypes.Width - 4;

			// Rebuilding before the handlers are hooked means none of this rebuild's check changes
			// reach them.
			this.PopulateItems();

			// Hook the events.
			listViewTradeTypes.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.listViewTradeTypes_ItemCheck);
			listViewTradeTypes.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.listViewTradeTypes_ItemChecked);
		}

		/// <summary>
		/// Select all items
		/// </summary>
		public void CheckAllItems()
		{
			// The flag skips the cascade, including the read-only flip in ItemCheck, and the
			// per-row event, so all rows end up checked and a single SelectionChanged is raised
			// afterwards.
			_initializingListViewItems = true;
			foreach (TradeTypeItem item in listViewTradeTypes.Items)
			{
				item.Checked = true;
			}
			_initializingListViewItems = false;
			this.OnSelectionChanged();
		}

		/// <summary>
		/// Determine if all items are selected.  To update the state of the selection ui,
		/// call SetCheckStates.
		/// </summary>
		public bool AreAllSelected()
		{
			// An empty list, as before AllowedInstrumentTypes is set, yields true.
			foreach (TradeTypeItem item in listViewTradeTypes.Items)
			{
				if (!item.Checked)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Text shown in title row of the list view.  AllowedInstrumentTypes MUST be set before setting this.
		/// </summary>
		[DefaultValue((string)null)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		public override string Text
		{
			get
			{
				// Returns what was assigned, possibly null, not the header text actually shown.
				return _text;
			}
			set
			{
				_text = value;
				if (this.listViewTradeTypes.Columns.Count > 0)
				{
					string text = String.IsNullOrEmpty(_text) ? _defaultText : _text;
					this.listViewTradeTypes.Columns[0].Text = text;
				}
			}
		}

		/// <summary>
		/// Display related items to avoid cycles in heirarchy and to fix containment of options and futures.
		/// </summary>
		[Category("Behavior")]
		[DefaultValue(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public bool Related
		{
			get
			{
				return _related;
			}
			set
			{
				// Rebuilds only on an actual change; Editable and AllowedInstrumentTypes follow
				// the same rule.
				if (_related != value)
				{
					_related = value;
					this.PopulateItems();
				}
			}
		}

		/// <summary>
		/// Allow user to select/unselect types that match allowed types.  If not editable, allowed types are displayed grayed out.
		/// </summary>
		[Category("Behavior")]
		[DefaultValue(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public bool Editable
		{
			get
			{
				return _editable;
			}
			set
			{
				if (_editable != value)
				{
					_editable = value;
					this.PopulateItems();
				}
			}
		}

		/// <summary>
		/// Set this before setting SelectedInstrumentTypes or Text.
		/// </summary>
		[Category("Data")]
		[DefaultValue(typeof(InstrumentTypes), "NoInstruments")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public InstrumentTypes AllowedInstrumentTypes
		{
			get { return _allowedInstrumentTypes; }
			set
			{
				if (_allowedInstrumentTypes != value)
				{
					_allowedInstrumentTypes = value;
					this.PopulateItems();
				}
			}
		}

		/// <summary>
		/// AllowedInstrumentTypes must be set before this call.
		/// </summary>
		[Category("Data")]
		[DefaultValue(typeof(InstrumentTypes), "NoInstruments")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public InstrumentTypes SelectedInstrumentTypes
		{
			get
			{
				// Refreshes the cache from the rows, so after switching to non-editable the getter
				// keeps returning this value.
				_selectedInstrumentTypes = this.GetSelection();
				return _selectedInstrumentTypes;
			}
			set
			{
				// Always rebuilds, even for an equal value, so any checks the user made are
				// replaced by this value.
				_selectedInstrumentTypes = value;
				this.PopulateItems();
			}
		}

		/// <summary>
		/// Clear all items from the list view and repopulate based on current settings.
		/// </summary>
		public void PopulateItems()
		{
			// With no allowed types the current rows stay untouched, so setting Selected or
			// Related before Allowed builds nothing.
			if (_allowedInstrumentTypes != InstrumentTypes.NoInstruments)
			{
				this.listViewTradeTypes.Items.Clear();

				_initializingListViewItems = true;

				TradeTypeItem tradeTypesFX = new TradeTypeItem();
				tradeTypesFX.Text = Strings.MarketForex;
				tradeTypesFX.LegalTypes = InstrumentTypes.Currency;
				this.listViewTradeTypes.Items.Add(tradeTypesFX);

				// In related mode the Forex option and forward rows become indented children of
				// Forex, so checking one also checks Forex and unchecking Forex clears both;
				// otherwise they are independent top-level rows.
				if (_related)
				{
					TradeTypeItem tradeTypesFXO = new TradeTypeItem();
					tradeTypesFXO.Text = Strings.MarketForexOptions;
					tradeTypesFXO.LegalTypes = InstrumentTypes.FXNDFOption | InstrumentTypes.CurrencyOption;
					tradeTypesFXO.Parent = tradeTypesFX;
					this.listViewTradeTypes.Items.Add(tradeTypesFXO);

					TradeTypeItem tradeTypesFXF = new TradeTypeItem();
					tradeTypesFXF.Text = Strings.MarketForexForwards;
					tradeTypesFXF.LegalTypes = InstrumentTypes.CurrencyForward;
					tradeTypesFXF.Parent = tradeTypesFX;
					this.listViewTradeTypes.Items.Add(tradeTypesFXF);
				}
				else
				{
					TradeTypeItem tradeTypesFXO = new TradeTypeItem();
					tradeTypesFXO.Text = Strings.MarketForexOptions;
					tradeTypesFXO.LegalTypes = InstrumentTypes.FXNDFOption | InstrumentTypes.CurrencyOption;
					tradeTypesFXO.Parent = null;
					this.listViewTradeTypes.Items.Add(tradeTypesFXO);

					TradeTypeItem tradeTypesFXF = new TradeTypeItem();
					tradeTypesFXF.Text = Strings.MarketForexForwards;
					tradeTypesFXF.LegalTypes = InstrumentTypes.CurrencyForward;
					tradeTypesFXF.Parent = null;
					this.listViewTradeTypes.Items.Add(tradeTypesFXF);
				}

				TradeTypeItem tradeTypesCFD = new TradeTypeItem();
				tradeTypesCFD.Text = Strings.MarketCFDs;
				tradeTypesCFD.LegalTypes = InstrumentTypes.CFD | InstrumentTypes.ExchangeTrades;
				this.listViewTradeTypes.Items.Add(tradeTypesCFD);

				TradeTypeItem tradeTypesSK = new TradeTypeItem();
				tradeTypesSK.Text = Strings.MarketShares;
				tradeTypesSK.LegalTypes = InstrumentTypes.Share;
				this.listViewTradeTypes.Items.Add(tradeTypesSK);

				TradeTypeItem tradeTypesSKIO = new TradeTypeItem();
				tradeTypesSKIO.Text = Strings.MarketStockIndexOptions;
				tradeTypesSKIO.LegalTypes = InstrumentTypes.StockIndexOption;
				// The share and future option rows follow the same parenting rule; Related reads
				// the same field as _related.
				tradeTypesSKIO.Parent = Related ? tradeTypesSK : null;
				this.listViewTradeTypes.Items.Add(tradeTypesSKIO);

				TradeTypeItem tradeTypesSKO = new TradeTypeItem();
				tradeTypesSKO.Text = Strings.MarketStockOptions;
				tradeTypesSKO.LegalTypes = InstrumentTypes.ShareOption;
				tradeTypesSKO.Parent = Related ? tradeTypesSK : null;
				this.listViewTradeTypes.Items.Add(tradeTypesSKO);

				TradeTypeItem tradeTypesFT = new TradeTypeItem();
				tradeTypesFT.Text = Strings.MarketFutures;
				tradeTypesFT.LegalTypes = InstrumentTypes.Future;
				this.listViewTradeTypes.Items.Add(tradeTypesFT);

				TradeTypeItem tradeTypesFTO = new TradeTypeItem();
				tradeTypesFTO.Text = Strings.MarketFuturesOptions;
				tradeTypesFTO.LegalTypes = InstrumentTypes.FutureOption;
				tradeTypesFTO.Parent = Related ? tradeTypesFT : null;
				this.listViewTradeTypes.Items.Add(tradeTypesFTO);

				// A read-only list shows every row in gray, and the ItemCheck handler keeps clicks
				// from changing them.
				if (!this._editable)
				{
					foreach (TradeTypeItem item in this.listViewTradeTypes.Items)
					{
						item.ForeColor = Color.Gray;
					}
				}

				// Remove whole groups if no instrument type from that group in the allowed set.
				foreach (TradeTypeItem item in this.listViewTradeTypes.Items)
				{
					// Rows that share no flag with the allowed set are dropped, and the rest are
					// checked if they share any flag with the selection: allowed Currency | Share
					// with selected Share leaves Forex and Shares, with only Shares checked.
					if ((item.LegalTypes & _allowedInstrumentTypes) == InstrumentTypes.NoInstruments)
					{
						item.Remove();
					}
					else
					{
						if ((item.LegalTypes & _selectedInstrumentTypes) != InstrumentTypes.NoInstruments)
						{
							item.Checked = true;
						}
					}
				}

				_initializingListViewItems = false;
			}
		}

		/// <summary>
		/// If itemn checked, check the parent.  else if parent itme, uncheck
		/// its children.
		/// </summary>
		private void listViewTradeTypes_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
		{
			// Nested check changes made below re-enter this handler; the flag makes them return at
			// once.
			if (!_initializingListViewItems)
			{
				_initializingListViewItems = true;
				TradeTypeItem item = (TradeTypeItem)this.listViewTradeTypes.Items[e.Index];
				// Flips NewValue back to the row's current state, so a click on a read-only list
				// leaves the row as it was; the cascade below then acts on that flipped value.
				if (!this._editable)
				{
					if (e.NewValue == System.Windows.Forms.CheckState.Checked)
					{
						e.NewValue = System.Windows.Forms.CheckState.Unchecked;
					}
					else
					{
						e.NewValue = System.Windows.Forms.CheckState.Checked;
					}
				}
				if (e.NewValue == System.Windows.Forms.CheckState.Checked)
				{
					// Checking a child row turns its parent on as well.
					if (item.Parent != null && !item.Parent.Checked)
					{
						item.Parent.Checked = true;
					}
				}
				else
				{
					// Unchecking a top-level row clears each row whose Parent is that same object;
					// unchecking a child touches nothing else.
					if (item.Parent == null)
					{
						foreach (TradeTypeItem child in this.listViewTradeTypes.Items)
						{
							if ((child.Parent != null) && (object)child.Parent == (object)item)
							{
								child.Checked = false;
							}
						}
					}
				}
				_initializingListViewItems = false;
			}
		}

		/// <summary>
		/// Fire selection changed
		/// </summary>
		private void listViewTradeTypes_ItemChecked(object sender, System.Windows.Forms.ItemCheckedEventArgs e)
		{
			// The cascade's own changes happen while the flag is set, but the clicked row's
			// ItemChecked arrives after the flag is reset, so each click raises one event.
			if (!this._initializingListViewItems) this.OnSelectionChanged();
		}

		private void TradeTypeSelector_Load(object sender, System.EventArgs e)
		{
			this.InitializeTradeTypeSelector();
		}

		/// <summary>
		/// Fire the selection changed event.
		/// </summary>
		protected virtual void OnSelectionChanged()
		{
			// An override has to call this to keep SelectionChanged raised.
			SelectionChanged.SafeInvoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Keeps the column matched to the new width, using the same rule as at load.
		/// </summary>
		private void TradeTypeSelector_SizeChanged(object sender, System.EventArgs e)
		{
			// Adjust the size of the first column.
			listViewTradeTypes.Columns[0].Width = listViewTradeTypes.Width - 4;
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TradeTypeSelector));
			this.listViewTradeTypes = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.SuspendLayout();
			// 
			// listViewTradeTypes
			// 
			this.listViewTradeTypes.CheckBoxes = true;
			this.listViewTradeTypes.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
			resources.ApplyResources(this.listViewTradeTypes, "listViewTradeTypes");
			this.listViewTradeTypes.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.listViewTradeTypes.Name = "listViewTradeTypes";
			this.listViewTradeTypes.UseCompatibleStateImageBehavior = false;
			this.listViewTradeTypes.View = System.Windows.Forms.View.Details;
			// 
			// columnHeader1
			// 
			resources.ApplyResources(this.columnHeader1, "columnHeader1");
			// 
			// TradeTypeSelector
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.listViewTradeTypes);
			this.Name = "TradeTypeSelector";
			this.Load += new System.EventHandler(this.TradeTypeSelector_Load);
			this.SizeChanged += new System.EventHandler(this.TradeTypeSelector_SizeChanged);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
	}
}
