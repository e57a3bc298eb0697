/*
 * Exposes a fixed set of position and net-order labels from the Strings class as public static
 * properties. They are expression-bodied, so each read fetches the current value.
 */
namespace Dalneza.FrontEnd.ClientStation.ObmeTor
{
  public class PublicStrings
  {
    public static string LongPosition3 => Strings.LongPosition3;

    public static string ShortPosition3 => Strings.ShortPosition3;

    public static string LongPosition2 => Strings.LongPosition2;

    public static string ShortPosition2 => Strings.ShortPosition2;

    public static string NetOrders2 => Strings.NetOrders2;

    public static string NetOrdersBuyToOpenSellToClose2 => Strings.NetOrdersBuyToOpenSellToClose2;

    public static string NetOrdersSellToOpenBuyToClose2 => Strings.NetOrdersSellToOpenBuyToClose2;
  }
}
