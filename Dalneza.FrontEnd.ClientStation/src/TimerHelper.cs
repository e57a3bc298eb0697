/*
 * Gives unsigned millisecond tick counts and finds elapsed time by unsigned subtraction, so one
 * wraparound of the counter still yields the right difference.
 */
using System;

namespace Dalneza.FrontEnd.ClientStation
{
    public static class TimerHelper
    {
        [CLSCompliant(false)]
        public static UInt32 TickCount
        {
            get
            {
                return (UInt32)Environment.TickCount;
            }
        }

        [CLSCompliant(false)]
        public static UInt32 GetElapsedTicks(UInt32 startTicks)
        {
            var time = TickCount;
            // Start 4294967290 and now 10 give 16.
            return (UInt32)(time - startTicks);
        }
    }
}
