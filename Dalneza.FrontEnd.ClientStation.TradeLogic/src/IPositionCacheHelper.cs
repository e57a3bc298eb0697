/*
 * Declares a helper driving a supplied Windows Forms Timer, which ticks on the UI thread, with a
 * validity flag and a PositionCacheState.
 */
using System.Windows.Forms;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation
{
    public interface IPositionCacheHelper
    {
        void InitializeTimer(Timer timer);
        bool IsValid { get; set; }
        PositionCacheState State { get; }

        void StartTimer();
        void StopTimer();
        bool TimerIsRunning();
    }
}
