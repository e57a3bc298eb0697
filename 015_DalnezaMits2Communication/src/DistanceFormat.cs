namespace Dalneza.Mits2.Communication
{
	/// <summary>
	/// The values are implicit: None 0, Percentage 1, Pips 2, Ticks 3. Reordering the members
	/// changes them.
	/// </summary>
	public enum DistanceFormat
	{
		None,
		Percentage,
		Pips,
		Ticks
	}
}
