namespace Dalneza.FrontEnd.ClientStation.Modules
{
    /// <summary>
    /// The different exercise methods of an option.
    /// </summary>
    public enum ExerciseMethodType
    {
        /// <summary>
        /// Zero, the default for an unset field, means no exercise method.
        /// </summary>
        None = 0,
        Spot = 1,
        Cash = 2,
        /// <summary>
        /// Holds 3, the sum of Spot and Cash.
        /// </summary>
        SpotAndCash = 3
    }
}
