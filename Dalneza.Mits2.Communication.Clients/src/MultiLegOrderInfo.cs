/*
 * Wraps a set of leg orders, given as OrderInfo objects, into one multi-leg order. Its link id,
 * amount, side and price come from a data row or from constructor arguments, while its order type,
 * duration, status, instrument and times are read from the first leg. Instrument data is resolved
 * once at construction, preferring an option root reached through an option leg, and it feeds the
 * decimal and sector properties. Filled and Remaining scale the first leg's amounts down to the
 * combined amount, and the OrderInfo property turns the whole into a single OrderInfo through that
 * class's internal constructor.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Dalneza.FrontEnd.Utils;
using Dalneza.Mits2.Communication.Clients.Internal;

namespace Dalneza.Mits2.Communication.Clients
{
    /// <summary>
    /// Instances do not change after construction: every property setter is private and both fields
    /// are readonly.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("ID={LinkId}, Amount={Amount}, OrderPrice={OrderPrice}")]
    public class MultiLegOrderInfo : IEquatable<MultiLegOrderInfo>
    {
        private readonly InstrumentData _instrumentData;
        private readonly OrderInfoList _legs;

        /// <summary>
        /// Unwraps the view's DataRow into an IDataRow, so both row-based entry points share the
        /// constructor below.
        /// </summary>
        public MultiLegOrderInfo(DataRowView dataRowView, IInstrumentCache instrumentCache, IList<OrderInfo> legs)
            : this(dataRowView.Row.Wrap(), instrumentCache, legs)
        {
            
        }

        public MultiLegOrderInfo(IDataRow row, IInstrumentCache instrumentCache, IList<OrderInfo> legs)
        {
            if (row == null)
            {
                throw new ArgumentNullException("row");
            }
            // An empty leg list is rejected with the same ArgumentNullException as a null one,
            // since every leg-derived property indexes _legs[0].
            if (legs == null || !legs.Any())
            {
                throw new ArgumentNullException("legs");
            }
            // Walks the legs in order, looking for an option or option-root instrument, and stops
            // at the first one whose option root resolves to something other than null or
            // NoInstrument. A failed lookup leaves the loop running on later legs.
            foreach (var orderInfo in legs)
            {
                var instrument = instrumentCache.GetInstrument(orderInfo.Instrument.Symbol, orderInfo.Instrument.Type);
                if (instrument != null && (instrument.IsOption || instrument.IsOptionRoot))
                {
                    _instrumentData = instrumentCache.GetInstrumentOrOptionRoot(instrument.OptionRootId, -1, instrument.Type);
                    if (_instrumentData != null && _instrumentData != InstrumentData.NoInstrument)
                    {
                        break;
                    }
                }
            }

            // With no option leg, or no resolvable root, the first leg's own instrument is used,
            // so a plain multi-leg order shows that leg's decimals and sector.
            if (_instrumentData == null || _instrumentData == InstrumentData.NoInstrument)
            {
                _instrumentData = instrumentCache.GetInstrument(legs.First().Instrument.Symbol, legs.First().Instrument.Type);
            }

            LinkId = row.SafeGetValue("LinkID", 0);
            // LinkType is fixed to OCO in both constructors, whatever the row holds.
            LinkType = LinkType.OCO;
            Amount = row.SafeGetValue("Amount", 0d);
            // The side is parsed from the MultiLegBuySell column with the same first-letter rule
            // as single orders.
            BuySell = OrderInfo.SafeGetBuySellValue(row, "MultiLegBuySell");
            OrderPrice = row.SafeGetValue("Price", double.NaN);
            _legs = new OrderInfoList(legs, true);
        }

        /// <summary>
        /// Builds a multi-leg order without a row, so Amount and OrderPrice are NaN and BuySell is
        /// None. Filled and Remaining divide by Amount, so they come out as NaN for instances made
        /// here.
        /// </summary>
        public MultiLegOrderInfo(int linkId, InstrumentData instrumentData, IList<OrderInfo> legs)
        {
            if (legs == null || !legs.Any())
            {
                throw new ArgumentNullException("legs");
            }

            _instrumentData = instrumentData;

            LinkId = linkId;
            LinkType = LinkType.OCO;
            Amount = double.NaN;
            BuySell = BuySellType.None;
            OrderPrice = double.NaN;

            _legs = new OrderInfoList(legs, true);
        }

        public int LinkId
        {
            get; private set;
        }

        public LinkType LinkType
        {
            get; private set;
        }

        public double Amount
        {
            get; private set;
        }

        public BuySellType BuySell
        {
            get; private set;
        }

        public double OrderPrice
        {
            get; private set;
        }

        /// <summary>
        /// Ids come back in leg order, as a new array on each read.
        /// </summary>
        public int[] LegOrderIds
        {
            get { return _legs.Select(l => l.OrderId).ToArray(); }
        }

        /// <summary>
        /// Scales the first leg's fill by the ratio of that leg's amount to the combined amount.
        /// For example, a leg of 200 with 50 filled under a combined Amount of 100 gives 50 / (200
        /// / 100) = 25.
        /// </summary>
        public double Filled
        {
            get { return _legs[0].AmountFilled / (_legs[0].Amount / Amount); }
        }

        /// <summary>
        /// Uses the same ratio as Filled; with the numbers above and 150 remaining on the leg, it
        /// gives 150 / 2 = 75.
        /// </summary>
        public double Remaining
        {
            get { return _legs[0].AmountRemaining / (_legs[0].Amount / Amount); }
        }

        /// <summary>
        /// Builds a fresh OrderInfo on every read from the first leg, replacing its amount, price,
        /// side, type and duration with the combined values. That constructor also turns off the
        /// price hiding that OrderInfo.Price applies to OCO legs.
        /// </summary>
        public OrderInfo OrderInfo
        {
            // The combined filled amount is passed in the filled argument.
            get { return new OrderInfo(_legs[0], Amount, Filled, OrderPrice, BuySell, OrderType, new OrderDuration(DurationType)); }
        }

        public OrderType OrderType
        {
            get { return _legs[0].OrderType; }
        }

        public DurationType DurationType
        {
            get { return _legs[0].DurationType; }
        }

        public ExternalOrderStatus ExternalOrderStatus
        {
            get { return _legs[0].ExternalStatus; }
        }

        public CorrelationTypes CorrelationType
        {
            get { return _legs[0].CorrelationType; }
        }

        public InstrumentTypes InstrumentType
        {
            get { return _legs[0].Instrument.Type; }
        }

        public Instrument Instrument
        {
            get { return _legs[0].Instrument; }
        }

        public string ContractType
        {
            get { return _legs[0].ContractType; }
        }

        public DateTime OrderTime
        {
            get { return _legs[0].RegistrationTime; }
        }

        public int Decimals
        {
            get { return _instrumentData.Decimals; }
        }

        public int DisplayDecimals
        {
            get { return _instrumentData.DisplayDecimals; }
        }

        public InstrumentData InstrumentData
        {
            get { return _instrumentData; }
        }

        public SectorData Sector
        {
            get { return _instrumentData.Sector; }
        }

        /// <summary>
        /// Always reports ExchangeData.Unknown, unlike the sector, which comes from the instrument
        /// data.
        /// </summary>
        public ExchangeData Exchange
        {
            get { return ExchangeData.Unknown; }
        }

        #region implemtation

        /// <summary>
        /// object.Equals(lhs, rhs) returns true for two nulls or the same reference and false when
        /// only one is null; otherwise it calls the virtual Equals, so these operators never
        /// dereference null.
        /// </summary>
        public static bool operator ==(MultiLegOrderInfo lhs, MultiLegOrderInfo rhs)
        {
            return Equals(lhs, rhs);
        }

        public static bool operator !=(MultiLegOrderInfo lhs, MultiLegOrderInfo rhs)
        {
            return !Equals(lhs, rhs);
        }

        public override bool Equals(object obj)
        {
            var that = obj as MultiLegOrderInfo;
            return Equals(that);
        }

        public bool Equals(MultiLegOrderInfo other)
        {
            // Here other == null goes through the overloaded operator, which returns inside
            // object.Equals because one side is null, so no recursion occurs.
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;

            // BuySell and the instrument data take no part in equality.
            if (LinkId != other.LinkId) return false;
            if (LinkType != other.LinkType) return false;
            if (Amount != other.Amount) return false;
            if (OrderPrice != other.OrderPrice) return false;
            if (!Algorithms.AreEquivalent(_legs, other._legs)) return false;

            return true;
        }

        public override int GetHashCode()
        {
            // Each compared field is folded in by multiplying the running value by 63 and XOR-ing
            // in the next hash.
            var result = LinkId.GetHashCode()*0x3f;
            result = result*0x3f ^ LinkType.GetHashCode();
            result = result*0x3f ^ Amount.GetHashCode();
            result = result*0x3f ^ OrderPrice.GetHashCode();
            // The legs are hashed by their count, which equivalent leg lists share, since equality
            // compares them with AreEquivalent.
            result = result*0x3f ^ _legs.Count();
            return result;
        }

        #endregion
    }
}
