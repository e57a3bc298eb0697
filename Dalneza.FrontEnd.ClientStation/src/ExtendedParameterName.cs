/*
 * Holds the string keys that name extended parameters, such as "flow".
 */
namespace Dalneza.FrontEnd.ClientStation
{
	public static class ExtendedParameterName
	{
		public const string Flow = "flow";
		public const string PositionCount = "PositionCount";
		public const string ExerciseMethodType = "ExerciseMethod";
	}
}
