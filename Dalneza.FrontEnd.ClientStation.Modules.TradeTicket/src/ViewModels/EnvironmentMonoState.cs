/*
 * Supplies IEnvironment.TickCount from System.Environment.TickCount, the milliseconds since system
 * start.
 */
using Dalneza.FrontEnd.ClientStation.Modules.ViewModels.Interfaces;

namespace Dalneza.FrontEnd.ClientStation.Modules.ViewModels
{
    public class EnvironmentMonoState : IEnvironment
    {
        public int TickCount
        {
            get { return System.Environment.TickCount; }
        }
    }
}
