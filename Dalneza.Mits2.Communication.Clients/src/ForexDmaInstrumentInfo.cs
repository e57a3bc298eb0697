/*
 * Pairs an instrument UIC with a forex client class read from a row, with both defaulting to -1
 * when absent. Equality needs both values to match. The hash XORs them, and CompareTo orders by
 * Uic, then by class.
 */
using System;
using Dalneza.Mits2.Communication.Clients.Internal;

namespace Dalneza.Mits2.Communication.Clients {
  public sealed class ForexDmaInstrumentInfo : IEquatable<ForexDmaInstrumentInfo>, IComparable<ForexDmaInstrumentInfo> {
    public ForexDmaInstrumentInfo(IDataRow row) {
      ClientClassForex = row.SafeGetValue("ClassID", -1);
      Uic = row.SafeGetValue("UIC", -1);
    }

    public int Uic { get; private set; }
    public int ClientClassForex { get; private set; }

    #region Equality members

    public static bool operator ==(ForexDmaInstrumentInfo a, ForexDmaInstrumentInfo b) {
      return Equals(a, b);
    }

    public static bool operator !=(ForexDmaInstrumentInfo a, ForexDmaInstrumentInfo b) {
      return !Equals(a, b);
    }

    public override bool Equals(object obj) {
      var forexDmaInstrumentInfo = obj as ForexDmaInstrumentInfo;
      return Equals(forexDmaInstrumentInfo);
    }

    public bool Equals(ForexDmaInstrumentInfo other) {
      if (other == null)
        return false;
      if (ReferenceEquals(other, this))
        return true;
      return Uic == other.Uic && ClientClassForex == other.ClientClassForex;
    }

    public override int GetHashCode() {
      // XOR makes swapped pairs collide: Uic 3 with class 5 and Uic 5 with class 3 share a hash
      // but are not equal.
      return Uic.GetHashCode() ^ ClientClassForex.GetHashCode();
    }

    /// <summary>
    /// A null other returns 1, so null sorts first. Example: (10, 2) against (10, 7) gives a Uic
    /// difference of 0, then 2-7 = -5.
    /// </summary>
    public int CompareTo(ForexDmaInstrumentInfo other) {
      if (other == null)
        return 1;
      var difference = Uic - other.Uic;
      return difference != 0 ? difference : ClientClassForex - other.ClientClassForex;
    }

    #endregion
  }
}
