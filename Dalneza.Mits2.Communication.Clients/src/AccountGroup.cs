using System;
using System.Diagnostics;

namespace Dalneza.Mits2.Communication.Clients
{
    /// <summary>This class is used to identify an Account Group</summary>
    /// <remarks><para><b>Thread-Safety</b> - This class is effectively immutable (although it is not demarked as so) and therefore thread-safe.</para>
    /// <para>Immutability is always a good thing because it greatly simplifies multithreaded programming.
    /// It's not necessary to worry about whether another thread could be reading or altering the data.
    /// If data needs to be updated, then a new instance of this class can be created using the
    /// new data.  This will avoid existing code from locking and/or having erros in their
    /// thread logic.</para></remarks>
    /// <seealso cref="Account"/>
    [Serializable]
    [DebuggerDisplay("DisplayName={GroupDisplayName}, ID={GroupId}")]
    public class AccountGroup : IEquatable<AccountGroup>, IComparable<AccountGroup>
    {
        /// <summary>Identifier for <see cref="None"/> Group</summary>
        public const int NoGroupId = 0;
        /// <summary>Identifier for <see cref="Trial"/> Group</summary>
        public const int TrialGroupId = -1;
        /// <summary>Identifier for <see cref="All"/> Group</summary>
        public const int AllGroupId = -2;

        /// <summary>
        /// Not used by any static instance. IsValidGroupId and Account.Validate reject it.
        /// </summary>
        public const int InvalidId = -3;

        /// <summary>Creates a new AccountGroup object</summary>
        /// <param name="id">Identifies the Account Group</param>
        /// <param name="individualAccountMargining">Individual account margining for group</param>
        /// <param name="displayName">Account Group Display Name</param>
        public AccountGroup(int id, bool individualAccountMargining, string displayName)
        {
            // The margining flag and display name are stored but ignored by equality, hashing and
            // ordering.
            IndividualAccountMargining = individualAccountMargining;
            GroupId = id;
            GroupDisplayName = displayName;
        }

        /// <summary>
        /// Has a private setter that is never called, so the value is fixed once the constructor
        /// has run.
        /// </summary>
        public bool IndividualAccountMargining { get; private set; }

        /// <summary>Identifies the Account Group</summary>
        public int GroupId { get; }

        /// <summary>Account Group Display Name</summary>
        public string GroupDisplayName { get; }

        /// <summary>Returns the Account Group represented as an <see cref="Account"/></summary>
        public Account AsAccount(Client client)
        {
            // Each call builds a new Account. These instances are equal to one another through the
            // group id.
            return new Account(this, client);
        }

        /// <summary>
        /// Only Trial, All and Invalid are rejected. NoGroupId (0) and any other value, including
        /// other negative ones, are accepted.
        /// </summary>
        public static bool IsValidGroupId(int id)
        {
            return id != TrialGroupId && id != AllGroupId && id != InvalidId;
        }
        #region Operators

        /// <summary>Determines if two <see cref="AccountGroup"/> objects are equal</summary>
        /// <param name="lhs">Left Hand Side account</param>
        /// <param name="rhs">Right Hand Side account</param>
        /// <returns>Returns true if both the accounts are either null or equal</returns>
        public static bool operator ==(AccountGroup lhs, AccountGroup rhs)
        {
            // object.Equals deals with nulls before it reaches the typed Equals, so two null
            // groups compare equal.
            return Equals(lhs, rhs);
        }

        /// <summary>Determines if two <see cref="AccountGroup"/> objects are not equal</summary>
        /// <param name="lhs">Left Hand Side account</param>
        /// <param name="rhs">Right Hand Side account</param>
        /// <returns>Returns true if both the accounts are not null and not equal</returns>
        public static bool operator !=(AccountGroup lhs, AccountGroup rhs)
        {
            return !Equals(lhs, rhs);
        }

        /// <summary>Determines if this <see cref="AccountGroup"/> is equal to another object, should be another <see cref="AccountGroup"/></summary>
        /// <param name="obj">other <see cref="AccountGroup"/> to equate with</param>
        /// <returns>Returns true if the accounts are equal</returns>
        public override bool Equals(object obj)
        {
            var other = obj as AccountGroup;
            return Equals(other);
        }

        /// <summary>Determines if this Group is equal to another Group object</summary>
        /// <param name="other">The other group to compare with</param>
        /// <returns>True if the groups are equal, False if they are not</returns>
        public bool Equals(AccountGroup other)
        {
            // ReferenceEquals is used here because the overloaded == would come back through
            // object.Equals.
            if (ReferenceEquals(other, null))
                return false;
            // Identity is the id alone, so a group rebuilt from a row equals the static None, All
            // or Trial instance with the same id.
            return GroupId == other.GroupId;
        }

        /// <summary>Compares this group to another group</summary>
        /// <param name="other">The other group to compare with</param>
        /// <returns>0 if the <see cref="GroupId"/>s are equal, -1 if this group's <see cref="GroupId"/> is smaller or other is null, otherwise 1</returns>
        public int CompareTo(AccountGroup other)
        {
            // A null sorts after any group. Ids are compared explicitly rather than by
            // subtraction, which avoids overflow for extreme values.
            if (ReferenceEquals(other, null)) return -1;
            if (GroupId == other.GroupId)
                return 0;
            if (GroupId < other.GroupId)
                return -1;
            return 1;
        }

        /// <summary>Gets a hash code for this group</summary>
        /// <returns><see cref="GroupId"/>'s hash</returns>
        public override int GetHashCode()
        {
            // Hashes only the id, which keeps it consistent with Equals.
            return GroupId.GetHashCode();
        }

        #endregion

        #region Static Empty AccountGroups
        /// <summary>Constant instance of "None" group</summary>
        public static readonly AccountGroup None = new AccountGroup(NoGroupId, false, string.Empty);
        /// <summary>Constant instance of "All" group</summary>
        public static readonly AccountGroup All = new AccountGroup(AllGroupId, false, string.Empty);
        /// <summary>Constant instance of "Trial" only account</summary>
        public static readonly AccountGroup Trial = new AccountGroup(TrialGroupId, false, string.Empty);

        #endregion
    }
}
