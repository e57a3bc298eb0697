namespace Dalneza.FrontEnd.ClientStation
{
	/// <summary>
	/// Icon ids of the legacy chart's view menu commands that have no ChartIcon of their own. They
	/// take 2180 onward, in the free slots between ChartIcon (2100 to 2174) and ChartStudyIcon (2200).
	/// </summary>
	public enum ChartViewIcon
	{
		ViewMenuTimeAndSales = 2180,
		ViewMenuLevelII_Info = 2181,
		ViewMenuNext = 2182,
		ViewMenuPlaceAskOrder = 2183,
		ViewMenuPlaceBidOrder = 2184,
		ViewMenuOpenOrders = 2185,
		Preopen_15_min = 2186,
		ViewMenuBBA_History = 2187,
		ViewMenuOpenOrdersWindow = 2188,
		ViewMenuOrderBook = 2189
	}
}
