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

        // Further names the callers use. Names for "nothing wrong" are None, names for the
        // three levels are aliases of them, so the highest-status rule keeps working.
        Valid = None,
        OK = None,
        Success = None,
        Info = Information,
        Yellow = Warning,
        Failed = Error,
        Invalid = Error,

        // Conditions that block an action like an error does; they rank above Error.
        Deactivated = 4,
        Low = 5,
        NotRequested = 6,
    }
}
