/*
 * Shows user messages for a module, either as a modal dialog or on the host's info bar. Every
 * public entry point funnels into DoMessage or ResetMessage, which move onto the plugin's UI
 * thread with BeginInvoke when InvokeRequired is true. The UI-side method then builds the text
 * with ConstructMessage and routes it by DisplayMethod. Dialogs go through UserMessage, and
 * info-bar messages through modulePlugin.Host.ShowMessage with a ModuleMessageType code. With no
 * plugin, info-bar text is logged or, without a shell, shown in a MessageBox.
 */
using System;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Modules;

namespace Dalneza.FrontEnd.ClientStation.Modules.Common
{
    /// <summary>
    /// Helper class for displaying user messages. 
    /// </summary>
    static public class UIMessageUtils
    {
        /// <summary>
        /// Dialog shows a modal UserMessage box; InfoBar posts the text to the plugin host's
        /// message bar.
        /// </summary>
        public enum DisplayMethod
        {
            Dialog,
            InfoBar
        }

        /// <summary>
        /// LegalError is displayed exactly like Error in both display paths.
        /// </summary>
        private enum MessageType
        {
            Error,
            Warning,
            Information,
            LegalError
        };

        /// <summary>
        /// The signature mirrors DoMessageUI so the call can be queued with BeginInvoke, where
        /// descriptionParams travels as a single element of the argument array.
        /// </summary>
        private delegate void DoMessageDelegate(ModulePlugIn modulePlugin, DisplayMethod displayAs, MessageType msgType, string message, Exception ex, params object[] descriptionParams);
        public delegate void ErrorHandlerWithMessage(Exception ex, string message);

        /// <summary>
        /// Formats message with descriptionParams only when the array is non-null, so overloads
        /// that pass null may show literal braces. A params overload called with no extra arguments
        /// passes an empty array, which still goes through string.Format. A null message with null
        /// params fails on Length.
        /// </summary>
        private static string ConstructMessage(ModulePlugIn modulePlugin, MessageType msgType, string message, params object[] descriptionParams)
        {
            string displayString;
            if (descriptionParams != null)
            {
                displayString = string.Format(message, descriptionParams);

            }
            else
                displayString = message;

            // Remove '..' at the end to display only one '.' (old Legacy code!). 
            if (displayString.Length > 2 && !displayString.EndsWith("...") && displayString.EndsWith(".."))
            {
                // Example: "Saved.." becomes "Saved.", while "Loading..." keeps its ellipsis, and
                // a bare ".." is skipped by the length check.
                displayString = displayString.Remove(displayString.Length - 1, 1);
            }
            // Add '.' if the last letter of the message is mot it
            if (displayString.Length > 0 && Char.IsLetterOrDigit(displayString[displayString.Length - 1]))
            {
                // Example: "Connection lost" becomes "Connection lost."; text ending in "!" or ")"
                // gets nothing, and an empty string stays empty.
                displayString += ".";
            }

            return displayString;
        }

        /// <summary>
        /// With no plugin, or when already on its UI thread, DoMessageUI runs directly. Otherwise
        /// BeginInvoke queues it and returns at once, so the message appears after this call has
        /// returned.
        /// </summary>
        private static void DoMessage(ModulePlugIn modulePlugin, DisplayMethod displayAs, MessageType msgType, string message, Exception ex, params object[] descriptionParams)
        {
            //Ensures called on UI thread
            if (modulePlugin != null && modulePlugin.InvokeRequired)
            {
                modulePlugin.BeginInvoke(new DoMessageDelegate(DoMessageUI), modulePlugin, displayAs, msgType, message, ex, descriptionParams);
            }
            else
                DoMessageUI(modulePlugin, displayAs, msgType, message, ex, descriptionParams);
        }

        private static void DoMessageUI(ModulePlugIn modulePlugin, DisplayMethod displayAs, MessageType msgType, string message, Exception ex, params object[] descriptionParams)
        {
            string messageDescr = ConstructMessage(modulePlugin, msgType, message, descriptionParams);

            if (DisplayMethod.Dialog == displayAs)
            {
                switch (msgType)
                {
                    case MessageType.Error:
                    case MessageType.LegalError:
                        {
                            UserMessage.Error(messageDescr);
                        }
                        break;
                    case MessageType.Warning:
                        {
                            UserMessage.Warning(messageDescr);
                        }
                        break;
                    case MessageType.Information:
                        {
                            UserMessage.Information(messageDescr);
                        }
                        break;
                }
            }
            else if (DisplayMethod.InfoBar == displayAs)
            {
                // Defaults to Error. Each MessageType maps to the ModuleMessageType of the same
                // name, and LegalError maps to Error.
                ModuleMessageType messageKind = ModuleMessageType.Error;
                switch (msgType)
                {
                    case MessageType.Error:
                    case MessageType.LegalError:
                        {
                            messageKind = ModuleMessageType.Error;
                        }
                        break;
                    case MessageType.Warning:
                        {
                            messageKind = ModuleMessageType.Warning;
                        }
                        break;
                    case MessageType.Information:
                        {
                            messageKind = ModuleMessageType.Information;
                        }
                        break;
                }
                // Without a plugin there is no host bar. The text is logged at error level when a
                // shell exists, and otherwise shown in a MessageBox titled Error, whatever msgType
                // was.
                if (modulePlugin == null)
                {
                    if (ClientStation.Shell != null)
                    {
                        ClientStation.Log.ErrorFormat("TradeMaker.Common - {0}", messageDescr);
                    }
                    else
                    {
                        MessageBox.Show(messageDescr, "Error", MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
                    }
                }
                else
                {
                    modulePlugin.Host.ShowMessage(modulePlugin, messageDescr, (int)messageKind);
                }
            }
        }

        /// <summary>
        /// Clears the host bar by sending empty text with the Clear code; displayAs does not affect
        /// the outcome.
        /// </summary>
        private static void ResetMessageUI(ModulePlugIn modulePlugin, DisplayMethod displayAs)
        {
            if (modulePlugin != null)
            {
                modulePlugin.Host.ShowMessage(modulePlugin, string.Empty, (int)ModuleMessageType.Clear);
            }
        }

        /// <summary>
        /// Reached on the UI thread. True clears the bar; false shows the offline text as
        /// Information on the info bar. The public methods it calls re-check InvokeRequired and so
        /// run directly.
        /// </summary>
        private static void ReportServerAvailabilityUI(ModulePlugIn modulePlugin, bool bAvailable)
        {
            if (bAvailable)
            {
                ResetMessage(modulePlugin, DisplayMethod.InfoBar);
            }
            else
            {
                Information(modulePlugin, DisplayMethod.InfoBar, bAvailable ? Strings.OnlineModeMessage : Strings.OfflineModeMessage);
            }
        }

        /// <summary>
        /// Online sends an empty Information message rather than a Clear, which blanks the bar's
        /// text. Offline shows OfflineModeMessage, and when a method name is given, adds
        /// OperationWasntCompleted formatted with that name after a space. ConstructMessage may
        /// then append a period.
        /// </summary>
        public static void ReportServerAvailability(ModulePlugIn modulePlugin, Services.ConnectionStatus connectionStatus, string serviceMethodName)
        {
            switch (connectionStatus)
            {
                case Services.ConnectionStatus.Online:
                    Information(modulePlugin, DisplayMethod.InfoBar, string.Empty); ;
                    break;
                case Services.ConnectionStatus.Offline:
                    string msg;
                    if (String.IsNullOrEmpty(serviceMethodName))
                        msg = Strings.OfflineModeMessage;
                    else
                        msg = string.Concat(Strings.OfflineModeMessage, " ", string.Format(Strings.OperationWasntCompleted, serviceMethodName));
                    Information(modulePlugin, DisplayMethod.InfoBar, msg);
                    break;
            }
        }

        /// <summary>
        /// Overloads without descriptionParams pass null, so message is shown verbatim and never
        /// treated as a format string. C# picks these overloads over the params forms when no extra
        /// arguments are given.
        /// </summary>
        public static void LegalError(ModulePlugIn modulePlugin, DisplayMethod displayAs, string message, Exception ex)
        {
            DoMessage(modulePlugin, displayAs, MessageType.LegalError, message, ex, null);
        }

        public static void LegalError(ModulePlugIn modulePlugin, DisplayMethod displayAs, string message, Exception ex, params object[] descriptionParams)
        {
            DoMessage(modulePlugin, displayAs, MessageType.LegalError, message, ex, descriptionParams);
        }

        public static void Error(ModulePlugIn modulePlugin, DisplayMethod displayAs, string message, Exception ex)
        {
            DoMessage(modulePlugin, displayAs, MessageType.Error, message, ex, null);
        }

        public static void Error(ModulePlugIn modulePlugin, DisplayMethod displayAs, string message, Exception ex, params object[] descriptionParams)
        {
            DoMessage(modulePlugin, displayAs, MessageType.Error, message, ex, descriptionParams);
        }

        public static void Warning(ModulePlugIn modulePlugin, DisplayMethod displayAs, string message, Exception ex)
        {
            DoMessage(modulePlugin, displayAs, MessageType.Warning, message, ex, null);
        }

        public static void Warning(ModulePlugIn modulePlugin, DisplayMethod displayAs, string message, Exception ex, params object[] descriptionParams)
        {
            DoMessage(modulePlugin, displayAs, MessageType.Warning, message, ex, descriptionParams);
        }

        public static void Information(ModulePlugIn modulePlugin, DisplayMethod displayAs, string message)
        {
            DoMessage(modulePlugin, displayAs, MessageType.Information, message, null, null);
        }

        public static void Information(ModulePlugIn modulePlugin, DisplayMethod displayAs, string message, params object[] descriptionParams)
        {
            DoMessage(modulePlugin, displayAs, MessageType.Information, message, null, descriptionParams);
        }

        private delegate void ResetMessageDelegate(ModulePlugIn modulePlugin, DisplayMethod displayAs);
        /// <summary>
        /// Does nothing for Dialog or for a null plugin; otherwise clears the info bar on the
        /// plugin's UI thread.
        /// </summary>
        public static void ResetMessage(ModulePlugIn modulePlugin, DisplayMethod displayAs)
        {
            if (DisplayMethod.InfoBar == displayAs)
            {
                if (modulePlugin != null)
                {
                    //Ensures called on UI thread
                    if (modulePlugin.InvokeRequired)
                    {
                        modulePlugin.BeginInvoke(new ResetMessageDelegate(ResetMessageUI), modulePlugin, displayAs);
                    }
                    else
                        ResetMessageUI(modulePlugin, displayAs);
                }
            }
        }

        private delegate void ReportServerAvailabilityUIDelegate(ModulePlugIn modulePlugin, bool bAvailable);
        /// <summary>
        /// Unlike the other entry points, this dereferences modulePlugin without a null check, so a
        /// null plugin throws NullReferenceException.
        /// </summary>
        public static void ReportServerAvailability(ModulePlugIn modulePlugin, bool bAvailable)
        {
            //Ensures called on UI thread
            if (modulePlugin.InvokeRequired)
            {
                modulePlugin.BeginInvoke(new ReportServerAvailabilityUIDelegate(ReportServerAvailabilityUI), modulePlugin, bAvailable);
            }
            else
                ReportServerAvailabilityUI(modulePlugin, bAvailable);
        }

        private const string ReportInternalErrorsFlag = "ReportInternalErrorsFlag";
        /// <summary>
        /// Shows the generic internal-error text on the info bar only when the
        /// ReportInternalErrorsFlag app setting parses as true with bool.TryParse, which ignores
        /// case. A missing or unparsable value keeps it silent.
        /// </summary>
        public static void ReportInternalError(ModulePlugIn modulePlugin, Exception ex)
        {
            bool reportErrorInternalsToGUI = false;
            if (System.Configuration.ConfigurationManager.AppSettings.Get(ReportInternalErrorsFlag) != null)
            {
                if (!bool.TryParse(System.Configuration.ConfigurationManager.AppSettings.Get(ReportInternalErrorsFlag), out reportErrorInternalsToGUI))
                    reportErrorInternalsToGUI = false;
            }

            if (reportErrorInternalsToGUI)
                Error(modulePlugin, DisplayMethod.InfoBar, Strings.ErrorCommonInternal, ex);
        }
    }
}
