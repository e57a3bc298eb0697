/*
 * One side of a market book, stored as an array of price levels. Every level passed in is copied
 * into a new MarketLevelInfo, and no member changes the array afterwards. Sizes can be read level
 * by level, summed over the first levels, or summed over all levels.
 */
using System;

namespace Dalneza.Mits2.Communication.Clients
{
    [Serializable]
    public sealed class MarketInfo
    {
        private readonly MarketLevelInfo[] _levelInfo;

        public MarketInfo()
        {
            // Starts with an empty array instead of null, so LevelCount is 0 and TotalSize returns
            // 0.
            _levelInfo = new MarketLevelInfo[0];
        }

        public MarketInfo(MarketInfo source)
            : this(source._levelInfo)
        {
        }

        public MarketInfo(MarketLevelInfo[] levelInfo)
        {
            // Copies each level instead of keeping the caller's array or its objects.
            _levelInfo = new MarketLevelInfo[levelInfo.Length];
            for (int i = 0; i < _levelInfo.Length; ++i)
            {
                _levelInfo[i] = new MarketLevelInfo(levelInfo[i]);
            }
        }

        public MarketLevelInfo this[int level]
        {
            get
            {
                if (level < 0 || level >= LevelCount)
                {
                    throw new ArgumentOutOfRangeException("level");
                }

                return _levelInfo[level];
            }
        }

        public int LevelCount
        {
            get { return _levelInfo.Length; }
        }

        /// <summary>
        /// Adds up the sizes of levels 0 through level, inclusive. For sizes 5, 3 and 2, level 1
        /// gives 5 + 3 = 8. An index outside 0 to LevelCount - 1 throws.
        /// </summary>
        public int GetAccumulatedSize(int level)
        {
            int totalSize = 0;

            if (level < 0 || level >= LevelCount)
            {
                throw new ArgumentOutOfRangeException("level");
            }

            for (int i = 0; i <= level; ++i)
            {
                totalSize += _levelInfo[i].Size;
            }

            return totalSize;
        }

        public int TotalSize
        {
            get
            {
                // An empty book would call GetAccumulatedSize(-1), which throws, so this case
                // returns 0 first.
                if (LevelCount <= 0)
                {
                    return 0;
                }

                return GetAccumulatedSize(LevelCount - 1);
            }
        }
    }

    [Serializable]
    public sealed class MarketLevelInfo
    {
        private readonly double _price;
        private readonly int _size;
        private readonly int _orderCount;

        public MarketLevelInfo(double price, int size)
        {
            _price = price;
            _size = size;
            // -1 marks an order count that was not given. A real count of 0 stays distinct from
            // it.
            _orderCount = -1;
        }

        public MarketLevelInfo(double price, int size, int orderCount)
        {
            _price = price;
            _size = size;
            _orderCount = orderCount;
        }

        public MarketLevelInfo(MarketLevelInfo source)
        {
            _price = source._price;
            _size = source._size;
            _orderCount = source._orderCount;
        }

        public double Price
        {
            get { return _price; }
        }

        public int Size
        {
            get { return _size; }
        }

        public int OrderCount
        {
            get { return _orderCount; }
        }
    }
}
