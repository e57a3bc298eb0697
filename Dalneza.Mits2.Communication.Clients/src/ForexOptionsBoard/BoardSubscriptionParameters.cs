/*
 * Describes what a board subscription asks for and the data that comes back.
 * BoardSubscriptionParameters and LayoutWindow are FreezableObject types: their setters call
 * CheckReadOnly, and AsReadOnly hands out a frozen copy while the original stays editable. When
 * the parameters freeze, they also swap their field list and window for read-only forms, so
 * nothing is left that can be edited through the frozen object. BoardFieldData and
 * BoardContractData carry the field values for each contract, with NaN forcing a value to count as
 * invalid. The event-args types carry a subscription id plus either a layout, an error code, or
 * the data's symbol, strategy, account and amount.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Dalneza.Mits2.Communication;

namespace Dalneza.Mits2.Communication.Clients.ForexOptionsBoard
{
    [Serializable]
    [System.Diagnostics.DebuggerDisplay("Symbol: {Symbol} Strategy: {StrategyType} Version: {LayoutVersion}")]
    public sealed class BoardSubscriptionParameters : FreezableObject
    {
        /// <summary>
        /// Uses layout version 0, an empty symbol and the default strategy. The field initializers
        /// below add an empty account, an empty window and the default field list of Pnl, Premium
        /// and PerContractPnl.
        /// </summary>
        public BoardSubscriptionParameters()
            : this(0, "", default(ForexOptionStrategyTypes))
        { }

        private string _symbol = string.Empty;
        private ForexOptionStrategyTypes _strategyType;
        private string _accountId = string.Empty;
        private double _amount;

        /// <summary>
        /// The field initializers run before every constructor body. The copy constructor then
        /// overwrites these defaults with copies taken from the original.
        /// </summary>
        private LayoutWindow _window = new LayoutWindow();
        private IList<BoardField> _fields = new List<BoardField> { BoardField.Pnl, BoardField.Premium, BoardField.PerContractPnl };
        private int _layoutVersion = 0;

        public BoardSubscriptionParameters(int layoutVersion, string symbol, ForexOptionStrategyTypes strategyType)
        {
            _symbol = symbol;
            _strategyType = strategyType;
            _layoutVersion = layoutVersion;
        }

        /// <summary>
        /// Makes new list and window instances, so editing the copy never changes orig's list or
        /// window. A null orig throws NullReferenceException. This constructor itself does not call
        /// MakeReadOnly.
        /// </summary>
        public BoardSubscriptionParameters(BoardSubscriptionParameters orig)
        {
            _symbol = orig._symbol;
            _strategyType = orig._strategyType;
            _accountId = orig._accountId;
            _layoutVersion = orig._layoutVersion;
            _amount = orig._amount;
            _fields = new List<BoardField>(orig._fields);
            _window = new LayoutWindow(orig._window);
        }

        /// <summary>
        /// A frozen object is returned as it is. An editable one is copied first and the copy is
        /// frozen, so the caller's instance stays editable.
        /// </summary>
        public BoardSubscriptionParameters AsReadOnly()
        {
            if (IsReadOnly)
                return this;

            BoardSubscriptionParameters copy = new BoardSubscriptionParameters(this);
            copy.MakeReadOnly();
            return copy;
        }

        /// <summary>
        /// Copies the current field list before wrapping it, so edits made later through the old
        /// list reference do not reach the frozen object. It also replaces the window with a frozen
        /// one.
        /// </summary>
        protected override void OnReadOnlyChanged()
        {
            _fields = new ReadOnlyCollection<BoardField>(new List<BoardField>(_fields));
            _window = _window.AsReadOnly();
        }


        public string Symbol
        {
            get { return _symbol; }
            set
            {
                CheckReadOnly();
                _symbol = value;
            }
        }

        public ForexOptionStrategyTypes StrategyType
        {
            get { return _strategyType; }
            set
            {
                CheckReadOnly();
                _strategyType = value;
            }
        }

        public string AccountId
        {
            get { return _accountId; }
            set
            {
                CheckReadOnly();
                _accountId = value;
            }
        }

        public int LayoutVersion
        {
            get { return _layoutVersion; }
            set
            {
                CheckReadOnly();
                _layoutVersion = value;
            }
        }

        public double Amount
        {
            get { return _amount; }
            set
            {
                CheckReadOnly();
                _amount = value;
            }
        }

        /// <summary>
        /// Rejects null, so Window is never null: the field starts as an empty window and the copy
        /// constructor and freezing both keep an instance.
        /// </summary>
        public LayoutWindow Window
        {
            get { return _window; }
            set
            {
                CheckReadOnly();
                if (value == null)
                    throw new ArgumentNullException("value");
                _window = value;
            }
        }

        /// <summary>
        /// While the object is editable, the getter returns the live list, so in-place edits change
        /// the parameters directly. After freezing, it returns the read-only wrapper.
        /// </summary>
        public IList<BoardField> Fields
        {
            get { return _fields; }
            set
            {
                CheckReadOnly();
                if (_fields == null)
                    throw new ArgumentNullException("value");
                _fields = value;
            }
        }
    }

    /// <summary>
    /// A frozen-capable rectangle given by first and last date indices and first and last value
    /// indices. All four start at 0, and the setters store any integer without checking its range
    /// or order.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("D: {FirstDateIndex}-{LastDateIndex} V:{FirstValueIndex}-{LastValueIndex}")]
    public sealed class LayoutWindow : FreezableObject
    {
        public LayoutWindow()
        { }

        public LayoutWindow(LayoutWindow orig)
        {
            _firstDateIndex = orig._firstDateIndex;
            _lastDateIndex = orig._lastDateIndex;
            _firstValueIndex = orig._firstValueIndex;
            _lastValueIndex = orig._lastValueIndex;
        }

        /// <summary>
        /// Works the same way as BoardSubscriptionParameters.AsReadOnly: a frozen window returns
        /// itself, and an editable one yields a frozen copy.
        /// </summary>
        public LayoutWindow AsReadOnly()
        {
            if (IsReadOnly)
                return this;

            LayoutWindow copy = new LayoutWindow(this);
            copy.MakeReadOnly();
            return copy;
        }

        private int _firstDateIndex;
        private int _lastDateIndex;
        private int _firstValueIndex;
        private int _lastValueIndex;


        public int FirstDateIndex
        {
            get { return _firstDateIndex; }
            set
            {
                CheckReadOnly();
                _firstDateIndex = value;
            }
        }

        public int LastDateIndex
        {
            get { return _lastDateIndex; }
            set
            {
                CheckReadOnly();
                _lastDateIndex = value;
            }
        }

        public int FirstValueIndex
        {
            get { return _firstValueIndex; }
            set
            {
                CheckReadOnly();
                _firstValueIndex = value;
            }
        }

        public int LastValueIndex
        {
            get { return _lastValueIndex; }
            set
            {
                CheckReadOnly();
                _lastValueIndex = value;
            }
        }
    }


    #region Data structure

    [Serializable]
    [System.Diagnostics.DebuggerDisplay("F: {Field} V:{Value}")]
    public struct BoardFieldData
    {
        private readonly BoardField _field;
        private readonly double _value;
        private readonly bool _isValid;

        /// <summary>
        /// A NaN value always makes the entry invalid, whatever flag is passed. For example, (Pnl,
        /// NaN, true) gives IsValid false, while (Pnl, 1.5, true) gives IsValid true.
        /// </summary>
        public BoardFieldData(BoardField field, double value, bool isValid)
        {
            _field = field;
            _value = value;
            _isValid = (isValid) && (!Double.IsNaN(value));
        }

        public BoardFieldData(BoardField field, double value)
            : this(field, value, true)
        { }

        /// <summary>
        /// Builds the placeholder for a missing field: the value is NaN and IsValid is false.
        /// </summary>
        public BoardFieldData(BoardField field)
            : this(field, Double.NaN, false)
        { }

        public BoardField Field { get { return _field; } }
        public bool IsValid { get { return _isValid; } }
        public double Value { get { return _value; } }
    }

    [System.Diagnostics.DebuggerDisplay("C: {ContractId} #F: {FieldData.Count}")]
    public sealed class BoardContractData
    {
        private readonly int _contractId;
        private readonly ReadOnlyCollection<BoardFieldData> _fieldData;

        /// <summary>
        /// The list is wrapped without copying, so later edits to the caller's list show through
        /// FieldData.
        /// </summary>
        public BoardContractData(int contractId, IList<BoardFieldData> data)
        {
            _contractId = contractId;
            _fieldData = new ReadOnlyCollection<BoardFieldData>(data);
        }

        public int ContractId { get { return _contractId; } }
        public ReadOnlyCollection<BoardFieldData> FieldData { get { return _fieldData; } }

        /// <summary>
        /// Scans the fields in list order and returns the first match, so a duplicate entry for a
        /// field is never seen. On a miss, it sets the out value to the invalid NaN placeholder and
        /// returns false.
        /// </summary>
        public bool GetFieldData(BoardField field, out BoardFieldData fieldData)
        {
            foreach (var fd in FieldData)
            {
                if (fd.Field == field)
                {
                    fieldData = fd;
                    return true;
                }
            }
            fieldData = new BoardFieldData(field);
            return false;
        }
    }

    #endregion


    #region Events

    [Serializable]
    [System.Diagnostics.DebuggerDisplay("ID: {SubscriptionId}")]
    public abstract class BoardLayoutBaseEventArgs : EventArgs
    {
        public BoardLayoutBaseEventArgs(int layoutSubscriptionId)
        {
            SubscriptionId = layoutSubscriptionId;
        }

        public int SubscriptionId { get; private set; }
    }

    [Serializable]
    public class BoardLayoutUpdateEventArgs : BoardLayoutBaseEventArgs
    {
        public BoardLayoutUpdateEventArgs(int layoutSubscriptionId, BoardLayoutInfo layoutInfo)
            : base(layoutSubscriptionId)
        {
            LayoutInfo = layoutInfo;
        }

        public BoardLayoutInfo LayoutInfo { get; private set; }
    }

    [Serializable]
    public class BoardLayoutUpdateErrorEventArgs : BoardLayoutBaseEventArgs
    {
        public BoardLayoutUpdateErrorEventArgs(int layoutSubscriptionId, BoardSubscriptionError errorCode)
            : base(layoutSubscriptionId)
        {
            ErrorCode = errorCode;
        }

        public BoardSubscriptionError ErrorCode { get; private set; }
    }

    #endregion

    [System.Diagnostics.DebuggerDisplay("ID: {SubscriptionId}")]
    [Serializable]
    public abstract class BoardDataBaseEventArgs : EventArgs
    {
        /// <summary>
        /// A null symbol or account becomes an empty string, so these properties are never null.
        /// </summary>
        public BoardDataBaseEventArgs(int subscriptionId, string symbol, ForexOptionStrategyTypes strategyType,
            string accountId, double amount)
        {
            SubscriptionId = subscriptionId;
            Symbol = symbol ?? "";
            StrategyType = strategyType;
            AccountId = accountId ?? "";
            Amount = amount;
        }

        public int SubscriptionId { get; private set; }
        public string Symbol { get; private set; }
        public ForexOptionStrategyTypes StrategyType { get; private set; }
        public string AccountId { get; private set; }
        public double Amount { get; private set; }
    }
}
