using System;
using System.Diagnostics;
using Dalneza.Mits2.Communication.Clients.Trade;

namespace Dalneza.Mits2.Communication.Clients
{
    /// <summary>
    /// An instrument known only by symbol and type, as trades, positions and orders name it.
    /// Two instruments are equal when their symbols match (case is ignored) and their types share a
    /// bit, so an instrument built with a type mask finds any single-typed entry of that symbol.
    /// </summary>
    [Serializable]
    [DebuggerDisplay("{Symbol} ({Type})")]
    public class Instrument : IEquatable<Instrument>
    {
        private readonly string _symbol;
        private readonly InstrumentTypes _type;

        #region Constructors

        public Instrument(string symbol, InstrumentTypes type)
            : this(symbol, type, false)
        {
        }

        /// <summary>
        /// With isSpread the type is taken as the server reports it in lists and trades, where
        /// several types may be combined, and is passed through CorrectInstrumentType.
        /// </summary>
        public Instrument(string symbol, InstrumentTypes type, bool isSpread)
        {
            _symbol = symbol ?? string.Empty;
            _type = isSpread ? CorrectInstrumentType(_symbol, type) : type;
        }

        public Instrument(Instrument instrument, bool isSpread)
            : this(instrument.Symbol, instrument.Type, isSpread)
        {
        }

        #endregion

        #region Properties

        public string Symbol
        {
            get { return _symbol; }
        }

        public InstrumentTypes Type
        {
            get { return _type; }
        }

        #endregion

        #region Static type helpers

        /// <summary>
        /// True when more than one type bit is set, e.g. an index CFD (StockIndex | StockCfd).
        /// </summary>
        public static bool IsCombinedInstrumentTypes(InstrumentTypes type)
        {
            return (type & (type - 1)) != 0;
        }

        /// <summary>
        /// A single type that can be traded. Indices are only quoted, never traded.
        /// </summary>
        public static bool IsTradableInstrumentType(InstrumentTypes type)
        {
            return type != InstrumentTypes.None && !IsCombinedInstrumentTypes(type) && type != InstrumentTypes.Indices;
        }

        /// <summary>
        /// Maps the types the server reports onto the ones the client uses: an index comes as
        /// StockIndex | Stock and is an index.
        /// </summary>
        public static InstrumentTypes CorrectInstrumentType(string symbol, InstrumentTypes type)
        {
            return TradeDataHelper.CompensateShareIndicesFromServer(type);
        }

        public static bool IsForexVanillaOption(InstrumentTypes type)
        {
            return type != InstrumentTypes.None && (type & ~InstrumentTypes.ForexSpotOTCOptionEU) == InstrumentTypes.None;
        }

        public static bool IsForexExoticOption(InstrumentTypes type)
        {
            return type != InstrumentTypes.None && (type & ~(InstrumentTypes.ForexKnockInOption | InstrumentTypes.ForexKnockOutOption | InstrumentTypes.ForexOneTouchOption | InstrumentTypes.ForexNoTouchOption | InstrumentTypes.ForexBinaryOption)) == InstrumentTypes.None;
        }

        public static bool IsForexOption(InstrumentTypes type)
        {
            return IsForexVanillaOption(type) || IsForexExoticOption(type);
        }

        public static bool IsForexOptionOrCfd(InstrumentTypes type)
        {
            return IsForexOption(type) || (type != InstrumentTypes.None && (type & (InstrumentTypes.ContractsForDifference | InstrumentTypes.CfdOnFutures)) != InstrumentTypes.None);
        }

        #endregion

        #region Equality

        public bool Equals(Instrument other)
        {
            if ((object)other == null)
                return false;
            if ((object)this == (object)other)
                return true;
            return (_type == other._type || (_type & other._type) != InstrumentTypes.None)
                && string.Equals(_symbol, other._symbol, StringComparison.OrdinalIgnoreCase);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as Instrument);
        }

        /// <summary>
        /// Only the symbol is hashed, because equal instruments may differ in type bits.
        /// </summary>
        public override int GetHashCode()
        {
            return StringComparer.OrdinalIgnoreCase.GetHashCode(_symbol);
        }

        public static bool operator ==(Instrument lhs, Instrument rhs)
        {
            if ((object)lhs == null)
                return (object)rhs == null;
            return lhs.Equals(rhs);
        }

        public static bool operator !=(Instrument lhs, Instrument rhs)
        {
            return !(lhs == rhs);
        }

        #endregion

        public override string ToString()
        {
            return _symbol;
        }
    }
}
