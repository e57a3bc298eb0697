/*
 * Distance unit codes run from 0 to 6, with Absolute 4, PriceCurrency 5 and Points 6 set
 * explicitly. The many aliases add no values, so the default is None.
 */
namespace Dalneza.Mits2.Communication
{
	public enum DistanceFormat
	{
		None,
		Percentage,
		Pips,
		Ticks,
		NotSet = None,
		Undefined = None,
		Unknown = None,
		Unspecified = None,
		Default = None,
		Invalid = None,
		Disabled = None,
		Percent = Percentage,
		Percents = Percentage,
		percentage = Percentage,
		Pip = Pips,
		pips = Pips,
		dfPips = Pips,
		AbsolutePips = Pips,
		Tick = Ticks,
		ticks = Ticks,
		Absolute = 4,
		RawPrice = Absolute,
		Price = Absolute,
		PriceCurrency = 5,
		Points = 6,
	}
}
