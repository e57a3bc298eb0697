namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Shows a user message in the module host's message spot with the status icon of its type.
    /// </summary>
    public static class ModuleHostExtensions
    {
        public static void ShowMessage(this IModuleHost host, IModule caller, string message, MessageType messageType)
        {
            StatusIcon icon = messageType == MessageType.Error ? StatusIcon.Error
                : messageType == MessageType.Warning ? StatusIcon.Warning : StatusIcon.Information;
            host.ShowMessage(caller, message, (int)icon);
        }
    }
}
