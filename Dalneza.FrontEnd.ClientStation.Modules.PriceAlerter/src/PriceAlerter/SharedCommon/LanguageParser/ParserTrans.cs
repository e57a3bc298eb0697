/*
 * Records where a parser rule began and whether it succeeded, so that a failed rule can rewind the
 * shared token cursor.
 */
namespace Dalneza.PriceAlerter.SharedCommon.LanguageParser
{
    internal class ParserTrans
    {
        #region Properties

        private readonly ParserState _parserState;
        private readonly int _checkingStartIndex;
        /// <summary>
        /// Counts successes; a single failure sets it to int.MinValue, so later successes cannot
        /// make it positive again.
        /// </summary>
        private int _checkingResult;

        public bool CheckingResult
        {
            get { return _checkingResult > 0; }

            set
            {
                if (value)
                {
                    _checkingResult++;
                }
                else
                {
                    _checkingResult = int.MinValue;
                }
            }
        }

        #endregion 

        public ParserTrans(ParserState parserState)
        {
            _parserState = parserState;
            _checkingStartIndex = parserState.LastParsedToken;
        }

        /// <summary>
        /// On failure the cursor in ParserState goes back to the index saved at construction, so
        /// the next alternative rule re-reads the same tokens.
        /// </summary>
        public bool EndChecking()
        {
            if (!CheckingResult)
            {
                _parserState.LastParsedToken = _checkingStartIndex;
            }

            return CheckingResult;
        }
    }
}
