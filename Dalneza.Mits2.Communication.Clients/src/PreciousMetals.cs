/*
 * Three-letter string codes for gold, silver, platinum and palladium, held as constants.
 */
namespace Dalneza.Mits2.Communication.Clients {
    public static class PreciousMetals {
        public const string Gold = "XAU"; 
        public const string Silver = "XAG";
        public const string Platinum = "XPT";
        public const string Palladium = "XPD";
    }
}
