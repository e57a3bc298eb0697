using System;

namespace Dalneza.PriceAlerter.SharedCommon.LanguageParser
{
    /// <summary>
    /// Represents an instance of <see cref="PolishOperator"/> class.
    /// </summary>
    [Serializable]
    public class PolishOperator
    {
        #region Fields

        private string _name;
        private PolishOperatorType _type;
        private object _operand;
        private int _sourceLine;
        private int _sourceColumn;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the name of the polish operator. 
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }

            set
            {
                _name = value;
            }
        }

        /// <summary>
        /// Gets or sets the type of the polish operator. 
        /// </summary>
        public PolishOperatorType Type
        {
            get
            {
                return _type;
            }

            set
            {
                _type = value;
            }
        }

        /// <summary>
        /// Gets or sets the operand of the polish operator.
        /// </summary>
        public object Operand
        {
            get
            {
                return _operand;
            }

            set
            {
                _operand = value;
            }
        }

        /// <summary>
        /// Gets or sets the source line on which the token is defined.
        /// </summary>
        public int SourceLine
        {
            get
            {
                return _sourceLine;
            }
            set
            {
                // Negative positions throw; zero is allowed.
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("value");
                }

                _sourceLine = value;
            }
        }

        /// <summary>
        /// Gets or sets the source column on which the token is defined.
        /// </summary>
        public int SourceColumn
        {
            get
            {
                return _sourceColumn;
            }
            set
            {
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("value");
                }

                _sourceColumn = value;
            }
        }
        #endregion
    }
}
