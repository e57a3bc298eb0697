/*
 * Gives each forex strategy its own bit, so a set of strategies is their bitwise OR and combined
 * members such as StraddleOrStrangle name common sets.
 */
using System;

namespace Dalneza.Mits2.Communication
{
	[Serializable, Flags]
	public enum ForexOptionStrategyTypes
	{
        None                = 0,
		VanillaCall		    = 0x1,
		VanillaPut		    = 0x2,
		OneTouch		    = 0x4,
		NoTouch		        = 0x8,
        /// <summary>
        /// Vanilla is 0x3, BinaryTouch 0xC and All 0xF, so test for a strategy with a mask rather
        /// than equality.
        /// </summary>
        Vanilla = VanillaCall | VanillaPut,
        BinaryTouch=OneTouch|NoTouch,
		All		            = VanillaCall | VanillaPut | OneTouch | NoTouch,
        ALL = All,
        CALL = VanillaCall,
        Call = VanillaCall,
        PUT = VanillaPut,
        Put = VanillaPut,
        VANILLA = Vanilla,
        ONE_TOUCH = OneTouch,
        NO_TOUCH = NoTouch,
        IBOneTouch = OneTouch,
        IBNoTouch = NoTouch,
        BINARY_TOUCH = BinaryTouch,
        Touch = BinaryTouch,
        /// <summary>
        /// The two sell members take the top bits 0x800000 and 0x1000000, while
        /// ForexVanillaOption_BuyPut reuses 0x2.
        /// </summary>
        ForexVanillaOption_SellCall = 0x800000,
        ForexVanillaOption_BuyPut = VanillaPut,
        ForexVanillaOption_SellPut = 0x1000000,
        NA = None,
        NotConfigured = None,
        Undefined = None,
        Unknown = None,
        /// <summary>
        /// From CallSpread on each strategy takes the next bit from 0x10, leaving 0x2000000 as the
        /// lowest free bit.
        /// </summary>
        CallSpread = 0x10,
        PutSpread = 0x20,
        Straddle = 0x40,
        Strangle = 0x80,
        StraddleOrStrangle = Straddle | Strangle,
        Butterfly = 0x100,
        Risk = 0x200,
        AllCompoundBackspread = 0x400,
        AllMultileg = Vanilla,
        Barrier = 0x800,
        ForexSingleBarrierOption_UpAndIn = 0x1000,
        ForexSingleBarrierOption_DownAndIn = 0x2000,
        ForexDoubleBarrierOption = 0x4000,
        Digital = 0x8000,
        DigitalRange = 0x10000,
        DigitalTrend = 0x20000,
        GoOut = 0x40000,
        StayIn = 0x80000,
        Spot = 0x100000,
        Forward = 0x200000,
        ForwardOrSpot = Spot | Forward,
        Forex = ForwardOrSpot,
        Outright = Forward,
        /// <summary>
        /// Option equals All, 0xF, so masking with it misses barrier, digital and spread bits;
        /// AllMultileg likewise is only 0x3.
        /// </summary>
        Option = All,
        Other = 0x400000,
	}
}
