/*
 * Resolves default trade amounts, increments and price distance settings for an instrument or an
 * instrument type, and saves or deletes user overrides in the instrument defaults store. Stored
 * values are layered over built-in constants. Amount lookups fall back from instrument-specific
 * data through base currency, exchange and type to per-type constants, then adjust the increments.
 * GetAmountData merges stored and default setups per input format and applies the shell's trading
 * safety settings. Price distance lookups copy stored data and take the prefill flags from
 * type-level settings. Successful saves and deletes raise a shell notification.
 */
using System;

using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.FrontEnd.ClientStation.SettingsStore;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>Contains the amount defaults logic.</summary>
    public class InstrumentDefaultsHandler : IInstrumentDefaultsHandler, IDisposable
    {
        /// <summary>
        /// Serves both as the fallback amount and as the value forced in when prefilled amounts are
        /// suppressed.
        /// </summary>
        private const double DefaultAmount = 0;
        /// <summary>
        /// Lower bound for every increment adjusted by SetupIncrement, and the starting increment
        /// for empty data.
        /// </summary>
        private const double DefaultAmountIncrement = 1;
        private const double DefaultFuturesAmount = 1;
        private const double DefaultForexAmount = 100000;
        private const double DefaultForexAmountIncrement = 10000;
        private const double DefaultXauAmount = 200;
        private const double DefaultXagAmount = 10000;
        private const double DefaultXauAmountIncrement = 50;
        private const double DefaultXagAmountIncrement = 10000;
        private const double DefaultBinaryOptionAmount = 1000;
        private const double DefaultBinaryOptionAmountIncrement = 100;
        private const double DefaultOptionAmount = 50000;
        private const double DefaultOptionAmountIncrement = 10000;

        /// <summary>
        /// Compared against the instrument's trade currency so that forex gold and silver get their
        /// own amount and increment.
        /// </summary>
        private const string CurrencyXau = @"XAU";
        private const string CurrencyXag = @"XAG";

        /// <summary>
        /// Backs every lookup, save and delete. The constructor only logs a warning when the
        /// service provider cannot supply it.
        /// </summary>
        private readonly IInstrumentDefaultsDataStoreService _amountService;

        /// <summary>
        /// Supplies the settings read by GetAmountData and receives the notifications sent after
        /// saves and deletes.
        /// </summary>
        private readonly IShell _shell;

        ///<summary>Creates a new instance of the <see cref="InstrumentDefaultsHandler"/>.</summary>
        public InstrumentDefaultsHandler(IShell shell, IServiceProviderExt serviceProvider)
        {
            _shell = shell;
            _amountService = serviceProvider.GetService<IInstrumentDefaultsDataStoreService>();
            if (_amountService == null)
            {
                ClientStation.Log.Warn(@"AmountDataHandler.ctor: Unexpected: Could not get IAmountDataStoreService service.");
            }
        }

        /// <inheritdoc cref="IDisposable"/>
        public void Dispose()
        {
        }

        /// <inheritdoc/>
        public double GetDefaultAmount(InstrumentTypes instrumentType)
        {
            // Returns the type-level default in base units. The instrument overload below instead
            // goes through GetAmountData, which takes stored user data and the suppression setting
            // into account.
            AmountData amountData = GetDefaultAmountData(instrumentType);
            double result = amountData.GetDefaultAmount(AmountInputFormat.BaseUnits);
            return result;
        }

        /// <inheritdoc/>
        public double GetDefaultAmount(InstrumentData instrument)
        {
            AmountData amountData = GetAmountData(instrument);
            double result = amountData.GetDefaultAmount(AmountInputFormat.BaseUnits);
            return result;
        }

        /// <inheritdoc/>
        public AmountData GetDefaultAmountData(InstrumentTypes instrumentType)
        {
            // Stored type defaults are used when present, and otherwise the built-in constants
            // from GetEmptyAmountData.
            AmountData amountData = _amountService.GetDefaultAmountData(instrumentType);
            if (amountData == null)
            {
                amountData = GetEmptyAmountData(instrumentType);
            }

            // Raises any increment below 1 to 1 for each of the three input formats. Formats that
            // have no setup info are left absent.
            SetupIncrement(AmountInputFormat.BaseUnits, amountData);
            SetupIncrement(AmountInputFormat.LotsAndMoney, amountData);
            SetupIncrement(AmountInputFormat.CurrencyPerTick, amountData);

            AmountData result = amountData ?? GetEmptyAmountData();
            return result;
        }
        
        /// <inheritdoc/>
        public AmountData GetDefaultAmountData(InstrumentData instrument)
        {
            // Lookup order is instrument-specific data, then data keyed by base currency. Only
            // when both are missing does the block below fall back further and adjust the amount
            // and increment.
            AmountData amountData = _amountService.GetDefaultAmountData(instrument);
            if (amountData == null)
            {
                amountData = _amountService.GetDefaultAmountDataByBaseCurrency(instrument);
            }

            if (amountData == null)
            {
                amountData = _amountService.GetDefaultAmountDataByExchange(instrument);
                if (amountData == null)
                {
                    amountData = _amountService.GetDefaultAmountData(instrument.Type);
                }

                if (amountData == null)
                {
                    amountData = GetEmptyAmountData(instrument.Type);
                }

                // Starts from the stored base-unit values, so the check below can detect whether
                // an override changed anything.
                double amount = amountData.GetDefaultAmount(AmountInputFormat.BaseUnits);
                double increment = amountData.GetIncrement(AmountInputFormat.BaseUnits);

                // Forex XAU or Forex XAG overrides the Forex amount defaults...
                if ((instrument.Type & InstrumentTypes.Forex) != 0)
                {
                    // XAU replaces the chosen defaults with 200 and 50, and XAG with 10000 and
                    // 10000. Other forex currencies keep the values already chosen.
                    string currency = instrument.GetTradeCurrency();
                    if (currency == CurrencyXau)
                    {
                        amount = DefaultXauAmount;
                        increment = DefaultXauAmountIncrement;
                    }
                    else if (currency == CurrencyXag)
                    {
                        amount = DefaultXagAmount;
                        increment = DefaultXagAmountIncrement;
                    }
                }

                double defaultIncrement = amountData.GetIncrement(AmountInputFormat.BaseUnits);
                // The increment is the largest of the one chosen above (stored default or XAU/XAG
                // override), the lot size and 1. For example, lot 500 with default 1 gives 500.
                increment = Math.Max(increment, Math.Max(instrument.LotSize, 1));
                // The setup info is written only when the amount or the increment differs from
                // what the data already holds, and it is changed in place on that AmountData.
                if (amount != amountData.GetDefaultAmount(AmountInputFormat.BaseUnits) ||
                    increment != defaultIncrement)
                {
                    AmountSetupInfo info = amountData.GetAmountSetupInfo(AmountInputFormat.BaseUnits);
                    if (info != null)
                    {
                        info.DefaultAmount = amount;
                        info.Increment = increment;
                    }
                }
            }
            
            AmountData result = amountData ?? GetEmptyAmountData();
            return result;
        }

        /// <inheritdoc/>
        public AmountData GetAmountData(InstrumentData instrument)
        {
            // A missing, invalid or untradable instrument gets AmountData.Empty, with no store
            // lookup and no safety setting applied.
            if (instrument == null || !instrument.IsValid || !instrument.IsTradable)
            {
                return AmountData.Empty;
            }

            // Stored per-instrument data takes precedence. Defaults are still computed in that
            // case to fill the formats the stored data lacks.
            AmountData result = _amountService.GetAmountData(instrument);
            if (result == null)
            {
                result = GetDefaultAmountData(instrument);
            }
            else
            {
                AmountData defaultAmountData = GetDefaultAmountData(instrument);
                if (defaultAmountData != null)
                {
                    // Only LotsAndMoney and CurrencyPerTick are filled from the defaults;
                    // BaseUnits comes solely from the stored data. The default's setup info object
                    // is added as it is.
                    if (result.GetAmountSetupInfo(AmountInputFormat.LotsAndMoney) == null)
                    {
                        AmountSetupInfo info = defaultAmountData.GetAmountSetupInfo(AmountInputFormat.LotsAndMoney);
                        if (info != null)
                        {
                            result.AddAmountSetupInfo(AmountInputFormat.LotsAndMoney, info);
                        }
                    }

                    if (result.GetAmountSetupInfo(AmountInputFormat.CurrencyPerTick) == null)
                    {
                        AmountSetupInfo info =
                            defaultAmountData.GetAmountSetupInfo(AmountInputFormat.CurrencyPerTick);
                        if (info != null)
                        {
                            result.AddAmountSetupInfo(AmountInputFormat.CurrencyPerTick, info);
                        }
                    }
                }
            }

            // When the SuppressPrefilledAmount safety flag is set, the default amount is replaced
            // with 0 after merging.
            if ((_shell.Settings.TradingSafetySettings & TradingSafetyFlags.SuppressPrefilledAmount) != 0)
            {
                result.SetDefaultAmount(DefaultAmount);
            }

            return result ?? AmountData.Empty;
        }

        /// <inheritdoc/>
        public void SaveAmountData(InstrumentData instrument, AmountData data)
        {
            try
            {
                // The notification is sent only after the store update succeeds.
                // ClientStationException and UnauthorizedAccessException are shown to the user,
                // and other exceptions propagate.
                _amountService.UpdateAmountData(instrument, data);
                _shell.Notify(this, new NotifyEventArgs(ClientStationEvent.AmountAccessUpdated, instrument));
            }
            catch (ClientStationException e)
            {
                UserMessage.Error(ClientStation.Strings.AmountErrorUpdating, e);
            }
            catch (UnauthorizedAccessException e)
            {
                UserMessage.Error(ClientStation.Strings.AmountErrorUpdating, e);
            }
        }

        /// <inheritdoc/>
        public void DeleteAmountData(InstrumentData instrument)
        {
            try
            {
                // A ClientStationException from the store is ignored, and the notification is sent
                // in either case.
                _amountService.DeleteAmountData(instrument);
            }
            catch (ClientStationException)
            {
            }

            _shell.Notify(this, new NotifyEventArgs(ClientStationEvent.AmountAccessUpdated, instrument));
        }
        
        /// <inheritdoc/>
        public void DeleteAllAmountData()
        {
            try
            {
                // The notification, with a null instrument, is sent in finally, so it fires even
                // when the reset throws; the exception still propagates.
                _amountService.ResetAllClientAmounts();
            }
            finally
            {
                _shell.Notify(this, new NotifyEventArgs(ClientStationEvent.AmountAccessUpdated, null));
            }
        }

        /// <inheritdoc/>
        public System.Collections.Generic.IList<AmountInputFormat> GetAmountInputFormats(InstrumentData instrument)
        {
            // BaseUnits is always offered first. Only an instrument whose type equals Bond
            // exactly, rather than merely containing the Bond flag, also gets CurrencyPerTick and
            // LotsAndMoney.
            var result = new System.Collections.Generic.List<AmountInputFormat>() { AmountInputFormat.BaseUnits };
            if (instrument != null && instrument.Type == InstrumentTypes.Bond)
            {
                result.Add(AmountInputFormat.CurrencyPerTick);
                result.Add(AmountInputFormat.LotsAndMoney);
            }

            return result;
        }

        private void SetupIncrement(AmountInputFormat format, AmountData data)
        {
            // Formats without setup info are skipped, and the info is written only when the
            // increment actually changes. Example: an increment of 0.5 becomes 1, while 10 is left
            // untouched.
            AmountSetupInfo info = data.GetAmountSetupInfo(format);
            if (info != null)
            {
                double increment = data.GetIncrement(format);
                double result = Math.Max(increment, DefaultAmountIncrement);
                if (result != increment)
                {
                    info.Increment = result;
                }
            }
        }

        private static AmountData GetEmptyAmountData()
        {
            AmountData result = GetEmptyAmountData(InstrumentTypes.Unknown);
            return result;
        }

        private static AmountData GetEmptyAmountData(InstrumentTypes instrumentType)
        {
            // Ten predefined amounts, all zero, with addMaxValue false, whatever the type.
            double[] predefinedAmounts = new double[10];
            double amount = DefaultAmount;
            double increment = DefaultAmountIncrement;
            bool addMaxValue = false;
            AmountInputFormat lastAmountInputFormat = AmountInputFormat.BaseUnits;
            // Branches are tested in order, so a type carrying several flags takes the first
            // match: forex, then option-like types, then CFD, then bond.
            if ((instrumentType & InstrumentTypes.Forex) != 0)
            {
                amount = DefaultForexAmount;
                increment = DefaultForexAmountIncrement;
            }
            else if ((instrumentType & (InstrumentTypes.Option | InstrumentTypes.Warrant |
                                       InstrumentTypes.BinaryBetOption | InstrumentTypes.BinaryBoOption |
                                       InstrumentTypes.BinarySinglepayOption |
                                       InstrumentTypes.BinaryFlexibleOption)) != 0)
            {
                // Exact equality is used here, so BinaryBetOption and any combined flag value take
                // the general option defaults of 50000 and 10000 rather than the binary ones.
                if (instrumentType == InstrumentTypes.BinaryBoOption ||
                    instrumentType == InstrumentTypes.BinarySinglepayOption ||
                    instrumentType == InstrumentTypes.BinaryFlexibleOption)
                {
                    amount = DefaultBinaryOptionAmount;
                    increment = DefaultBinaryOptionAmountIncrement;
                }
                else
                {
                    amount = DefaultOptionAmount;
                    increment = DefaultOptionAmountIncrement;
                }
            }
            else if ((instrumentType & InstrumentTypes.Cfd) != 0)
            {
                // CFDs change only the amount, to 1; the increment stays at the default of 1.
                amount = DefaultFuturesAmount;
            }
            else if ((instrumentType & InstrumentTypes.Bond) == instrumentType)
            {
                // Reached when the type has no flags outside Bond. Such data gets CurrencyPerTick
                // as its last amount input format.
                lastAmountInputFormat = AmountInputFormat.CurrencyPerTick;
            }

            AmountData result = new AmountData(
                predefinedAmounts, amount, increment, addMaxValue, lastAmountInputFormat);

            return result;
        }

        public PriceDistanceData GetDefaultPriceDistanceData(InstrumentTypes instrumentType)
        {
            // Falls back to PriceDistanceData.Default when the store has nothing for the type.
            PriceDistanceData result = _amountService.GetDefaultPriceDistanceData(instrumentType) ??
                                       PriceDistanceData.Default;
            return result;
        }

        public PriceDistanceData GetDefaultPriceDistanceData(InstrumentData instrument)
        {
            // Stored instrument data is copied rather than returned as it is. The copy takes its
            // prefill related orders flags from the type-level settings of GetPriceDistanceData,
            // which prefers stored type data over defaults.
            PriceDistanceData priceDistanceData = _amountService.GetDefaultPriceDistanceData(instrument);
            if (priceDistanceData == null)
            {
                priceDistanceData = GetPriceDistanceData(instrument.Type);
            }
            else
            {
                PriceDistanceData defaultPriceDistanceData = GetPriceDistanceData(instrument.Type);
                if (defaultPriceDistanceData == null)
                {
                    defaultPriceDistanceData = PriceDistanceData.Default;
                }

                priceDistanceData = new PriceDistanceData(priceDistanceData)
                {
                    PrefillRelatedOrdersForOrders = defaultPriceDistanceData.PrefillRelatedOrdersForOrders,
                    PrefillRelatedOrdersForTrades = defaultPriceDistanceData.PrefillRelatedOrdersForTrades
                };

                // Made read-only only after the object initializer has written the two flags.
                priceDistanceData.MakeReadOnly();
            }

            if (priceDistanceData == null)
            {
                priceDistanceData = PriceDistanceData.Default;
            }

            return priceDistanceData;
        }


        public PriceDistanceData GetPriceDistanceData(InstrumentTypes instrumentType)
        {
            // Tries stored user data for the type first, then GetDefaultPriceDistanceData, which
            // in turn ends at PriceDistanceData.Default.
            PriceDistanceData ret = _amountService.GetPriceDistanceData(instrumentType) ??
                         GetDefaultPriceDistanceData(instrumentType);
            return ret;
        }

        public PriceDistanceData GetPriceDistanceData(InstrumentData instrument)
        {
            // A null instrument gets the global default without a store lookup.
            if (instrument == null)
            {
                return PriceDistanceData.Default;
            }

            // Same merge as GetDefaultPriceDistanceData(InstrumentData), but starting from the
            // instrument's own stored price distance data.
            PriceDistanceData priceDistanceData = _amountService.GetPriceDistanceData(instrument);
            if (priceDistanceData == null)
            {
                priceDistanceData = GetPriceDistanceData(instrument.Type);
            }
            else
            {
                PriceDistanceData defaultPriceDistanceData = GetPriceDistanceData(instrument.Type);
                if (defaultPriceDistanceData == null)
                {
                    defaultPriceDistanceData = PriceDistanceData.Default;
                }

                priceDistanceData = new PriceDistanceData(priceDistanceData)
                {
                    PrefillRelatedOrdersForOrders = defaultPriceDistanceData.PrefillRelatedOrdersForOrders,
                    PrefillRelatedOrdersForTrades = defaultPriceDistanceData.PrefillRelatedOrdersForTrades
                };

                priceDistanceData.MakeReadOnly();
            }

            if (priceDistanceData == null)
            {
                priceDistanceData = PriceDistanceData.Default;
            }
            
            return priceDistanceData;
        }

        public void SavePriceDistanceData(InstrumentTypes instrumentType, PriceDistanceData data)
        {
            try
            {
                _amountService.UpdatePriceDistanceData(instrumentType, data);
                // Notifies with the instrument type as payload, whereas the instrument overload
                // below passes the instrument.
                _shell.Notify(this, new NotifyEventArgs(ClientStationEvent.PriceDistanceAccessUpdated, instrumentType));
            }
            catch (ClientStationException e)
            {
                UserMessage.Error(ClientStation.Strings.AmountErrorUpdating, e);
            }
            catch (UnauthorizedAccessException e)
            {
                UserMessage.Error(ClientStation.Strings.AmountErrorUpdating, e);
            }
        }

        public void SavePriceDistanceData(InstrumentData instrument, PriceDistanceData data)
        {
            try
            {
                _amountService.UpdatePriceDistanceData(instrument, data);
                _shell.Notify(this, new NotifyEventArgs(ClientStationEvent.PriceDistanceAccessUpdated, instrument));
            }
            catch (ClientStationException e)
            {
                UserMessage.Error(ClientStation.Strings.AmountErrorUpdating, e);
            }
            catch (UnauthorizedAccessException e)
            {
                UserMessage.Error(ClientStation.Strings.AmountErrorUpdating, e);
            }
        }

        public void DeletePriceDistanceData(InstrumentTypes instrumentType)
        {
            try
            {
                // A ClientStationException is swallowed, so the notification below is still sent.
                _amountService.DeletePriceDistanceData(instrumentType);
            }
            catch (ClientStationException)
            {
            }

            _shell.Notify(this, new NotifyEventArgs(ClientStationEvent.PriceDistanceAccessUpdated, instrumentType));
        }

        public void DeletePriceDistanceData(InstrumentData instrument)
        {
            try
            {
                _amountService.DeletePriceDistanceData(instrument);
            }
            catch (ClientStationException)
            {
            }

            _shell.Notify(this, new NotifyEventArgs(ClientStationEvent.PriceDistanceAccessUpdated, instrument));
        }
    }
}
