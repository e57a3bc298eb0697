using System;

namespace Dalneza.Mits2.Communication.Enums
{
    /// <summary>
    /// List of flags used to indicate subtypes allowed for a given instrument type.
    /// Sent as eg ContractResponse.ContractView[].BitMask field.<br/>
    /// The numeric values of this must be <c>2^InstrumentSubTypes</c>.
    /// </summary>
    /// <remarks>
    /// Also, it doesnt make sense to treat Energy as just another spot(stock, forex, CFD).
    /// Take the SpotDisplayProvider-InstrumentBitmask or something out of generic connect-control<br/>
    /// Needs to know the instrument type/content and decide on the fly WHICH bitmask to use. (not hardcode it's one)
    /// </remarks>
    [Flags]
    public enum InstrumentSubTypeMask
    {
        /// <summary>
        /// A bitmask field in the stocklistresponse mean:'the subtype does not matter'. 
        /// This is because ESPairs and "genuine" spots were under
        /// different instrumentgroups, and it made tests fail.
        /// <para>value=0</para>
        /// </summary>
        Undefined = 0,
        
        /// <summary>
        /// NoSubType.
        /// <para>value=2^0</para>
        /// </summary>
        NoSubType = 1,

        /// <summary>
        /// 
        /// <para>value=2^1</para>
        /// </summary>
        Etf = 2,
        
        /// <summary>
        /// 
        /// <para>value=2^2</para>
        /// </summary>
        Rights = 4,
        
        /// <summary>
        /// 
        /// <para>value=2^3</para>
        /// </summary>
        Warrant = 8,

        /// <summary>
        /// 
        /// <para>value=2^4</para>
        /// </summary>
        Etn = 16,

        /// <summary>
        /// 
        /// <para>value=2^5</para>
        /// </summary>
        Etc=32,

        /// <summary>
        /// 
        /// <para>value=2^6</para>
        /// </summary>
        Continuous = 64,

        /// <summary>
        /// 
        /// <para>value=2^7</para>
        /// </summary>
        StockOption = 128,

        /// <summary>
        /// 
        /// <para>value=2^8</para>
        /// </summary>
        FutureOption = 256,
        
        /// <summary>
        /// 
        /// <para>value=2^9</para>
        /// </summary>
        StockIndexOption = 512,

        /// <summary>
        /// 
        /// <para>value=2^10</para>
        /// </summary>
        PreciousMetals = 1024,

        /// <summary>
        /// 
        /// <para>value=2^11</para>
        /// </summary>
        FutureStrategy = 2048,

        /// <summary>
        /// 
        /// <para>value=2^13</para>
        /// </summary>
        Ndf=8192,

        /// <summary>
        /// 
        /// <para>value=2^14</para>
        /// </summary>
        Fund=16384,

        /// <summary>
        /// 
        /// <para>value=2^16</para>
        /// </summary>
        ZeroDiscountBonds=65536,

        /// <summary>
        /// 
        /// <para>value=2^17</para>
        /// </summary>
        MixedDiscountBonds=131072,

        /// <summary>
        /// 
        /// <para>value=2^18</para>
        /// </summary>
        DiscountedBonds=262144,

        /// <summary>
        /// 
        /// <para>value=2^19</para>
        /// </summary>
        SpanishSicav = 524288,
        None = Undefined,
    }
}
