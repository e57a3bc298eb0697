namespace Dalneza.FrontEnd.ClientStation
{
    public enum ValidationStatus
    {
        /// <summary>
        /// The values rise with severity, so an overall status can be taken as the highest one.
        /// </summary>
        None,
        Information,
        Warning,
        Error,

        // Further members the callers use.
        Deactivated,
        Failed,
        Info,
        Invalid,
        Low,
        NotRequested,
        OK,
        Success,
        Valid,
        Yellow,
    }
}
