namespace Dalneza.FrontEnd.ClientStation.Modules.ViewModels.Interfaces
{
    /// <summary>
    /// Wraps the tick count so callers can substitute their own clock.
    /// </summary>
    public interface IEnvironment
    {
        //
        // Summary:
        //     x Gets the number of milliseconds that have elapsed since the system started.
        //
        // Returns:
        //     A 32-bit signed integer containing the amount of time in milliseconds that has
        //     passed since the last time the computer was started.
        int TickCount { get; }

    }
}
