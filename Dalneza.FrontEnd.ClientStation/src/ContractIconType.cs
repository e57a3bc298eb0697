/*
 * Names the icon kinds shown for a contract, numbered implicitly from Symbol = 0.
 */
namespace Dalneza.FrontEnd.ClientStation
{
	public enum ContractIconType
	{
		Symbol,
		Chart,
		Analysis,
		Info,
		Trade,
		PlaceOrders,
		ClosePosition,
		NotTradableSymbol,
		TradeOptions,
		TradeMaker,

		// Further members the callers use.
		Bond,
		ContractCreateOrder,
		ContractCreateOrderState0,
		ContractDetailsExt,
		Icon,
		IntentAlert,
		/// <summary>
		/// None equals 16, not zero.
		/// </summary>
		None,
		Normal,
		Small,
		Tradable,
		TradeIdea,
		TradeMakerAlert,
	}
}
