using System;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.ContractOptions.OptionsChain
{
    /// <summary>
    /// The key the expiry grid groups its rows by: an expiry with the contract size of its options,
    /// ordered by expiry, then by contract size.
    /// </summary>
    public class OptionExpiryDateContractSize : IComparable
    {
        public OptionExpiryDateContractSize(OptionExpiryDate expiry, double contractSize)
        {
            Expiry = expiry;
            ContractSize = contractSize;
        }

        public OptionExpiryDate Expiry { get; private set; }

        public double ContractSize { get; private set; }

        public int CompareTo(object obj)
        {
            var other = (OptionExpiryDateContractSize)obj;
            int result = Expiry.CompareTo(other.Expiry);
            return result != 0 ? result : ContractSize.CompareTo(other.ContractSize);
        }

        public override bool Equals(object obj)
        {
            var other = obj as OptionExpiryDateContractSize;
            return other != null && Expiry.Equals(other.Expiry) && ContractSize.Equals(other.ContractSize);
        }

        public override int GetHashCode()
        {
            return Expiry.GetHashCode() ^ ContractSize.GetHashCode();
        }
    }
}
