/*
 * Lists market data sources as integer codes, each except Unknown tagged with a ComAliasName. Most
 * codes are set explicitly, so renumbering would change the numbers that any stored or serialized
 * value holds.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace Dalneza.Mits2.Communication
{
    /// <summary>
    /// Codes run from -1 to 49. The integers 7, 10, 41 and 43 have no member, so casting one of
    /// them gives a value whose ToString is just the digits.
    /// </summary>
    [Serializable]
    public enum DataProvider
    {
        /// <summary>
        /// None is -1, so a zero-initialised field reads as BestWeb, not None.
        /// </summary>
        [ComAliasName("ClmNone")]
        None = -1,
        [ComAliasName("ClmBestWebData")]
        BestWeb = 0,
        [ComAliasName("ClmBestInternData")]
        BestIntern = 1,
        /// <summary>
        /// Infotec has no explicit value and follows BestIntern = 1, so it is 2. InfotecPremium
        /// then becomes 3, just before Reuters = 4.
        /// </summary>
        [ComAliasName("ClmInfotecData")]
        [SuppressMessage("Microsoft.Naming", "CA1704")]
        Infotec,
        [ComAliasName("ClmInfotecPremiumData")]
        [SuppressMessage("Microsoft.Naming", "CA1704")]
        InfotecPremium,
        [ComAliasName("ClmReutersData")]
        Reuters = 4,
        [ComAliasName("ClmEBSData")]
        EBS = 5,
        [ComAliasName("ClmBridgeData")]
        Bridge = 6,
        [ComAliasName("ClmManualData")]
        ManualData = 8,
        [ComAliasName("ClmCBData")]
        CB = 9,
        [ComAliasName("ClmTenForeFXData")]
        [SuppressMessage("Microsoft.Naming", "CA1726")]
        TenForeFX = 11,
        [ComAliasName("ClmDeutscheData")]
        Deutsche = 12,
        [ComAliasName("ClmGoldmanSachsData")]
        GoldmanSachs = 13,
        [ComAliasName("ClmUBSWData")]
        UBSW = 14,
        [ComAliasName("ClmSaxoBankData")]
        SaxoBank = 15,
        [ComAliasName("ClmReutersDelayedData")]
        ReutersDelayed = 16,
        [ComAliasName("ClmReutersDataActive")]
        ReutersActive = 17,
        [ComAliasName("ClmRefco")]
        [SuppressMessage("Microsoft.Naming", "CA1704")]
        Refco = 18,
        [ComAliasName("ClmDresdnerWasserSteinData")]
        DresdnerWasserstein = 19,
        [ComAliasName("ClmHotSpotData")]
        [SuppressMessage("Microsoft.Naming", "CA1702")]
        HotSpot = 20,
        [ComAliasName("ClmCMEData")]
        CME = 21,
        [ComAliasName("ClmRBCData")]
        RBC = 22,
        [ComAliasName("ClmBarclaysData")]
        Barclays = 23,
        [ComAliasName("ClmAutoFeedSource")]
        AutoFeedSource = 24,
        [ComAliasName("ClmCitigroupData")]
        Citigroup = 25,
        [ComAliasName("ClmRBSData")]
        RBS = 26,
        [ComAliasName("ClmJPMorganChaseData")]
        JPMorganChase = 27,
        [ComAliasName("ClmABNAmroData")]
        [SuppressMessage("Microsoft.Naming", "CA1704")]
        ABNAmro = 28,
        [ComAliasName("ClmCBAData")]
        CBA = 29,
        [ComAliasName("ClmHSBCData")]
        HSBC = 30,
        [ComAliasName("ClmFXallData")]
        [SuppressMessage("Microsoft.Naming", "CA1704")]
        FXall = 31,
        [ComAliasName("ClmTenForeData")]
        TenFore = 32,
        [ComAliasName("ClmLehmanData")]
        Lehman = 33,
        [ComAliasName("ClmMorganStanleyData")]
        MorganStanley = 34,
        [ComAliasName("ClmHSBCNonCLSData")]
        HSBCNonCLS = 35,
        [ComAliasName("ClmComStockData")]
        ComStock = 36,
        [ComAliasName("ClmSaxoBankSyntheticData")]
        SaxoBankSynthetic = 37,
        [ComAliasName("ClmMerrillLynchData")]
        MerrillLynch = 38,
        /// <summary>
        /// CitigroupFIX and EBSRaw take 39 and 40 by counting on from MerrillLynch = 38. A member
        /// inserted above either of them would shift both.
        /// </summary>
        [ComAliasName("ClmCitigroupFIXData")]
        CitigroupFIX,
        [ComAliasName("ClmEBSRawData")]
        EBSRaw,
        [ComAliasName("ClmBankOfAmericaData")]
        BankOfAmerica = 42,
        [ComAliasName("ClmTelekurs")]
        [SuppressMessage("Microsoft.Naming", "CA1704")]
        Telekurs = 44,
        [ComAliasName("ClmInvestec")]
        Investec = 45,
        /// <summary>
        /// Nomura has no explicit value, so it is 46, one past Investec.
        /// </summary>
        [ComAliasName("ClmNomuraData")]
        Nomura,
        [ComAliasName("ClmStandardCharterData")]
        StandardCharter = 47,
        /// <summary>
        /// UBSExtra1 is 48 and UBSExtra2 is 49, counting on from StandardCharter = 47.
        /// </summary>
        [ComAliasName("ClmUBSExtra1Data")]
        UBSExtra1,
        [ComAliasName("ClmUBSExtra2Data")]
        UBSExtra2,
        /// <summary>
        /// Unknown shares -1 with None and has no alias, so ToString on -1 may return either name.
        /// </summary>
        Unknown = None,
    }

}
