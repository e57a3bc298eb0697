/*
 * Exposes a System.Timers timer through ITimer by forwarding start, stop, enabling and Elapsed
 * subscriptions to it.
 */
using System.Timers;
using Dalneza.FrontEnd.ClientStation.Modules.ViewModels.Interfaces;

namespace Dalneza.FrontEnd.ClientStation.Modules.ViewModels
{
    /// <summary>
    /// <see cref="ITimer"/> over a System.Timers timer.
    /// </summary>
    public class TimerWithInterface : ITimer
    {
        private readonly Timer _timer;

        public TimerWithInterface(Timer timer)
        {
            _timer = timer;
        }

        public event ElapsedEventHandler Elapsed
        {
            // Handlers attach directly to the wrapped timer, so the sender they receive is that
            // timer, not this wrapper.
            add { _timer.Elapsed += value; }
            remove { _timer.Elapsed -= value; }
        }

        public bool Enabled
        {
            set { _timer.Enabled = value; }
        }

        public void Stop()
        {
            _timer.Stop();
        }

        public void Start()
        {
            _timer.Start();
        }
    }
}
