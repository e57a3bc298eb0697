/*
 * A client account record, built either from ids or from an IDataRow, that also links to its
 * owning client so accounts form a tree. Equality and hashing use ClientId alone, while
 * SameContent compares the loaded fields. CompareTo puts an owner before the clients it owns and
 * orders siblings by id. For clients in different branches, it walks up Owner links using Level.
 * Level is computed once from the Owner chain and cached, so Owner should be assigned before Level
 * is first read.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using Dalneza.Mits2.Communication.Clients.Internal;

namespace Dalneza.Mits2.Communication.Clients {
  [DebuggerDisplay("ID={ClientId}, Name={Name}, Type={ClientType}, OwnerID={OwnerId}")]
  public class Client : IEquatable<Client>, IComparable<Client> {
    /// <summary>
    /// Sentinel client with id -1, an empty name and "???" as base currency. Because equality is by
    /// id, DisplayName returns an empty string for any client whose ClientId is -1, not only for
    /// this instance.
    /// </summary>
    public static readonly Client None = new Client();
    /// <summary>
    /// -1 means the level has not been computed yet. After the first read of Level the value is
    /// cached, and later changes to Owner do not refresh it.
    /// </summary>
    int _level = -1;

    internal Client() {
      ClientId = -1;
      Name = "";
      OwnerId = -1;
      ClientType = ClientTypes.BackOffice;
      DefaultBaseCurrency = "???";
      ClientClassForex = -1;
    }

    internal Client(int clientId, string name, int ownerId, ClientTypes clientType) {
      Active = true;
      ClientId = clientId;
      Name = name;
      // A client given itself as owner is re-parented so its owner chain cannot point to itself.
      // Example: (5, "x", 5) gets OwnerId 1, and (1, "root", 1) gets OwnerId -1.
      OwnerId = ownerId == clientId ? (clientId == 1 ? -1 : 1) : ownerId;
      ClientType = clientType;
      ClientClassForex = -1;
    }

    internal Client(int clientId, string name, int ownerId) {
      Active = true;
      ClientId = clientId;
      Name = name;
      OwnerId = ownerId == clientId ? (clientId == 1 ? -1 : 1) : ownerId;
      ClientType = ClientTypes.BackOffice;
      ClientClassForex = -1;
    }

    /// <summary>
    /// Each column that is missing falls back to the default passed to SafeGetValue, so ids become
    /// 0, texts become empty and Active becomes false.
    /// </summary>
    internal Client(IDataRow row) {
      if (row == null) {
        throw new ArgumentNullException("row");
      }
      ClientId = row.SafeGetValue(ClientDataColumns.ClientId, 0);
      Name = row.SafeGetValue(ClientDataColumns.Name, String.Empty);
      OwnerId = row.SafeGetValue(ClientDataColumns.OwnerId, 0);
      OwnerId = OwnerId == ClientId ? (ClientId == 1 ? -1 : 1) : OwnerId;
      DefaultAccountId = row.SafeGetValue(ClientDataColumns.DefaultAccount, String.Empty);
      Active = row.SafeGetValue(ClientDataColumns.Active, false);
      DefaultBaseCurrency = row.SafeGetValue(ClientDataColumns.BaseCurrency, String.Empty);
      var clientType = row.SafeGetValue(ClientDataColumns.ClientTypeId, 0);
      // The integer is cast without a range check, so a value outside ClientTypes yields an
      // unnamed enum value.
      ClientType = (ClientTypes)clientType;
      ClientClassForex = row.SafeGetValue(ClientDataColumns.ClientClassForex, 0);
      NettingMode = row.SafeGetEnumValue(ClientDataColumns.PositionNettingMode, PositionNettingMode.EndOfDay);
    }

    /// <summary>
    /// Gets a flag indicating whether this client account is active.
    /// </summary>
    /// <value>
    /// Returns <b>true</b> if the client account is active; otherwise, returns <b>false</b>.
    /// </value>
    public bool Active { get; private set; }

    /// <summary>
    /// Gets the client account id.
    /// </summary>
    /// <value>
    /// As a simplication, we often refer to accounts by their numeric identifier.
    /// This is the reason why the property name is <see cref="ClientId"/> and not <c>Id</c>.
    /// </value>
    public int ClientId { get; private set; }

    /// <summary>
    /// Gets the client account name.
    /// </summary>
    public string Name { get; private set; }

    /// <summary>
    /// Gets the combined client id and name display string.
    /// </summary>
    public string DisplayName {
      get { return this != None ? String.Format("{0} - {1}", ClientId, Name) : String.Empty; }
    }

    /// <summary>
    /// Gets the id of the client account with is the direct owner of this client account.
    /// </summary>
    public int OwnerId { get; private set; }

    public Client Owner { get; internal set; }

    /// <summary>
    /// Gets the tree level of this client account.
    /// </summary>
    public int Level {
      // A client with no Owner is level 0, and any other client is one more than its owner, found
      // recursively. Example: A (no owner) gives 0, B owned by A gives 1, and C owned by B gives
      // 2.
      get { return _level == -1 ? (_level = Owner != null ? Owner.Level + 1 : 0) : _level; }
    }

    public ClientTypes ClientType { get; private set; }

    public string DefaultAccountId { get; private set; }
    public string DefaultBaseCurrency { get; private set; }
    public int ClientClassForex { get; private set; }
    public PositionNettingMode NettingMode { get; private set; }

    public bool IsPartner {
      get { return ClientType == ClientTypes.PartnerFund || ClientType == ClientTypes.PartnerUser || ClientType == ClientTypes.PartnerFundForMoneyMarket; }
    }

    /// <summary>
    /// Both operators go through static object.Equals. It handles a null on either side before it
    /// calls the overridden Equals, so the null test inside Equals(Client) does not recurse.
    /// </summary>
    public static bool operator ==(Client lhs, Client rhs) {
      return Equals(lhs, rhs);
    }

    public static bool operator !=(Client lhs, Client rhs) {
      return !Equals(lhs, rhs);
    }

    public override bool Equals(object obj) {
      var client = obj as Client;
      return Equals(client);
    }

    public bool Equals(Client other) {
      if (other == null)
        return false;
      if (ReferenceEquals(this, other))
        return true;
      // Identity is the id alone. Two instances with the same id but different names or owners are
      // equal, and SameContent exists for comparing their content.
      return ClientId == other.ClientId;
    }

    public override int GetHashCode() {
      return ClientId.GetHashCode();
    }

    /// <summary>
    /// A null other returns -1, so null sorts after clients. If the two clients share an owner,
    /// their ids decide the order. A client owned directly by other sorts after it. Otherwise the
    /// deeper client is replaced by its owner and the comparison is repeated. Example: A(1) owns
    /// B(2) and C(3), and B owns D(4). Comparing D with C lifts D to B, and B against C gives 2-3 =
    /// -1, so D stays inside B's branch before C.
    /// </summary>
    public int CompareTo(Client other) {
      if (other == null)
        return -1;
      if (OwnerId == other.OwnerId)
        return ClientId - other.ClientId;
      else if (OwnerId == other.ClientId)
        return 1;
      else if (ClientId == other.OwnerId)
        return -1;
      else if (Level < other.Level && other.Owner != null)
        return CompareTo(other.Owner);
      else if (Level > other.Level && Owner != null)
        return Owner.CompareTo(other);
      else if (Owner != null && other.Owner != null)
        return Owner.CompareTo(other.Owner);
      else
        return 0;
    }

    /// <summary>
    /// Only the id, formatted with the invariant culture, so the text does not depend on the
    /// machine locale.
    /// </summary>
    public override string ToString() {
      return ClientId.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Two nulls match, and null never matches a client. Active, ClientClassForex and Owner are not
    /// compared.
    /// </summary>
    public static bool SameContent(Client first, Client other) {
      if (first == null)
        return other == null;
      if (other == null)
        return false;
      if (ReferenceEquals(first, other))
        return true;
      return first.ClientId == other.ClientId
             && first.Name == other.Name
             && first.OwnerId == other.OwnerId
             && first.ClientType == other.ClientType
             && first.DefaultAccountId == other.DefaultAccountId
             && first.DefaultBaseCurrency == other.DefaultBaseCurrency
             && first.NettingMode == other.NettingMode;
    }

    #region IClientDataExtension

    /// <summary>
    /// Column names that the IDataRow constructor reads.
    /// </summary>
    internal static class ClientDataColumns {
      public const string Active = "Active";
      public const string ClientId = "ClientID";
      public const string ClientTypeId = "ClientTypeID";
      public const string DefaultAccount = "DefaultAccount";
      public const string OwnerId = "OwnerID";
      public const string Name = "Name";
      public const string BaseCurrency = "DefaultBaseCurrency";
      public const string ClientClassForex = "ClientClassFX";
      public const string PositionNettingMode = "PositionNettingMode";
    }

    #endregion
  }
}
