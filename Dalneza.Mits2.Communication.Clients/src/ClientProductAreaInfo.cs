/*
 * A product area entry read from one IDataRow: its id, complexity, classification, instrument
 * masks, names and appropriateness test result. Each missing column falls back to a fixed default:
 * -1 for the id, Simple, Normal, None for the masks and the test, and null for both names.
 * Equality and hashing use Id alone.
 */
using System;
using System.Diagnostics;
using Dalneza.Mits2.Communication.Clients.Internal;
using Dalneza.Mits2.Communication.Enums;

namespace Dalneza.Mits2.Communication.Clients {
  [DebuggerDisplay("{ProductAreaName}")]
  public sealed class ClientProductAreaInfo : IEquatable<ClientProductAreaInfo> {
    public ClientProductAreaInfo(IDataRow row) {
      Id = row.SafeGetValue("ProductAreaID", -1);
      Complexity = row.SafeGetEnumValue("Complexity", ProductComplexity.Simple);
      Classification = row.SafeGetEnumValue("ProductClassificationID", ProductClassification.Normal);
      InstrumentMask = row.SafeGetEnumValue("InstrumentMask", InstrumentTypes.None);
      InstrumentSubTypeMask = row.SafeGetEnumValue("InstrumentSubTypeMask", InstrumentSubTypeMask.None);
      // The (string)null default fixes the value type to string, so both names are null when their
      // columns are absent.
      ProductAreaName = row.SafeGetValue("ProductAreaName", (string)null);
      LocalizedProductAreaName = row.SafeGetValue("ProductAreaNameTranslated", (string)null);
      AppropriatenessTestPassed = row.SafeGetEnumValue("AppropriatenessTestPassed", ProductAppropriatenessTestPassed.None);
    }

    public int Id { get; private set; }
    public InstrumentTypes InstrumentMask { get; private set; }
    public InstrumentSubTypeMask InstrumentSubTypeMask { get; private set; }
    public ProductComplexity Complexity { get; private set; }
    public ProductClassification Classification { get; private set; }
    public string ProductAreaName { get; private set; }
    public string LocalizedProductAreaName { get; private set; }
    public ProductAppropriatenessTestPassed AppropriatenessTestPassed { get; private set; }

    #region Equality members

    public static bool operator ==(ClientProductAreaInfo a, ClientProductAreaInfo b) {
      return Equals(a, b);
    }

    public static bool operator !=(ClientProductAreaInfo a, ClientProductAreaInfo b) {
      return !Equals(a, b);
    }

    public override bool Equals(object obj) {
      var clientProductAreaInfo = obj as ClientProductAreaInfo;
      return Equals(clientProductAreaInfo);
    }

    /// <summary>
    /// Two entries with the same Id are equal even if their masks or localized names differ. The
    /// hash code at GetHashCode uses the same Id, so the two stay consistent.
    /// </summary>
    public bool Equals(ClientProductAreaInfo other) {
      if (other == null)
        return false;
      if (ReferenceEquals(other, this))
        return true;
      return Id == other.Id;
    }

    public override int GetHashCode() {
      return Id.GetHashCode();
    }

    #endregion
  }
}
