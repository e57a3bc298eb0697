/*
 * Pairs a raw option strike with its underlying instrument so the strike can be shown in that
 * instrument's format. Comparison, equality and hashing use only the double value. The instrument
 * is consulted only when DisplayStrike or ToString formats the value.
 */
using System;

using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Types
{
    public class StrikePrice : IComparable<StrikePrice>, IEquatable<StrikePrice>
    {
        private readonly double _optionStrikePrice;
        private readonly InstrumentData _underlyingInstrument;

        public StrikePrice(double optionStrikePrice, InstrumentData underlyingInstrument)
        {
            _optionStrikePrice = optionStrikePrice;
            _underlyingInstrument = underlyingInstrument;
        }

        public double RawStrike
        {
            get { return _optionStrikePrice; }
        }

        /// <summary>
        /// Formatted afresh on each read by Formatting.FormatStrikePrice, so the text follows
        /// whatever that helper produces for the stored instrument.
        /// </summary>
        public string DisplayStrike
        {
            get { return Formatting.FormatStrikePrice(_optionStrikePrice, _underlyingInstrument);}
        }

        public int CompareTo(StrikePrice other)
        {
            return _optionStrikePrice.CompareTo(other._optionStrikePrice);
        }

        public static bool operator ==(StrikePrice lhs, StrikePrice rhs)
        {
            if (rhs is null)
                return lhs is null;
            if (lhs is null)
                return false;
            return lhs.Equals(rhs);
        }

        public static bool operator !=(StrikePrice lhs, StrikePrice rhs)
        {
            return !(lhs == rhs);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as StrikePrice);
        }

        /// <summary>
        /// The cast routes the null check through the overloaded ==, which returns on a null right
        /// side without calling back into Equals.
        /// </summary>
        public bool Equals(StrikePrice other)
        {
            // at least one is null?
            if (other == (StrikePrice)null)
                return false;
            // are they the same object?
            if (ReferenceEquals(this, other))
                return true;

            // Exact double equality, so 100.0 and a computed 99.9999999 are different strikes,
            // while two strikes on different underlyings with the same value are equal.
            return _optionStrikePrice.Equals(other._optionStrikePrice);
        }

        public override int GetHashCode()
        {
            return _optionStrikePrice.GetHashCode();
        }

        public override string ToString()
        {
            return DisplayStrike;
        }
    }
}
