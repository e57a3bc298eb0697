/*
 * Four levels, from None to All, for which order prices get suggested.
 */
namespace Dalneza.FrontEnd.ClientStation
{
  public enum AutoSuggestOrderPrices
  {
    None = 0,
    NotPricesSetByUserAndNotPrimayOrder = 1,
    NotPricesSetByUser = 2,
    All = 3,
  }
}
