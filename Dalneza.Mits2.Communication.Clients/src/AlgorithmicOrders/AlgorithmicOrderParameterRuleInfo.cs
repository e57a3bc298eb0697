/*
 * Holds one algorithmic order parameter rule: its id, the strategy it belongs to, a description
 * and an active flag. Equality and ordering use RuleId alone, while the hash code is taken from
 * the strategy id. The nested class holds the row column names that match the four properties.
 */
namespace Dalneza.Mits2.Communication.Clients.AlgorithmicOrders
{
    [System.Diagnostics.DebuggerDisplay(@"RuleId={RuleId} AlgorithmicOrderStrategyId={AlgorithmicOrderStrategyId} IsActive={IsActive} {Description}")]
    public sealed class AlgorithmicOrderParameterRuleInfo : AlgorithmicOrderInfo<AlgorithmicOrderParameterRuleInfo>
    {
        #region Public properties

        public int RuleId { get; set; }
        public int AlgorithmicOrderStrategyId { get; set; }
        public string Description { get; set; }
        public bool IsActive { get; set; }

        #endregion
        #region Override hash, equals, compare-to

        public override int DoGetHashCode()
        {
            // The hash comes from AlgorithmicOrderStrategyId rather than RuleId, so every rule of
            // one strategy has the same hash value.
            return this.AlgorithmicOrderStrategyId.GetHashCode();
        }

        public override bool Equals(AlgorithmicOrderParameterRuleInfo other)
        {
            // The cast to object makes this a plain reference null check, so no == operator
            // defined for the type runs here; a null argument is never equal.
            if ((object)other == null)
            {
                return false;
            }
            if (object.ReferenceEquals(this, other))
            {
                return true;
            }
            // Two distinct instances are equal when their RuleId values match; the description,
            // the active flag and the strategy id are not compared.
            return (this.RuleId == other.RuleId);
        }

        public override int CompareTo(AlgorithmicOrderParameterRuleInfo other)
        {
            if (other != null)
            {
                // Orders by the difference of the ids: RuleId 7 against 4 gives 3, so this rule
                // sorts after the other. A null argument gives -1, which places this instance
                // before null.
                return (this.RuleId - other.RuleId);
            }
            return (-1);
        }
        #endregion

        public static class AlgorithmicOrderParameterRuleRowColumns
        {
            public const string RuleId = "RuleId";
            /// <summary>
            /// The stored column name is AlgoOrderStrategyId, which differs from the property name,
            /// so row mapping must go through this constant.
            /// </summary>
            public const string AlgorithmicOrderStrategyId = "AlgoOrderStrategyId";
            public const string Description = "Description";
            public const string IsActive = "IsActive";
        }
    }
}
