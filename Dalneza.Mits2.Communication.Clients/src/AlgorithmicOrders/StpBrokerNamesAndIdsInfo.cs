/*
 * Holds one STP broker entry, an integer id with its name. Hash, equality and ordering all use Id
 * alone, so two entries with the same Id but different names compare equal.
 */
namespace Dalneza.Mits2.Communication.Clients.AlgorithmicOrders
{
    [System.Diagnostics.DebuggerDisplay(@"ID={Id} {Name}")]
    public sealed class StpBrokerNamesAndIdsInfo : AlgorithmicOrderInfo<StpBrokerNamesAndIdsInfo>
    {
        #region Public properties

        public int Id { get; set; }
        public string Name { get; set; }
        #endregion
        #region Override hash, equals, compare-to

        public override int DoGetHashCode()
        {
            return this.Id.GetHashCode();
        }

        public override bool Equals(StpBrokerNamesAndIdsInfo other)
        {
            if ((object)other == null)
            {
                return false;
            }
            if (object.ReferenceEquals(this, other))
            {
                return true;
            }
            return (this.Id == other.Id);
        }

        public override int CompareTo(StpBrokerNamesAndIdsInfo other)
        {
            if (other != null)
            {
                // Returns the difference of the ids: Id 12 against 20 gives -8, so this entry
                // sorts first. A null argument gives -1.
                return (this.Id - other.Id);
            }
            return (-1);
        }
        #endregion

        public static class StpBrokerNamesAndIdsRowColumns
        {
            public const string Id = "Id";
            public const string Name = "Name";
        }
    }
}
