/*
 * Holds an option exercise request: amount, market side, and whether exercise is partial.
 */
namespace Dalneza.FrontEnd.ClientStation
{
	public class ExerciseParameters
	{
		public bool PartialExercise { get; set; }

		public double Amount { get; set; }

		public MarketSide MarketSide { get; set; }
	}
}
