/*
 * A release note read from one IDataRow, holding its id, header and body text, and module item id.
 * Missing columns default to 0 for the id, empty text and -1 for the module item. Equality and
 * hashing use Id alone, so notes with the same id but different text compare equal.
 */
using System;
using System.Diagnostics;
using Dalneza.Mits2.Communication.Clients.Internal;

namespace Dalneza.Mits2.Communication.Clients {
  [DebuggerDisplay("{Id}")]
  public sealed class ReleaseNoteInfo: IEquatable<ReleaseNoteInfo> {
    public ReleaseNoteInfo(IDataRow row) {
      Id = row.SafeGetValue("ReleaseNoteID", 0);
      HeaderText = row.SafeGetValue("HeaderText", "");
      BodyText = row.SafeGetValue("BodyText", "");
      ModuleItemId = row.SafeGetValue("ModuleItemID", -1);
    }

    public int Id { get; private set; }
    public int ModuleItemId { get; private set; }
    public string HeaderText { get; private set; }
    public string BodyText { get; private set; }

    #region Equality members

    public static bool operator ==(ReleaseNoteInfo a, ReleaseNoteInfo b) {
      return Equals(a, b);
    }

    public static bool operator !=(ReleaseNoteInfo a, ReleaseNoteInfo b) {
      return !Equals(a, b);
    }

    public override bool Equals(object obj) {
      var otherBulletin = obj as ReleaseNoteInfo;
      return Equals(otherBulletin);
    }

    public bool Equals(ReleaseNoteInfo other) {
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
