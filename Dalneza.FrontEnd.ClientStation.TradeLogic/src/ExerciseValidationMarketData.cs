/*
 * Carries the underlying's last value, compared with the strike to judge out-of-the-money
 * exercises.
 */
namespace Dalneza.FrontEnd.ClientStation
{
	public class ExerciseValidationMarketData
	{
		public double UnderlyingLastValue { get; set; }
	}
}
