// Stand-in for the NETChart chart library (Dalneza.FrontEnd.NETChart), written from the legacy chart's (Chart) calls: the
// tables of open orders and open positions the chart draws.

using System;
using System.Data;
using Dalneza.FrontEnd.NETChart.ChartInterfaces.OpenPositions;

namespace Dalneza.FrontEnd.NETChart.ChartInterfaces.OpenOrders
{
	/// <summary>How an order relates to others; the numbers are those of the trading server's order relations.</summary>
	public enum OpenOrderRelationChart
	{
		None = 0,
		Oco = 1,
		TakeProfit = 6,
		Limit = 20,
		StopLoss = 21
	}

	internal static class TableColumns
	{
		/// <summary>The columns orders and positions share, each with a default so an unset value reads as 0, "" or false.</summary>
		internal static void Add(DataTable table, bool caseSensitive)
		{
			table.CaseSensitive = caseSensitive;
			Add(table, "OrderID", 0);
			Add(table, "ID", 0);
			Add(table, "AccountID", "");
			Add(table, "Amount", 0.0);
			Add(table, "Instrument", "");
			Add(table, "IsBuy", false);
			Add(table, "RegistrationTime", DateTime.MinValue);
			Add(table, "Price", 0.0);
			Add(table, "RelatedPositionID", 0);
		}

		internal static void Add(DataTable table, string name, object defaultValue)
		{
			table.Columns.Add(name, defaultValue.GetType()).DefaultValue = defaultValue;
		}

		/// <summary>Replaces the rows of the table with copies of the source's rows.</summary>
		internal static void Refresh(DataTable table, DataTable source)
		{
			lock (table)
			{
				table.Clear();
				if (source != null)
				{
					foreach (DataRow row in source.Rows)
					{
						table.ImportRow(row);
					}
				}
				table.AcceptChanges();
			}
		}
	}

	public class OpenOrdersTable : DataTable
	{
		/// <summary>Raised after RefreshData, on the caller's thread.</summary>
		internal event EventHandler Refreshed;

		public OpenOrdersTable(bool caseSensitive)
			: base("OpenOrders")
		{
			TableColumns.Add(this, caseSensitive);
			TableColumns.Add(this, "RelatedOrderID", 0);
			TableColumns.Add(this, "SecondRelatedOrderID", 0);
			TableColumns.Add(this, "OpenOrderRelation", 0);
			TableColumns.Add(this, "IsLoss", false);
			TableColumns.Add(this, "IsProfit", false);
			TableColumns.Add(this, "OrderTypeID", -1);
			TableColumns.Add(this, "IsStop", false);
		}

		public OpenOrder NewOpenOrder()
		{
			return (OpenOrder)NewRow();
		}

		public void AddOpenOrder(OpenOrder openOrder)
		{
			Rows.Add(openOrder);
		}

		/// <summary>Takes the rows of the given table (none when it is null).</summary>
		public void RefreshData(OpenOrdersTable openOrdersTable)
		{
			TableColumns.Refresh(this, openOrdersTable);
			if (Refreshed != null)
			{
				Refreshed(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Marks each order that closes a position in the table: IsProfit when it closes at a better price than
		/// the position opened at (a take profit), IsLoss otherwise (a stop loss).
		/// </summary>
		public static void UpdateProfitLoss(OpenOrdersTable openOrdersTable, OpenPositionTable openPositionTable)
		{
			if (openOrdersTable == null || openPositionTable == null)
			{
				return;
			}
			foreach (OpenOrder order in openOrdersTable.Rows)
			{
				foreach (OpenPosition position in openPositionTable.Rows)
				{
					if (order.RelatedPositionID != 0 && order.RelatedPositionID == position.ID)
					{
						bool better = position.IsBuy ? order.Price > position.Price : order.Price < position.Price;
						order.IsProfit = better;
						order.IsLoss = !better;
					}
				}
			}
		}

		protected override Type GetRowType()
		{
			return typeof(OpenOrder);
		}

		protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
		{
			return new OpenOrder(builder);
		}
	}

	public class OpenOrder : DataRow
	{
		internal OpenOrder(DataRowBuilder builder)
			: base(builder)
		{
		}

		public int OrderID { get { return (int)this["OrderID"]; } set { this["OrderID"] = value; } }
		public int ID { get { return (int)this["ID"]; } set { this["ID"] = value; } }
		public string AccountID { get { return (string)this["AccountID"]; } set { this["AccountID"] = value; } }
		public double Amount { get { return (double)this["Amount"]; } set { this["Amount"] = value; } }
		public string Instrument { get { return (string)this["Instrument"]; } set { this["Instrument"] = value; } }
		public bool IsBuy { get { return (bool)this["IsBuy"]; } set { this["IsBuy"] = value; } }
		public DateTime RegistrationTime { get { return (DateTime)this["RegistrationTime"]; } set { this["RegistrationTime"] = value; } }
		public double Price { get { return (double)this["Price"]; } set { this["Price"] = value; } }
		public int RelatedPositionID { get { return (int)this["RelatedPositionID"]; } set { this["RelatedPositionID"] = value; } }
		public int RelatedOrderID { get { return (int)this["RelatedOrderID"]; } set { this["RelatedOrderID"] = value; } }
		public int SecondRelatedOrderID { get { return (int)this["SecondRelatedOrderID"]; } set { this["SecondRelatedOrderID"] = value; } }
		/// <summary>An OpenOrderRelationChart number.</summary>
		public int OpenOrderRelation { get { return (int)this["OpenOrderRelation"]; } set { this["OpenOrderRelation"] = value; } }
		public bool IsLoss { get { return (bool)this["IsLoss"]; } set { this["IsLoss"] = value; } }
		public bool IsProfit { get { return (bool)this["IsProfit"]; } set { this["IsProfit"] = value; } }
		/// <summary>The trading server's order type number, -1 when unknown.</summary>
		public int OrderTypeID { get { return (int)this["OrderTypeID"]; } set { this["OrderTypeID"] = value; } }
		public bool IsStop { get { return (bool)this["IsStop"]; } set { this["IsStop"] = value; } }
	}
}

namespace Dalneza.FrontEnd.NETChart.ChartInterfaces.OpenPositions
{
	using Dalneza.FrontEnd.NETChart.ChartInterfaces.OpenOrders;

	public class OpenPositionTable : DataTable
	{
		/// <summary>Raised after RefreshData, on the caller's thread.</summary>
		internal event EventHandler Refreshed;

		public OpenPositionTable(bool caseSensitive)
			: base("OpenPositions")
		{
			TableColumns.Add(this, caseSensitive);
		}

		public OpenPosition NewOpenPosition()
		{
			return (OpenPosition)NewRow();
		}

		public void AddOpenPosition(OpenPosition openPosition)
		{
			Rows.Add(openPosition);
		}

		public void RefreshData(OpenPositionTable openPositionTable)
		{
			TableColumns.Refresh(this, openPositionTable);
			if (Refreshed != null)
			{
				Refreshed(this, EventArgs.Empty);
			}
		}

		protected override Type GetRowType()
		{
			return typeof(OpenPosition);
		}

		protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
		{
			return new OpenPosition(builder);
		}
	}

	public class OpenPosition : DataRow
	{
		internal OpenPosition(DataRowBuilder builder)
			: base(builder)
		{
		}

		public int OrderID { get { return (int)this["OrderID"]; } set { this["OrderID"] = value; } }
		public int ID { get { return (int)this["ID"]; } set { this["ID"] = value; } }
		public string AccountID { get { return (string)this["AccountID"]; } set { this["AccountID"] = value; } }
		public double Amount { get { return (double)this["Amount"]; } set { this["Amount"] = value; } }
		public string Instrument { get { return (string)this["Instrument"]; } set { this["Instrument"] = value; } }
		public bool IsBuy { get { return (bool)this["IsBuy"]; } set { this["IsBuy"] = value; } }
		public DateTime RegistrationTime { get { return (DateTime)this["RegistrationTime"]; } set { this["RegistrationTime"] = value; } }
		public double Price { get { return (double)this["Price"]; } set { this["Price"] = value; } }
		public int RelatedPositionID { get { return (int)this["RelatedPositionID"]; } set { this["RelatedPositionID"] = value; } }
	}
}
