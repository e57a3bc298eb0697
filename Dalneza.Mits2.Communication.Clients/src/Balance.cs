using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Dalneza.Mits2.Communication.Clients
{
    /// <summary>This class represents a Client Account Global Balance
    /// <para>The Balance object represents the balance for a specific account AND 
    /// description of market values contributing to account balance </para></summary>
    /// <remarks><para><b>Thread-Safety</b> - This class is immutable and therefore thread-safe as long as the data members are not manipulated first.</para>
    /// <para>Immutability is always a good thing because it greatly simplifies multithreaded programming.
    /// It's not necessary to worry about whether another thread could be reading or altering the data.
    /// If data needs to be updated, then a new instance of this class can be created using the
    /// new data.  This will avoid existing code from locking and/or having erros in their
    /// thread logic.</para></remarks>
    /// <seealso cref="MitsSession.SessionModelsReceived"/>
    /// <seealso cref="MitsSession.Balances"/>
    [DebuggerDisplay("ID={Account.AccountId} AccountValue={AccountValue} CachBalance={CashBalance}")]
    public sealed class Balance : IEquatable<Balance>
    {
        /// <summary>Client Object that balance corresponds to</summary>
        /// <remarks>Returns null if client object is not available</remarks>
        public Client Client { get; private set; }
        /// <summary>Account Object that balance object represents</summary>
        public Account Account { get; private set; }
        /// <summary>TOTAL ACCOUNT VALUE as displayed on the website</summary>
        public Double AccountValue { get; private set; }
        /// <summary>CASH BALANCE</summary>
        public Double CashBalance { get; private set; }
        /// <summary>The currency of the CashBalance</summary>
        public string BalanceCurrency { get; private set; }
        /// <summary>Is margin trading allowed?</summary>
        public bool MarginTradingAllowed { get; private set; }
        /// <summary>Net Exposure</summary>
        public Double NetExposure { get; private set; }
        /// <summary>Cost To Close Positions</summary>
        public Double CostToClosePositions { get; private set; }
        /// <summary>UNREALIZED MARGIN P/L</summary>
        public Double UnrealizedMarginProfitLoss { get; private set; }        
        /// <summary>UNREALIZED MARGIN P/L (OPEN)</summary>
        public Double UnrealizedMarginProfitLossOpen { get; private set; }
        /// <summary>UNREALIZED MARGIN P/L (CLOSED)</summary>
        public Double UnrealizedMarginProfitLossClosed { get; private set; }        
        /// <summary>MARKET VALUE OF OPTION POSITIONS</summary>
        public Double MarketValueOptionPositions { get; private set; }
        /// <summary>UNREALIZED POSITION VALUE (SPOT FX / COMMODITIES)</summary>
        public Double UnrealizedPositionsValue { get; private set; }
        /// <summary>NON-MARGIN POSITIONS (DENOMINATED IN BASE CURRENCY)</summary>
        public Double NonMarginPositions { get; private set; }
        /// <summary>OTHER COLLATERAL</summary>
        public Double OtherCollateral { get; private set; }
        /// <summary>Transactions Not Yet Booked</summary>
        public Double TransactionsNotBooked { get; private set; }
        /// <summary>Cash Available</summary>
        public Double CashAvailable { get; private set; }
        /// <summary>Variation Margin</summary>
        public Double VariationMargin { get; private set; }
        /// <summary>Variation Margin Threshold</summary>
        public Double VariationThreshold { get; private set; }
        /// <summary>FREE MARGIN FUNDS AVAILABLE (MAINTENANCE)</summary>
        public Double MaintenanceMarginAvailable { get; private set; }
        /// <summary>EXPOSURE COVERAGE (MAINTENANCE)</summary>
        public Double MaintenanceExposureCoverage { get; private set; }
        /// <summary>MARGIN UTILIZATION (MAINTENANCE)</summary>
        public Double MaintenanceMarginUtilization { get; private set; }
        /// <summary>REQUIRED MARGIN FUNDS (MAINTENANCE)</summary>
        public Double MaintenanceMarginRequired { get; private set; }
        /// <summary>COLLATERAL DEDUCTION (MAINTENANCE)</summary>
        public Double MaintenanceCollateralDeduction { get; private set; }
        /// <summary>NET FREE BALANCE (NFB - MAINTENANCE)</summary>
        public Double MaintenanceNetFreeBalance { get; private set; }
        /// <summary>NET EQUITY FOR MARGIN (NEM - MAINTENANCE)</summary>
        public Double MaintenanceNetEquityForMargin { get; private set; }
        /// <summary>IMARGIN DISCOUNT  (MAINTENANCE)</summary>
        public Double MaintenanceIntradayMarginDiscount { get; private set; }
        /// <summary>COLLATERAL DEDUCTIONS (INITIAL)</summary>
        public Double InitialCollateralDeduction { get; private set; }
        /// <summary>IMARGIN DISCOUNT (INITIAL)</summary>
        public Double InitialIntradayMarginDiscount { get; private set; }
        /// <summary>REQUIRED MARGIN FUNDS (INITIAL)</summary>
        public Double InitialMarginRequired { get; private set; }
        /// <summary>NET EQUITY FOR MARGIN  (INITIAL)</summary>
        public Double InitialNetEquityForMargin { get; private set; }
        /// <summary>NEW FREE BALANCE (INITIAL)</summary>
        public Double InitialNetFreeBalance { get; private set; }
        /// <summary>MARGIN UTILIZATION (INITIAL)</summary>
        public Double InitialMarginUtilization { get; private set; }
        /// <summary>FREE MARGIN FUNDS AVAILABLE (INITIAL)</summary>
        public Double InitialMarginAvailable { get; private set; }
        /// <summary>EXPOSURE COVERAGE (INITIAL)</summary>
        public Double InitialExposureCoverage { get; private set; }

        /// <summary>
        /// Every key read below must be in balanceData, or the indexer throws KeyNotFoundException.
        /// Client and account must not be null, since both are dereferenced.
        /// </summary>
        internal Balance(Dictionary<string,double> balanceData, Client client, Account account)
        {
            // Group accounts and accounts with no id have no currency of their own, so the balance
            // uses the client's default base currency.
            Client = client; Account = account;
            
            // if there is no acount ID (ex: #60) it could be anything so use whatever default base currency 
            BalanceCurrency = account.IsGroup || string.IsNullOrEmpty(account.AccountId) ?
                client.DefaultBaseCurrency : account.BaseCurrency;
        
            NonMarginPositions                  = balanceData["CollateralMarketValue"];
            UnrealizedMarginProfitLoss          = balanceData["MarginProductsPL"];
            UnrealizedMarginProfitLossOpen      = balanceData["MarginProductsPLOpen"];
            UnrealizedMarginProfitLossClosed    = balanceData["MarginProductsPLClosed"];
            MarketValueOptionPositions          = balanceData["MarketValueOptionPositions"];
            CostToClosePositions                = balanceData["CostToClosePositions"];

            // Worked example: a margin P/L of 100, non-margin positions of 50, cost to close of
            // -10 and options of 20 give an unrealized value of 160.
            UnrealizedPositionsValue            = UnrealizedMarginProfitLoss + NonMarginPositions +
                                                  CostToClosePositions + MarketValueOptionPositions;
            
            CashBalance                         = balanceData["CashBalance"];
            
            TransactionsNotBooked               = balanceData["TransactionsNotBooked"];
            // Cash that can be used includes transactions not yet booked. With cash of 1000 and
            // unbooked -200, the result is 800.
            CashAvailable                       = CashBalance + TransactionsNotBooked;
            
            // Depends on the two results above, so the unrealized value has to be computed first.
            // With the numbers above, 160 + 1000 - 200 gives 960.
            AccountValue                        = UnrealizedPositionsValue + CashBalance + TransactionsNotBooked;

            OtherCollateral                     = balanceData["Securities"];
            
            // Deductions and requirements arrive as positive amounts and are negated here so they
            // can simply be added. With a value of 960, collateral 0, deduction -60 and
            // requirement -300, the margin available is 600.
            MaintenanceCollateralDeduction      = balanceData["MaintenanceCollateralDeduction"] * -1.0;
            MaintenanceMarginRequired           = balanceData["MaintenanceMarginRequired"] * -1.0;
            MaintenanceMarginAvailable          = AccountValue + OtherCollateral + 
                                                  MaintenanceCollateralDeduction + MaintenanceMarginRequired;
            
            NetExposure                         = balanceData["NetExposure"];
            
            var sum                             = AccountValue + OtherCollateral + MaintenanceCollateralDeduction;
            // Coverage is a percentage of the exposure. An exposure of 0 gives 0 instead of
            // dividing by zero. With a sum of 900 and an exposure of 1800, the coverage is 50.
            MaintenanceExposureCoverage         = NetExposure == 0 ? 0.0 : 100.0 * sum / NetExposure;
            
            var maintenanceMarginUtilization    = balanceData["MaintenanceRealLinePct"];
            // A value of exactly 9999 from the server is reported as 0 utilization instead.
            MaintenanceMarginUtilization        = maintenanceMarginUtilization == 9999 ? 0.0 : maintenanceMarginUtilization;


            // The flag arrives as a number, and any value other than zero counts as true.
            MarginTradingAllowed                = balanceData["MarginTradingAllowed"] != 0.0;

            MaintenanceNetFreeBalance           = balanceData["MaintenanceNetFreeBalance"];
            MaintenanceNetEquityForMargin       = balanceData["MaintenanceNetEquityForMargin"];
            MaintenanceIntradayMarginDiscount   = balanceData["MaintenanceIntradayMarginDiscount"];

            VariationMargin                     = balanceData["VariationMargin"];
            VariationThreshold                  = balanceData["VariationThreshold"];
            
            // Negated in the same way as the maintenance figures, so the initial margin available
            // is built from the same sum.
            InitialCollateralDeduction          = balanceData["InitialCollateralDeduction"] * -1.0;
            InitialIntradayMarginDiscount       = balanceData["InitialIntradayMarginDiscount"];
            
            InitialMarginRequired               = balanceData["InitialMarginRequired"] * -1.0;
            InitialNetEquityForMargin           = balanceData["InitialNetEquityForMargin"];
            InitialNetFreeBalance               = balanceData["InitialNetFreeBalance"];

            var initialMarginUtilization        = balanceData["InitialRealLinePct"];
            InitialMarginUtilization            = initialMarginUtilization == 9999 ? 0.0 : initialMarginUtilization;
            
            InitialMarginAvailable              = AccountValue + OtherCollateral + InitialCollateralDeduction + InitialMarginRequired;
            sum                                 = AccountValue + OtherCollateral + InitialCollateralDeduction;
            // Uses the same NetExposure guard against zero as the maintenance coverage.
            InitialExposureCoverage             = NetExposure == 0 ? 0.0 : 100.0 * sum / NetExposure;
        }
        public static bool operator ==(Balance lhs, Balance rhs)
        {
            // Null handling is left to object.Equals, so two null balances compare equal.
            return Equals(lhs, rhs);
        }
        public static bool operator !=(Balance lhs, Balance rhs)
        {
            return !Equals(lhs, rhs);
        }
        public override bool Equals(object obj)
        {
            var other = obj as Balance;
            return Equals(other);
        }

        /// <summary>
        /// Compares only the account and a chosen set of headline figures. Other values, such as
        /// NetExposure, do not affect equality. Doubles are compared exactly.
        /// </summary>
        public bool Equals(Balance other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals(this, other))
                return true;
            return
                Account == other.Account &&
                CashBalance == other.CashBalance &&
                AccountValue == other.AccountValue &&
                MaintenanceMarginRequired == other.MaintenanceMarginRequired &&
                MaintenanceMarginAvailable == other.MaintenanceMarginAvailable &&
                MaintenanceMarginUtilization == other.MaintenanceMarginUtilization &&
                InitialMarginRequired == other.InitialMarginRequired &&
                InitialMarginAvailable == other.InitialMarginAvailable &&
                InitialMarginUtilization == other.InitialMarginUtilization &&
                VariationMargin == other.VariationMargin;
        }

        public override int GetHashCode()
        {
            // XORs the same fields that Equals compares, so equal balances always hash alike.
            var hashCode = Account.GetHashCode();
            hashCode ^= CashBalance.GetHashCode();
            hashCode ^= MaintenanceMarginRequired.GetHashCode();
            hashCode ^= MaintenanceMarginAvailable.GetHashCode();
            hashCode ^= MaintenanceMarginUtilization.GetHashCode();
            hashCode ^= InitialMarginRequired.GetHashCode();
            hashCode ^= InitialMarginAvailable.GetHashCode();
            hashCode ^= InitialMarginUtilization.GetHashCode();
            hashCode ^= AccountValue.GetHashCode();
            hashCode ^= VariationMargin.GetHashCode();
            return hashCode;
        }
    }
}
