/*
 * Holds a trade region's id, name and country codes text, copied from base data. Equality and
 * hashing use the id alone, and ordering uses ordinal name then id. Null base data, used for
 * Unknown, gives id -1 and "-" for name and country codes, while the default constructor leaves id
 * 0 and empty strings.
 */
using System;

using Dalneza.Mits2.Communication.Clients.Internal;

namespace Dalneza.Mits2.Communication.Clients
{
    public sealed class TradeRegion
        : IComparable
        , IEquatable<TradeRegion>
        , IComparable<TradeRegion>

    {
        public static readonly TradeRegion Unknown;

        static TradeRegion()
        {
            Unknown = new TradeRegion();
            Unknown.Update(null);
        }

        public TradeRegion()
        {
            Reset();
        }

        /// <summary>
        /// Copies every field, including the validity flag, from source.
        /// </summary>
        public TradeRegion(TradeRegion source)
        {
            _name = source._name;
            _id = source._id;
            _countryCodes = source._countryCodes;
            _isValid = source._isValid;
        }

        public TradeRegion(TradeRegionBaseData tbd)
        {
            Reset();
            Update(tbd);
        }

        private bool _isValid;
        private int _id;
        private string _name;
        private string _countryCodes;

        private void Reset()
        {
            _isValid = false;
            _name = string.Empty;
            _id = 0;
            _countryCodes = string.Empty;
        }

        public string Name { get { return _name; } }

        public int Id { get { return _id; } }

        public string CountryCodes { get { return _countryCodes; } }

        /// <summary>
        /// Private and called only from constructors. Either path marks the region valid, so only a
        /// default-constructed region stays invalid.
        /// </summary>
        private void Update(TradeRegionBaseData tbd)
        {
            if (tbd != null)
            {
                _id = tbd.TradeRegionId;
                _name = tbd.Name;
                _countryCodes = tbd.CountryCodes;
            }
            else
            {
                Reset();
                _name = "-";
                _id = -1;
                _countryCodes = "-";
            }
            _isValid = true;
        }
        #region Equality

        public static bool operator ==(TradeRegion lhs, TradeRegion rhs)
        {
            return Equals(lhs, rhs);
        }

        public static bool operator !=(TradeRegion lhs, TradeRegion rhs)
        {
            return !(lhs == rhs);
        }

        #endregion Equality

        #region Overrides from System.Object

        public override bool Equals(object obj)
        {
            TradeRegion tr = obj as TradeRegion;
            return Equals(tr);
        }

        #endregion Overrides from System.Object

        #region Implementation of IEquatable<IEqualityComparable>

        /// <summary>
        /// Regions with the same id are equal even if their names or codes differ; GetHashCode also
        /// uses the id alone, to match.
        /// </summary>
        public bool Equals(TradeRegion other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return _id == other._id;
        }

        #endregion Implementation of IEquatable<IEqualityComparable>

        #region Overrides from System.Object

        public override int GetHashCode()
        {
            return _id.GetHashCode();
        }

        #endregion Overrides from System.Object

        #region Implementation of IComparable

        public int CompareTo(object obj)
        {
            TradeRegion other = obj as TradeRegion;

            return CompareTo(other);
        }

        #endregion Implementation of IComparable

        #region Implementation of IComparable<IComparable>

        /// <summary>
        /// Every region sorts after null, returning 1. Names compare ordinally, and the id
        /// difference breaks ties.
        /// </summary>
        public int CompareTo(TradeRegion other)
        {
            if (other == null)
            {
                return 1;
            }

            int result = string.CompareOrdinal(_name, other._name);
            if (result != 0)
            {
                return result;
            }

            return _id - other._id;
        }

        #endregion Implementation of IComparable<IComparable>
    }
}
