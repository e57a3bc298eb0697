namespace Dalneza.FrontEnd.ClientStation.Modules
{
    public static class UIMessageUtils
    {
        /// <summary>
        /// Callers pick the severity shown for an on-screen message from these three values.
        /// </summary>
        public enum MessageType { Error, Warning, Information }

        /// <summary>
        /// Shows the message in the module's message spot with the status icon of its type.
        /// </summary>
        public static void ShowMessage(ModulePlugIn modulePlugin, string message, MessageType messageType)
        {
            StatusIcon icon = messageType == MessageType.Error ? StatusIcon.Error
                : messageType == MessageType.Warning ? StatusIcon.Warning : StatusIcon.Information;
            modulePlugin.Host.ShowMessage(modulePlugin, message, (int)icon);
        }
    }
}
