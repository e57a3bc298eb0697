/*
 * Connects the trade ticket to option instruments: it accepts Option, FuturesOption and
 * ContractOption types and offers only the Order trade interface. An incoming instrument is first
 * converted to a supported type, then to a tradable one if needed. DoSetInstrument always stores
 * an option root on the Order trade interface, plus the specific option when one is given. The
 * description, DisplayInstrument and KeepCurrentInstrument all read that stored root back, so the
 * ticket shows and compares the root rather than the specific series.
 */
using System.Collections.ObjectModel;
using Dalneza.FrontEnd.ClientStation.Modules.Model;
using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
using Dalneza.FrontEnd.ClientStation.Modules.TradeAdapters.Interfaces;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using System.Security;
using System.Security.Permissions;

namespace Dalneza.FrontEnd.ClientStation.Modules.TradeAdapters
{
    public class ContractOptionsTradeAdapter : TradeAdapterBase<ContractOptionsTradeLogic, ContractOptionsTradeInterface>, IInstrumentTradeAdapter
    {
        #region IInstrumentTradeAdapter implementation
        /// <summary>
        /// Order is also the only entry GetSupportedTradeInterfaceTypes returns, so the default is
        /// always among the supported types.
        /// </summary>
        public TradeInterfaceType DefaultTradeInterfaceType
        {
            get
            {
                return TradeInterfaceType.Order;
            }
        }

        /// <summary>
        /// The three flags are OR-ed into one mask, and the conversion methods below test an
        /// instrument's Type against it. An instrument counts as acceptable if it shares at least
        /// one bit with the mask.
        /// </summary>
        public Dalneza.Mits2.Communication.InstrumentTypes BasicInstrumentTypesSupported
        {
            get { return InstrumentTypes.Option | InstrumentTypes.FuturesOption | InstrumentTypes.ContractOption; }
        }

        /// <summary>
        /// The instrument argument is not read, so every instrument gets a ticket with Order only
        /// and no algorithmic interface.
        /// </summary>
        protected override Collection<TradeInterfaceType> GetSupportedTradeInterfaceTypes(InstrumentData id)
        {
            return new Collection<TradeInterfaceType>()
            {
                TradeInterfaceType.Order
            };
        }

        public override string InstrumentDescription
        {
            get
            {
                return GetOptionRootDescription();
            }
        }

        /// <summary>
        /// Describes the option root, not the specific option. When there is no order trade
        /// interface, NoInstrument is passed, so the helper still gets an instrument value.
        /// </summary>
        private string GetOptionRootDescription()
        {
            var tradeInterface = GetOrderTradeInterface();
            return UIHelper.GetInstrumentDescriptionDisplayTextWithType(tradeInterface == null ? InstrumentData.NoInstrument : tradeInterface.OptionRootInstrument);
        }

        /// <summary>
        /// Returns true only when a root is stored, the new instrument equals either the current
        /// instrument or that root, and the contract parameters are equal. Example: the current
        /// instrument is a specific option, the user picks its root, and the parameters are
        /// unchanged, so the result is true. With no stored root the result is always false.
        /// </summary>
        protected override bool KeepCurrentInstrument(Dalneza.Mits2.Communication.Clients.InstrumentData newInstrument, ContractParameters newContractParameters)
        {
            var tradeInterface = GetOrderTradeInterface();
            if (tradeInterface != null && tradeInterface.OptionRootInstrument != null)
            {
                if (newInstrument == Instrument || newInstrument == tradeInterface.OptionRootInstrument)
                {
                    return (newContractParameters == ContractParameters);
                }
            }

            return false;
        }

        protected override Dalneza.Mits2.Communication.Clients.InstrumentData ChangeInstrumentToAcceptableType(Dalneza.Mits2.Communication.Clients.InstrumentData instrument)
        {
            // If the AND with the mask gives Undefined, none of the three option bits are set, for
            // example on a plain equity type. The instrument lookup is then asked for a related
            // instrument restricted to the supported types, and its result is returned unchanged.
            if ((instrument.Type & BasicInstrumentTypesSupported) == InstrumentTypes.Undefined)
            {
                instrument = Shell.Instruments.GetInstrument(instrument, BasicInstrumentTypesSupported, InstrumentOptions.None);
            }
            return instrument;
        }

        protected override Dalneza.Mits2.Communication.Clients.InstrumentData ChangeInstrumentToTradableType(Dalneza.Mits2.Communication.Clients.InstrumentData instrument)
        {
            // A non-tradable instrument is looked up again by symbol, limited to the supported
            // types and to tradable instruments only.
            if (!instrument.IsTradable)
            {
                instrument = Shell.Instruments.GetInstrument(instrument.Symbol, BasicInstrumentTypesSupported, InstrumentOptions.TradableOnly);
            }
            return instrument;
        }

        protected override void DoSetInstrument(Dalneza.Mits2.Communication.Clients.InstrumentData instrument, ContractParameters contractParameters = null)
        {
            // A null instrument or a missing Order interface leaves the stored root and option
            // untouched.
            if (instrument == null)
            {
                return;
            }

            var tradeInterface = GetTradeInterface(TradeInterfaceType.Order);
            if (tradeInterface == null)
            {
                return;
            }

            if (instrument.IsOptionRoot)
            {
                ((ContractOptionsTradeInterface)tradeInterface).SetOptionRootInstrument(instrument);
            }
            else
            {
                // The root is rebuilt from the option's OptionRootId and its own Type. It is set
                // before the specific option, so after this branch the interface holds both.
                var rootInstrument = Shell.Instruments.GetInstrument(InstrumentPersistData.CreateFromOptionRootId(
                    instrument.OptionRootId, instrument.Type));
                ((ContractOptionsTradeInterface)tradeInterface).SetOptionRootInstrument(rootInstrument);
                ((ContractOptionsTradeInterface)tradeInterface).SetSpecificOptionInstrument(instrument);
            }
        }

        /// <summary>
        /// Yields the stored option root, or null when there is no Order interface or no root. A
        /// specific option set through DoSetInstrument is not returned here.
        /// </summary>
        public override InstrumentData DisplayInstrument
        {
            get
            {
                InstrumentData instrument = null;
                var tradeInterface = GetTradeInterface(TradeInterfaceType.Order);
                if (tradeInterface != null)
                {
                    var instr = ((ContractOptionsTradeInterface) tradeInterface).OptionRootInstrument;
                    if (instr != null)
                    {
                        instrument = instr;
                    }
                }

                return instrument;
            }
        }

        public bool PriceAskVisible
        {
            get
            {
                if (CurrentTradeLogic == null)
                {
                    return false;
                }

                // The ask price shows only when trade logic exists and it allows a direct sell.
                return CurrentTradeLogic.CanDirectTrade(BuySellType.Sell) ? true : false;
            }
        }

        /// <summary>
        /// Keeps the information panel expanded and the related orders panel collapsed.
        /// </summary>
        public override void SetDefaultValues(ITradeTicketModuleProperties moduleProperties)
        {
            moduleProperties.InformationPanelCollapsed = false;
            moduleProperties.RelatedOrdersPanelCollapsed = true;
        }
        #endregion
    }
}
