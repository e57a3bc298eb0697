using System;
using System.Diagnostics;
using Dalneza.Mits2.Communication.Clients.Internal;

namespace Dalneza.Mits2.Communication.Clients
{
    /// <summary>(Read Only) Represents the link between an allocation key and an account for preallocation</summary>
    /// <remarks><para>If <see cref="Status"/> == <see cref="AllocationKeyStatus.Active"/>, the key is active and the account number applies.  To activate, 
    /// use <see cref="Dalneza.Mits2.Communication.Clients.MitsSession.ManagePreAllocationKeys"/>(PreAllocationKeyAction.Activate)</para>
    /// <para>If <see cref="Status"/> == <see cref="AllocationKeyStatus.Inactive"/>, the key is inactive and the account number does not apply.  To activate, 
    /// use <see cref="Dalneza.Mits2.Communication.Clients.MitsSession.ManagePreAllocationKeys"/>(PreAllocationKeyAction.Activate)</para>
    /// <para>If <see cref="Status"/> == <see cref="AllocationKeyStatus.Archived"/>, the key has been deleted, but has open positions associated with it.  
    /// It has not been fully retired and no account applies, however the open key can be seen while in this state.  To terminate the key, 
    /// use <see cref="Dalneza.Mits2.Communication.Clients.MitsSession.ManagePreAllocationKeys"/>(PreAllocationKeyAction.Terminate)</para>
    /// <para>If <see cref="Status"/> == <see cref="AllocationKeyStatus.Open"/>, the key is related to a position or open order, but it doesn't actually 
    /// exist anymore.  The key was previous assigned to a position or order, but then the key was retired.  It has open positions associated with it,
    /// so it was converted to an open state.  No account number applies because the key has been retired.  The key can be seen while in this state.
    /// No user actions are currently allowed.</para>
    /// <para>If <see cref="Status"/> == <see cref="AllocationKeyStatus.Related"/>, the key was retired, but has open positions associated with it.
    /// No account number applies because the key has been retired.  The key can be seen while in this state.
    /// No user actions are currently allowed.  NOTE: To help differentiate between Archive and Open and Related states, consider that an Archived
    /// key had its status changed by the user.</para>
    /// <para>If <see cref="Status"/> == <see cref="AllocationKeyStatus.Terminated"/>, the key has been deleted and was all netted out before the
    /// termination was requested.  Nothing exists anymore for the key.  The key can be seen while in this state.  No user actions are currently allowed.</para>
    /// <para><b>Thread-Safety</b> - This class is not thread-safe.  Access to members should be externally synchronized.</para></remarks>
    /// <seealso cref="AllocationKeyStatus"/>
    [DebuggerDisplay("ID={Id}, Name={Name}, Units={Units}, Account={AccountId}, Status={Status}")]
    public class AllocationKeyInfo : IEquatable<AllocationKeyInfo>
    {
        /// <summary>The unique key ID assigned by the server (and the website) when it was created</summary>
        /// <seealso cref="AllocationParameters.AllocationKeyId"/>
        public int Id { get; private set; }

        /// <summary>The key identifier that must be the same across any platform (including the website) in order to link equivalent keys</summary>
        public Guid Guid { get; private set; }

        /// <summary>The account ID to use for the allocation, only valid if <see cref="Status"/> == <see cref="AllocationKeyStatus.Active"/></summary>
        public string AccountId { get; private set; }

        /// <summary>The user supplied name of the account.  This is not necessary unique across all accounts.</summary>
        public string Name { get; private set; }

        /// <summary>Total units of the allocation that must be used.  If number is 0, all units must be allocated.</summary>
        public long Units { get; private set; }

        /// <summary>Usually false, only set if <see cref="Status"/>==<see cref="AllocationKeyStatus.Active"/> and there are additional units after the full allocation amount</summary>
        public bool HasRemainder { get; private set; }

        /// <summary>Status of this key, indicates which actions are available and what the other values mean</summary>
        /// <seealso cref="AllocationKeyStatus"/>
        public AllocationKeyStatus Status { get; private set; }

        /// <summary>
        /// Missing columns get defaults. HasRemainder defaults to true, so a row without that
        /// column reports a remainder. An unreadable status becomes Unknown.
        /// </summary>
        public AllocationKeyInfo(IDataRow row)
        {
            Id = DataHelper.SafeGetValue(row, AllocationKeyListColumns.KeysSettingsId, 0);
            Guid = DataHelper.SafeGetValue(row, AllocationKeyListColumns.TrackingKeyId, System.Guid.Empty);
            Name = DataHelper.SafeGetValue(row, AllocationKeyListColumns.SetName, string.Empty);
            AccountId = DataHelper.SafeGetValue(row, AllocationKeyListColumns.BrokerAccountId, string.Empty);
            Units = DataHelper.SafeGetValue(row, AllocationKeyListColumns.Units, 0L);
            HasRemainder = DataHelper.SafeGetValue(row, AllocationKeyListColumns.HasRemaining, true);
            var status = DataHelper.SafeGetValue(row, AllocationKeyListColumns.Status, (int)AllocationKeyStatus.Unknown);
            Status = (AllocationKeyStatus)status;
        }

        /// <summary>
        /// Name and account id must not be null, because equality and hashing call methods on Name.
        /// </summary>
        internal AllocationKeyInfo(int id, Guid guid, string name, long units, string accountId, AllocationKeyStatus status)
        {
            if (name == null)
                throw new ArgumentNullException(nameof(name));
            if (accountId == null)
                throw new ArgumentNullException(nameof(accountId));
            Id = id;
            Guid = guid;
            AccountId = accountId;
            Name = name;
            Units = units;
            Status = status;
            HasRemainder = true;
        }

        /// <summary>
        /// Leaves Name null. GetHashCode would then throw, so these instances must have their
        /// fields set before they are hashed.
        /// </summary>
        internal AllocationKeyInfo()
        {
        }

        #region Static methods
        /// <summary>Static method to create an inactive Allocation Key, mainly for use with <see cref="AllocationManager"/></summary>
        /// <param name="id">The key ID</param>
        public static AllocationKeyInfo CreateInactive(int id)
        {
            // An inactive placeholder with no guid, name, units or account, used only to carry the
            // id.
            return new AllocationKeyInfo(id, Guid.Empty, string.Empty, 0, string.Empty, AllocationKeyStatus.Inactive);
        }

        /// <summary>Static method to create an related Allocation Key, mainly for use with <see cref="AllocationManager"/></summary>
        /// <param name="id">The key ID</param>
        public static AllocationKeyInfo CreateRelated(int id)
        {
            return new AllocationKeyInfo(id, Guid.Empty, string.Empty, 0, string.Empty, AllocationKeyStatus.Related);
        }

        #endregion
        #region Operators

        /// <summary>Determines if two <see cref="AllocationKeyInfo"/> objects are equal</summary>
        /// <param name="lhs">Left Hand Side object</param>
        /// <param name="rhs">Right Hand Side object</param>
        /// <returns>Returns true if both objects are either null or equal</returns>
        public static bool operator ==(AllocationKeyInfo lhs, AllocationKeyInfo rhs)
        {
            return Equals(lhs, rhs);
        }
        /// <summary>Determines if two <see cref="AllocationKeyInfo"/> objects are not equal</summary>
        /// <param name="lhs">Left Hand Side object</param>
        /// <param name="rhs">Right Hand Side object</param>
        /// <returns>Returns true if both objects are not null and not equal</returns>
        public static bool operator !=(AllocationKeyInfo lhs, AllocationKeyInfo rhs)
        {
            return !Equals(lhs, rhs);
        }
        /// <summary>Determines if this key is equal to another object</summary>
        /// <param name="obj">Other object</param>
        /// <returns>Returns true if this key is same as <paramref name="obj"/></returns>
        public override bool Equals(object obj)
        {
            var other = obj as AllocationKeyInfo;
            return Equals(other);
        }
        /// <summary>Determines if this <see cref="AllocationKeyInfo"/> is equal to the specified key</summary>
        /// <param name="other"><see cref="AllocationKeyInfo"/> to compare against</param>
        /// <returns>Returns true if this object is same as <paramref name="other"/></returns>
        public bool Equals(AllocationKeyInfo other)
        {
            // The overloaded == goes through object.Equals, so null is handled there without
            // recursing.
            if (other == null) return false;

            // same reference
            if (ReferenceEquals(this, other)) return true;

            // Ignores AccountId and HasRemainder. SameContent includes both, and is the check to
            // use when deciding whether a key changed.
            return Id == other.Id 
                && Status == other.Status 
                    && Units == other.Units 
                        && Name == other.Name 
                            && Guid == other.Guid;
        }

        /// <summary>Gets a hash code for the key</summary>
        /// <returns>A hash code</returns>
        public override int GetHashCode()
        {
            // The 64-bit Units is folded into 32 bits by XORing its high and low halves.
            return Id 
                    ^ Guid.GetHashCode() 
                        ^ (int) Status 
                            ^ ((int) Units ^ (int) (Units >> 32)) 
                                ^ Name.GetHashCode();
        }
        /// <summary>Converts the key to a string</summary>
        /// <returns>The key represented as a string</returns>
        public override string ToString()
        {
            return string.Format("Id={0}, Guid={1} Name='{2}' Units={3}, AccountId='{4}', Status={5}",
                Id, Guid, Name, Units, AccountId, Status);
        }

        /// <summary>
        /// Compares every field, unlike Equals. Two nulls count as the same.
        /// </summary>
        public static bool SameContent(AllocationKeyInfo first, AllocationKeyInfo other)
        {
            if (first == null)
                return other == null;
            if (other == null)
                return false;
            // same reference
            if (ReferenceEquals(first, other))
                return true;
            return first.Id == other.Id
                    && first.Status == other.Status
                        && first.Units == other.Units
                            && first.Name == other.Name
                                && first.Guid == other.Guid
                                   && first.AccountId == other.AccountId
                                       && first.HasRemainder == other.HasRemainder;
        }
        #endregion

        /// <summary>
        /// Column names as the server sends them. Some follow the property names, while the others
        /// use the server's own spelling with "ID".
        /// </summary>
        private static class AllocationKeyListColumns
        {
            public static readonly string SetName = nameof(SetName);
            public static readonly string Units = nameof(Units);
            public static readonly string BrokerAccountId = "BrokerAccountID";
            public static readonly string KeysSettingsId = "KeysSettingsID";
            public static readonly string TrackingKeyId = "TrackingKeyID";
            public static readonly string Status = nameof(Status);
            public static readonly string HasRemaining = nameof(HasRemaining);
        }
    }
}
