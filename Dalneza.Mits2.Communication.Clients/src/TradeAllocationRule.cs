/*
 * Reads one allocation rule from a data row and tests whether a trade, given by account, amount,
 * instrument type and Uic, falls under it. The constructor fills every property through
 * DataHelper.SafeGetValue, passing a default for each column. Matches joins four conditions with
 * AND and ends with MatchesAmount, which applies the row's amount condition. SameContent compares
 * all seven loaded values.
 */
using System;
using Dalneza.Mits2.Communication.Clients.Internal;

namespace Dalneza.Mits2.Communication.Clients
{
    /// <summary>
    /// One row of the allocation rule list: trades of the account, instrument type, instrument
    /// and amount it names are allocated with its allocation key. An empty account, type None
    /// or Uic 0 matches any.
    /// </summary>
    internal class TradeAllocationRule
    {
        public TradeAllocationRule(IDataRow row)
        {
            RuleId = DataHelper.SafeGetValue(row, "RuleID", 0);
            AllocationKeyId = DataHelper.SafeGetValue(row, "KeysSettingsID", 0);
            AccountId = DataHelper.SafeGetValue(row, "BrokerAccountID", string.Empty);
            InstrumentType = DataHelper.SafeGetValue(row, "InstrumentType", InstrumentTypes.None);
            Uic = DataHelper.SafeGetValue(row, "Uic", 0);
            // The column is read as an int and cast, so a number outside the named conditions
            // reaches the default branch of MatchesAmount and matches any amount.
            AmountCondition = (TradeAllocationAmountCondition)DataHelper.SafeGetValue(row, "AmountCondition", 0);
            Amount = DataHelper.SafeGetValue(row, "Amount", 0.0);
        }

        public int RuleId { get; private set; }
        public int AllocationKeyId { get; private set; }
        public string AccountId { get; private set; }
        public InstrumentTypes InstrumentType { get; private set; }
        public int Uic { get; private set; }
        public TradeAllocationAmountCondition AmountCondition { get; private set; }
        public double Amount { get; private set; }

        public bool Matches(string accountId, double amount, InstrumentTypes instrumentType, int uic)
        {
            // The type test is a bitwise AND, so a rule type holding several flags matches a trade
            // of any one of them: rule bits 2 and 4 against trade bit 4 give 4, which passes.
            return (AccountId.Length == 0 || AccountId == accountId)
                   && (InstrumentType == InstrumentTypes.None || (InstrumentType & instrumentType) != 0)
                   && (Uic == 0 || Uic == uic)
                   && MatchesAmount(amount);
        }

        private bool MatchesAmount(double amount)
        {
            switch (AmountCondition)
            {
                case TradeAllocationAmountCondition.Multiples:
                    // IEEERemainder measures from the nearest multiple: 3000 against 1000 gives 0
                    // and matches, while 2500 gives 500 and fails. A Multiples rule with zero or
                    // negative Amount never matches.
                    return Amount > 0 && Math.IEEERemainder(amount, Amount) == 0;
                case TradeAllocationAmountCondition.Equal:
                    return amount == Amount;
                case TradeAllocationAmountCondition.Greater:
                    return amount > Amount;
                case TradeAllocationAmountCondition.GreaterOrEqual:
                    return amount >= Amount;
                case TradeAllocationAmountCondition.Less:
                    return amount < Amount;
                case TradeAllocationAmountCondition.LessOrEqual:
                    return amount <= Amount;
                // This covers None and any undefined condition, so the amount never limits such a
                // rule.
                default:
                    return true;
            }
        }

        /// <summary>
        /// Compares every field by value, including RuleId and an exact double comparison of
        /// Amount.
        /// </summary>
        public static bool SameContent(TradeAllocationRule first, TradeAllocationRule other)
        {
            return first.RuleId == other.RuleId && first.AllocationKeyId == other.AllocationKeyId
                   && first.AccountId == other.AccountId && first.InstrumentType == other.InstrumentType
                   && first.Uic == other.Uic && first.AmountCondition == other.AmountCondition
                   && first.Amount == other.Amount;
        }
    }
}
