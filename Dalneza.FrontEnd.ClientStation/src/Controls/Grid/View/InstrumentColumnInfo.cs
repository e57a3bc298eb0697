/*
 * Wraps an instrument shown in a grid column, taking values from InstrumentData when it is present
 * and valid and otherwise from a fallback Instrument, with an optional symbol override. Display
 * properties get their text through GetSymbol, which tries the override first, then the fallback
 * symbol when the data is missing or invalid. Equality and hashing use the same
 * data-before-fallback choice. Sorting orders by SmartDisplayText and breaks ties with
 * InstrumentData.
 */
using System;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    public class InstrumentColumnInfo : IComparable
    {
        private string _symbol;
        /// <summary>
        /// Passes a null fallback and no symbol override.
        /// </summary>
        public InstrumentColumnInfo(InstrumentData instrumentData):this(instrumentData,null)
        {
            
        }
        public InstrumentColumnInfo(InstrumentData instrumentData, Instrument fallbackInstrument, string symbol=null)
        {
            InstrumentData = instrumentData;
            FallbackInstrument = fallbackInstrument;
            _symbol = symbol;
        }
        /// <summary>
        /// Returns the type of valid data, else the fallback's type, else Stock when neither source
        /// is available.
        /// </summary>
        public InstrumentTypes InstrumentTypes
        {
            get
            {
                if (InstrumentData != null && InstrumentData.IsValid)
                    return InstrumentData.Type;
                if(FallbackInstrument != null)
                    return FallbackInstrument.Type;
                return InstrumentTypes.Stock;
            }
        }

        public InstrumentData InstrumentData { get; private set; }
        public Instrument FallbackInstrument { get; private set; }
        public string Symbol
        {
            get
            {
                var symb = GetSymbol();
                if (symb != null)
                    return symb;
                // Reached only when there is no override and the data is valid, because GetSymbol
                // returns null only in that case.
                return InstrumentData.Symbol;
            }
        }
        public string Description
        {
            get
            {
                if(InstrumentData == null || !InstrumentData.IsValid)
                    return string.Empty;
                return InstrumentData.Description;
            }
        }
        public string SmartDisplayText
        {
            get
            {
                var symb = GetSymbol();
                if (symb != null)
                    return symb;
                return UIHelper.GetInstrumentSmartDisplayText(InstrumentData);
            }
        }
        public string SymbolDescriptionText
        {
            get
            {
                if (InstrumentData == null || !InstrumentData.IsValid)
                    return null;
                // The data is valid at this point, so GetSymbol yields the override or null, and
                // ?? then picks the data's own symbol.
                string symb = GetSymbol() ?? InstrumentData.Symbol;

                return symb + " - " + InstrumentData.Description;
            }
        }

        public static bool operator ==(InstrumentColumnInfo lhs, InstrumentColumnInfo rhs)
        {
            // The casts to object stop the null checks from calling this operator again
            // recursively.
            if ((object)rhs == null)
                return ((object)lhs == null);
            if ((object)lhs == null)
                return false;
            return lhs.Equals(rhs);
        }
        public static bool operator !=(InstrumentColumnInfo lhs, InstrumentColumnInfo rhs)
        {
            return !(lhs == rhs);
        }
        public override bool Equals(object obj)
        {
            return Equals(obj as InstrumentColumnInfo);
        }
        public bool Equals(InstrumentColumnInfo other)
        {
            if (((object)other) == null)
                return false;
            if (((object)this) == ((object)other))
                return true;

            // Two items are equal when both have valid data and that data is equal, or when
            // neither has valid data and both fallbacks are non-null and equal. A mix of valid and
            // invalid data compares unequal, and so do two separate items with neither source.
            if (InstrumentData != null && InstrumentData.IsValid)
            {
                if (other.InstrumentData != null && other.InstrumentData.IsValid)
                    return this.InstrumentData.Equals(other.InstrumentData);
            }
            else
            {
                if (other.InstrumentData == null || !other.InstrumentData.IsValid)
                {
                    if (FallbackInstrument != null && other.FallbackInstrument != null)
                        return FallbackInstrument.Equals(other.FallbackInstrument);
                }
            }

            return false;
        }
        public override int GetHashCode()
        {
            // Chooses the same source as Equals, so equal items hash alike. It uses the
            // reference-based base hash when there is no valid data and no fallback.
            if (InstrumentData == null  || !InstrumentData.IsValid)
                return FallbackInstrument == null ? base.GetHashCode() : FallbackInstrument.GetHashCode();
            return InstrumentData.GetHashCode();
        }
        public int CompareTo(Object obj)
        {
            InstrumentColumnInfo other = obj as InstrumentColumnInfo;
            if (other != null)
            {
                int result = this.SmartDisplayText.CompareTo(other.SmartDisplayText);
                if (result == 0)
                {
                    if (InstrumentData != null && other.InstrumentData != null)
                        result = InstrumentData.CompareTo(other.InstrumentData);
                    else
                    {
                        // On a text tie where at least one side lacks data, the side that has data
                        // sorts first. For example, this null and other non-null gives 1, and this
                        // non-null gives -1.
                        result = InstrumentData == null ? (other.InstrumentData == null ? 0 : 1) : -1;
                    }
                }
                return result;
            }
            // Null or a foreign type makes this item sort first.
            return -1;
        }
        public override String ToString()
        {
            return SmartDisplayText;
        }

        private string GetSymbol()
        {
            // An empty override counts as no override.
            if (!String.IsNullOrEmpty(_symbol))
                return _symbol;
            if (InstrumentData == null || !InstrumentData.IsValid)
                return FallbackInstrument == null ? String.Empty: FallbackInstrument.Symbol;
            return null;
        }
    }
}
