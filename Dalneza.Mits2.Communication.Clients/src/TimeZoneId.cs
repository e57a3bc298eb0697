/*
 * Time zone identifiers with explicit numbers, followed by a second set of names that alias them
 * one for one. Because each alias shares its base value (Berlin and CentralEuropean are both 4),
 * parsing either name gives the same value. Converting back to a string can produce either name.
 */
namespace Dalneza.Mits2.Communication.Clients
{
   // ReSharper disable once InconsistentNaming
   public enum TimeZoneId
   {
        Utc = 0,
        British = 1,
        Singapore = 2,
        USEastern = 3,
        CentralEuropean = 4,
        USCentral = 5,
        USPacific = 6,
        HongKong = 7,
        Sydney = 8,
        NewZealand = 9,
        GMTPlus9 = 10,
        GMTPlus7 = 11,
        RussiaZone2 = 12,
        GMTPlus8 = 13,
        EasternEuropean = 14,
        Hawaii = 15,
        SouthAfrican = 16,
        GMTPlus10 = 17,
        GMTPlus3 = 18,
        GMTPlus4 = 19,
        Brazil = 20,
        /// <summary>
        /// From here the values jump to 33, 104, 130, 147, 256 and 298, so a numeric loop over 0 to
        /// 20 misses these zones.
        /// </summary>
        Egypt = 33,
        Venezuela = 104,
        Atlantic = 130,
        America_La_Paz = 147,
        Asia_Kolkata = 256,
        Azores = 298,

        // Names the client's time zone lists use for the zones above
        GreenwichTime = Utc,
        UnitedKingdom = British,
        MalayaTime = Singapore,
        EasterTime = USEastern,
        Berlin = CentralEuropean,
        CentralTimeUsaCanada = USCentral,
        PacificTime = USPacific,
        ChinaTime = HongKong,
        AustralianEasterTime = Sydney,
        NewZealandTime = NewZealand,
        JapanTime = GMTPlus9,
        IndochinaTime = GMTPlus7,
        MoscowTime = RussiaZone2,
        AustralianWestTime = GMTPlus8,
        EastEuropeTime = EasternEuropean,
        UsHawaii = Hawaii,
        SouthernAfricaTime = SouthAfrican,
        GuamPortMoresbyTime = GMTPlus10,
        EastAfricaTime = GMTPlus3,
        UnitedArabEmiratiesTime = GMTPlus4,
        BrasilliaTime = Brazil,
        EgyptTime = Egypt,
        VenezuelaTime = Venezuela,
        AtlanticTimeCanada = Atlantic,
        BoliviaTime = America_La_Paz,
        IndiaTime = Asia_Kolkata,
        MidAtlanticTimeCanada = Azores
   }
}
