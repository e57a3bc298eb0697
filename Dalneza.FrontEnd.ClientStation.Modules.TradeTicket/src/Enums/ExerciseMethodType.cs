/*
 * Exercise methods. SpotAndCash is 3, which is the value of Spot and Cash taken together.
 */
using Dalneza.Mits2.Communication;

namespace Dalneza.FrontEnd.ClientStation.Modules.Enums
{
    public enum ExerciseMethodType
    {
        None = 0,
        Spot = 1,
        Cash = 2,
        SpotAndCash = 3,
    }
}
