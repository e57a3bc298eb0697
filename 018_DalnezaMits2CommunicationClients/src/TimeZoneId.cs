namespace Dalneza.Mits2.Communication.Clients
{
   // ReSharper disable once InconsistentNaming
   public enum TimeZoneId
   {
        /// <summary>
        /// The numbers are identifiers and are not consecutive after 20, so do not renumber them.
        /// </summary>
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
        Egypt = 33,
        Venezuela = 104,
        Atlantic = 130,
        America_La_Paz = 147,
        Asia_Kolkata = 256,
        Azores = 298,

        // Further names the ClientStation framework (012) uses; the aliases share the value of
        // the member they name, the others have values of their own.
        AtlanticTimeCanada = Atlantic,
        AustralianEasterTime = Sydney,
        AustralianWestTime = GMTPlus8,
        Berlin = CentralEuropean,
        BoliviaTime = America_La_Paz,
        BrasilliaTime = Brazil,
        CentralTimeUsaCanada = USCentral,
        ChinaTime = HongKong,
        EastAfricaTime = GMTPlus3,
        EastEuropeTime = EasternEuropean,
        EasterTime = USEastern,
        EgyptTime = Egypt,
        GreenwichTime = Utc,
        GuamPortMoresbyTime = GMTPlus10,
        IndiaTime = Asia_Kolkata,
        IndochinaTime = GMTPlus7,
        JapanTime = GMTPlus9,
        MalayaTime = Singapore,
        MidAtlanticTimeCanada = Azores,
        MoscowTime = RussiaZone2,
        NewZealandTime = NewZealand,
        PacificTime = USPacific,
        SouthernAfricaTime = SouthAfrican,
        UnitedArabEmiratiesTime = GMTPlus4,
        UnitedKingdom = British,
        UsHawaii = Hawaii,
        VenezuelaTime = Venezuela,
   }
}
