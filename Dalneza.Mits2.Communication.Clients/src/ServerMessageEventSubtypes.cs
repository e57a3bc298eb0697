/*
 * Two-letter string codes naming four server message event subtypes, kept as constants.
 */
namespace Dalneza.Mits2.Communication.Clients {
    public static class ServerMessageEventSubtypes {
        public const string TradeMaker = "TM";
        public const string PriceAlerter = "PA";
        public const string OpenOrders = "OO";
        public const string AllocationKeys = "AK";
    }
}
