namespace Dalneza.FrontEnd.ClientStation.Modules
{
    /// <summary>
    ///    A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal sealed class Strings : ResourceStrings
    {
        #region Fields
        private static Strings s_instance;
        private static readonly object s_syncObject = new object();
        #endregion

        #region Properties
        internal static string ColumnSpread
        {
            get
            {
                return GetStringInternal("ColumnSpread");
            }
        }
        
        internal static string ColumnAskBuy
        {
            get
            {
                return GetStringInternal("ColumnAskBuy");
            }
        }
        
        internal static string ColumnAskYield
        {
            get
            {
                return GetStringInternal("ColumnAskYield");
            }
        }
        
        internal static string ColumnBidSell
        {
            get
            {
                return GetStringInternal("ColumnBidSell");
            }
        }
        
        internal static string ColumnBidYield
        {
            get
            {
                return GetStringInternal("ColumnBidYield");
            }
        }

        internal static string ColumnDelay
        {
            get
            {
                return GetStringInternal("ColumnDelay");
            }
        }
        
        internal static string ColumnDescription
        {
            get
            {
                return GetStringInternal("ColumnDescription");
            }
        }
        
        internal static string ColumnExpiryDate
        {
            get
            {
                return GetStringInternal("ColumnExpiryDate");
            }
        }

        internal static string ColumnLastTradingDate
        {
            get
            {
                return GetStringInternal("ColumnLastTradingDate");
            }
        }

        internal static string ColumnMarketName
        {
            get
            {
                return GetStringInternal("ColumnMarketName");
            }
        }

        internal static string ColumnValueDate
        {
            get
            {
                return GetStringInternal("ColumnValueDate");
            }
        }
        
        internal static string ColumnSymbol
        {
            get
            {
                return GetStringInternal("ColumnSymbol");
            }
        }
        
        internal static string ColumnAmount
        {
            get
            {
                return GetStringInternal("ColumnAmount");
            }
        }
        
        internal static string ColumnCurrency
        {
            get
            {
                return GetStringInternal("ColumnCurrency");
            }
        }
        
        internal static string ColumnEnableTrading
        {
            get
            {
                return GetStringInternal("ColumnEnableTrading");
            }
        }
        
        internal static string ColumnExchange
        {
            get
            {
                return GetStringInternal("ColumnExchange");
            }
        }
        
        internal static string ColumnInstrumentType
        {
            get
            {
                return GetStringInternal("ColumnInstrumentType");
            }
        }
        
        internal static string ColumnLastUpdateDate
        {
            get
            {
                return GetStringInternal("ColumnLastUpdateDate");
            }
        }
        
        internal static string ColumnLotSize
        {
            get
            {
                return GetStringInternal("ColumnLotSize");
            }
        }
        
        internal static string ColumnInstrumentGroupName
        {
            get
            {
                return GetStringInternal("ColumnInstrumentGroupName");
            }
        }
        
        internal static string ColumnExchangeMarket
        {
            get
            {
                return GetStringInternal("ColumnExchangeMarket");
            }
        }
        
        internal static string ColumnNetPosition
        {
            get
            {
                return GetStringInternal("ColumnNetPosition");
            }
        }

        internal static string ColumnNewsAlert
        {
            get
            {
                return GetStringInternal("ColumnNewsAlert");
            }
        }

        internal static string ColumnOpenInterest
        {
            get
            {
                return GetStringInternal("ColumnOpenInterest");
            }
        }
        
        internal static string ColumnLastPriceUpdate
        {
            get
            {
                return GetStringInternal("ColumnLastPriceUpdate");
            }
        }

        internal static string ContextMenuExposurePanel
        {
            get
            {
                return GetStringInternal("ContextMenuExposurePanel");
            }
        }
        
        internal static string ContextMenuFont
        {
            get
            {
                return GetStringInternal("ContextMenuFont");
            }
        }
        
        internal static string ContextMenuHeaderPanel
        {
            get
            {
                return GetStringInternal("ContextMenuHeaderPanel");
            }
        }

        internal static string ContextMenuShowNetPosition
        {
            get
            {
                return GetStringInternal("ContextMenuShowNetPosition");
            }
        }
        
        internal static string ContextMenuShowForwardInfo
        {
            get
            {
                return GetStringInternal("ContextMenuShowForwardInfo");
            }
        }
        
        internal static string ContextMenuShowHighLow
        {
            get
            {
                return GetStringInternal("ContextMenuShowHighLow");
            }
        }

        internal static string ContextMenuShowForwardSpot
        {
            get
            {
                return GetStringInternal("ContextMenuShowForwardSpot");
            }
        }

        internal static string ContextMenuShowForwardSwap
        {
            get
            {
                return GetStringInternal("ContextMenuShowForwardSwap");
            }
        }

        internal static string ContextMenuShowPriceMovement
        {
            get
            {
                return GetStringInternal("ContextMenuShowPriceMovement");
            }
        }
        
        internal static string ContextMenuViewBoard
        {
            get
            {
                return GetStringInternal("ContextMenuViewBoard");
            }
        }
        
        internal static string ContextMenuViewGrid
        {
            get
            {
                return GetStringInternal("ContextMenuViewGrid");
            }
        }
        
        internal static string ContextMenuDissolveInstrumentGroup
        {
            get
            {
                return GetStringInternal("ContextMenuDissolveInstrumentGroup");
            }
        }
        
        internal static string ErrorInstrumentRejected2
        {
            get
            {
                return GetStringInternal("ErrorInstrumentRejected2");
            }
        }

        internal static string ErrorIllegalDisplayMode
        {
            get
            {
                return GetStringInternal("ErrorIllegalDisplayMode");
            }
        }
        
        internal static string ErrorLoadingPriceFeed
        {
            get
            {
                return GetStringInternal("ErrorLoadingPriceFeed");
            }
        }
        
        internal static string ErrorLoadingDisplayComponent
        {
            get
            {
                return GetStringInternal("ErrorLoadingDisplayComponent");
            }
        }
        
        internal static string ErrorMaxInstrumentsReached1
        {
            get
            {
                return GetStringInternal("ErrorMaxInstrumentsReached1");
            }
        }
        
        internal static string ErrorPersistingInstrument
        {
            get
            {
                return GetStringInternal("ErrorPersistingInstrument");
            }
        }
        
        internal static string ErrorRetrievingInstrument
        {
            get
            {
                return GetStringInternal("ErrorRetrievingInstrument");
            }
        }
        
        internal static string ErrorInvalidAmount
        {
            get
            {
                return GetStringInternal("ErrorInvalidAmount");
            }
        }
        
        internal static string ErrorPriceSubscriptionFailed3
        {
            get
            {
                return GetStringInternal("ErrorPriceSubscriptionFailed3");
            }
        }
        
        internal static string CfdPrice
        {
            get
            {
                return GetStringInternal("CfdPrice");
            }
        }
        
        internal static string SharePrice
        {
            get
            {
                return GetStringInternal("SharePrice");
            }
        }
        
        internal static string ShowingAccount1
        {
            get
            {
                return GetStringInternal("ShowingAccount1");
            }
        }
        
        internal static string TradePanelTitle1
        {
            get
            {
                return GetStringInternal("TradePanelTitle1");
            }
        }
        
        internal static string ChooseInstrument
        {
            get
            {
                return GetStringInternal("ChooseInstrument");
            }
        }

        internal static string HighLowPricesLabel2
        {
            get
            {
                return GetStringInternal("HighLowPricesLabel2");
            }
        }

        internal static string BoardSpotLabel
        {
            get
            {
                return GetStringInternal("BoardSpotLabel");
            }
        }
        
        internal static string BoardSwapLabel
        {
            get
            {
                return GetStringInternal("BoardSwapLabel");
            }
        }

        internal static string BoardValueDateLabel
        {
            get
            {
                return GetStringInternal("BoardValueDateLabel");
            }
        }

        internal static string TooltipCloseBoard
        {
            get
            {
                return GetStringInternal("TooltipCloseBoard");
            }
        }
        
        internal static string TooltipViewBoard
        {
            get
            {
                return GetStringInternal("TooltipViewBoard");
            }
        }
        
        internal static string TooltipViewGrid
        {
            get
            {
                return GetStringInternal("TooltipViewGrid");
            }
        }
        
        internal static string TooltipPercentChangeColumnHeader1
        {
            get
            {
                return GetStringInternal("TooltipPercentChangeColumnHeader1");
            }
        }
        
        internal static string TooltipPriceListInstrument2
        {
            get
            {
                return GetStringInternal("TooltipPriceListInstrument2");
            }
        }
        
        internal static string TooltipPriceListInstrumentForward3
        {
            get
            {
                return GetStringInternal("TooltipPriceListInstrumentForward3");
            }
        }
        
        internal static string TooltipListNetPositions
        {
            get
            {
                return GetStringInternal("TooltipListNetPositions");
            }
        }
        
        internal static string GroupSelectorTitle
        {
            get
            {
                return GetStringInternal("GroupSelectorTitle");
            }
        }

        public static string PositionBuildupTooltip
        {
            get
            {
                return GetStringInternal("PositionBuildupTooltip");
            }
        }

        public static string TooltipListNews
        {
            get
            {
                return GetStringInternal("TooltipListNews");
            }
        }
        #endregion

        #region Construction
        
        private Strings() :
            base(typeof(Strings))
        {
        }
        #endregion

        #region Utility Methods
        private static Strings Instance
        {
            get
            {
                lock (s_syncObject)
                {
                    if (s_instance == null)
                    {
                        s_instance = new Strings();
                    }
                    return s_instance;
                }
            }
        }

        private static string GetStringInternal(string name)
        {
            return Instance.GetStringBase(null, name);
        }
        #endregion
    }
}
