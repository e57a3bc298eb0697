using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Prices;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.PriceAlerter.SharedCommon;
using Dalneza.PriceAlerter.SharedCommon.LanguageParser.Condition;

namespace Dalneza.FrontEnd.ClientStation.Modules.Common
{
    /// <summary>
    /// Helpers shared by the price alerter modules and services: the mapping between the client's
    /// instrument types and the alert service's, and the formatting of alert values.
    /// </summary>
    public static class PriceAlerterUtils
    {
        /// <summary>
        /// Client instrument types and the alert service's types they map to, the combined types
        /// first.
        /// </summary>
        private static readonly KeyValuePair<InstrumentTypes, InstrumentType>[] s_instrumentTypes =
        {
            new KeyValuePair<InstrumentTypes, InstrumentType>(InstrumentTypes.IndexCfd, InstrumentType.CFDIndices),
            new KeyValuePair<InstrumentTypes, InstrumentType>(InstrumentTypes.ForexSpot, InstrumentType.Forex),
            new KeyValuePair<InstrumentTypes, InstrumentType>(InstrumentTypes.ContractFutures, InstrumentType.Futures),
            new KeyValuePair<InstrumentTypes, InstrumentType>(InstrumentTypes.FuturesOptions, InstrumentType.FuturesOptions),
            new KeyValuePair<InstrumentTypes, InstrumentType>(InstrumentTypes.Shares, InstrumentType.Stocks),
            new KeyValuePair<InstrumentTypes, InstrumentType>(InstrumentTypes.StockOptions, InstrumentType.StockOptions),
            new KeyValuePair<InstrumentTypes, InstrumentType>(InstrumentTypes.ContractsForDifference, InstrumentType.CFD),
            new KeyValuePair<InstrumentTypes, InstrumentType>(InstrumentTypes.Bonds, InstrumentType.Bonds),
            new KeyValuePair<InstrumentTypes, InstrumentType>(InstrumentTypes.ManagedFunds, InstrumentType.ManagedFund),
            new KeyValuePair<InstrumentTypes, InstrumentType>(InstrumentTypes.Indices, InstrumentType.Indices),
            new KeyValuePair<InstrumentTypes, InstrumentType>(InstrumentTypes.CfdOnFutures, InstrumentType.CFDFutures),
            new KeyValuePair<InstrumentTypes, InstrumentType>(InstrumentTypes.StockIndexOptions, InstrumentType.StockIndexOptions),
        };

        /// <summary>
        /// Version of the price alerter sent to the service with the user info.
        /// </summary>
        public static Version GetVersion()
        {
            return typeof(PriceAlerterUtils).Assembly.GetName().Version;
        }

        /// <summary>
        /// The instrument types the module item accepts; every type without a module item.
        /// </summary>
        public static InstrumentTypes GetAllowedInstrumentTypes(ModuleItem moduleItem)
        {
            return moduleItem == null ? InstrumentTypes.AllInstruments : moduleItem.CompatibleInstruments;
        }

        /// <summary>
        /// The alert service's type for a client instrument type; None when alerts do not cover it.
        /// </summary>
        public static InstrumentType GetInstrumentType(InstrumentTypes instrumentTypes)
        {
            foreach (var pair in s_instrumentTypes)
            {
                if ((instrumentTypes & pair.Key) == pair.Key)
                    return pair.Value;
            }
            return InstrumentType.None;
        }

        /// <summary>
        /// Indices have a traded value only.
        /// </summary>
        public static bool IsBidAskSupported(InstrumentType instrumentType)
        {
            return instrumentType != InstrumentType.None && instrumentType != InstrumentType.Indices;
        }

        /// <summary>
        /// Forex and CFDs are quoted, not traded on an exchange.
        /// </summary>
        public static bool IsTradedSupported(InstrumentType instrumentType)
        {
            switch (instrumentType)
            {
                case InstrumentType.None:
                case InstrumentType.Forex:
                case InstrumentType.CFD:
                case InstrumentType.CFDIndices:
                case InstrumentType.CFDFutures:
                    return false;
                default:
                    return true;
            }
        }

        public static bool IsPercentChangeSupported(InstrumentType instrumentType)
        {
            return instrumentType != InstrumentType.None;
        }

        /// <summary>
        /// The instrument an alert condition watches, looked up in the instrument cache.
        /// </summary>
        public static InstrumentData GetUsedInstrument(BaseCondition condition)
        {
            return GetInstrumentDataByUIC(condition.InstrumentUIC, condition.InstrumentType);
        }

        public static InstrumentData GetInstrumentDataByUIC(int uic, InstrumentType instrumentType)
        {
            var instrumentTypes = InstrumentTypes.NoInstrument;
            foreach (var pair in s_instrumentTypes)
            {
                if (pair.Value == instrumentType)
                {
                    instrumentTypes = pair.Key;
                    break;
                }
            }
            return ClientStation.Shell.Instruments.GetInstrument(uic, instrumentTypes);
        }

        /// <summary>
        /// Opens the order ticket for the instrument, on the account when one is given.
        /// </summary>
        public static void CallPlaceOrderDialog(InstrumentData instrument, string accountId, IShell shell)
        {
            var parameters = new ModuleParameters();
            parameters.Instruments.Add(instrument);
            if (!string.IsNullOrEmpty(accountId))
                parameters.Account = accountId;
            shell.LaunchModule(ModuleNames.GetAddPositionModuleName(instrument.Type, true), parameters, LaunchState.ReuseActive);
        }

        /// <summary>
        /// Lets Ctrl+A select the whole text in every text box of the controls, at any depth.
        /// </summary>
        public static void ApplyTextboxCtrlAFunction(Control.ControlCollection controls)
        {
            foreach (Control control in controls)
            {
                if (control is TextBoxBase)
                {
                    control.KeyDown += (sender, e) =>
                    {
                        if (e.Control && e.KeyCode == Keys.A)
                        {
                            ((TextBoxBase)sender).SelectAll();
                            e.SuppressKeyPress = true;
                        }
                    };
                }
                ApplyTextboxCtrlAFunction(control.Controls);
            }
        }

        /// <summary>
        /// Formatting of alert values.
        /// </summary>
        public static class Formatting
        {
            /// <summary>
            /// A value in percent, e.g. 2.5 gives "2.50%".
            /// </summary>
            public static string FormatPercentValue(double value)
            {
                return Dalneza.FrontEnd.ClientStation.Formatting.FormatPercent(value / 100, true);
            }

            public static string FormatInstrumentPrice(double value, InstrumentData instrument, CultureInfo culture)
            {
                return Dalneza.FrontEnd.ClientStation.Formatting.FormatPrice(value, instrument.Decimals, instrument.DisplayDecimals,
                    PriceAid.GetFormatFlagsFromInstrumentData(instrument), null, culture);
            }

            /// <summary>
            /// Alert ids as the service takes them, e.g. "3,5,8".
            /// </summary>
            public static string FormatIntArrrayToString(IEnumerable<int> values)
            {
                return string.Join(",", values);
            }
        }
    }
}
