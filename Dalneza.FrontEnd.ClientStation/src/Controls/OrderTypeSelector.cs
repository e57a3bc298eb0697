using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Dalneza.Mits2.Communication;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
	/// <summary>
	/// Drop-down list of the order types an order may use. The names follow the instrument type
	/// (StringHelper.GetString). Only a choice by the user raises SelectionChanged.
	/// </summary>
	[DefaultEvent("SelectionChanged")]
	public class OrderTypeSelector : ComboBox
	{
		[Category("Behavior")]
		public event EventHandler<SelectorEventArgs> SelectionChanged;

		private OrderType[] _supportedOrderTypes = new OrderType[0];
		private OrderType _orderType;
		private InstrumentTypes _instrumentType = InstrumentTypes.Invalid;
		private Func<OrderType, bool> _filter;
		private ToolTip _toolTip;

		public OrderTypeSelector()
		{
			DropDownStyle = ComboBoxStyle.DropDownList;
			Name = "OrderTypeSelector";
			SelectionChangeCommitted += OrderTypeSelector_SelectionChangeCommitted;
			// Mono's combo box raises no SelectionChangeCommitted for a choice made with the keys (.NET does), so
			// such a choice is committed when its key is released.
			KeyUp += OrderTypeSelector_KeyUp;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				UIHelper.SetToolTip(_toolTip, this, null);
			base.Dispose(disposing);
		}

		/// <summary>
		/// The chosen order type. Setting a type that is not offered leaves nothing selected.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public OrderType OrderType
		{
			get { return _orderType; }
			set
			{
				_orderType = value;
				UpdateSelection();
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public OrderType[] SupportedOrderTypes
		{
			get { return _supportedOrderTypes; }
			set
			{
				_supportedOrderTypes = value ?? new OrderType[0];
				PopulateCombo();
			}
		}

		/// <summary>
		/// The instrument type the names are worded for.
		/// </summary>
		[DefaultValue(InstrumentTypes.Invalid)]
		public InstrumentTypes InstrumentType
		{
			get { return _instrumentType; }
			set
			{
				_instrumentType = value;
				PopulateCombo();
			}
		}

		/// <summary>
		/// Leaves out the supported order types for which it returns false; null offers them all.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Func<OrderType, bool> Filter
		{
			get { return _filter; }
			set
			{
				_filter = value;
				PopulateCombo();
			}
		}

		[Browsable(true), DefaultValue(null)]
		[Description("Tooltip provider to use")]
		public ToolTip ToolTipProvider
		{
			get { return _toolTip; }
			set
			{
				_toolTip = value;
				UpdateTooltip();
			}
		}

		private void PopulateCombo()
		{
			BeginUpdate();
			Items.Clear();
			foreach (OrderType orderType in _supportedOrderTypes.Where(type => _filter == null || _filter(type)))
			{
				Items.Add(new SimpleComboItem(StringHelper.GetString(orderType, _instrumentType), (int)orderType));
			}
			UpdateSelection();
			EndUpdate();
		}

		private void UpdateSelection()
		{
			int index = -1;
			for (int i = 0; i < Items.Count; i++)
			{
				if (((SimpleComboItem)Items[i]).IntData == (int)_orderType)
				{
					index = i;
					break;
				}
			}
			if (SelectedIndex != index)
				SelectedIndex = index;
			UpdateTooltip();
		}

		private void UpdateTooltip()
		{
			if (_toolTip != null && !DesignMode)
			{
				SimpleComboItem item = SelectedItem as SimpleComboItem;
				UIHelper.SetToolTip(_toolTip, this, item == null ? null : item.Display);
			}
		}

		private void OrderTypeSelector_SelectionChangeCommitted(object sender, EventArgs e)
		{
			SimpleComboItem item = SelectedItem as SimpleComboItem;
			if (item == null)
				return;
			_orderType = (OrderType)item.IntData;
			UpdateTooltip();
			SelectionChanged.SafeInvoke(this, new SelectorEventArgs(true));
		}

		/// <summary>
		/// Commits a choice made with the keys once the list is closed, unless it is the committed order type already
		/// </summary>
		private void OrderTypeSelector_KeyUp(object sender, KeyEventArgs e)
		{
			if (!DroppedDown && SelectedIndex != -1 && ((SimpleComboItem)SelectedItem).IntData != (int)_orderType)
				OrderTypeSelector_SelectionChangeCommitted(sender, e);
		}
	}
}
