/*
 * Defines an integer enumeration with None = 0, Spot = 1 and Cash = 2.
 */
namespace Dalneza.FrontEnd.ClientStation.Modules.Components
{
    public enum ExerciseMethodType : int
    {
        None = 0,
        Spot = 1,
        Cash = 2,
    }
} // namespace Dalneza.FrontEnd.ClientStation.Modules.Components
