namespace Dalneza.Mits2.Communication.Clients
{
    /// <summary>
    /// The first byte of a contract option exercise request: what is exercised.
    /// </summary>
    public enum ExerciseTypes : byte
    {
        /// <summary>A whole position, given by its id.</summary>
        ExercisePosition = 1,

        /// <summary>A number of contracts of the instrument.</summary>
        PartialExercise = 2
    }
}
