/*
 * Holds a trade server address and an authentication service URL, and treats them as one value.
 * Equality, hashing and ordering all compare both strings, ignoring case under the invariant
 * culture. The == and != operators go through object.Equals to the typed Equals. As a result,
 * sets, dictionaries and sorted lists treat entries that differ only in case as one environment.
 */
using System;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Describes environment (trade server and authentication service).
    /// </summary>
    public class EnvironmentInfo : IEquatable<EnvironmentInfo>, IComparable<EnvironmentInfo>
    {
        /// <summary>
        /// Gets or sets trade server address for this environment
        /// </summary>
        public string TradeServer { get; set; }

        public string AuthenticationServiceUrl { get; set; }

        // ctor
        public EnvironmentInfo()
        {
            // Both fields start as empty strings, but the two-argument constructor can still
            // overwrite them with null.
            TradeServer = string.Empty;
            AuthenticationServiceUrl = string.Empty;
        }

        public EnvironmentInfo(string tradeServer, string authenticationServer)
            : this()
        {
            TradeServer = tradeServer;
            AuthenticationServiceUrl = authenticationServer;
        }

        /// <summary>
        /// Displays environment details in text format.
        /// </summary>
        public override string ToString()
        {
            // Only the trade server is shown, so two environments that differ only in
            // authentication URL display the same.
            return TradeServer;
        }

        #region equality comparer

        public static bool operator ==(EnvironmentInfo lhs, EnvironmentInfo rhs)
        {
            // object.Equals returns early when either side is null, and otherwise calls the
            // Equals(object) override.
            return object.Equals(lhs, rhs);
        }

        public static bool operator !=(EnvironmentInfo lhs, EnvironmentInfo rhs)
        {
            return !object.Equals(lhs, rhs);
        }

        public override bool Equals(object obj)
        {
            var info = obj as EnvironmentInfo;
            return Equals(info);
        }

        public bool Equals(EnvironmentInfo other)
        {
            // The cast to object makes this a plain reference check rather than a call to the
            // overloaded operator.
            if ((object)other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return string.Compare(TradeServer, other.TradeServer, StringComparison.InvariantCultureIgnoreCase) == 0 && string.Compare(AuthenticationServiceUrl, other.AuthenticationServiceUrl, StringComparison.InvariantCultureIgnoreCase) == 0;
        }

        public override int GetHashCode()
        {
            // Both hashes use the same case-insensitive comparer that Equals uses, so "Srv" and
            // "SRV" hash alike, and a null string hashes like an empty one.
            return StringComparer.InvariantCultureIgnoreCase.GetHashCode(TradeServer ?? string.Empty)
                ^ StringComparer.InvariantCultureIgnoreCase.GetHashCode(AuthenticationServiceUrl ?? string.Empty);
        }

        #endregion equality comparer

        #region IComparable<EnvironmentInfo> Members

        public int CompareTo(EnvironmentInfo other)
        {
            // A null argument yields -1, which places this instance before it.
            if (other == (EnvironmentInfo)null)
            {
                return -1;
            }

            // Orders by trade server first and uses the authentication URL only on a tie, so
            // ("a","z") sorts before ("b","a").
            int cmpResult = string.Compare(TradeServer, other.TradeServer, StringComparison.InvariantCultureIgnoreCase);

            if (cmpResult != 0)
            {
                return cmpResult;
            }

            return string.Compare(AuthenticationServiceUrl, other.AuthenticationServiceUrl, StringComparison.InvariantCultureIgnoreCase);
        }

        #endregion IComparable<EnvironmentInfo> Members
    }
}
