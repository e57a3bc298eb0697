namespace Dalneza.FrontEnd.ClientStation.Modules
{
    internal sealed class Strings : ResourceStrings
    {
        private static Strings s_instance = null;
        public static string FuturesAllocatedPosition4 
        { 
            get { return GetStringInternal ("FuturesAllocatedPosition4");
                        } 
        }

        public static string FuturesClosePositionSummary4 
        { 
            get { return GetStringInternal ("FuturesClosePositionSummary4");
                        } 
        }

        public static string FuturesCloseNetPositionSummary5 
        { 
            get { return GetStringInternal ("FuturesCloseNetPositionSummary5");
                        } 
        }

        public static string FuturesCloseAllocSummaryFirstPart1 
        { 
            get { return GetStringInternal ("FuturesCloseAllocSummaryFirstPart1");
                        } 
        }

        public static string FuturesCloseAllocSummarySecondPart5 
        { 
            get { return GetStringInternal ("FuturesCloseAllocSummarySecondPart5");
                        } 
        }

        public static string FuturesCloseAllocDetailedSummary7 
        { 
            get { return GetStringInternal ("FuturesCloseAllocDetailedSummary7");
                        } 
        }

        public static string SummaryTotalCostMarginRequirements4 
        { 
            get { return GetStringInternal ("SummaryTotalCostMarginRequirements4");
                        } 
        }

        public static string InformationItemInitialMargin1 
        { 
            get { return GetStringInternal ("InformationItemInitialMargin1");
                        } 
        }

        public static string InformationItemMaintenanceMargin1 
        { 
            get { return GetStringInternal ("InformationItemMaintenanceMargin1");
                        } 
        }

        public static string TooltipJoinBidButtonDuration1 
        { 
            get { return GetStringInternal ("TooltipJoinBidButtonDuration1");
                        } 
        }

        public static string TooltipJoinOfferButtonDuration1 
        { 
            get { return GetStringInternal ("TooltipJoinOfferButtonDuration1");
                        } 
        }

        public static string TooltipSellBidButtonDuration1 
        { 
            get { return GetStringInternal ("TooltipSellBidButtonDuration1");
                        } 
        }

        public static string TooltipBuyOfferButtonDuration1 
        { 
            get { return GetStringInternal ("TooltipBuyOfferButtonDuration1");
                        } 
        }

        public static string MarketDepthTitle 
        { 
            get { return GetStringInternal ("MarketDepthTitle");
                        } 
        }

        public static string MarketDepthTitleWithCurrency1 
        { 
            get { return GetStringInternal ("MarketDepthTitleWithCurrency1");
                        } 
        }

        public static string ErrorUnsupportedInstrument1 
        { 
            get { return GetStringInternal ("ErrorUnsupportedInstrument1");
                        } 
        }

        private Strings() : base( typeof(Strings))
        {
        }

        private static Strings Instance
        { 
            get 
            {
                lock( s_syncObject)
                {
                    if( s_instance == null)
                    {
                        s_instance = new Strings();
                    }
                    return s_instance;
                }
            }
        }

        private static string GetStringInternal( string name)
        {
            return Instance.GetStringBase( null, name);
        }

        private static readonly object s_syncObject = new object();
    }
}
