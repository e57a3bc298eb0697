using System;
using System.Data.SqlTypes;
using System.Diagnostics;
using Dalneza.Mits2.Communication.Clients.Internal;

namespace Dalneza.Mits2.Communication.Clients
{
    /// <summary>The Account Class represents an individual Client Account (or Client Group)</summary>
    /// <remarks><para><b>Thread-Safety</b> - This class is immutable and therefore thread-safe.</para>
    /// <para>Immutability is always a good thing because it greatly simplifies multithreaded programming.
    /// It's not necessary to worry about whether another thread could be reading or altering the data.
    /// If data needs to be updated, then a new instance of this class can be created using the
    /// new data.  This will avoid existing code from locking and/or having erros in their
    /// thread logic.</para>
    /// <para><b>Careful:</b> Although this class is immutable, external data that it references could
    /// potentially mutate.  For example, <see cref="Client"/> property points to 
    /// a <see cref="Dalneza.Mits2.Communication.Clients.Client"/> object which itself could mutate.  So any attempts to access the
    /// client's members needs to address this.  For the time being, <see cref="Dalneza.Mits2.Communication.Clients.Client"/> is
    /// mutable, but it is likely that it will some day soon be changed to immutable.</para></remarks>
    /// <seealso cref="Client"/>
    /// <seealso cref="ClientList"/>
    /// <seealso cref="AccountGroup"/>
    [Serializable, DebuggerDisplay(
      "ID={AccountId}, Group={IsGroup}, AccountGroup=({AccountGroup.GroupDisplayName})" )]
    public sealed class Account : IEquatable<Account>, IComparable<Account>
    {
        // Special constructor for telling client to send balance message
        // Balance message is returned as class-level member
        private Account(string accountId)
        {
            // Only used to build the static None instance; it never reads a data row, so the
            // client id is left at -1 and it is not marked as a group.
            AccountId = accountId;
            BaseCurrency = string.Empty;
            AccountGroup  = AccountGroup.None;
            ClientId = -1;
        }

        /// <summary>
        /// Builds an account that stands for a whole group. The account id stays empty, and
        /// equality, hashing and ordering then go by the group instead. A null client gives an
        /// empty base currency and a client id of -1.
        /// </summary>
        internal Account(AccountGroup accountGroup, Client client)
        {
            AccountId = string.Empty;
            IsGroup = true;
            AccountGroup = accountGroup;
            BaseCurrency = client?.DefaultBaseCurrency ?? "";
            ClientId = client?.ClientId ?? -1;
            Client = client;
        }

        internal Account(IDataRow row)
        {
            // All state comes from the row, so IsGroup stays false here and Client stays null
            // until UpdateClient is called.
            Update(row);
        }

        void Update(IDataRow row)
        {
            // Missing columns fall back to the defaults passed in, so an account with no ClientID
            // gets 0, which the ClientId docs treat as unknown.
            ClientId = DataHelper.SafeGetValue(row, "ClientID", 0);
            ClientName = DataHelper.SafeGetValue(row, "Name", string.Empty);
            AccountId = DataHelper.SafeGetValue(row, "AccountID", string.Empty);

            // The mask holds two bits. When only the option-future part is set, the option bit is
            // added as well, so an account cleared for option futures can also trade plain
            // options.
            var legalInstruments = DataHelper.SafeGetValue(row, "LegalInstruments", 0);
            // hardcoded splitup of options & future options
            if ((legalInstruments & (int)InstrumentTypes.OptionAtFuture) == (int)InstrumentTypes.OptionFuture)
            {
                legalInstruments |= (int)InstrumentTypes.OptionAtFuture; // this includes the Option (non-future)
            }
            // Any value the server sends is cast without a check, so bits this enum does not name
            // are kept as they are.
            LegalInstrumentTypes = (InstrumentTypes)legalInstruments;

            IsTrialOnly = DataHelper.SafeGetValue(row, "TrialOnly", false);
            IsDmaAccount = DataHelper.SafeGetValue(row, "DirectMarketAccess", false);

            BaseCurrency = DataHelper.SafeGetValue(row, "BaseCurrency", string.Empty);

            IsBorrowingCostEnabled = DataHelper.SafeGetValue(row, "CFDBorrowingCostsActive", false);

            var accountType = DataHelper.SafeGetValue(row, "AccountType", 0);
            Type = (AccountType)accountType;
            
            var allocType = DataHelper.SafeGetValue(row, "AllocationType", 0);
            AllocationType = (AccountAllocationType)allocType;

            var sharingType = DataHelper.SafeGetValue(row, "Sharing", 0);
            SharingType = (AccountSharingType)sharingType;

            OwnerId = DataHelper.SafeGetValue(row, "OwnerID", 0);
            IsLockingOfConversionRateEnabled = DataHelper.SafeGetValue(row, "UseMarketConversionRate", false);

            CurrencyCutProfileId = DataHelper.SafeGetValue(row, "CurrencyCutProfileID", 0);
            
            // A trial account is always put in the Trial group, whatever GroupID the row holds.
            // Validate depends on this rule.
            if (IsTrialOnly)
                AccountGroup = AccountGroup.Trial;
            else
            {
                var groupId = DataHelper.SafeGetValue(row, "GroupID", 0);
                // A GroupID of 0 means no group. Every other id gets a new AccountGroup, and since
                // groups compare by id alone, the display name and margining flag do not affect
                // equality.
                if (groupId != 0)
                {
                    var individualAccountMargining = DataHelper.SafeGetValue(row, "IndividualAccountMargining", false);
                    AccountGroup = new AccountGroup(groupId,
                                                    individualAccountMargining,
                                                    DataHelper.SafeGetValue(row, "GroupDisplayName", string.Empty));
                }
                else
                {
                    AccountGroup = AccountGroup.None;
                }                
            }
        }

        /// <summary>
        /// Returns true only when the client found in the list differs in content from the one
        /// held, so callers can tell whether anything changed. If no client matches, Find's result
        /// replaces the held one whenever the two differ.
        /// </summary>
        public bool UpdateClient(ClientList clients)
        {
            var client = clients.Find(ClientId);
            if (!Client.SameContent(client, Client))
            {
                Client = client;
                return true;
            }
            return false;
        }

        /// <summary>Account Identifier</summary>
        public string AccountId { get; private set; }

        /// <summary>
        /// Groups show the group's name. Plain accounts show "id - clientId - name" when a client
        /// name is present, for example "A12 - 7 - Smith", and otherwise the bare id.
        /// </summary>
        public string AccountDisplayName => IsGroup ? AccountGroup.GroupDisplayName : 
            !string.IsNullOrEmpty(ClientName) ? AccountId + " - " + ClientId + " - " + ClientName : AccountId;

        /// <summary>Account Type</summary>
        public AccountType Type { get; private set; }

        /// <summary>Account Allocation Type</summary>
        public AccountAllocationType AllocationType { get; private set; }

        /// <summary>Account Sharing Type</summary>
        public AccountSharingType SharingType { get; private set; }

        /// <summary>Client that owns this account</summary>
        /// <remarks>0 == Invalid/Unknown</remarks>
        public int ClientId { get; private set; }

        /// <summary>Display name for the client associated with this account</summary>
        public string ClientName { get; private set; }

        /// <summary>Client object corresponding to the <see cref="ClientId"/> property</summary>
        /// <remarks>To obtain this value, First ensure a <see cref="MitsSession.GetClient"/> message
        /// has been sent and the <see cref="MitsSession.SessionModelsReceived"/> event has fired.  Then use the 
        /// <see cref="MitsSession.Clients"/> property on the <see cref="MitsSession"/> 
        /// class to obtain the list of Clients received and Find the client with matching ClientId.</remarks>
        public Client Client { get; private set; }

        /// <summary>Client Account Owner</summary>
        public int OwnerId { get; private set; }

        /// <summary>
        /// The bit set of instrument types this account may trade, with option futures already
        /// widened to cover plain options.
        /// </summary>
        public InstrumentTypes LegalInstrumentTypes { get; private set; }

        public string BaseCurrency { get; private set; }

        /// <summary>Used for Trial Accounts</summary>
        /// <remarks>If <see cref="IsTrialOnly"/> is <b>true</b>, the Client Account is a trial only account.  Trial
        /// only accounts can not use the MEX Web Site, but can be used with FIX and MITS.</remarks>
        public bool IsTrialOnly { get; private set; }

        /// <summary>Indicates if this is a DMA (Direcct Market Access) account</summary>
        public bool IsDmaAccount { get; private set; }

        /// <summary>Indicates if this account allows BorrowingCost</summary>
        public bool IsBorrowingCostEnabled { get; private set; }
        
        /// <summary>Indicates if the account allows users to select the conversion rate to use for non-base denominated asset</summary>
        public bool IsLockingOfConversionRateEnabled { get; private set; }

        /// <summary>Currency Cut Profile Id to be used by client.
        /// Default Id = 0, Disabled Cut Profile Id = -1
        /// </summary>
        public int CurrencyCutProfileId { get; private set; }

        /// <summary>
        /// Has an internal setter so the static None can be given the All group after construction.
        /// </summary>
        public AccountGroup AccountGroup { get; internal set; }

        /// <summary>Indicates if this Account is Account Group account</summary>
        public bool IsGroup { get; }

        /// <summary>Determines if the account is an Allocation Account</summary>
        /// <remarks>Note: shared accounts may be Allocation Accounts or Block Trading Accounts</remarks>
        /// <seealso cref="Account"/>
        /// <seealso cref="AccountAllocationType"/>
        /// <seealso cref="AccountType"/>
        /// <seealso cref="AccountSharingType"/>
        public bool IsAllocationAccount
        {
            // Block trading accounts count as allocation accounts even when their AllocationType
            // is None.
            get { return Type == AccountType.BlockTrading || AllocationType != AccountAllocationType.None; }
        }

        /// <summary>Determines if the account is an allocation pre-allocation account</summary>
        /// <remarks>When an allocation account of this type is used, non-allocation accounts may 
        /// execute trades and the broker will later on allocate them to this account.  This
        /// is in comparison to typical allocation where allocation accounts must be explicitly
        /// used to execute trades.</remarks>
        /// <seealso cref="Account"/>
        /// <seealso cref="AccountAllocationType"/>
        /// <seealso cref="AccountType"/>
        /// <seealso cref="AccountSharingType"/>
        public bool IsPreAllocationAccount
        {
            get { return AllocationType == AccountAllocationType.PreAllocate; }
        }

        /// <summary>Determines if the account is a shared account</summary>
        /// <remarks>Special flags exist for controlling trading and accessing for shared accounts</remarks>
        /// <seealso cref="Account"/>
        /// <seealso cref="AccountAllocationType"/>
        /// <seealso cref="AccountType"/>
        /// <seealso cref="AccountSharingType"/>
        public bool IsSharedAccount
        {
            get { return SharingType != AccountSharingType.Normal; }
        }

        /// <summary>Determines if the account trades in NET or GROSS positions</summary>
        /// <value>Returns the enum value for the netting mode of the account (NET, GROSS, UNKNOWN)</value>
        public PositionNettingMode NettingMode
        {
            // Goes through the referenced client, so it reports Unknown until UpdateClient has set
            // a client.
            get { return Client?.NettingMode ?? PositionNettingMode.Unknown; }
        }

        /// <summary>
        /// For a combined type, any single allowed bit is enough. For a single type, every
        /// requested bit must be allowed. A value of 0 passes the second check.
        /// </summary>
        public bool CanTrade(InstrumentTypes instrumentType )
        {
            if (Instrument.IsCombinedInstrumentTypes(instrumentType))
            {
                // Combined types pass if at least one of their parts is legal.
                return (instrumentType & LegalInstrumentTypes) != 0;
            }
            return (instrumentType & LegalInstrumentTypes) == instrumentType;
        }

        #region Operators

        /// <summary>Determines if two Account objects are equal</summary>
        /// <param name="lhs">Left Hand Side account</param>
        /// <param name="rhs">Right Hand Side account</param>
        /// <returns>Returns true if both the accounts are either null or equal</returns>
        public static bool operator ==(Account lhs, Account rhs)
        {
            // Routes through object.Equals(object, object), which handles nulls and then calls the
            // override. Using == on Account inside Equals would recurse.
            return Equals(lhs, rhs);
        }

        /// <summary>Determines if two Account objects are not equal</summary>
        /// <param name="lhs">Left Hand Side account</param>
        /// <param name="rhs">Right Hand Side account</param>
        /// <returns>Returns true if both the accounts are not null and not equal</returns>
        public static bool operator !=(Account lhs, Account rhs)
        {
            return !Equals(lhs, rhs);
        }
        
        /// <summary>Determines if this account is equal to the other account</summary>
        /// <param name="obj">account to equate with</param>
        /// <returns>Returns true if the accounts are equal</returns>
        public override bool Equals(object obj)
        {
            var other = obj as Account;
            return Equals(other);
        }

        /// <summary>Determines if this Account is equal to another Account object</summary>
        /// <param name="other">The other account to compare with</param>
        /// <returns>True if the accounts are equal, False if they are not</returns>
        public bool Equals(Account other)
        {
            // This uses the overloaded ==, which for a null other returns false through
            // object.Equals without calling back into this method.
            if (other == null) return false;

            // same reference
            if (ReferenceEquals(this, other)) return true;

            // Plain accounts are equal when their ids match. Group accounts are equal when their
            // group ids match, so two group accounts with different clients still count as equal.
            return
                IsGroup == other.IsGroup &&
                ((!IsGroup && AccountId == other.AccountId) || (IsGroup && AccountGroup == other.AccountGroup));
        }

        /// <summary>Gets a hash code for this Account object</summary>
        /// <returns>A hash code</returns>
        public override int GetHashCode()
        {
            // Uses only the fields Equals looks at: the group for group accounts and the id for
            // plain accounts. For group accounts the account id is always empty, so the hash still
            // agrees with equality.
            return IsGroup
                ? IsGroup.GetHashCode() ^ AccountGroup.GetHashCode()
                : AccountId.GetHashCode() ^ IsGroup.GetHashCode();
        }

        /// <summary>
        /// Orders null first relative to this account, then groups before plain accounts. Groups
        /// sort by GroupId and plain accounts by id, ignoring case. Equality, by contrast, is
        /// case-sensitive, so "a1" and "A1" compare as 0 yet are not Equals.
        /// </summary>
        public int CompareTo(Account other)
        {
            // compare null to Account
            if (other == null)
                return -1;
            // condition: groups are always smaller than regular accounts
            if (IsGroup && !other.IsGroup)
                return -1;
            // A plain account sorts after any group account.
            if (!IsGroup && other.IsGroup)
                return 1;
            // both are groups:
            if (IsGroup)
            {
                if (AccountGroup.GroupId < other.AccountGroup.GroupId)
                    return -1;
                if (AccountGroup.GroupId > other.AccountGroup.GroupId)
                    return 1;
                return 0;
            }
            // Sorts plain accounts by id with the invariant culture and without case.
            return string.Compare(AccountId, other.AccountId, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>Converts the account to a string</summary>
        /// <returns>The account represented as a string</returns>
        public override string ToString()
        {
            // The private constructor does not set AccountId from a row, so the null fallback
            // keeps ToString from returning null.
            return AccountId ?? string.Empty;
        }
        
        /// <summary>
        /// Compares every stored field. It differs from Equals, which only looks at identity, so it
        /// is the way to tell whether fresh server data changed an account. Two nulls count as the
        /// same.
        /// </summary>
        public static bool SameContent(Account first, Account other)
        {
            if (first == null)
                return other == null;
            if (other == null)
                return false;
            // same reference
            if (ReferenceEquals(first, other))
                return true;
            // different ReferenceIds:
            return first.AccountId == other.AccountId &&
                first.Type == other.Type &&
                first.AllocationType == other.AllocationType &&
                first.SharingType == other.SharingType &&
                first.ClientId == other.ClientId &&
                first.ClientName == other.ClientName &&
                first.OwnerId == other.OwnerId &&
                first.LegalInstrumentTypes == other.LegalInstrumentTypes &&
                first.BaseCurrency == other.BaseCurrency &&
                first.IsTrialOnly == other.IsTrialOnly &&
                first.IsDmaAccount == other.IsDmaAccount &&
                first.IsBorrowingCostEnabled == other.IsBorrowingCostEnabled &&
                first.IsLockingOfConversionRateEnabled == other.IsLockingOfConversionRateEnabled &&
                first.CurrencyCutProfileId == other.CurrencyCutProfileId &&
                first.IsGroup == other.IsGroup &&
                first.AccountGroup == other.AccountGroup;
        }
        #endregion
        /// <summary>
        /// Checks the consistency rules between the group and the account kind. The only exceptions
        /// allowed are for the static None, which has an empty id and the All group.
        /// </summary>
        private bool Validate()
        {
            // Compares ids only, since groups are equal when their ids match.
            if (AccountGroup.GroupId == AccountGroup.InvalidId)
                return false;

            if (AccountGroup.GroupId == AccountGroup.AllGroupId && !ReferenceEquals(this, None))
                return false;

            if (!IsGroup)
            {
                // A plain account needs a non-empty id, and a trial account must sit in the Trial
                // group, as Update arranges.
                if (AccountId == string.Empty && !ReferenceEquals(this, None))
                    return false;
                if (IsTrialOnly == true && AccountGroup != AccountGroup.Trial)
                    return false;
            }

            if (IsGroup)
            {
                // Group accounts must not carry an account id, or Equals and the hash would
                // disagree.
                if (AccountId != string.Empty)
                    return false;
                // The reserved ids may only be used by their static instances. Because equality is
                // by id alone, these inequality checks can never fail once the ids match.
                if (AccountGroup.GroupId == AccountGroup.None.GroupId && AccountGroup != AccountGroup.None)
                    return false;
                if (AccountGroup.GroupId == AccountGroup.All.GroupId && AccountGroup != AccountGroup.All)
                    return false;
                if (AccountGroup.GroupId == AccountGroup.Trial.GroupId && AccountGroup != AccountGroup.Trial)
                    return false;
            }
            return true;
        }

        #region Static empty Account

        public static readonly Account None = new Account(string.Empty) { AccountGroup = AccountGroup.All };

        #endregion
    }
}
