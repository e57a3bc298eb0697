using Dalneza.PriceAlerter.SharedCommon.LanguageParser.LexicalAnalyzer;

namespace Dalneza.PriceAlerter.SharedCommon.LanguageParser
{
    /// <summary>
    /// Encapsulates the internal state of the lexical analyzer for an instance of <see cref="Parser"/> class. 
    /// </summary>
    /// <remarks>
    /// The lexical analyzer can be used to parse different expressions sequencially. Each parsing use a clean state.
    /// </remarks>
    internal class ParserState
    {
        #region Fields

        /// <summary>
        /// Stores an instance of <see cref="TokenCollection"/> class that contains the scanned tokens.
        /// </summary>
        private TokenCollection _scannedTokens;

        /// <summary>
        /// Stores an instance of <see cref="PolishOperatorCollection"/> class that contains the generated polish operators.
        /// </summary>
        private readonly PolishOperatorCollection _polishOperators = new PolishOperatorCollection();

        /// <summary>
        /// Stores the index of the last parsed token.
        /// </summary>
        private int _lastParsedToken;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the parsed tokens.
        /// </summary>
        public PolishOperatorCollection ParsedTokens
        {
            // The same collection as PolishOperators, kept across runs and emptied by Clear.
            get { return PolishOperators; }
        }

        /// <summary>
        /// Gets or sets the scanned tokens.
        /// </summary>
        internal TokenCollection ScannedTokens
        {
            get { return _scannedTokens; }
            set { _scannedTokens = value; }
        }

        /// <summary>
        /// Gets the generated polish operators.
        /// </summary>
        internal PolishOperatorCollection PolishOperators
        {
            get { return _polishOperators; }
        }

        /// <summary>
        /// Gets or sets the index of the last parsed token.
        /// </summary>
        internal int LastParsedToken
        {
            // Index of the next token to read, not of one already read; it may equal Count at the
            // end.
            get { return _lastParsedToken; }
            set { _lastParsedToken = value; }
        }

        #endregion

        /// <summary>
        /// Resets the state for next round parsing.
        /// </summary>
        public void Clear()
        {
            if (_polishOperators != null)
            {
                _polishOperators.Clear();
            }

            _lastParsedToken = 0;
        }
    }
}
