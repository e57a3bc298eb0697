namespace Dalneza.FrontEnd.ClientStation
{
	/// <summary>
	/// Named colour roles used to look up themed colours; values follow declaration order, so
	/// inserting in the middle renumbers every later entry.
	/// </summary>
	public enum ColorType
	{
		/// <summary>
		/// None is 0, the default value of an unset field.
		/// </summary>
		None,

		/// <summary>Background color of window/container - form, panel, group box</summary>
		Window,

		/// <summary>Default text color</summary>
		Text,

		/// <summary>Background color of control - button, textbox, list view</summary>
		Control,
        
		/// <summary>Text color for disabled control</summary>
		Disabled = Control,   // not used, should be replaced by Control
        
		/// <summary>Description text, secondary text</summary>
		Informational,

		/// <summary>Text color for instrument names/desctiptions</summary>
		Instrument,

		/// <summary>Price is not valid</summary>
        NoAccessPrice,

		/// <summary>Old price was provided from API</summary>
		OldPrice,

		/// <summary>Indicative price was given</summary>
		IndicativePrice,

		/// <summary>Price is live and tradable</summary>
		LivePrice,

		/// <summary>A price modification was done</summary>
		ModifiedPrice,
        
		/// <summary>Should never be displayed (software defect)</summary>
		PendingPrice,
        
		/// <summary>Market is closed</summary>
		NoMarketPrice,

		/// <summary>Disabled control - not in use, should be Control</summary>
		OldPriceDisabled,

		/// <summary>Disabled control - not in use, should be Control</summary>
		IndicativePriceDisabled,

		/// <summary>Disabled control - not in use, should be Control</summary>
		LivePriceDisabled,

		/// <summary>Disabled control - not in use, should be Control</summary>
		ModifiedPriceDisabled,

		/// <summary>Price is not valid text color</summary>
		NoAccessPriceText,

		/// <summary>Old price was provided from API text color</summary>
		OldPriceText,

		/// <summary>Indicative price was given text color</summary>
		IndicativePriceText,

		/// <summary>Price is live and tradable text color</summary>
		LivePriceText,

		/// <summary>A price modification was done text color</summary>
		ModifiedPriceText,

		/// <summary>Should never be displayed (software defect) text color</summary>
		PendingPriceText,

		/// <summary>Market is closed text color</summary>
		NoMarketPriceText,

		/// <summary>A color for things like blinking buttons, windows
		/// that have to respond to user right atthis very moment etc</summary>
		Highlight,

		/// <summary>A color used for text like positions, when money was
		/// lost on deal</summary>
		LossText,

		/// <summary>A color used for text like positions, when money was
		/// earned on deal</summary>
		GainText,

		/// <summary>Text color for lists</summary>
		ListText,

		/// <summary>Back color for lists</summary>
		ListBackColor,

		/// <summary>Alternate Back color for lists</summary>
		ListAlternateBackColor,

		/// <summary>Header caption text color</summary>
		ListGroupHeaderText,

		/// <summary>Header background color</summary>
		ListGroupHeaderBackColor,

		/// <summary>Header background color when reversed</summary>
		ListGroupHeaderAlternateBackColor,

		/// <summary>Text color for orders, positions or deals that
		/// are closed (not applicable anymore)</summary>
		ListDimmedRowText,

		/// <summary>Color that draws horizontal grid lines</summary>
		ListHorizontalGridLines,

		/// <summary>Background color for highlighting searching hits</summary>
		SearchHighlight,

		/// <summary>Close to limit color in position window</summary>
		CloseToLimitBackColor,

		/// <summary>Close to stop color in position window</summary>
		CloseToStopBackColor,

		/// <summary>Highlight color for cells on keyboard</summary>
		TradingKeyboardEnabledHighlight,

		/// <summary>Background color for non-tradable price</summary>
		YellowStripPriceBackColor,

		/// <summary>Color of market depth fill bars for bids/asks</summary>
		MarketDepthBarColorAsk,      // preferred ask's bar color
		/// <summary>
		/// The bid bar colour pairs with the ask bar colour above it.
		/// </summary>
		MarketDepthBarColorBid,      // preferred bid's bar color
		/// <summary>Color of market depth fill rectanle for bids/asks
		/// representing price</summary>
		MarketDepthRectangleColorAsk,
		/// <summary>
		/// The bid rectangle colour pairs with the ask rectangle colour above it.
		/// </summary>
		MarketDepthRectangleColorBid,

		/// <summary>
		/// Highlight colour for a row in the market depth view.
		/// </summary>
		MarketDepthRowHighlightColor,

		/// <summary>Alternative price style - tradable</summary>
		AlternativeTradableBidPrice,
		/// <summary>
		/// Ask partner of the alternative tradable bid colour.
		/// </summary>
		AlternativeTradableAskPrice,
		/// <summary>Alternative price style - indicative</summary>
		AlternativeIndicativeBidPrice,
		/// <summary>
		/// Ask partner of the alternative indicative bid colour.
		/// </summary>
		AlternativeIndicativeAskPrice,
		/// <summary>Alternative price style - tradable</summary>
		AlternativeOldPrice,

		/// <summary>
		/// Disabled variants of the alternative price colours, in the same order as the enabled
		/// ones.
		/// </summary>
		AlternativeTradableBidPriceDisabled,
		AlternativeTradableAskPriceDisabled,
		AlternativeIndicativeBidPriceDisabled,
		AlternativeIndicativeAskPriceDisabled,
		AlternativeOldPriceDisabled,

		/// <summary>
		/// Text colours for the alternative price styles.
		/// </summary>
		AlternativeTradablePriceText,
		AlternativeIndicativePriceText,
		AlternativeOldPriceText,
		/// <summary>
		/// Text colour for price link labels.
		/// </summary>
		PriceLinkLabelText,

		/// <summary>
		/// Link label text colour in the alternative price style.
		/// </summary>
		AlternativePriceLinkLabelText,
		
		/// <summary>
		/// Second alternative style, which has no separate bid and ask colours.
		/// </summary>
		SecondAlternativeTradablePrice,
		SecondAlternativeIndicativePrice,
		SecondAlternativeOldPrice,

		/// <summary>
		/// Disabled variants of the second alternative style.
		/// </summary>
		SecondAlternativeTradablePriceDisabled,
		SecondAlternativeIndicativePriceDisabled,
		SecondAlternativeOldPriceDisabled,

		/// <summary>
		/// Text colours for the second alternative style.
		/// </summary>
		SecondAlternativeTradablePriceText,
		SecondAlternativeIndicativePriceText,
		SecondAlternativeOldPriceText,

		/// <summary>
		/// Link label text colour in the second alternative style.
		/// </summary>
		SecondAlternativePriceLinkLabelText,

		// Further colour roles, numbered after the ones above.
		AlternativeIndicativePriceBuyingSelling,
		AlternativeIndicativePriceBuyingSellingDisabled,
		AlternativeIndicativePriceSellingBuying,
		AlternativeIndicativePriceSellingBuyingDisabled,
		AlternativeTradablePriceBuyingSelling,
		AlternativeTradablePriceBuyingSellingDisabled,
		AlternativeTradablePriceSellingBuying,
		AlternativeTradablePriceSellingBuyingDisabled,
		Background,
		Black,
		BoardSeparator,
		Chart_HighlightColor,
		ContainerBackground,
		ControlLight,
		DangerText,
		ErrorMessage,
		FormBackground,
		FormColor,
		GridBackground,
		GridRegularAlt,
		Hyperlink,
		KeyboardState,
		LinkLabelEnabledText,
		MenuBackground,
		ModuleBack,
		ModuleBackground,
		Negative,
		NegativeCurrencyForColour,
		NegativeNumber,
		NegativeText,
		NegativeValueWarning,
		NormalText,
		OpenPositionLimit,
		OpenPositionStop,
		PopUpHeaderPanel,
		PriceActiveText,
		PriceButtonAsk,
		PriceButtonBid,
		PriceDown,
		PriceRejected,
		PriceUp,
		Prices,
		ProfitLossValue,
		ProfitLossValueNegative,
		ReadOnly,
		ReadOnlyBackground,
		ReadOnlyTextBoxBack,
		SeaGreen,
		SideNetPositionDisclosed,
		SideNetPositionInAlert,
		StandardEditControlBackground,
		SummaryPanelBackground,
		TabBackground,
		TradablePrice,
		TradablePriceDisabled,
		TriggerLabelDescription,
		TriggerLevelBuy,
		TriggerLevelSell,
		ValidationError,
		ValueMightyBad,
		WindowColor,

		/// <summary>Background of read-only fields the user may still select and copy from</summary>
		ActiveReadOnlyField = ReadOnlyTextBoxBack,

		// Names the callers use.
		ReadOnlyField = ReadOnlyBackground,
		TextBoxBackgroundReadOnly = ReadOnlyBackground,
		MainWindow = Window,
		BackgroundPanel = Window,
		/// <summary>Background of a tile's information box (SummerTile)</summary>
		Temp = WindowColor + 1,
		/// <summary>The standard background of a control (a plain text box)</summary>
		Default = Control,

		/// <summary>Background of display-only fields and of fields not yet updated</summary>
		Static = ReadOnlyTextBoxBack,
		Status_NotUpdated_Background = ReadOnlyTextBoxBack,

		// Names the futures ticket uses: read-only fields and the module's own background.
		ReadonlyText = ReadOnlyTextBoxBack,
		ControlPanel = Background,

		// Names TradeMaker's order panels use: their read-only boxes and their panels.
		ReadOnlyTextBoxBG = ReadOnlyTextBoxBack,
		ColorDialog = ReadOnlyTextBoxBack,
		ColorPanel = ContainerBackground,
		Tradeable = ContainerBackground,
	}
}
