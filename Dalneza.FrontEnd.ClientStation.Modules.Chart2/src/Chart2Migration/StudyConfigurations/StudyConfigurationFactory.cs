/*
 * Defines the contract for migrating one stored chart study into a study state, and the lookup
 * that picks the mapping for a stored short name. Callers first call CreateFactory with the short
 * name, then call ConfigureStudy on the result with the stored settings, the state to fill and the
 * parent series state. The subclasses fill in the configuration, source fields, display parts and,
 * for most studies, the fixed lines and offset. A name with no mapping yields null, so callers
 * must check the result before configuring.
 */
using DravaRia.Control.Persisting.StateContainers;

namespace Dalneza.FrontEnd.ClientStation.Modules.Chart2Migration.StudyConfigurations
{
    internal abstract class StudyConfigurationFactory
    {
        /// <summary>
        /// Implementations write into state; parentState is the series the study is drawn on, and
        /// the source-field helpers use it to convert stored field settings.
        /// </summary>
        public abstract void ConfigureStudy(Settings.ChartSettings settings, DisplayStudySeriesState state, DisplaySeriesState parentState);

        /// <summary>
        /// This creates a fresh factory instance on every call, so nothing is shared between
        /// migrated studies. Matching is exact and case-sensitive: "Pivot", "Volume" and "OpenInt"
        /// must be spelled with those capitals, and "pivot" finds nothing.
        /// </summary>
        public static StudyConfigurationFactory CreateFactory(string shortName)
        {
            // The variable stays null for a null short name or any name without a case below, and
            // that null is what gets returned.
            StudyConfigurationFactory factory = null;
            // Several stored names map to classes with different names, for example "AROON" to
            // ARConfiguration, "AROONOSC" to AROConfiguration, "Pivot" to PIVConfiguration,
            // "DSSBLAU" to DSS_BLConfiguration and "DSSBRESSERT" to DSS_BRConfiguration.
            switch (shortName)
            {
                case "AD":
                    factory = new ADConfiguration();
                    break;
                case "ADO":
                    factory = new ADOConfiguration();
                    break;
                case "ADX":
                    factory = new ADXConfiguration();
                    break;
                case "ALF":
                    factory = new ALFConfiguration();
                    break;
                case "AROON":
                    factory = new ARConfiguration();
                    break;
                case "AROONOSC":
                    factory = new AROConfiguration();
                    break;
                case "ATR":
                    factory = new ATRConfiguration();
                    break;
                case "BOLL":
                    factory = new BOLLConfiguration();
                    break;
                case "CCI":
                    factory = new CCIConfiguration();
                    break;
                case "CPI":
                    factory = new CPIConfiguration();
                    break;
                case "DC":
                    factory = new DCConfiguration();
                    break;
                case "DMI":
                    factory = new DMIConfiguration();
                    break;
                case "Pivot":
                    factory = new PIVConfiguration();
                    break;
                case "DSMA":
                    factory = new DSMAConfiguration();
                    break;
                case "DSSBLAU":
                    factory = new DSS_BLConfiguration();
                    break;
                case "DSSBRESSERT":
                    factory = new DSS_BRConfiguration();
                    break;
                case "ENV":
                    factory = new ENVConfiguration();
                    break;
                // The stored name "FSTOC" selects STOC_FConfiguration, which writes the short name
                // "STOC-F".
                case "FSTOC":
                    factory = new STOC_FConfiguration();
                    break;
                case "IKH":
                    factory = new IKHConfiguration();
                    break;
                case "KAMA":
                    factory = new KAMAConfiguration();
                    break;
                case "KCH":
                    factory = new KCHConfiguration();
                    break;
                case "KMAMA":
                    factory = new KMAMAConfiguration();
                    break;
                case "KRI":
                    factory = new KRIConfiguration();
                    break;
                case "KSTMA":
                    factory = new KSTMAConfiguration();
                    break;
                // The stored name "MA" selects SMAConfiguration, and "MAE" further down selects
                // EMAConfiguration.
                case "MA":
                    factory = new SMAConfiguration();
                    break;
                case "MACD":
                    factory = new MACDConfiguration();
                    break;
                case "MACDH":
                    factory = new MACDHConfiguration();
                    break;
                case "MAE":
                    factory = new EMAConfiguration();
                    break;
                case "MEMA":
                    factory = new MEMAConfiguration();
                    break;
                case "MFI":
                    factory = new MFIConfiguration();
                    break;
                case "MJR":
                    factory = new MJRConfiguration();
                    break;
                case "MKB":
                    factory = new MKBConfiguration();
                    break;
                case "MMA":
                    factory = new MMAConfiguration();
                    break;
                case "MOM":
                    factory = new MOMConfiguration();
                    break;
                case "OBV":
                    factory = new OBVConfiguration();
                    break;
                case "OSC":
                    factory = new OSCConfiguration();
                    break;
                case "PCH":
                    factory = new PCHConfiguration();
                    break;
                // The stored name "PKS" selects STOC_SConfiguration, which reads the STOCS
                // settings keys.
                case "PKS":
                    factory = new STOC_SConfiguration();
                    break;
                case "POSC":
                    factory = new POSCConfiguration();
                    break;
                case "PSAR":
                    factory = new PSARConfiguration();
                    break;
                case "RNG":
                    factory = new RNGConfiguration();
                    break;
                case "RAVI":
                    factory = new RAVIConfiguration();
                    break;
                case "RMI":
                    factory = new RMIConfiguration();
                    break;
                case "ROC":
                    factory = new ROCConfiguration();
                    break;
                case "ROS":
                    factory = new ROSConfiguration();
                    break;
                case "RSI":
                    factory = new RSIConfiguration();
                    break;
                case "RSL":
                    factory = new RSLConfiguration();
                    break;
                case "STB":
                    factory = new STBConfiguration();
                    break;
                case "STDEV":
                    factory = new STDEVConfiguration();
                    break;
                case "SUM":
                    factory = new SUMConfiguration();
                    break;
                case "TR":
                    factory = new TRConfiguration();
                    break;
                case "TRIX":
                    factory = new TRIXConfiguration();
                    break;
                case "UOS":
                    factory = new UOSConfiguration();
                    break;
                case "WMA":
                    factory = new WMAConfiguration();
                    break;
                case "WPR":
                    factory = new WPRConfiguration();
                    break;
                case "WTC":
                    factory = new WTCConfiguration();
                    break;
                // "Volume" and "OpenInt" are the only mixed-case stored names here besides
                // "Pivot".
                case "Volume":
                    factory = new VolumeConfiguration();
                    break;
                case "OpenInt":
                    factory = new OpenIntConfiguration();
                    break;
            }

            // A null return means the stored study has no migration mapping.
            return factory;
        }
    }
}
