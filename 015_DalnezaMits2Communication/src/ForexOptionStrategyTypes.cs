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
		All		            = VanillaCall | VanillaPut | OneTouch | NoTouch
	}
}
