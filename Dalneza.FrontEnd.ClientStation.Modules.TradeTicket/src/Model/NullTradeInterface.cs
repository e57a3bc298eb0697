/*
 * Gives the members shared by every trade interface a fixed, inert answer, as the base of the
 * type-specific null trade interfaces. Initialize ignores all its arguments and Dispose frees
 * nothing, so neither call is needed and any call order works. Getters return false, NaN, zero,
 * null, DateTime.MinValue or fixed enum values, setters store nothing, and the seven events are
 * never raised. Some members return freshly built objects rather than null: empty or one-element
 * arrays, new prices and new order parameters.
 */
namespace Dalneza.FrontEnd.ClientStation.Modules.Model
{
	using System;
	using System.ComponentModel;
	using System.Diagnostics.CodeAnalysis;
	using System.Linq;

	using Dalneza.FrontEnd.ClientStation.Netting;
	using Dalneza.FrontEnd.ClientStation.Modules.Model.Interfaces;
	using Dalneza.FrontEnd.Utils;
	using Dalneza.Mits2.Communication;
	using Dalneza.Mits2.Communication.Clients;

	/// <summary>
	/// The attribute only silences a class-coupling warning from the code analyzer.
	/// </summary>
	[SuppressMessage( "Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Reviewed. Suppression is OK here." )]
	public abstract class NullTradeInterface : ITradeInterface
	{
		/// <summary>
		/// None of these events is raised, so subscribers never hear of changes, PropertyChanged
		/// included.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		public event EventHandler TradeDataUpdated;

		public event EventHandler TradeStateUpdated;

		public event EventHandler<MessageEventArgs> UserMessage;

		public event EventHandler<ApproveOrderTradeEventArgs> ApproveOrderTrade;

		public event EventHandler<ShowPreTradeDisclaimerEventArgs> ShowPreTradeDisclaimer;

		public event EventHandler ValidationResultChanged;

		/// <summary>
		/// Every argument is ignored and nothing is kept, so the instance behaves the same with or
		/// without this call.
		/// </summary>
		public void Initialize( ITradeLogicFactory tradeLogicFactory, TradeInterfaceType tradeInterfaceType, IShell shell, IServiceProviderExt serviceProvider, System.ComponentModel.ISynchronizeInvoke synchronize )
		{
		}

		public bool IsDirtyPrice
		{
			get { return false;}
		}

		public bool IsDmaPrice
		{
			get { return false;}
		}

		/// <summary>
		/// Returns MaxVDealing, a fixed enum value, not a value meaning none.
		/// </summary>
		public TradeSubTypes TradeSubType
		{
			get { return TradeSubTypes.MaxVDealing;}
		}

		public ITradeLogic TradeLogic
		{
			get { return null;}
		}

		public IOrderTradeLogic OrderTradeLogic
		{
			get { return null;}
		}

		/// <summary>
		/// Both do nothing, so calls need not be paired.
		/// </summary>
		public void BeginChanges()
		{
		}

		public void EndChanges()
		{
		}

		public InstrumentData Instrument
		{
			get { return null;}
		}

		/// <summary>
		/// Amount reads NaN while AmountValue below reads 0, and setting AmountValue leaves it at
		/// 0.
		/// </summary>
		public double Amount
		{
			get { return Double.NaN;}
		}

		public double AmountValue
		{
			get { return 0;}
			set
			{
			}
		}

		/// <summary>
		/// Reads Lots whatever is assigned, though the list of supported formats below is empty.
		/// </summary>
		public AmountInputFormat AmountValueFormat
		{
			get { return AmountInputFormat.Lots;}
			set
			{
			}
		}
		public AmountInputFormat[] SupportedAmountValueFormats
		{
			get { return new AmountInputFormat[0];}
		}

		public double NominalValueBuy
		{
			get { return Double.NaN;}
		}

		public double NominalValueSell
		{
			get { return Double.NaN;}
		}

		public double OrderNominalValue
		{
			get { return Double.NaN;}
		}

		public double CurrencyPerTickValue
		{
			get { return Double.NaN;}
		}

		public Account Account
		{
			get { return null;}
		}
		/// <summary>
		/// Returns NaN for every value and pair of formats; SetAmount below stores nothing.
		/// </summary>
		public double ConvertAmount( double valueToConvert, AmountInputFormat from, AmountInputFormat to, bool canTradeZeroAndNegativePrices = false )
		{
			return Double.NaN;
		}

		public void SetAmount( double amountValue, AmountInputFormat amountValueFormat )
		{
		}

		public ContractParameters GetContractParameters( )
		{
			return null;
		}

		public bool SupportsAllocation
		{
			get { return false;}
		}

		public bool SupportsPositionBuildUp
		{
			get { return false;}
		}

		public bool SupportsMargin
		{
			get { return false;}
		}

		public bool SupportsVolatilityAndGreeks
		{
			get { return false;}
		}

		/// <summary>
		/// Each read builds a new Price from NaN, PriceType.Unknown and -1, so the two sides are
		/// never the same object.
		/// </summary>
		public Price DealerBid
		{
			get { return new Price( Double.NaN, PriceType.Unknown, -1 );}
		}

		public Price DealerAsk
		{
			get { return new Price( Double.NaN, PriceType.Unknown, -1 );}
		}

		/// <summary>
		/// All three price checks are false, so no price counts as valid for trading or margin.
		/// </summary>
		public bool HasValidPrices
		{
			get{ return false; }
		}

		public bool AreCurrentPricesValidForTrade
		{
			get { return false;}
		}

		public bool AreCurrentPricesValidForMargin
		{
			get{ return false; }
		}

		public void Dispose( )
		{
		}

		public bool SupportsPositions
		{
			get { return false;}
		}

		public bool SupportsOrders
		{
			get { return false;}
		}

		public bool IsPropertyChangeAllowed
		{
			get { return false;}
		}

		public bool IsTradingEnabled
		{
			get { return false;}
		}

		public double MaxAmount
		{
			get { return 0;}
		}

		/// <summary>
		/// These settable members discard what they are given and read back null or false.
		/// </summary>
		public AllocationKeyInfo AllocationKey
		{
			get{ return null;}
			set{}
		}

		public bool AutoAllocationKeySelectionEnabled
		{
			get{ return false;}
			set{}
		}

		public bool ResetAllocationKeyAfterTrade
		{
			get{ return false;}
			set{}
		}

		public NetPosition NetPosition
		{
			get{ return null;}
			set{}
		}

		public bool PositionBuildUp
		{
			get{ return false;}
			set{}
		}

		public bool IsTradeDataValid
		{
			get { return false;}
		}

		public bool EnableTradeFeed
		{
			get { return false;}
			set{}
		}

		public OrderDuration OrderDuration
		{
			get { return OrderDuration.None;}
		}

		public double PriceLevel2
		{
			get { return Double.NaN;}
		}

		public double TrailingStopPriceDistance
		{
			get { return Double.NaN;}
		}

		public double TrailingStopPriceChangeThreshold
		{
			get { return Double.NaN;}
		}

		/// <summary>
		/// Returns a new, default-built OrderParameters for any trade type, not null.
		/// </summary>
		public OrderParameters GetAdvancedOrderTradeOrderParameters( AdvancedTradeType trade )
		{
			return new OrderParameters();
		}

		/// <summary>
		/// Reports true, and since SuspendTradeLogic and ResumeTradeLogic do nothing, it stays
		/// true.
		/// </summary>
		public bool IsTradeLogicSuspended
		{
			get{ return true; }
		}

		public void SuspendTradeLogic( )
		{
		}

		public void ResumeTradeLogic( )
		{
		}

		public BuySellType BuySell
		{
			get{  return BuySellType.Unknown;}
			set{}
		}

		public bool IsTradePending
		{
			get {return false;}
		}

		public double OrderPrice
		{
			get{ return Double.NaN; }
			set{}
		}

		public OrderType OrderType
		{
			get { return OrderType.Empty;}
			set{}
		}

		/// <summary>
		/// Each read builds a one-element array holding the enum's default value, unlike the empty
		/// format array above, while IsSupportedOrderType below returns false for every order type.
		/// </summary>
		public OrderType[] SupportedOrderTypes
		{
			get { return new OrderType[1];}
		}

		/// <summary>
		/// The filter is ignored and SupportedOrderTypes does not change.
		/// </summary>
		public void SetSupportedOrderTypesFilter( OrderType[] orderTypes )
		{
		}

		public IValidationResult ValidationResult
		{
			get { return null;}
		}

		public bool SupportsOpenCloseType
		{
			get { return false;}
		}

		public bool SupportsBoxedPrice
		{
			get { return false;}
		}

		public double BoxedPrice
		{
			get { return Double.NaN;}
		}

		public bool IsSupportedOrderType( OrderType orderType )
		{
			return false;
		}
	}
}
