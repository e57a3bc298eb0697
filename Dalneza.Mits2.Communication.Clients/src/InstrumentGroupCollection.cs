/*
 * Holds one instrument group collection's id, name and fallback indices id, copied from base data.
 * Equality and hashing use the id alone, and ordering uses ordinal name then id. Null base data,
 * as used for Unknown, gives id -1, an empty name and fallback -1.
 */
using System;

using Dalneza.Mits2.Communication.Clients.Internal;

namespace Dalneza.Mits2.Communication.Clients
{
    public sealed class InstrumentGroupCollection
        : IComparable
        , IEquatable<InstrumentGroupCollection>
        , IComparable<InstrumentGroupCollection>

    {
        public static readonly InstrumentGroupCollection Unknown;

        /// <summary>
        /// Unknown is built with the default constructor and then Update(null). Unlike a
        /// default-constructed instance with id 0, it has id -1 and fallback -1.
        /// </summary>
        static InstrumentGroupCollection()
        {
            Unknown = new InstrumentGroupCollection();
            Unknown.Update(null);
        }

        public InstrumentGroupCollection()
        {
            Reset();
        }

        /// <summary>
        /// Copies every field, including the validity flag; no base data is read.
        /// </summary>
        public InstrumentGroupCollection(InstrumentGroupCollection source)
        {
            _id = source._id;
            _name = source._name;
            _fallbackIndicesId = source._fallbackIndicesId;
            _isValid = source._isValid;
        }

        public InstrumentGroupCollection(InstrumentGroupCollectionBaseData baseData)
        {
            Reset();
            Update(baseData);
        }

        private bool _isValid;
        private int _id;
        private string _name;
        private int _fallbackIndicesId;

        private void Reset()
        {
            _isValid = false;
            _id = 0;
            _name = string.Empty;
            _fallbackIndicesId = 0;
        }

        public string Name { get { return _name; } }

        public int Id { get { return _id; } }

        public int FallbackIndicesId { get { return _fallbackIndicesId; } }

        /// <summary>
        /// Private, so values change only during construction. Both paths mark the instance valid,
        /// while Reset, and so the default constructor, leaves it invalid.
        /// </summary>
        private void Update(InstrumentGroupCollectionBaseData baseData)
        {
            if (baseData != null)
            {
                _id = baseData.CollectionId;
                _name = baseData.Name;
                _fallbackIndicesId = baseData.FallbackIndicesId;
            }
            else
            {
                Reset();
                _id = -1;
                _name = String.Empty;
                _fallbackIndicesId = -1;
            }
            _isValid = true;
        }
        #region Equality

        public static bool operator ==(InstrumentGroupCollection lhs, InstrumentGroupCollection rhs)
        {
            return Equals(lhs, rhs);
        }

        public static bool operator !=(InstrumentGroupCollection lhs, InstrumentGroupCollection rhs)
        {
            return !(lhs == rhs);
        }

        #endregion Equality

        #region Overrides from System.Object

        public override bool Equals(object obj)
        {
            InstrumentGroupCollection igc = obj as InstrumentGroupCollection;
            return Equals(igc);
        }

        #endregion Overrides from System.Object

        #region Implementation of IEquatable<IEqualityComparable>

        /// <summary>
        /// Collections with equal ids are equal regardless of name. The null check goes through the
        /// overloaded ==, which reaches object.Equals and returns false without recursing.
        /// </summary>
        public bool Equals(InstrumentGroupCollection other)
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
            InstrumentGroupCollection other = obj as InstrumentGroupCollection;

            return CompareTo(other);
        }

        #endregion Implementation of IComparable

        #region Implementation of IComparable<IComparable>

        /// <summary>
        /// A null or non-collection argument returns 1. Otherwise the ordinal name decides, and the
        /// id difference breaks ties.
        /// </summary>
        public int CompareTo(InstrumentGroupCollection other)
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

        public InstrumentPersistData GetPersistData(InstrumentOptions filter)
        {
            return new InstrumentPersistData(this, filter);
        }
    }
}
