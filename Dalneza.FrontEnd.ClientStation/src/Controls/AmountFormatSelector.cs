/*
 * A user control that shows either a fixed quantity label or a drop-down of amount input formats
 * for the current instrument, depending on Mode. Setting Instrument or Items rebuilds the
 * drop-down's list from the format array, restores the earlier selection when the new list still
 * offers it, and refreshes the label and tooltip. Selection and Mode changes raise their events
 * through RegisterNotification. Between BeginInit and the matching outermost EndInit, that method
 * queues the events in a set and fires each distinct one once at the end.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Dalneza.FrontEnd.Utils;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
	public partial class AmountFormatSelector : UserControl, IAmountFormatProvider, ISupportInitialize
	{
		InstrumentData _instrument;
		AmountInputFormat[] _items;
		AdvancedAmountSelectorMode _mode;
		readonly ToolTip _tooltipProvider; // can be null
		/// <summary>
		/// Events queued while deferred; a pair with an equal delegate and the same args is stored
		/// once, so repeated changes in one init block fire once.
		/// </summary>
		HashSet<Tuple<EventHandler, EventArgs>> _notifications = new HashSet<Tuple<EventHandler, EventArgs>>();
		/// <summary>
		/// Nesting depth of BeginInit calls; notifications are queued while it is above zero.
		/// </summary>
		int _deferCounter;

		public event EventHandler AmountValueFormatChanged;
		public event EventHandler ModeChanged;

		public AmountFormatSelector()
		{
			InitializeComponent();
			// Lays out the control for the initial _mode before anything is bound; UpdateLabel
			// changes nothing yet because there is no instrument.
			UpdateView();
			_tooltipProvider = new ToolTip();
		}

		[Browsable(true)]
		[DefaultValue((int) AdvancedAmountSelectorMode.Label)]
		public AdvancedAmountSelectorMode Mode
		{
			get { return _mode; }
			set
			{
				if (_mode != value)
				{
					_mode = value;
					UpdateView();
					OnModeChanged();
				}
			}
		}

		[Browsable(true)]
		[DefaultValue((int) AmountInputFormat.QtyInTicks)]
		public AmountInputFormat AmountValueFormat
		{
			get
			{
				// Through ValueMember, SelectedValue is the selected item's AmountValueFormat;
				// with no data source or no selection the cast gives null and the getter reports
				// Invalid.
				var amountInputFormat = unitsSelector.SelectedValue as AmountInputFormat?;

				return amountInputFormat ?? AmountInputFormat.Invalid;
			}
			set
			{
				var selected = unitsSelector.SelectedValue as AmountInputFormat?;
				var current = selected ?? AmountInputFormat.Invalid; 
				// Uses the getter's null-to-Invalid mapping, so assigning Invalid while nothing is
				// selected changes nothing.
				if (current != value)
				{
					unitsSelector.SelectedValue = value;
					// Refreshes the label text from the newly selected item.
					UpdateView();
				}
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public InstrumentData Instrument
		{
			get { return _instrument; }
			set
			{
				if (_instrument != value)
				{
					_instrument = value;
					UpdateAmountValueFormats();
					UpdateLabel();
				}
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public AmountInputFormat[] Items
		{
			get { return _items; }
			set
			{
				if (!_items.AreEquivalent(value))
				{
					_items = value;
					UpdateAmountValueFormats();
				}
			}
		}

		public override string Text
		{
			get { return amountLabel.Text; }
			set { amountLabel.Text = value; }
		}

		void UpdateAmountValueFormats()
		{
			// Without a valid instrument the list is not rebuilt, so Items set earlier take effect
			// only once a valid Instrument is assigned.
			if (_instrument != null && _instrument.IsValid)
			{
				// Read before the data source is replaced, since rebinding moves the selection.
				var prevAmountValueFormat = AmountValueFormat;
				try
				{
					unitsSelector.BeginUpdate();

					unitsSelector.DataSource = CreateUnitSelectorDataSource(_items, Instrument);

					// Restores the old format only if the new list contains it; otherwise the
					// selection made by the binding stays.
					if(unitsSelector.Items.Cast<AmountInputModeDisplayConfiguration>().Any(x => x.AmountValueFormat == prevAmountValueFormat))
						unitsSelector.SelectedValue = prevAmountValueFormat;
				}
				finally
				{
					// In finally so the combo is never left in BeginUpdate state if building the
					// list throws.
					unitsSelector.EndUpdate();
				}

				UpdateAmountValueFormatTooltip();
			}
		}

		void UpdateView()
		{
			SuspendLayout();

			if (_mode == AdvancedAmountSelectorMode.Label)
			{
				amountLabel.Visible = true;
				unitsSelector.Visible = false;

				UpdateLabel();

				Size = amountLabel.Size;
			}
			else
			{
				amountLabel.Visible = false;
				unitsSelector.Visible = true;

				Size = unitsSelector.Size;
			}

			ResumeLayout();
		}

		void UpdateLabel()
		{
			// NoInstrument counts as having no instrument; the label then keeps its current text.
			if (_mode == AdvancedAmountSelectorMode.Label && _instrument != null && _instrument!=InstrumentData.NoInstrument)
			{
				var desc = unitsSelector.SelectedItem as AmountInputModeDisplayConfiguration;
				if (desc == null)
				{
					UIHelper.SetAmountLabel(amountLabel, _instrument, string.Empty, false);
				}
				else
				{
					amountLabel.Text = desc.DisplayString;
				}
			}
		}

		void UpdateAmountValueFormatTooltip()
		{
			var desc = unitsSelector.SelectedItem as AmountInputModeDisplayConfiguration;
			if (desc != null && _tooltipProvider != null)
			{
				UIHelper.SetToolTip(_tooltipProvider, unitsSelector, desc.DisplayString);
			}
		}

		ICollection<AmountInputModeDisplayConfiguration> CreateUnitSelectorDataSource(AmountInputFormat[] formats, InstrumentData instrument)
		{
			// A null Items array binds an empty list rather than a null data source.
			if (formats == null)
				return new AmountInputModeDisplayConfiguration[] {};

			var result = new List<AmountInputModeDisplayConfiguration>(formats.Length);

			foreach (var amountInputFormat in formats)
			{
				result.Add(new AmountInputModeDisplayConfiguration(amountInputFormat, instrument));
			}

			return new ReadOnlyCollection<AmountInputModeDisplayConfiguration>(result);
		}

		[SuppressMessage("Microsoft.Design", "CA1017", Justification = "By design.")]
		class AmountInputModeDisplayConfiguration
		{
			readonly InstrumentData _instrument;

			public AmountInputModeDisplayConfiguration(AmountInputFormat format, InstrumentData instrument)
			{
				if (instrument == null) throw new ArgumentNullException("instrument", "instrument cannot be null");

				_instrument = instrument;

				AmountValueFormat = format;
			}

			public AmountInputFormat AmountValueFormat { get; private set; }

			public string DisplayString
			{
				// Computed on each read from the format and instrument; this is what DisplayMember
				// shows in the drop-down.
				get { return StringHelper.GetString(AmountValueFormat, _instrument); }
			}
		}

		void unitsSelector_SelectedIndexChanged(object sender, EventArgs e)
		{
			// During rebinding SelectedValue may be null or not yet a format; only a real format
			// raises AmountValueFormatChanged.
			if(unitsSelector.SelectedValue is AmountInputFormat)
				OnSelectedValueChanged();
		}

		void OnSelectedValueChanged()
		{
			RegisterNotification(AmountValueFormatChanged, EventArgs.Empty);
		}

		void OnModeChanged()
		{
			RegisterNotification(ModeChanged, EventArgs.Empty);
		}

		void RegisterNotification(EventHandler eventHandler, EventArgs eventArgs)
		{
			if (_deferCounter > 0)
			{
				_notifications.Add(new Tuple<EventHandler, EventArgs>(eventHandler, eventArgs));
			}
			else
			{
				eventHandler.SafeInvoke(this, eventArgs);
			}
		}

		public void BeginInit()
		{
			++ _deferCounter;
		}

		public void EndInit()
		{
			-- _deferCounter;

			if (_deferCounter > 0)
				return;

			// Swaps in a fresh set before firing, so the set being enumerated is not modified even
			// if a handler calls BeginInit and queues more.
			var notifications = _notifications;
			
			_notifications = new HashSet<Tuple<EventHandler, EventArgs>>();

			foreach (var notification in notifications)
			{
				notification.Item1.SafeInvoke(this, notification.Item2);
			}
		}
	}
}
