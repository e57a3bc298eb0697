/*
 * Holds the full parameters of one order, plus its order id, link id and fill state, as a mutable
 * object that can be frozen. Every setter calls CheckReadOnly from FreezableObject before writing.
 * AsReadOnly hands out a frozen copy built by the copy constructor and leaves the original
 * editable. Equals and GetHashCode cover the same fields, leaving out the link type, the
 * algorithmic strategy name and the parameter list. IsSameOrder is a looser comparison that skips
 * price fields the order type does not use and can ignore order relations.
 */
using System;
using System.Diagnostics;

using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients.Internal;

using AlgoOrderParameterList = Dalneza.Mits2.Communication.Clients.AlgorithmicOrders.AlgorithmicOrderParameterList;

namespace Dalneza.Mits2.Communication.Clients
{
	/// <summary>
	/// Summarises the parameters defining an order.  Besides the member data also contains order id, link id and order status.
	/// </summary>
	[DebuggerDisplay("{BuySell} {Amount} {OrderType} @ {OrderPrice} {OrderDuration} {OrderRelation}, PID={ClosePositionId}, OID1={RelatedOrderId}, OID2={SecondRelatedOrderId}")]
	[Serializable]
	public sealed class OrderParameters : FreezableObject, IEquatable<OrderParameters>
	{
		/// <summary>
		/// Multiplier applied before each field is XORed into GetHashCode's result.
		/// </summary>
		private const int ShiftPrime = 63;

		private int _orderId;
		private int _linkId;
		private LinkType _linkType;
		private BuySellType _buySell;
		private OpenCloseType _openClose;
		private OrderType _orderType;
		private OrderDuration _orderDuration;
		private double _amount;
		private double _amountFilled;
		private bool _allowDecimalAmount;
		private double _orderPrice;
		/// <summary>
		/// The four slippage-related doubles start as NaN rather than 0. This is why Equals uses
		/// MathHelper.DoublesDiffer for them and why the bid/ask setters treat NaN as not yet set.
		/// </summary>
		private double _maxSlippage = double.NaN;
		private double _maxSlippageValue = double.NaN;
		private DistanceFormat _maxSlippageFormat;
		private double _bidPriceUsedForMaxSlippage = double.NaN;
		private double _askPriceUsedForMaxSlippage = double.NaN;
		private double _priceLevel2;
		private double _trailingStopPriceDistance;
		private double _trailingStopPriceChangeThreshold;
		private int _closePositionId;
		private OpenOrderRelation _orderRelation;
		private int _relatedOrderId;
		private int _secondRelatedOrderId;
		private int _tradeMakerId;
		private string _note;
		private int _algorithmicOrderStrategyId;
		private string _algorithmicOrderStrategyName;
		private AlgoOrderParameterList _algorithmicOrderParameterList;

		/// <summary>
		/// Default constructor.
		/// </summary>
		public OrderParameters() {}
		/// <summary>
		/// Field-by-field copy used by AsReadOnly. A new field must be added here as well, or
		/// copies will lose it.
		/// </summary>
		public OrderParameters(OrderParameters source)
		{
			if (source == null) throw new ArgumentNullException("source");
			
			_orderId = source._orderId;
			_linkId = source._linkId;
			_linkType = source._linkType;
			_buySell = source._buySell;
			_openClose = source._openClose;
			_orderType = source._orderType;
			_orderDuration = source._orderDuration;
			_amount = source._amount;
			_amountFilled = source._amountFilled;
			_allowDecimalAmount = source._allowDecimalAmount;
			_orderPrice = source._orderPrice;
			_maxSlippage = source._maxSlippage;
			_maxSlippageValue = source._maxSlippageValue;
			_maxSlippageFormat = source._maxSlippageFormat;
			_bidPriceUsedForMaxSlippage = source._bidPriceUsedForMaxSlippage;
			_askPriceUsedForMaxSlippage = source._askPriceUsedForMaxSlippage;
			_priceLevel2 = source._priceLevel2;
			_trailingStopPriceDistance = source._trailingStopPriceDistance;
			_trailingStopPriceChangeThreshold = source._trailingStopPriceChangeThreshold;
			_closePositionId = source._closePositionId;
			_orderRelation = source._orderRelation;
			_relatedOrderId = source._relatedOrderId;
			_secondRelatedOrderId = source._secondRelatedOrderId;
			_tradeMakerId = source._tradeMakerId;
			_note = source._note;
			_algorithmicOrderParameterList = source._algorithmicOrderParameterList;
			_algorithmicOrderStrategyId = source._algorithmicOrderStrategyId;
			_algorithmicOrderStrategyName = source._algorithmicOrderStrategyName;
		}
		/// <summary>
		/// Sets the ten core values through the shorter constructor first, then the relation,
		/// related ids, position, trade maker and note.
		/// </summary>
		public OrderParameters(BuySellType buySell, OpenCloseType openClose, OrderType orderType, OrderDuration orderDuration, double amount, double amountFilled, double price, double priceLevel2, double trailingStopPriceDiff, double trailingStopPriceChangeThreshold, OpenOrderRelation orderRelation, int relatedOrderId, int secondRelatedOrderId, int closePositionId, int tradeMakerId, string note)
			: this(buySell, openClose, orderType, orderDuration, amount, amountFilled, price, priceLevel2, trailingStopPriceDiff, trailingStopPriceChangeThreshold)
		{
			_orderRelation = orderRelation;
			_relatedOrderId = relatedOrderId;
			_secondRelatedOrderId = secondRelatedOrderId;
			_closePositionId = closePositionId;
			_tradeMakerId = tradeMakerId;
			_note = note;
		}
		/// <summary>
		/// Order id, link fields, slippage, decimal permission and algorithmic fields keep their
		/// defaults: 0, false, null, or NaN for the slippage doubles.
		/// </summary>
		public OrderParameters(BuySellType buySell, OpenCloseType openClose, OrderType orderType, OrderDuration orderDuration, double amount, double amountFilled, double price, double priceLevel2, double trailingStopPriceDiff, double trailingStopPriceChangeThreshold)
		{
			_buySell = buySell;
			_openClose = openClose;
			_orderType = orderType;
			_orderDuration = orderDuration;
			_amount = amount;
			_amountFilled = amountFilled;
			_orderPrice = price;
			_priceLevel2 = priceLevel2;
			_trailingStopPriceDistance = trailingStopPriceDiff;
			_trailingStopPriceChangeThreshold = trailingStopPriceChangeThreshold;
		}

		public int OrderId
		{
			get { return _orderId; }
			set { CheckReadOnly(); _orderId = value; }
		}

		public int LinkId
		{
			get { return _linkId; }
			set { CheckReadOnly(); _linkId = value; }
		}

		public LinkType LinkType
		{
			get { return _linkType; }
			set { CheckReadOnly(); _linkType = value; }
		}

		public BuySellType BuySell
		{
			get { return _buySell; }
			set { CheckReadOnly(); _buySell = value; }
		}

		public OpenCloseType OpenClose
		{
			get { return _openClose; }
			set { CheckReadOnly(); _openClose = value; }
		}

		public OrderType OrderType
		{
			get { return _orderType; }
			set { CheckReadOnly(); _orderType = value; }
		}
		
		public OrderDuration OrderDuration
		{
			// A null duration reads as OrderDuration.None. Equals, GetHashCode and IsSameOrder use
			// this property, so null and None compare equal.
			get { return _orderDuration ?? Communication.Clients.OrderDuration.None; }
			set { CheckReadOnly(); _orderDuration = value; }
		}

		public double Amount
		{
			get { return _amount; }
			set { CheckReadOnly(); _amount = value; }
		}

		public double AmountFilled
		{
			get { return _amountFilled; }
			set { CheckReadOnly(); _amountFilled = value;  }
		}

		public double AmountRemaining
		{
			get
			{
				// Amount 100 with 30 filled gives 70, and 120 filled gives 0 rather than -20. A
				// filled value of 0 or below returns Amount unchanged.
				if (AmountFilled > 0) // nb if amount filled were assigned, ensure non negative result
					return Math.Max(0, Amount - AmountFilled);
				return Amount; // no fills => remaining = amount
			}
		}

		public bool AllowDecimalAmount
		{
			get { return _allowDecimalAmount; }
			set { CheckReadOnly(); _allowDecimalAmount = value; }
		}

		public double OrderPrice
		{
			get { return _orderPrice; }
			set { CheckReadOnly(); _orderPrice = value; }
		}

		public double MaxSlippage
		{
			get { return _maxSlippage; }
			set { CheckReadOnly(); _maxSlippage = value; }
		}

		public double MaxSlippageValue
		{
			get { return _maxSlippageValue; }
			set { CheckReadOnly(); _maxSlippageValue = value; }
		}

		public DistanceFormat MaxSlippageFormat
		{
			get { return _maxSlippageFormat; }
			set { CheckReadOnly(); _maxSlippageFormat = value; }
		}

		public double BidPriceUsedForMaxSlippage
		{
			get { return _bidPriceUsedForMaxSlippage; }
			set
			{
				// CheckReadOnly runs only once a value has been set. While the field still holds
				// its initial NaN, the first assignment goes through without it, even on a frozen
				// instance.
				if (!double.IsNaN(_bidPriceUsedForMaxSlippage))
					CheckReadOnly();
				_bidPriceUsedForMaxSlippage = value;
			}
		}

		public double AskPriceUsedForMaxSlippage
		{
			get { return _askPriceUsedForMaxSlippage; }
			set
			{
				// Same first-assignment rule as BidPriceUsedForMaxSlippage.
				if (!double.IsNaN(_askPriceUsedForMaxSlippage))
					CheckReadOnly();
				_askPriceUsedForMaxSlippage = value;
			}
		}

		public double PriceLevel2
		{
			get { return _priceLevel2; }
			set { CheckReadOnly(); _priceLevel2 = value; }
		}

		public double TrailingStopPriceDistance
		{
			get { return _trailingStopPriceDistance; }
			set { CheckReadOnly(); _trailingStopPriceDistance = value; }
		}

		public double TrailingStopPriceChangeThreshold
		{
			get { return _trailingStopPriceChangeThreshold; }
			set { CheckReadOnly(); _trailingStopPriceChangeThreshold = value; }
		}

		public OpenOrderRelation OrderRelation
		{
			get { return _orderRelation; }
			set { CheckReadOnly(); _orderRelation = value; }
		}

		public int RelatedOrderId
		{
			get { return _relatedOrderId; }
			set { CheckReadOnly(); _relatedOrderId = value; }
		}

		public int SecondRelatedOrderId
		{
			get { return _secondRelatedOrderId; }
			set { CheckReadOnly(); _secondRelatedOrderId = value; }
		}

		public int ClosePositionId
		{
			get { return _closePositionId; }
			set { CheckReadOnly(); _closePositionId = value; }
		}

		public int TradeMakerId
		{
			get { return _tradeMakerId; }
			set { CheckReadOnly(); _tradeMakerId = value; }
		}

		public AlgoOrderParameterList AlgorithmicOrderParameterList
		{
			get { return _algorithmicOrderParameterList; }
			set { CheckReadOnly(); _algorithmicOrderParameterList = value; }
		}
		public string Note
		{
			// Null reads as empty. Equality and hashing use this property, so a null note matches
			// an empty one.
			get { return _note ?? string.Empty; }
			set { CheckReadOnly(); _note = value; }
		}

		public int AlgorithmicOrderStrategyId
		{
			get { return _algorithmicOrderStrategyId; }
			set { CheckReadOnly(); _algorithmicOrderStrategyId = value; }
		}

		/// <summary>
		/// Backed by _algorithmicOrderStrategyName; not part of Equals, GetHashCode or IsSameOrder.
		/// </summary>
		public string AlgorithmicOrderStrategyDescription
		{
			get { return _algorithmicOrderStrategyName; }
			set { CheckReadOnly(); _algorithmicOrderStrategyName = value; }
		}

		/// <summary>
		/// Returns this when already frozen; otherwise it freezes a new copy, so the caller's
		/// instance stays writable and later assignments to it do not reach the copy.
		/// </summary>
		public OrderParameters AsReadOnly()
		{
			if (IsReadOnly)
				return this;
			var retval = new OrderParameters(this);
			retval.MakeReadOnly();
			return retval;
		}

		#region Equality Operators
		/// <summary>
		/// Both operators go through static object.Equals, which settles null operands and
		/// reference identity before it calls the typed Equals.
		/// </summary>
		public static bool operator ==(OrderParameters lhs, OrderParameters rhs) { return Equals(lhs, rhs); }
		public static bool operator !=(OrderParameters lhs, OrderParameters rhs) { return !Equals(lhs, rhs); }
		#endregion Equality Operators
		#region Equals and GetHashCode implementation
		public override bool Equals(object obj)
		{
			// Anything that is not an OrderParameters becomes null and yields false.
			var r = obj as OrderParameters;
			return Equals(r);
		}

		public bool Equals(OrderParameters other)
		{
			if (other == null)
				return false;
			if (ReferenceEquals(this, other))
				return true;

			// Exact == is used for amounts and most prices. The NaN-initialised slippage and
			// bid/ask fields go through DoublesDiffer because NaN == NaN is false under ==.
			// LinkType, the strategy name and the algorithmic parameter list are not compared.
			var b = _orderId == other._orderId
				&& _linkId == other._linkId
			    && _buySell == other._buySell
			    && _openClose == other._openClose
			    && _orderType == other._orderType
			    && OrderDuration == other.OrderDuration
			    && _amount == other._amount
				&& _amountFilled == other._amountFilled
				&& _allowDecimalAmount == other._allowDecimalAmount
			    && _orderPrice == other._orderPrice
			    && !MathHelper.DoublesDiffer(_maxSlippage, other._maxSlippage)
			    && !MathHelper.DoublesDiffer(_maxSlippageValue, other._maxSlippageValue)
			    && _maxSlippageFormat == other._maxSlippageFormat
			    && !MathHelper.DoublesDiffer(_bidPriceUsedForMaxSlippage, other._bidPriceUsedForMaxSlippage)
			    && !MathHelper.DoublesDiffer(_askPriceUsedForMaxSlippage, other._askPriceUsedForMaxSlippage)
			    && _priceLevel2 == other._priceLevel2
			    && _trailingStopPriceDistance == other._trailingStopPriceDistance
			    && _trailingStopPriceChangeThreshold == other._trailingStopPriceChangeThreshold
			    && _closePositionId == other._closePositionId
			    && _orderRelation == other._orderRelation
			    && _relatedOrderId == other._relatedOrderId
			    && _secondRelatedOrderId == other._secondRelatedOrderId
			    && _tradeMakerId == other._tradeMakerId
			    && String.CompareOrdinal(Note, other.Note) == 0
			    && _algorithmicOrderStrategyId == other._algorithmicOrderStrategyId
				;
			return b;
		}

		/// <summary>
		/// Hashes exactly the fields Equals compares. It reads OrderDuration and Note through their
		/// properties so null maps the same way there; unchecked lets the multiplication by 63
		/// wrap.
		/// </summary>
		public override int GetHashCode()
		{
			unchecked
			{
				int retval = _orderId.GetHashCode() * ShiftPrime;
				retval = (retval * ShiftPrime) ^ _linkId.GetHashCode();
				retval = (retval * ShiftPrime) ^ _buySell.GetHashCode();
				retval = (retval * ShiftPrime) ^ _openClose.GetHashCode();
				retval = (retval * ShiftPrime) ^ _orderType.GetHashCode();
				retval = (retval * ShiftPrime) ^ OrderDuration.GetHashCode();
				retval = (retval * ShiftPrime) ^ _amount.GetHashCode();
				retval = (retval * ShiftPrime) ^ _amountFilled.GetHashCode();
				retval = (retval * ShiftPrime) ^ _allowDecimalAmount.GetHashCode();
				retval = (retval * ShiftPrime) ^ _orderPrice.GetHashCode();
				retval = (retval * ShiftPrime) ^ _maxSlippage.GetHashCode();
				retval = (retval * ShiftPrime) ^ _maxSlippageValue.GetHashCode();
				retval = (retval * ShiftPrime) ^ _maxSlippageFormat.GetHashCode();
				retval = (retval * ShiftPrime) ^ _bidPriceUsedForMaxSlippage.GetHashCode();
				retval = (retval * ShiftPrime) ^ _askPriceUsedForMaxSlippage.GetHashCode();
				retval = (retval * ShiftPrime) ^ _priceLevel2.GetHashCode();
				retval = (retval * ShiftPrime) ^ _trailingStopPriceDistance.GetHashCode();
				retval = (retval * ShiftPrime) ^ _trailingStopPriceChangeThreshold.GetHashCode();
				retval = (retval * ShiftPrime) ^ _closePositionId.GetHashCode();
				retval = (retval * ShiftPrime) ^ _orderRelation.GetHashCode();
				retval = (retval * ShiftPrime) ^ _relatedOrderId.GetHashCode();
				retval = (retval * ShiftPrime) ^ _secondRelatedOrderId.GetHashCode();
				retval = (retval * ShiftPrime) ^ _tradeMakerId.GetHashCode();
				retval = (retval * ShiftPrime) ^ Note.GetHashCode();
				retval = (retval * ShiftPrime) ^ _algorithmicOrderStrategyId.GetHashCode();

				return retval;
			}
		}
		#endregion Equals and GetHashCode implementation

		/// <summary>
		/// As Equals, but compares only the price fields relevant to the order type and optionally ignores order relations.
		/// </summary>
		public bool IsSameOrder(OrderParameters other, bool checkOrderRelations = true)
		{
			if (other == null)
				return false;
			if (ReferenceEquals(this, other))
				return true;

			// Identity, side, type, duration, amounts and the decimal flag must match exactly, as
			// in Equals.
			if (_orderId != other._orderId)
				return false;
			if (_linkId != other._linkId)
				return false;
			if (_buySell != other._buySell)
				return false;
			if (_openClose != other._openClose)
				return false;
			if (_orderType != other._orderType)
				return false;
			if (OrderDuration != other.OrderDuration)
				return false;
			if (_amount != other._amount)
				return false;
			if (_amountFilled != other._amountFilled)
				return false;
			if (_allowDecimalAmount != other._allowDecimalAmount)
				return false;

			// Price and slippage limits count only when this order's type is not a market order.
			// Because the types already matched, both sides are judged by the same type: two
			// market orders with different OrderPrice still count as the same. The bid/ask prices
			// used for slippage are never compared here.
			if (!TradeHelper.IsMarketOrder(_orderType))
			{
				if (_orderPrice != other._orderPrice)
					return false;
			}
			if (!TradeHelper.IsMarketOrder(_orderType))
			{
				if (MathHelper.DoublesDiffer(_maxSlippage, other._maxSlippage) 
					|| MathHelper.DoublesDiffer(_maxSlippageValue, other._maxSlippageValue) 
					|| _maxSlippageFormat != other._maxSlippageFormat)
					return false;
			}
			// The second price level counts only for types TradeHelper treats as based on Stop.
			if (TradeHelper.IsBaseStopOrderType(OrderType.Stop, _orderType))
			{
				if (_priceLevel2 != other._priceLevel2)
					return false;
			}
			// Distance and change threshold count only for trailing stop types.
			if (TradeHelper.IsTrailingStopOrder(_orderType))
			{
				if (_trailingStopPriceDistance != other._trailingStopPriceDistance
					|| _trailingStopPriceChangeThreshold != other._trailingStopPriceChangeThreshold)
					return false;
			}
			if (_closePositionId != other._closePositionId)
				return false;
			// When checkOrderRelations is false, the relation kind and both related order ids are
			// ignored; the remaining fields are still compared.
			if (checkOrderRelations && _orderRelation != other._orderRelation)
				return false;
			if (checkOrderRelations && _relatedOrderId != other._relatedOrderId)
				return false;
			if (checkOrderRelations && _secondRelatedOrderId != other._secondRelatedOrderId)
				return false;
			if (_tradeMakerId != other._tradeMakerId)
				return false;
			if (String.CompareOrdinal(Note, other.Note) != 0)
				return false;
			if (_algorithmicOrderStrategyId != other._algorithmicOrderStrategyId)
				return false;
			return true;
		}
	}
}
