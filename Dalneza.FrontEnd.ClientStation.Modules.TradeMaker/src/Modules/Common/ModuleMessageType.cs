namespace Dalneza.FrontEnd.ClientStation.Modules.Common
{
    /// <summary>
    /// The kinds of message UIMessageUtils shows in a module's info bar, as the icon ids the host
    /// shows with them; Clear has no icon.
    /// </summary>
    public enum ModuleMessageType
    {
        Clear = 0,
        Error = StatusIcon.Error,
        Warning = StatusIcon.Warning,
        Information = StatusIcon.Information
    }
}
