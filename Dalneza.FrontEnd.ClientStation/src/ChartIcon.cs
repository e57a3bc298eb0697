namespace Dalneza.FrontEnd.ClientStation
{
	/// <summary>
	/// Chart icon ids occupy 2100 to 2174, directly below ChartStudyIcon at 2200, so ids must stay
	/// unique across both ranges.
	/// </summary>
	public enum ChartIcon
	{
	    /// <summary>
		/// Line Annotation on Chart
		/// </summary>
		AnnotationsLine = 2100,
		/// <summary>
		/// Callout annotation on Chart
		/// </summary>
		AnnotationsCallOut = 2101,
		/// <summary>
		/// Infinite Line Annotation on Chart
		/// </summary>
		AnnotationsInfiniteLine = 2102,

		/// <summary>
		/// Square Annotation on Chart
		/// </summary>
		AnnotationsSquare = 2103,

		/// <summary>
		/// Ellipse Annotation on Chart
		/// </summary>
		AnnotationsEllipse = 2104,

		/// <summary>
		/// Circle Annotation on Chart
		/// </summary>
		AnnotationsCircle = 2105,

		/// <summary>
		/// Text Annotation on Chart
		/// </summary>
		AnnotationsText = 2106,

		/// <summary>
		/// Parallel Lines Annotation on Chart
		/// </summary>
		AnnotationsParallelLine = 2107,

		/// <summary>
		/// Percentage Change Annotation on Chart
		/// </summary>
		AnnotationsPercentage = 2108,
		/// <summary>
		/// Separator entry in the annotation group; the name is kept exactly as spelled because
		/// callers refer to it.
		/// </summary>
		AnntationsSeparator = 2109,

		/// <summary>
		/// Resore: Annotation Menu item on Chart
		/// </summary>
		AnnotationsDelete = 2110,
		/// <summary>
		/// Remove All: Annotation Menu item on Chart
		/// </summary>
		AnnotationsDeleteAll = 2111,
		/// <summary>
		/// Horizontal Line: Annotation Menu item on Chart
		/// </summary>
		AnnotationsHorizontalLine = 2112,
		/// <summary>
		/// Vertical Line:  Annotation Menu item on Chart
		/// </summary>
		AnnotationsVerticalLine = 2113,
		/// <summary>
		/// Reserved ids hold places in the numbering so later values keep their numbers.
		/// </summary>
		AnnotationsReserved3 = 2114,
        
		/// <summary>
		/// Chart type icons begin here and run to 2124, with 2125 to 2129 reserved.
		/// </summary>
		LineChart = 2115,
		/// <summary>
		/// Dot Chart: Annotation Menu item on Chart
		/// </summary>
		DotChart = 2116,
		/// <summary>
		/// Line Dot Chart
		/// </summary>
		LineDotChart = 2117,
		/// <summary>
		/// Forest Chart: Mini Chart Menu item on Chart
		/// </summary>
		ForestChart = 2118,
		/// <summary>
		/// OHLC Bar Chart: Mini Chart Menu item on Chart
		/// </summary>
		BarOHLCChart = 2119,
		/// <summary>
		/// Bar HLC Chart: Mini Chart Menu item on Chart
		/// </summary>
		BarHLCChart = 2120,
		/// <summary>
		/// Candlestick Chart: Mini Chart Menu item on Chart
		/// </summary>
		CandleStickChart = 2121,
		/// <summary>
		/// Bid Ask Chart: Mini Chart Menu item on Chart
		/// </summary>
		BidAskChart = 2122,
		/// <summary>
		/// Equi-Volume Chart: Mini Chart Menu item on Chart
		/// </summary>
		StaircaseChart = 2123,
		/// <summary>
		/// Comparative Chart: Mini Chart Menu item on Chart
		/// </summary>
		ComparativeChart = 2124,
		/// <summary>
		/// Reserved slots let new chart types be added without moving AutoScale at 2130.
		/// </summary>
		ChartTypeReserved1 = 2125,
		ChartTypeReserved2 = 2126,
		ChartTypeReserved3 = 2127,
		ChartTypeReserved4 = 2128,
		ChartTypeReserved5 = 2129,

		/// <summary>
		/// Automatic Scale: Mini Chart Menu item on Chart
		/// </summary>
		AutoScale = 2130,
		/// <summary>
		/// Restore: Chart Menu item on Chart
		/// </summary>
		Restore = 2131,
		/// <summary>
		/// Zoom: Chart Menu item on Chart
		/// </summary>
		Zoom = 2132,
		/// <summary>
		/// Volume: Chart Menu item on Chart
		/// </summary>
		ViewVolume = 2133,
		/// <summary>
		/// Open Interest: Chart Menu item on Chart
		/// </summary>
		ViewOpenInterest = 2134,
		/// <summary>
		/// Positions: Chart Menu item on Chart
		/// </summary>
		ViewPositions = 2135,
		/// <summary>
		/// Orders: Chart Menu item on Chart
		/// </summary>
		ViewOrders = 2136,
		/// <summary>
		/// Logarithmic Prices: Chart Menu item on Chart
		/// </summary>
		ViewLogarithmicPrices = 2137,
		/// <summary>
		/// Period: Chart Menu item on Chart
		/// </summary>
		SelectPeriod = 2138,
		/// <summary>
		/// Static Information: Chart Menu item on Chart
		/// </summary>
		ViewStaticInformation = 2139,
		/// <summary>
		/// Cursor Information: Chart Menu item on Chart
		/// </summary>
		ViewCursorInformation = 2140,
		/// <summary>
		/// Arrow: Chart Menu item on Chart
		/// </summary>
		Arrow = 2141,
		/// <summary>
		/// Crosshairs: Chart Menu item on Chart
		/// </summary>
		Crosshairs = 2142,
		/// <summary>
		/// Studies: Chart Menu item on Chart
		/// </summary>
		Studies = 2143,
		/// <summary>
		/// Annotations: Chart Menu item on Chart
		/// </summary>
		Annotations = 2144,
		/// <summary>
		/// Remove Timescale: Chart Menu item on Chart
		/// </summary>
		Timescale = 2145,
		/// <summary>
		/// Switch Chart Panel: Chart Menu item on Chart
		/// </summary>
		PanelMode = 2146,
		/// <summary>
		/// Toolbar Mode: Chart Menu item on Chart
		/// </summary>
		ToolBarMode = 2147,
		/// <summary>
		/// Normal: Chart Menu item on Chart
		/// </summary>
		NormalCursorInfo = 2148,
		/// <summary>
		/// Delay: Chart Menu item on Chart
		/// </summary>
		CursorInformationDelay = 2149,
		/// <summary>
		/// Price Line: Chart Menu item on Chart
		/// </summary>
		PriceLine = 2150,
		/// <summary>
		/// Background Color: Chart Menu item on Chart
		/// </summary>
		BackGroundColor = 2151,
		/// <summary>
		/// Free Form: Chart Menu item on Chart
		/// </summary>
		FreeFormCrossHair = 2152,
		/// <summary>
		/// Reserved so the grid icons stay at 2156 onward.
		/// </summary>
		MenuToolbarReserved2 = 2153,
		MenuToolbarReserved3 = 2154,
		MenuToolbarReserved4 = 2155,
		/// <summary>
		/// Horizontal,Vertical Solid: Chart Menu item on Chart
		/// </summary>
		GridSolid = 2156,
		/// <summary>
		/// Horizontal,Vertical Dotted: Chart Menu item on Chart
		/// </summary>
		GridDotted = 2157,
		/// <summary>
		/// No grid lines: Chart Menu item on Chart
		/// </summary>
		GridNoLine1 = 2158,
		/// <summary>
		/// Horizontal Solid,Vertical Dotted: Chart Menu item on Chart
		/// </summary>
		GridReserved1 = 2159,
		/// <summary>
		/// Horizontal Dotted,Vertical Solid: Chart Menu item on Chart
		/// </summary>
		GridReserved2 = 2160,

		/// <summary>
		/// Drop Down: Chart Menu item on Chart
		/// </summary>
		DropDownButton = 2161,
		/// <summary>
		/// Offline Icon: Chart Menu item on Chart
		/// </summary>
		Offline = 2162,
		/// <summary>
		/// Delayed Icon: Chart Menu item on Chart
		/// </summary>
		Delay = 2163,
		/// <summary>
		/// Reserved ids between the status icons and the trade icons at 2166.
		/// </summary>
		DImgReserved1 = 2164,
		DImgReserved2 = 2165,

		/// <summary>
		/// Buy Trade
		/// </summary>
		TradeBuy = 2166,
		/// <summary>
		/// Sell Trade
		/// </summary>
		TradeSell = 2167,
		/// <summary>
		/// Limit Order
		/// </summary>
		LimitOrder = 2168,
		/// <summary>
		/// Stop Order
		/// </summary>
		StopOrder = 2169,
		/// <summary>
		/// Take Profit Order
		/// </summary>
		TakeProfitOrder = 2170,
		/// <summary>
		/// Stop Loss Order
		/// </summary>
		StopLossOrder = 2171,
		/// <summary>
		/// Limit Order Working
		/// </summary>
		NonworkingLimitOrder = 2172,
		/// <summary>
		/// Stop Order Working
		/// </summary>
		NonworkingStopOrder = 2173,


		/// <summary>
		/// Last reserved chart icon id; new values must stay below the study range at 2200.
		/// </summary>
		TiReserved1 = 2174,

		// Further members the callers use.
		Annotations_Group = 2230,
		AnnotationsMouseBind = 2231,
		AnnotationsStudies = 2232,
		AnnotationsStudySettings = 2233,
		BBA_Chart = 2234,
		BBA_HistoryChart = 2235,
		DALNEZA = 2236,
		Strike_Thru = 2237,
		ToolStrip = 2238,
	}

	/// <summary>
	/// Study icon ids start at 2200, separate from ChartIcon, with 2223 to 2229 reserved.
	/// </summary>
	public enum ChartStudyIcon
	{
		ADI = 2200,
		BOLL = 2201,
		CCI = 2202,
		DMI = 2203,
		FibonacciLines = 2204,
		FibonacciFan = 2205,
		GannFan = 2206,
		GannMesh = 2207,
		GannSquareOfNine = 2208,
		GannZeroLines = 2209,
		MA = 2210,
		MAE = 2211,
		MACD = 2212,
		Momentum = 2213,
		Oscillator = 2214,
		PKS = 2215,
		PointAndFigure = 2216,
		PSAR = 2217,
		RNG = 2218,
		RSI = 2219,
		ROC = 2220,
		TrueRange = 2221,
		WPR = 2222,

		/// <summary>
		/// Reserved slots keep room for new studies inside the 2200 block.
		/// </summary>
		Reserved1 = 2223,
		Reserved2 = 2224,
		Reserved3 = 2225,
		Reserved4 = 2226,
		Reserved5 = 2227,
		Reserved6 = 2228,
		Reserved7 = 2229,
	}
}
