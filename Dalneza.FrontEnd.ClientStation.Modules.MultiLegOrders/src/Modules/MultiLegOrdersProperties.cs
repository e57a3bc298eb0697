/*
 * Keeps the ticket's launch values in plain properties that are filled in three ways.
 * DoResetParameters sets the defaults and also runs from the constructor. DoImportParameters takes
 * only the parameters flagged valid. DoImportModuleState reads saved values under the key
 * constants and uses each current value as its fallback. DoExportModuleState writes under the same
 * keys, so saved state depends on these key names. The model reads these values once, in
 * ModuleInitializeFromProperties.
 */
using System.Collections.Generic;
using System.Linq;
using Dalneza.FrontEnd.ClientStation.Module;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    /// <summary>
    /// The combination order ticket's launch parameters and saved state: account, allocation key,
    /// the first leg's instrument, the order's amount, type, duration and price, and for an order
    /// being changed its link id and the order ids of its legs.
    /// </summary>
    public class MultiLegOrdersProperties : ModuleProperties<IMultiLegOrdersProperties>, IMultiLegOrdersProperties
    {
        /// <summary>
        /// Key names for saved state; renaming one makes import fall back to the current value for
        /// state saved under the old name.
        /// </summary>
        private const string LinkIdKey = "LinkId";
        private const string LegOrderIdsKey = "LegOrderIds";
        private const string AccountIdKey = "AccountId";
        private const string AllocationKeyIdKey = "AllocationKeyId";
        private const string InstrumentKey = "Instrument";
        private const string OrderAmountKey = "OrderAmount";
        private const string OrderDurationKey = "OrderDuration";
        private const string OrderPriceKey = "OrderPrice";
        private const string OrderTypeKey = "OrderType";

        /// <summary>
        /// Resolves instruments from saved persist data or from launch parameters.
        /// </summary>
        private readonly IFramework _framework;

        public MultiLegOrdersProperties(IFramework framework)
        {
            _framework = framework;
            // Defaults are set here, so LegOrderIds is never null when export or import calls
            // ToArray on it.
            DoResetParameters();
        }

        public int LinkId { get; set; }

        public IList<int> LegOrderIds { get; set; }

        public string AccountId { get; set; }

        public int AllocationKeyId { get; set; }

        public InstrumentData Instrument { get; set; }

        public double OrderAmount { get; set; }

        public DurationType OrderDuration { get; set; }

        public double OrderPrice { get; set; }

        public OrderType OrderType { get; set; }

        /// <summary>
        /// An order being changed is the same ticket for the same link; a new order for the same
        /// account and instrument.
        /// </summary>
        protected override bool DoAreEqual(IMultiLegOrdersProperties properties)
        {
            // If either side changes an existing order, only the link ids count: link 7 against
            // link 0 is unequal, even for the same account.
            if (LinkId != 0 || properties.LinkId != 0)
            {
                return LinkId == properties.LinkId;
            }
            // The static Equals also handles a null instrument on either side.
            return AccountId == properties.AccountId && Equals(Instrument, properties.Instrument);
        }

        protected override void DoExportModuleState(IPersistedDataSetter data)
        {
            data.SetValue(LinkIdKey, LinkId);
            // Saved as an array and read back into a list on import.
            data.SetValue(LegOrderIdsKey, LegOrderIds.ToArray());
            data.SetValue(AccountIdKey, AccountId);
            data.SetValue(AllocationKeyIdKey, AllocationKeyId);
            // No instrument writes no key, so a later import keeps the instrument it already had.
            if (Instrument != null && Instrument != InstrumentData.NoInstrument)
            {
                data.SetValue(InstrumentKey, Instrument.GetPersistData());
            }
            data.SetValue(OrderAmountKey, OrderAmount);
            data.SetValue(OrderDurationKey, (int)OrderDuration);
            data.SetValue(OrderPriceKey, OrderPrice);
            data.SetValue(OrderTypeKey, (int)OrderType);
        }

        protected override void DoImportModuleState(IPersistedDataGetter data)
        {
            // Each value read falls back to the current one when its key is missing.
            LinkId = data.GetValue(LinkIdKey, LinkId);
            LegOrderIds = data.GetValue(LegOrderIdsKey, LegOrderIds.ToArray()).ToList();
            AccountId = data.GetValue(AccountIdKey, AccountId);
            AllocationKeyId = data.GetValue(AllocationKeyIdKey, AllocationKeyId);
            // The null default marks a missing key, in which case the instrument is left as it is.
            InstrumentPersistData persistData = data.GetValue(InstrumentKey, (InstrumentPersistData)null);
            if (persistData != null)
            {
                // An instrument that can't be resolved keeps the current one instead of becoming
                // null.
                Instrument = _framework.GetInstrument(persistData, InstrumentTypes.All, InstrumentOptions.None) ?? Instrument;
            }
            OrderAmount = data.GetValue(OrderAmountKey, OrderAmount);
            // Enums are saved as ints and cast back.
            OrderDuration = (DurationType)data.GetValue(OrderDurationKey, (int)OrderDuration);
            OrderPrice = data.GetValue(OrderPriceKey, OrderPrice);
            OrderType = (OrderType)data.GetValue(OrderTypeKey, (int)OrderType);
        }

        protected override void DoImportParameters(ModuleParameters parameters)
        {
            if (parameters.IsLinkIdValid)
            {
                LinkId = parameters.LinkId;
            }
            if (parameters.IsOrderIdsValid)
            {
                LegOrderIds = new List<int>(parameters.OrderIds);
            }
            if (parameters.IsAccountValid)
            {
                AccountId = parameters.Account;
            }
            if (parameters.AreAllocationParametersValid)
            {
                AllocationKeyId = parameters.AllocationParameters.AllocationKeyId;
            }
            // Only the first instrument is taken, and instruments take precedence over persist
            // data.
            if (parameters.AreInstrumentsValid)
            {
                Instrument = _framework.GetInstrument(parameters.Instruments[0], InstrumentTypes.All, InstrumentOptions.None) ?? Instrument;
            }
            else if (parameters.IsInstrumentPersistDataValid)
            {
                Instrument = _framework.GetInstrument(parameters.InstrumentPersistDataList[0], InstrumentTypes.All, InstrumentOptions.None) ?? Instrument;
            }
            if (parameters.IsAmountValid)
            {
                OrderAmount = parameters.Amount;
            }
            if (parameters.IsOrderDurationValid)
            {
                OrderDuration = parameters.OrderDuration;
            }
            if (parameters.IsOrderPriceValid)
            {
                OrderPrice = parameters.OrderPrice;
            }
            if (parameters.IsOrderTypeValid)
            {
                OrderType = parameters.OrderType;
            }
        }

        protected override void DoResetParameters()
        {
            LinkId = 0;
            LegOrderIds = new List<int>();
            AccountId = null;
            AllocationKeyId = 0;
            Instrument = InstrumentData.NoInstrument;
            OrderAmount = 0;
            OrderDuration = DurationType.None;
            // NaN means no price; the model skips both NaN and 0 when it reads this.
            OrderPrice = double.NaN;
            OrderType = OrderType.None;
        }
    }
}
