/*
 * Reports through one read-only flag whether a control is visible.
 */
using Dalneza.FrontEnd.ClientStation.Modules.ViewModels;


namespace Dalneza.FrontEnd.ClientStation.Modules.Panels.Interfaces
{
    public interface IControlVisibility
    {
        bool IsControlVisible { get; }
    }
}
