/*
 * Abstracts a System.Timers-style timer with an Elapsed event, a write-only Enabled flag, Start
 * and Stop.
 */
using System.Timers;


namespace Dalneza.FrontEnd.ClientStation.Modules.ViewModels.Interfaces
{
    public interface ITimer
    {
        event ElapsedEventHandler Elapsed;
        bool Enabled { set; }

        void Stop();
        void Start();
    }
}
