/*
 * Holds one shared property-name string for the price manager.
 */
namespace Dalneza.FrontEnd.ClientStation.PriceManager
{
    public static class PriceManagerConstants
    {
        public const string ItemsInViewProperty = "ItemsInView";
    }
}
