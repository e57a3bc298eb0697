using System;
using Dalneza.Mits2.Communication.Clients.Internal;

namespace Dalneza.Mits2.Communication.Clients
{
  /// <summary>
  /// A class encapsulating three values that are use to scale final prices for a given instrument. Usually assigned to a
  /// specific locate.
  /// </summary>
  public sealed class PriceFactors : IEquatable<PriceFactors>
  {
	  private readonly double _valueInPercentage;
	  private readonly double _valueInTicks;
	  private readonly PriceValueFormat _preferredValueFormat;

    /// <summary>
    /// Constructor to be used when one wants to create a PriceFactors instance that is invalid. Invalid price factors
    /// should lead to prices for instruments displayed in native market formats.
    /// </summary>
    public PriceFactors()
    {
      // NaN in both values together with None marks invalid factors.
      _valueInPercentage = Double.NaN;
      _valueInTicks = Double.NaN;
      _preferredValueFormat = PriceValueFormat.None;
    }

	  /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="valueInPercentage">Value used in percentage format.</param>
    /// <param name="valueInTicks">Value used in ticks format.</param>
    /// <param name="preferredValueFormat">Preferred value format.</param>
	  public PriceFactors(
      double valueInPercentage,
      double valueInTicks,
      PriceValueFormat preferredValueFormat)
    {
      _valueInPercentage = valueInPercentage;
      _valueInTicks = valueInTicks;
      _preferredValueFormat = preferredValueFormat;
    }

      /// <summary>
      /// Returns a value to use in scaled price format.
      /// </summary>
      public double ValueInPercentage
    {
      get { return _valueInPercentage; }
    }

    /// <summary>
    /// Returns a value to use in scaled price format.
    /// </summary>
    public double ValueInTicks
    {
      get { return _valueInTicks; }
    }

    /// <summary>
    /// Returns preferred price format.
    /// </summary>
    public PriceValueFormat PreferredValueFormat
    {
      get { return _preferredValueFormat; }
    }

    #region Implementation of IEquatable<PriceFactors>

    public bool Equals(PriceFactors other)
    {
      if (ReferenceEquals(other, null))
      {
        return false;
      }
      // A null argument is never equal.
      return EqualsHelper(this, other);
    }

    #endregion

    #region Object's method overrides
    public override bool Equals(object obj)
    {
      if (!(obj is PriceFactors))
      {
        return false;
      }
      // The type test above guarantees a non-null cast here.
      return EqualsHelper(this, obj as PriceFactors);
    }

    public override int GetHashCode()
    {
      // Combines all three fields that EqualsHelper compares.
      int ret = _preferredValueFormat.GetHashCode();
      ret ^= _valueInPercentage.GetHashCode();
      ret ^= _valueInTicks.GetHashCode();
      return ret;
    }

    public static bool operator ==(PriceFactors a, PriceFactors b)
    {
      // Two nulls are equal; a single null is unequal.
      return object.Equals(a, b);
    }

    public static bool operator !=(PriceFactors a, PriceFactors b)
    {
      return !object.Equals(a, b);
    }

    /// <summary>
    /// The same instance is equal at once. Otherwise the format is checked first, then both doubles
    /// through MathHelper.DoublesDiffer.
    /// </summary>
    private static bool EqualsHelper(PriceFactors dataA, PriceFactors dataB)
    {
      if (object.ReferenceEquals(dataA, dataB))
      {
        return true;
      }

      if (dataA._preferredValueFormat != dataB._preferredValueFormat)
      {
        return false;
      }

      if (MathHelper.DoublesDiffer(dataA._valueInPercentage, dataB._valueInPercentage))
      {
        return false;
      }

      if (MathHelper.DoublesDiffer(dataA._valueInTicks, dataB._valueInTicks))
      {
        return false;
      }

      return true;
    }
    #endregion
  }
}
