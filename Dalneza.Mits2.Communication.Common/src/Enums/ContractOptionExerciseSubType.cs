namespace Dalneza.Mits2.Communication.Enums
{
    /// <summary>
    /// Describes a optionExerciseRequest subType.
    /// Sub types must start from 1.
    /// </summary>
    public enum ContractOptionExerciseSubType :byte
    {
        /// <summary>
        /// Undefined, should never be used.
        /// </summary>
        ContractOptionExerciseUndefined=0,

        /// <summary>
        /// Value 1 is the first valid subtype, and 0 stays reserved as undefined.
        /// </summary>
        ContractOptionExerciseAggregate=1,

        ContractOptionExercisePosition=2,
    }
}
