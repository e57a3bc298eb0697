using System.Collections.Generic;
using System.Linq;

namespace Dalneza.Mits2.Communication.Clients
{
    /// <summary>
    /// Finds the allocation key for a trade: the key of the first matching rule, in rule id
    /// order, or 0 when no rule matches.
    /// </summary>
    internal class TradeAllocationRuleSearch
    {
        public TradeAllocationRuleSearch(ICollection<TradeAllocationRule> rules)
        {
            Update(rules);
        }

        public ICollection<TradeAllocationRule> Rules { get; private set; }

        public int AllocationRulesCount
        {
            get { return Rules.Count; }
        }

        public void Update(ICollection<TradeAllocationRule> rules)
        {
            Rules = rules.OrderBy(r => r.RuleId).ToList();
        }

        public int FindAllocationKey(string accountId, double amount, InstrumentTypes instrumentType, int uic)
        {
            TradeAllocationRule rule = Rules.FirstOrDefault(r => r.Matches(accountId, amount, instrumentType, uic));
            return rule == null ? 0 : rule.AllocationKeyId;
        }
    }
}
