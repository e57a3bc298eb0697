/*
 * Packs an instrument reference into a few immutable values that can be compared and hashed. A
 * persist id holds the instrument type in its high 32 bits and the uic in its low 32 bits. Two
 * group persist ids hold a group or group-collection id with a filter index, and attribute flags
 * with a filter type. The static factories and internal group constructors build instances, while
 * the explicit interface properties and the static GetUic/GetInstrumentTypes split the packed
 * longs back into their parts.
 */
using System;
using Dalneza.Mits2.Communication.Clients.Internal;

namespace Dalneza.Mits2.Communication.Clients
{
  /// <summary>
  /// Aan het einde hebben we 3 query types:
  /// * Instrument met Uic
  /// * Instrument zonder Uic
  /// * Instrument als onderdeel van een of meer groepen.
  /// </summary>
  [Serializable]
  public sealed class InstrumentPersistData : IInstrumentPersistDataAccess
  {
    /// <summary>
    /// Built from optionRootId -1 and uic -1, so the type falls back to Undefined, the uic half
    /// reads -1 and the group ids stay 0; IsEmpty is therefore true for it.
    /// </summary>
    public static readonly InstrumentPersistData Empty = new InstrumentPersistData(-1, -1, InstrumentTypes.Undefined);

    /// <summary>
    /// High 32 bits hold the InstrumentTypes value and low 32 bits hold the uic (see GetPersistId).
    /// </summary>
    private readonly long _persistId;
    /// <summary>
    /// High 32 bits hold the group or collection id (GroupId) and low 32 bits hold the filter index
    /// (FilterIndex).
    /// </summary>
    private readonly long _groupPersistId1;
    /// <summary>
    /// High 32 bits hold InstrumentGroupAttributes flags (GroupType) and low 32 bits hold the
    /// filter type (FilterType).
    /// </summary>
    private readonly long _groupPersistId2;

    private readonly string _symbol = string.Empty;

    /// <summary>
    /// The -1 default remains in every constructor that does not assign this field.
    /// </summary>
    private readonly int _continuousUic = -1;

    private readonly int _optionRootId = -1;

    private InstrumentPersistData(long persistId, string symbol)
    {
      _persistId = persistId;
      _symbol = symbol;
    }

    private InstrumentPersistData(long persistId, int continuousUic, int optionRootId, long groupPersistId1, long groupPersistId2)
    {
      _persistId = persistId;
      _continuousUic = continuousUic;
      _optionRootId = optionRootId;
      _groupPersistId1 = groupPersistId1;
      _groupPersistId2 = groupPersistId2;
    }

    /// <summary>
    /// The type becomes Undefined only when both ids are negative. For example,
    /// CreateFromOptionRootId(7, t) passes uic -1 but keeps type t.
    /// </summary>
    private InstrumentPersistData(int optionRootId, int uic, InstrumentTypes iType)
    {
      var type = optionRootId < 0 && uic < 0 ? InstrumentTypes.Undefined : iType;
      _optionRootId = optionRootId;
      _persistId = GetPersistId(type, uic);
    }

    internal InstrumentPersistData(InstrumentGroup ig, InstrumentOptions filter)
    {
      // Setting the low half to all ones makes FilterIndex read -1 for a group built here.
      _groupPersistId1 = (((long)ig.Id) << 32) | (long)0xFFFFFFFF;
      long value = (long)InstrumentGroupAttributes.Group;
      if ((filter & InstrumentOptions.Tradable) == InstrumentOptions.Tradable)
        value |= (long)InstrumentGroupAttributes.FilterTradable;
      if ((filter & InstrumentOptions.SmartMode) == InstrumentOptions.SmartMode)
        value |= (long)InstrumentGroupAttributes.FilterSmartMode;
      // The flags go into the high half, and the zero low half is what FilterType reads back.
      _groupPersistId2 = (value << 32) | 0; ;
    }

    internal InstrumentPersistData(InstrumentGroupCollection igc, InstrumentOptions filter)
    {
      _groupPersistId1 = (((long)igc.Id) << 32) | (long)0xFFFFFFFF;
      long value = (long)InstrumentGroupAttributes.GroupCollection;
      if ((filter & InstrumentOptions.Tradable) == InstrumentOptions.Tradable)
        value |= (long)InstrumentGroupAttributes.FilterTradable;
      if ((filter & InstrumentOptions.SmartMode) == InstrumentOptions.SmartMode)
        value |= (long)InstrumentGroupAttributes.FilterSmartMode;
      _groupPersistId2 = (value << 32) | 0; ;
    }

    #region IInstrumentPersistDataAccess

    public bool IsEmpty 
    {
      // True only when no usable uic/type pair is set (uic at most 0, or type Undefined), both
      // group ids are 0 and optionRootId is -1.
      get { return (GetUic(_persistId) <= 0
          || GetInstrumentTypes(_persistId) == InstrumentTypes.Undefined)
          && _groupPersistId1 == 0 && _groupPersistId2 == 0 && _optionRootId == -1; }
    }

    long IInstrumentPersistDataAccess.PersistId { get { return _persistId; } }
    long IInstrumentPersistDataAccess.GroupPersistId1 { get { return _groupPersistId1; } }
    long IInstrumentPersistDataAccess.GroupPersistId2 { get { return _groupPersistId2; } }
    /// <summary>
    /// Null can arrive through CreateFromSymbol, so callers always get a non-null string.
    /// </summary>
    string IInstrumentPersistDataAccess.Symbol { get { return _symbol ?? string.Empty; } }
    int IInstrumentPersistDataAccess.ContinuousUic { get { return _continuousUic; } }
    int IInstrumentPersistDataAccess.OptionRootId { get { return _optionRootId; } }
    InstrumentGroupAttributes IInstrumentPersistDataAccess.GroupType
    {
      get
      {
        // The attribute flags live in the high half of _groupPersistId2. Group is tested first, so
        // it wins if both flags are set.
        int facets = (int)(_groupPersistId2 >> 32);

        if ((facets & (int)InstrumentGroupAttributes.Group) == (int)InstrumentGroupAttributes.Group)
          return InstrumentGroupAttributes.Group;
        if ((facets & (int)InstrumentGroupAttributes.GroupCollection) == (int)InstrumentGroupAttributes.GroupCollection)
          return InstrumentGroupAttributes.GroupCollection;
        return InstrumentGroupAttributes.None;
      }
    }

    bool IInstrumentPersistDataAccess.HasGroupOrGroupCollection
    {
      get
      {
        InstrumentGroupAttributes groupType = ((IInstrumentPersistDataAccess)this).GroupType;
        return (groupType == InstrumentGroupAttributes.GroupCollection || groupType == InstrumentGroupAttributes.Group);
      }
    }

    int IInstrumentPersistDataAccess.GroupId { get { return (int)(_groupPersistId1 >> 32); } } // hierin zit de id van de group

    InstrumentTypes IInstrumentPersistDataAccess.FilterType
    {
      get
      {
        // Casting through uint keeps only the low 32 bits without sign extension from the high
        // half.
        int groupType = (int)(uint)_groupPersistId2;
        return (InstrumentTypes)groupType;
      }
    }

    /// <summary>
    /// Reads the low half of _groupPersistId1, which is -1 for instances from the group
    /// constructors.
    /// </summary>
    int IInstrumentPersistDataAccess.FilterIndex { get { return (int)(uint)_groupPersistId1; } }

    #endregion

    #region Operators

    public static bool operator ==(InstrumentPersistData lhs, InstrumentPersistData rhs)
    {
      // Two nulls compare equal. A null on one side only compares unequal, and Equals is never
      // called on a null reference.
      if ((object)rhs == null)
        return ((object)lhs == null);
      if ((object)lhs == null)
        return false;
      return lhs.Equals(rhs);
    }

    public static bool operator !=(InstrumentPersistData lhs, InstrumentPersistData rhs)
    {
      if ((object)rhs == null)
        return ((object)lhs != null);
      if ((object)lhs == null)
        return true;
      return !lhs.Equals(rhs);
    }

    public override bool Equals(object obj)
    {
      InstrumentPersistData other = obj as InstrumentPersistData;
      if ((object)other == null)
        return base.Equals(obj);
      return Equals(other);
    }

    public bool Equals(InstrumentPersistData other)
    {
      if ((object)other == null)
        return false;
      if ((object)this == (object)other)
        return true;
      // _continuousUic is not compared, so instances differing only in it are equal. GetHashCode
      // leaves it out as well, keeping both consistent.
      return _persistId == other._persistId &&
        _symbol == other._symbol &&
        _groupPersistId1 == other._groupPersistId1 &&
        _groupPersistId2 == other._groupPersistId2 &&
        _optionRootId == other._optionRootId;
    }

    public override int GetHashCode()
    {
      int result = 17;
      result = 23 * result + _persistId.GetHashCode();
      // Treats a null symbol like an empty one, matching the Symbol property.
      result = 23 * result + (_symbol ?? string.Empty).GetHashCode();
      result = 23 * result + _groupPersistId1.GetHashCode();
      result = 23 * result + _groupPersistId2.GetHashCode();
      result = 23 * result + _optionRootId.GetHashCode();
      return result;
    }
    #endregion

    /// <summary>
    /// Notes:
    /// type 0 is undefined
    /// </summary>
    private static long GetPersistId(InstrumentTypes type, int uic)
    {
      // The uint cast keeps a negative uic from sign-extending over the type bits. For example,
      // type value 5 with uic -1 gives 0x5_FFFFFFFF, and GetUic reads -1 back from it.
      return (((long)type) << 32) | (uint)uic;
    }

    public static int GetUic(long persistId)
    {
      // Masks the low 32 bits and reinterprets them as a signed int, so 0xFFFFFFFF yields -1.
      int result = (int)(persistId & 0xFFFFFFFF);
      return result;
    }

    public static InstrumentTypes GetInstrumentTypes(long persistId)
    {
      // Arithmetic shift right leaves the type value that GetPersistId put in the high half.
      InstrumentTypes result = (InstrumentTypes)(int)(persistId >> 32);
      return result;
    }

    #region Obsolete
    [Obsolete("Use overload which takes continuousUic")]
    public static InstrumentPersistData CreateFromSymbol(long persistId, string symbol)
    {
      return new InstrumentPersistData(persistId, symbol);
    }
    #endregion

    public static InstrumentPersistData CreateFromPersistIds(long persistId, int contUic, int optionRootId)
    {
      // Group ids are 0, so the group properties report None.
      return new InstrumentPersistData(persistId, contUic, optionRootId, 0, 0);
    }

    public static InstrumentPersistData CreateFromGroupPersistIds(long groupPersistId1, long groupPersistId2)
    {
      // The persist id is 0, so GetUic gives 0 and only the group ids can make IsEmpty false.
      return new InstrumentPersistData(0, -1, -1, groupPersistId1, groupPersistId2);
    }

    public static InstrumentPersistData CreateFromOptionRootId(int optionRootId, InstrumentTypes optionRootType)
    {
      return CreateFromIds(optionRootId, -1, optionRootType);
    }

    public static InstrumentPersistData CreateFromIds(int optionRootId, int uic, InstrumentTypes iType)
    {
      return new InstrumentPersistData(optionRootId, uic, iType);
    }

    public static InstrumentPersistData CreateFromInstrumentData(InstrumentData instrumentData)
    {
      // Same path as CreateFromIds, taking optionRootId, uic and type from the instrument data.
      return new InstrumentPersistData(instrumentData.OptionRootId, instrumentData.Uic, instrumentData.Type);
    }
  }
}
