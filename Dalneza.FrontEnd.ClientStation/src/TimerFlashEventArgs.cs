/*
 * Event data holding a single DeciSec value, set at construction and read-only afterwards.
 */
using System;

namespace Dalneza.FrontEnd.ClientStation
{
    public class TimerFlashEventArgs : EventArgs
    {
        public TimerFlashEventArgs(int deciSec)
        {
            DeciSec = deciSec;
        }

        public int DeciSec { get; private set; }
    }
}
