using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using System.Collections.Generic;
using Dalneza.FrontEnd.ClientStation.Netting;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Additional, validation-related data. Instances of this class may contain additional
    /// data added by derived validators to improve performance or functionality
    /// </summary>
    public class TradeValidationData
    {
        /// <summary>
        /// Gets or sets the trade validation options.
        /// </summary>
        public TradeValidationOptions TradeValidationOptions { get; set; }

        /// <summary>
        /// Gets or sets the supported instrument types of an extension API. Used only by an extension validation API.
        /// </summary>
        public InstrumentTypes SupportedInstrumentTypes { get; set; }

        /// <summary>
        /// Gets or sets the instrument type callback method(if supported).
        /// </summary>
        public System.Predicate<InstrumentTypes> InstrumentTypeCallback { get; set; }

        /// <summary>
        /// Gets or sets the amount format.
        /// </summary>
        public AmountInputFormat AmountValueFormat { get; set; }

        /// <summary>
        /// Gets or sets the instrument max amount.
        /// </summary>
        public double MaxAmount { get; set; }

        /// <summary>
        /// Gets or sets the maximum order amount allowed.
        /// </summary>
        public double MaxOrderAmount { get; set; }

        /// <summary>
        /// Gets or sets the price to contract factor.
        /// </summary>
        public double PriceToContractFactor { get; set; }

        /// <summary>
        /// Gets or sets the tick size of the instrument.
        /// </summary>
        public double TickSize { get; set; }

        /// <summary>
        /// Gets or sets the flag indicating if trading is enabled.
        /// </summary>
        public bool IsTradingEnabled { get; set; }

        /// <summary>
        /// Gets or sets a flag indicating whether the trade data is valid or not.
        /// </summary>
        public bool IsTradeDataValid { get; set; }

        /// <summary>
        /// Gets or sets rejection reason string.
        /// </summary>
        public string LastTradeRejectReasonErrorText { get; set; }

        /// <summary>
        /// Gets or sets rejection reason code.
        /// </summary>
        public RejectReason LastTradeRejectReasonError { get; set; }

        /// <summary>
        /// Gets or sets a net position associated with a trade.
        /// </summary>
        public NetPosition NetPosition { get; set; }

        /// <summary>
        /// Gets or sets the allocation key.
        /// </summary>
        public AllocationKeyInfo AllocationKey { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the execution should create an incremental position
        /// at the back end, or should instead close and reopen existing positions
        /// </summary>
        public bool PositionBuildUp { get; set; }

        /// <summary>
        /// Gets or sets the account where the trade will be placed.
        /// </summary>
        public Account Account { get; set; }

        /// <summary>
        /// Gets or sets the instrument to be traded.
        /// </summary>
        public InstrumentData Instrument { get; set; }

        /// <summary>
        /// Gets or sets the contract parameters for the instrument to be traded.
        /// </summary>
        public ContractParameters Contract { get; set; }

        /// <summary>
        /// Gets or sets a list of allocated accounts, in case the account to which the
        /// trade is executed has allocation services
        /// </summary>
        public List<Account> AllocatedAccounts { get; set; }

        /// <summary>
        /// Gets or sets a flag indicating whether decimal amounts are allowed or not.  Used only by extension validation API's.
        /// </summary>
        public bool AllowDecimalAmount { get; set; }

        /// <summary>
        /// Gets or sets a flag indicating whether a large order value warning is allowed or not.
        /// </summary>
        public bool LargeOrderValueWarning { get; set; }

        /// <summary>
        /// Gets or sets a flag indicating whether a large order size error is allowed or not.
        /// </summary>
        public bool LargeOrderAmountError { get; set; }

        /// <summary>
        /// Gets or sets the client context list.
        /// </summary>
        public ClientProductAreaList ClientProductAreaList { get; set; }
    }
}
