/*
 * Holds a fixed inclusive window over the board's expiry-date columns and strike-price rows.
 * OptionsBoardViewModel builds it with both ends clamped into the axes, or returns null instead
 * when the board or an axis is empty.
 */
namespace Dalneza.FrontEnd.ClientStation.Modules.Forex.OptionsBoard
{
  public class PriceSubscriptionBounds
  {
    private readonly int _firstExpiryDateIndex;

    private readonly int _lastExpiryDateIndex;

    private readonly int _firstStrikePriceIndex;

    private readonly int _lastStrikePriceIndex;

    public int FirstExpiryDateIndex
    {
      get { return _firstExpiryDateIndex; }
    }

    public int LastExpiryDateIndex
    {
      get { return _lastExpiryDateIndex; }
    }

    public int FirstStrikePriceIndex
    {
      get { return _firstStrikePriceIndex; }
    }

    public int LastStrikePriceIndex
    {
      get { return _lastStrikePriceIndex; }
    }

    /// <summary>
    /// Arguments interleave the axes (first expiry, first strike, last expiry, last strike), an
    /// order that differs from the field order.
    /// </summary>
    public PriceSubscriptionBounds(
      int firstExpiryDateIndex,
      int firstStrikePriceIndex,
      int lastExpiryDateIndex,
      int lastStrikePriceIndex)
    {
      _firstExpiryDateIndex = firstExpiryDateIndex;
      _lastExpiryDateIndex = lastExpiryDateIndex;

      _firstStrikePriceIndex = firstStrikePriceIndex;
      _lastStrikePriceIndex = lastStrikePriceIndex;
    }

    /// <summary>
    /// Bounds of expiries 0 to 3 and strikes 5 to 14 give "PriceSubscriptionBounds: Expiries 0-3,
    /// Strikes 5-14".
    /// </summary>
    public override string ToString()
    {
      return "PriceSubscriptionBounds: Expiries " + _firstExpiryDateIndex +
        "-" + _lastExpiryDateIndex +
        ", Strikes " + _firstStrikePriceIndex +
        "-" + _lastStrikePriceIndex;
    }
  }
}
