/*
 * Splits an option symbol of the form root/middle:exchange into its parts. The symbol counts as
 * valid only when '/' comes before ':', splitting on both characters gives exactly three parts,
 * and the first two parts are non-empty. All getters return an empty string for an invalid symbol.
 */
namespace Dalneza.Mits2.Communication.Clients
{
    public class OptionSymbolSplitter
    {
        /// <summary>
        /// The separator constants are compile-time values, so this static initializer can use them
        /// even though they are declared after it.
        /// </summary>
        private static readonly char[] Separators = { RootSeparator, ExchangeSeparator };
        private const char RootSeparator = '/';
        private const char ExchangeSeparator = ':';
        private readonly int _rootSplitIndex;
        private readonly int _exchangeSplitIndex;
        private readonly string[] _splitSymbol;

        public OptionSymbolSplitter(string symbol)
        {
            if(symbol == null)
            {
                // For a null symbol both indices stay 0 and the parts stay null, which makes the
                // symbol invalid.
                return;
            }

            _rootSplitIndex = symbol.IndexOf(RootSeparator);
            _exchangeSplitIndex = symbol.IndexOf(ExchangeSeparator);

            _splitSymbol = symbol.Split(Separators);
        }

        public bool IsValidOptionSymbol
        {
            get
            {
                // IndexOf gives -1 for a missing character. A symbol with ':' but no '/' passes
                // the order test but splits into only two parts. For "ABC/X1:EXC", the indices are
                // 3 and 6 and the parts are "ABC", "X1" and "EXC". The exchange part is not
                // checked for emptiness.
                return _rootSplitIndex < _exchangeSplitIndex
                       && _splitSymbol != null
                       && _splitSymbol.Length == 3
                       && !string.IsNullOrEmpty(_splitSymbol[0])
                       && !string.IsNullOrEmpty(_splitSymbol[1]);
            }
        }

        public string RootSymbol
        {
            get
            {
                return !IsValidOptionSymbol ? string.Empty : _splitSymbol[0];
            }
        }

        public string ExchangeSymbol
        {
            get
            {
                return !IsValidOptionSymbol ? string.Empty : _splitSymbol[2];
            }
        }

        public string RootSymbolWithExchange
        {
            get
            {
                // The middle part is dropped and the root and exchange are rejoined with ':'. For
                // example, "ABC/X1:EXC" gives "ABC:EXC".
                return !IsValidOptionSymbol ? string.Empty : string.Format("{0}{1}{2}", RootSymbol, ExchangeSeparator, ExchangeSymbol);
            }
        }        
    }
}
