/*
 * Holds one board layout as an immutable snapshot: symbol, strategy, versions, contract size, its
 * dimensions, its contracts and the fields it supports. The constructor wraps each passed list in
 * a read-only collection and also sorts the dimensions by tag. Expiry tags go into a date group
 * and Strike or Barrier tags go into a value group. The size properties read the first dimension
 * of each group. Each ContractInfo pairs a contract id with a date index and a value index.
 * UnknownDimensionInfo is a placeholder with no data and is kept only in the full dimension list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Dalneza.Mits2.Communication;

namespace Dalneza.Mits2.Communication.Clients.ForexOptionsBoard
{
    public sealed class BoardLayoutInfo
    {
        public BoardLayoutInfo(string symbol, ForexOptionStrategyTypes strategyType, int version, int previousVersion,
            double contractSize, IList<DimensionInfo> dimensionInfos, IList<ContractInfo> contractInfos,
            IList<BoardField> supportedFields)
        {
            Symbol = symbol;
            StrategyType = strategyType;
            Version = version;
            PreviousVersion = previousVersion;
            ContractSize = contractSize;
            // ReadOnlyCollection wraps the caller's list instead of copying it, so later edits to
            // that list show through here. A null list throws ArgumentNullException.
            DimensionInfos = new ReadOnlyCollection<DimensionInfo>(dimensionInfos);

            var valueDims = new List<DimensionInfo<double>>();
            var dateDims = new List<DimensionInfo<DateTime>>();
            // A null element throws NullReferenceException when its Dimension is read. The order
            // of the input is kept within each group.
            foreach (var dimension in dimensionInfos)
            {
                // The casts expect Expiry and Expiry2 tags on DimensionInfo<DateTime> objects, and
                // Strike, Strike2 and Barrier tags on DimensionInfo<double> objects. A mismatch
                // throws InvalidCastException. Any other tag, such as None from
                // UnknownDimensionInfo, matches no case and stays only in DimensionInfos.
                switch (dimension.Dimension)
                {
                    case BoardDimension.Expiry:
                    case BoardDimension.Expiry2:
                        dateDims.Add((DimensionInfo<DateTime>)dimension);
                        break;
                    case BoardDimension.Strike:
                    case BoardDimension.Strike2:
                    case BoardDimension.Barrier:
                        valueDims.Add((DimensionInfo<double>)dimension);
                        break;
                }
            }
            ValueDimensionInfos = new ReadOnlyCollection<DimensionInfo<double>>(valueDims);
            DateDimensionInfos = new ReadOnlyCollection<DimensionInfo<DateTime>>(dateDims);

            ContractInfos = new ReadOnlyCollection<ContractInfo>(contractInfos);
            SupportedFields = new ReadOnlyCollection<BoardField>(supportedFields);
        }

        public string Symbol { get; private set; }
        public ForexOptionStrategyTypes StrategyType { get; private set; }
        public int Version { get; private set; }
        public int PreviousVersion { get; private set; }
        public double ContractSize { get; private set; }
        /// <summary>
        /// Only the first date dimension counts. For example, with Expiry holding 5 dates and
        /// Expiry2 holding 3, the result is 5. It returns 0 when there is no date dimension.
        /// </summary>
        public int DateDimensionSize
        {
            get
            {
                if ((DateDimensionInfos == null) || (DateDimensionInfos.Count <= 0) || (DateDimensionInfos[0] == null))
                    return 0;

                return DateDimensionInfos[0].Count;
            }
        }
        /// <summary>
        /// Works like DateDimensionSize on the value group. With Strike holding 7 values listed
        /// first, the result is 7.
        /// </summary>
        public int ValueDimensionSize
        {
            get
            {
                if ((ValueDimensionInfos == null) || (ValueDimensionInfos.Count <= 0) || (ValueDimensionInfos[0] == null))
                    return 0;

                return ValueDimensionInfos[0].Count;
            }
        }
        public ReadOnlyCollection<DimensionInfo<DateTime>> DateDimensionInfos { get; private set; }
        public ReadOnlyCollection<DimensionInfo<double>> ValueDimensionInfos { get; private set; }
        public ReadOnlyCollection<DimensionInfo> DimensionInfos { get; private set; }
        public ReadOnlyCollection<ContractInfo> ContractInfos { get; private set; }
        public ReadOnlyCollection<BoardField> SupportedFields { get; private set; }

        /// <summary>
        /// Base type for the dimension entries. Its tag decides which group the layout constructor
        /// puts it in, and each subclass supplies its own Count.
        /// </summary>
        public abstract class DimensionInfo
        {
            public DimensionInfo(BoardDimension dimension)
            {
                Dimension = dimension;
            }
            public BoardDimension Dimension { get; private set; }
            internal int DataSize { get; set; }
            public abstract int Count { get; }
        }

        public sealed class DimensionInfo<T> : DimensionInfo
        {
            /// <summary>
            /// The data list is wrapped, not copied, and a null list throws in the
            /// ReadOnlyCollection constructor.
            /// </summary>
            public DimensionInfo(BoardDimension dimension, IList<T> data)
                : base(dimension)
            {
                Data = new ReadOnlyCollection<T>(data);
            }
            public override int Count
            {
                get
                {
                    if (Data == null)
                        return 0;
                    return Data.Count;
                }
            }
            public ReadOnlyCollection<T> Data { get; private set; }
        }

        /// <summary>
        /// Has the None tag and a Count of 0, so it adds nothing to either group or to the size
        /// properties.
        /// </summary>
        public sealed class UnknownDimensionInfo : DimensionInfo
        {
            public UnknownDimensionInfo()
                : base(BoardDimension.None)
            {
            }

            public override int Count
            {
                get { return 0; }
            }
        }

        /// <summary>
        /// An immutable record of a contract id together with a date index and a value index.
        /// </summary>
        public sealed class ContractInfo
        {
            public ContractInfo(int contractId, int dateIndex, int valueIndex)
            {
                ContractId = contractId;
                DateIndex = dateIndex;
                ValueIndex = valueIndex;
            }
            public int ContractId { get; private set; }
            public int DateIndex { get; private set; }
            public int ValueIndex { get; private set; }
        }
    }
}
