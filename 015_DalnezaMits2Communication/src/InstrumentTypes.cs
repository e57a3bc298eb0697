using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace Dalneza.Mits2.Communication
{
	/// <summary>
	/// The members are bits, but AllInstruments is -1 with every bit set, so AllInstruments &amp; x
	/// == x for any x. CA2217 is suppressed because some members, such as ForexMoveForward, are not
	/// single bits.
	/// </summary>
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1008:EnumsShouldHaveZeroValue")]
	[SuppressMessage("Microsoft.Usage", "CA2217:DoNotMarkEnumsWithFlags")]
	[Serializable, Flags]
	public enum InstrumentTypes
	{
		[ComAliasName("ClmNoInstrument")]
		NoInstrument = 0,
        [ComAliasName("ClmAllInstruments")]
        AllInstruments=-1,
		[ComAliasName("ClmForexSpot")]
		ForexSpot = 1,
		[ComAliasName("ClmForexForward")]
		ForexForward = 2,
	    /// <summary>
	    /// ForexMoveForward is 3, the same as ForexSpot | ForexForward, so
	    /// HasFlag(ForexMoveForward) is true for any value holding both of those bits.
	    /// </summary>
	    [ComAliasName("ClmForexMoveForward")]
        [Obsolete("unused")]
		ForexMoveForward = 3,
		[SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "OTC")]
		[ComAliasName("ClmForexSpotOTCOptionEU")]
		ForexSpotOTCOptionEU = 4,
        /// <summary>
        /// ForexAll is 1|2|3|4|8192|16384|32768|65536|131072 = 0x3E007. It leaves out 8, which is
        /// ContractFutures.
        /// </summary>
        ForexAll            = (ForexSpot | ForexForward | ForexMoveForward | ForexSpotOTCOptionEU | ForexKnockInOption | ForexKnockOutOption | ForexBinaryOption | ForexOneTouchOption | ForexNoTouchOption),

        [ComAliasName("ClmContractFutures")]
        ContractFutures         = 8,
        [ComAliasName("ClmContractOptions")]
        FuturesOptions          = 16,
		[ComAliasName("ClmShares")]
		Shares                  = 32,
		[ComAliasName("ClmShareOptions")]
		StockOptions            = 64,
        [ComAliasName("ClmContractsForDifference")]
		ContractsForDifference  = 128,
		[ComAliasName("ClmBonds")]
		Bonds                   = 256,
		[ComAliasName("ClmMutualFunds")]
		MutualFunds             = 512,
        /// <summary>
        /// ManagedFunds shares 512 with MutualFunds and compares equal to it.
        /// </summary>
        [Obsolete("Do NOT use this! Use MutualFunds")]
		ManagedFunds            = 512,
		[SuppressMessage("Microsoft.Naming", "CA1726:UsePreferredTerms", MessageId = "Indices")]
		[ComAliasName("ClmIndices")]
		Indices                 = 1024,
		[ComAliasName("ClmCash")]
		Cash                    = 2048,
        [ComAliasName("ClmCFDonFutures")]
        CfdOnFutures            = 4096,
        /// <summary>
        /// IndexCfd is 1024|128 = 1152. It is a combination of bits, not a bit of its own.
        /// </summary>
        IndexCfd                = (Indices | ContractsForDifference),
		[ComAliasName("ClmKnockInOption")]
		ForexKnockInOption      = 8192,
		[SuppressMessage("Microsoft.Naming", "CA1702:CompoundWordsShouldBeCasedCorrectly", MessageId = "KnockOut")]
		[ComAliasName("ClmKnockOutOption")]
		ForexKnockOutOption     = 16384,
		[ComAliasName("ClmBinaryOption")]
		ForexBinaryOption       = 32768,
		[ComAliasName("ClmOneTouchOption")]
		ForexOneTouchOption     = 65536,
		[ComAliasName("ClmNoTouchOption")]
		ForexNoTouchOption      = 131072,
        /// <summary>
        /// These are 262144, 524288 and 1048576, the next free bits after ForexNoTouchOption =
        /// 131072.
        /// </summary>
        StockIndexOptions=1<<18,
        [ComAliasName("ClmFuturesStrategies")]
        FuturesStrategies       = 1<<19,
        CfdOnIndexOptions       =1<<20,

        /// <summary>
        /// This is 0x3E004, which is ForexAll without the spot and forward bits.
        /// </summary>
        ForexOptionsAll    =   (ForexSpotOTCOptionEU | ForexKnockInOption | ForexKnockOutOption | ForexBinaryOption | ForexOneTouchOption | ForexNoTouchOption),
        /// <summary>
        /// This is 16|64|262144 = 262224.
        /// </summary>
        ContractOptionsAll=FuturesOptions|StockOptions|StockIndexOptions
	}
}
