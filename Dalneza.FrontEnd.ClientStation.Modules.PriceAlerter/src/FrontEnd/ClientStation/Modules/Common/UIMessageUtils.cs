using System;
using System.Collections.Generic;
using System.Configuration;
using System.Windows.Forms;

using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Modules.Common.Exceptions;
using Dalneza.FrontEnd.ClientStation.Services;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.Common
{
    /// <summary>
    /// Class to manage different errors and send them to the UI
    /// </summary>
    public static class UIMessageUtils
    {
    /// <summary>
        /// UI desired action 
        /// </summary>
        public enum DisplayMethod
        {
            /// <summary>
            /// Show dialog
            /// </summary>
            Dialog,
            /// <summary>
            /// Show infobar message
            /// </summary>
            InfoBar
        }

        /// <summary>
        /// Error messages types 
        /// </summary>
        private enum MessageType
        {
            /// <summary>
            /// Error type
            /// </summary>
            Error,
            /// <summary>
            /// Warning type
            /// </summary>
            Warning,
            /// <summary>
            /// Information type
            /// </summary>
            Information,
            /// <summary>
            /// Legal definition type message. We have to display these messages inside the chart without
            ///  replacing the arguments present on the message
            /// </summary>
            LegalError
        }

        /// <summary>
        /// App setting read by ReportInternalError; a missing or unparsable value counts as false.
        /// </summary>
        private const string ReportInternalErrorsFlag = "ReportInternalErrorsFlag";

        /// <summary>
        /// Index on combobox when no item is selected
        /// </summary>
        public const int NoItemsSelectedIndex = -1;

        /// <summary>
        /// Index on combobox when at least one item is selected
        /// </summary>
        public const int FirstItemSelectedIndex = 0;

        private const string DoubleValueFormat = "###,###,###,##0.#######";

        private const string ShowPriceFeedSubscriptionRejectedKey= "ShowPriceFeedSubscriptionRejected";

        /// <summary>
        /// Formats only when descriptionParams is not null, then normalises the ending. A null
        /// array keeps braces literal. An empty array still runs string.Format, so a stray brace
        /// then throws FormatException. message must not be null.
        /// </summary>
        private static string ConstructMessage(ModulePlugIn modulePlugin, MessageType msgType, string message, params object[] descriptionParams)
        {
            string output;
            // if there are parameters inside the message
            if (descriptionParams != null)
            {
                output = string.Format(message, descriptionParams);
            }
            else
            {
                output = message;
            }
            // DA.1587096
            // eliminamos el ultimo de dos puntos finales que no sean puntos suspensivos
            if (output.Length > 2 && !output.EndsWith("...") && output.EndsWith(".."))
            {
                output = output.Remove(output.Length - 1, 1);
            }

            // DA.1587096
            // Si no finaliza por punto o puntos suspensivos ponemos un punto.
            if (output.Length > 0 && (char.IsLetterOrDigit(output[output.Length - 1])))
            {
                output = output + ".";
            }

            return output;
        }

        /// <summary>
        /// Log/Show information to the user and show an information dialog in the UI to the user
        /// </summary>
        /// <param name="msgType">Type of message to manage</param>
        /// <param name="message">Message body to show</param>
        /// <param name="modulePlugin">Calling module. Usually "this"</param>
        /// <param name="descriptionParams">parameters to build the complete message text</param>
        /// <param name="displayAs">How the message should be displayed</param>
        /// <param name="ex">Exception that rose the error</param>
        private static void DoMessage(ModulePlugIn modulePlugin, DisplayMethod displayAs, MessageType msgType, string message, Exception ex, params object[] descriptionParams)
        {
            // Marshals onto the control's UI thread. BeginInvoke is asynchronous, so this returns
            // before the message appears. With a null plugin the message is handled on the calling
            // thread.
            if (modulePlugin != null && modulePlugin.InvokeRequired)
                // el control es del UI thread, por lo que si llamamos en control.BeginInvoke se ejecuta
                // de manera asincrona en el control... en otro no.
                modulePlugin.BeginInvoke(new DoMessageDelegate(DoMessageUI), modulePlugin, displayAs, msgType, message, ex, descriptionParams);
            else
                DoMessageUI(modulePlugin, displayAs, msgType, message, ex, descriptionParams);
        }

        /// <summary>
        /// Must match DoMessageUI's parameters. BeginInvoke passes descriptionParams through as a
        /// single array argument.
        /// </summary>
        private delegate void DoMessageDelegate(ModulePlugIn modulePlugin, DisplayMethod displayAs, MessageType msgType, string message, Exception ex, params object[] descriptionParams);

        private static void DoMessageUI(ModulePlugIn modulePlugin, DisplayMethod displayAs, MessageType msgType, string message, Exception ex, params object[] descriptionParams)
        {
            string completeMessage = ConstructMessage(modulePlugin, msgType, message, descriptionParams);

            // dialog
            if (DisplayMethod.Dialog == displayAs)
            {
                // LegalError uses the same error dialog as Error.
                switch (msgType)
                {
                    case MessageType.Information:
                        UserMessage.Information(completeMessage);
                        break;
                    case MessageType.Warning:
                        UserMessage.Warning(completeMessage);
                        break;
                    case MessageType.Error:
                    case MessageType.LegalError:
                        UserMessage.Error(completeMessage);
                        break;
                }
            }
            // infobar
            else if (DisplayMethod.InfoBar == displayAs)
            {
                // Icon indices handed to Host.ShowMessage, one per message type.
                const int IndexOffsetInfobarMessageError = 304;
                const int IndexOffsetInfobarMessageWarning = 305;
                const int IndexOffsetInfobarMessageInfo = 306;
                // Error icon unless the switch picks another.
                int iconType = IndexOffsetInfobarMessageError;

                switch (msgType)
                {
                    case MessageType.Error:
                    case MessageType.LegalError:
                        iconType = IndexOffsetInfobarMessageError;
                        break;
                    case MessageType.Warning:
                        iconType = IndexOffsetInfobarMessageWarning;
                        break;
                    case MessageType.Information:
                        iconType = IndexOffsetInfobarMessageInfo;
                        break;
                }
                // Without a plugin there is no info bar. Before the shell exists the text goes to
                // a MessageBox titled "Error" whatever the type. Afterwards it is only logged as
                // an error.
                if (modulePlugin == null)
                {
                    if (ClientStation.Shell == null)
                    {
                        MessageBox.Show(completeMessage, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    else
                    {
                        ClientStation.Log.ErrorFormat("PriceAlerter.Common - {0}", completeMessage);
                    }
                }
                else
                {
                    modulePlugin.Host.ShowMessage(modulePlugin, completeMessage, iconType);
                }
            }
        }

        /// <summary>
        /// Reset infobar to the empty message
        /// </summary>
        /// <param name="displayAs">For future use. Only implemented for infobar!</param>
        /// <param name="modulePlugin">Control with the infobar, usually <c>this</c></param>
        private static void ResetMessageUI(ModulePlugIn modulePlugin, DisplayMethod displayAs)
        {
            // Clearing uses icon index 0 with empty text. The Online path in
            // ReportServerAvailability instead sends empty text with the information icon.
            const int infoMessage = 0;
            if (modulePlugin != null)
            {
                modulePlugin.Host.ShowMessage(modulePlugin, string.Empty, infoMessage);
            }
        }

        /// <summary>
        /// Reset infobar to the empty message
        /// </summary>
        /// <param name="displayAs">For future use. Only implemented for infobar!</param>
        /// <param name="modulePlugin">Control with the infobar, usually <c>this</c></param>
        public static void ResetMessage(ModulePlugIn modulePlugin, DisplayMethod displayAs)
        {
            // Dialogs have nothing to reset, so only the info bar case acts. A null plugin is
            // ignored.
            if (DisplayMethod.InfoBar == displayAs && modulePlugin != null) // Only implemented for infobar!
            {
                // DA.1240234 - Cuando tocamos el FX precio dinámico saltaba aquí por InvokeRequired==True.
                if (modulePlugin.InvokeRequired)
                    modulePlugin.BeginInvoke(new ResetMessageDelegate(ResetMessageUI), modulePlugin, displayAs);
                else
                    ResetMessageUI(modulePlugin, displayAs);
            }
        }

        private delegate void ResetMessageDelegate(ModulePlugIn modulePlugin, DisplayMethod displayAs);

        /// <summary>
        /// Helper for ReportServerAvailability network status changes
        /// If availability is true - ResetOffline display
        /// If availability is false - show Offline display
        /// </summary>
        /// <param name="modulePlugin">Control with the infobar, usually <c>this</c></param>
        /// <param name="bAvailable">True/false to enable/disable Offline display</param>
        public static void ReportServerAvailability(ModulePlugIn modulePlugin, bool bAvailable)
        {
            // modulePlugin must not be null; it is dereferenced before any check.
            if (modulePlugin.InvokeRequired)
                modulePlugin.BeginInvoke(new ReportServerAvailabilityUIDelegate(ReportServerAvailabilityUI), modulePlugin, bAvailable);
            else
                ReportServerAvailabilityUI(modulePlugin, bAvailable);
        }

        private delegate void ReportServerAvailabilityUIDelegate (ModulePlugIn modulePlugin, bool bAvailable);

        private static void ReportServerAvailabilityUI(ModulePlugIn modulePlugin, bool bAvailable)
        {
            // Online clears the info bar; offline shows OfflineModeMessage as information.
            if (bAvailable)
            {
                // Reset infobar
                ResetMessage(modulePlugin, DisplayMethod.InfoBar);
            }
            else
            {
                // Show information
                Information(modulePlugin, DisplayMethod.InfoBar, (bAvailable) ? Strings.OnlineModeMessage : Strings.OfflineModeMessage);
            }
        }

        /// <summary>
        /// No marshaling here, because Information routes through DoMessage, which does it. Online
        /// writes empty text to the info bar. Offline appends the failed operation when a name is
        /// given: "&lt;offline text&gt; &lt;OperationWasntCompleted with the name&gt;".
        /// </summary>
        public static void ReportServerAvailability(ModulePlugIn modulePlugin, ConnectionStatus connectionStatus, string serviceMethodName)
        {
            switch (connectionStatus)
            {
                case ConnectionStatus.Online:
                    Information(modulePlugin, DisplayMethod.InfoBar, string.Empty);
                    break;
                case ConnectionStatus.Offline:
                    string offlineMessage;
                    if (string.IsNullOrEmpty(serviceMethodName))
                    {
                        offlineMessage = Strings.OfflineModeMessage;
                    }
                    else
                    {
                        offlineMessage = string.Format("{0} {1}",
                            Strings.OfflineModeMessage,
                            string.Format(Strings.OperationWasntCompleted, serviceMethodName));
                    }

                    Information(modulePlugin, DisplayMethod.InfoBar, offlineMessage);
                    break;
            }
        }

        /// <summary>
        /// Externalised delegate type.
        /// </summary>
        /// <param name="ex">The ex.</param>
        /// <param name="message">The message.</param>
        public delegate void ErrorHandlerWithMessage(Exception ex, string message);

        /// <summary>
        /// Selects the item in the combo list based on its value.
        /// If the value is not found -1 is set, so no item is selected.
        /// </summary>
        /// <param name="cbx">The combo box.</param>
        /// <param name="selectedValue">The selected value.</param>
        public static void SelectComboItemByValue(ComboBox cbx, object selectedValue)
        {
            // Every item must be a ListItem with a non-null Value, or the cast or Equals call
            // throws. Equals on boxed values also compares types, so an int 5 does not match a
            // long 5.
            bool found = false;

            int i;
            for (i = 0; i < cbx.Items.Count; i++)
            {
                if (((ListItem)cbx.Items[i]).Value.Equals(selectedValue))
                {
                    found = true;
                    break;
                }
            }

            // i is the first matching index, since the loop breaks on it.
            cbx.SelectedIndex = found ? i : NoItemsSelectedIndex;
        }

        /// <summary>
        /// Gets an InstrumentData decimals.
        /// </summary>
        /// <param name="id">The instrument data to get decimals from</param>
        ///<returns>The instrument's decimals</returns>
        public static int GetInstrumentPrecision(InstrumentData id)
        {
            // Int32.MinValue comes back for a null instrument or a special futures format. Callers
            // must test for it before using it as a decimal count.
            int precision = Int32.MinValue;

            if (null != id)
                if (!id.SpecialFuturesFormat)
                {
                    // One extra digit when decimal pips are allowed: Decimals 4 with
                    // AllowDecimalPips gives 5.
                    precision = id.Decimals + (id.AllowDecimalPips ? 1 : 0);
                }

            return precision;
        }

        /// <summary>
        /// Passes null as the parameter array, so braces in message are shown literally, as legal
        /// texts require.
        /// </summary>
        public static void LegalError(ModulePlugIn modulePlugin, UIMessageUtils.DisplayMethod displayAs, string message, Exception ex)
        {
            DoMessage(modulePlugin, displayAs, MessageType.LegalError, message, ex, null);
        }
        /// <summary>
        /// Error messages common implementation 
        /// </summary>
        /// <param name="modulePlugin">Calling module. This</param>
        /// <param name="displayAs">How the message should be displayed</param>
        /// <param name="message">Base message to be displayed</param>
        /// <param name="ex">Exception</param>
        /// <param name="descriptionParams">parameters to build the complete message text</param>
        public static void LegalError(ModulePlugIn modulePlugin, UIMessageUtils.DisplayMethod displayAs, string message, Exception ex, params object[] descriptionParams)
        {
            DoMessage(modulePlugin, displayAs, MessageType.LegalError, message, ex, descriptionParams);
        }
        
        /// <summary>
        /// Error messages common implementation 
        /// </summary>
        /// <param name="modulePlugin">Calling module. This</param>
        /// <param name="displayAs">How the message should be displayed</param>
        /// <param name="message">haserror message to be displayed</param>
        /// <param name="ex">Exception</param>
        public static void Error(ModulePlugIn modulePlugin, UIMessageUtils.DisplayMethod displayAs, string message, Exception ex)
        {
            // Null parameter array: string.Format is not called and braces stay literal.
            DoMessage(modulePlugin, displayAs, MessageType.Error, message, ex, null);
        }

        /// <summary>
        /// Error messages common implementation 
        /// </summary>
        /// <param name="modulePlugin">Calling module. This</param>
        /// <param name="displayAs">How the message should be displayed</param>
        /// <param name="message">Base message to be displayed</param>
        /// <param name="ex">Exception</param>
        /// <param name="descriptionParams">parameters to build the complete message text</param>
        public static void Error(ModulePlugIn modulePlugin, UIMessageUtils.DisplayMethod displayAs, string message, Exception ex, params object[] descriptionParams)
        {
            DoMessage(modulePlugin, displayAs, MessageType.Error, message, ex, descriptionParams);
        }

        /// <summary>
        /// Warning messages common implementation 
        /// </summary>
        /// <param name="modulePlugin">Calling module. This</param>
        /// <param name="displayAs">How the message should be displayed</param>
        /// <param name="message">Base message to be displayed</param>
        /// <param name="contactType">Contact type information, should be obtained by invoking ClientStation.Resources.GetContactPointInfo</param>
        public static void Warning(ModulePlugIn modulePlugin, UIMessageUtils.DisplayMethod displayAs, string message, ContactPointTypes contactType)
        {
            // The contact point's display text is the only format argument and fills {0} in
            // message.
            ContactPointInfo contactPoint = ClientStation.Resources.GetContactPointInfo(contactType);

            DoMessage(modulePlugin, displayAs, MessageType.Warning, message, null, ContactPointHelper.DisplayText(contactPoint));
        }

        /// <summary>
        /// Warning messages common implementation 
        /// </summary>
        /// <param name="modulePlugin">Calling module. This</param>
        /// <param name="displayAs">How the message should be displayed</param>
        /// <param name="message">Base message to be displayed</param>
        /// <param name="ex">Exception</param>
        /// <param name="descriptionParams">parameters to build the complete message text</param>
        public static void Warning(ModulePlugIn modulePlugin, UIMessageUtils.DisplayMethod displayAs, string message, Exception ex, params object[] descriptionParams)
        {
            DoMessage(modulePlugin, displayAs, MessageType.Warning, message, ex, descriptionParams);
        }

        /// <summary>
        /// Warning messages common implementation 
        /// </summary>
        /// <param name="modulePlugin">Calling module. This</param>
        /// <param name="displayAs">How the message should be displayed</param>
        /// <param name="message">Base message to be displayed</param>
        public static void Warning(ModulePlugIn modulePlugin, UIMessageUtils.DisplayMethod displayAs, string message)
        {
            DoMessage(modulePlugin, displayAs, MessageType.Warning, message, null, null);
        }

        /// <summary>
        /// Information messages common implementation 
        /// </summary>
        /// <param name="modulePlugin">Calling module. This</param>
        /// <param name="displayAs">How the message should be displayed</param>
        /// <param name="message">Base message to be displayed</param>
        public static void Information(ModulePlugIn modulePlugin, DisplayMethod displayAs, string message)
        {
            DoMessage(modulePlugin, displayAs, MessageType.Information, message, null, null);
        }

        /// <summary>
        /// Information messages common implementation 
        /// </summary>
        /// <param name="modulePlugin">Calling module. This</param>
        /// <param name="displayAs">How the message should be displayed</param>
        /// <param name="message">Base message to be displayed</param>
        /// <param name="descriptionParams">parameters to build the complete message text</param>
        public static void Information(ModulePlugIn modulePlugin, DisplayMethod displayAs, string message, params object[] descriptionParams)
        {
            DoMessage(modulePlugin, displayAs, MessageType.Information, message, null, descriptionParams);
        }

        /// <summary>
        /// Shows an internal error on the infobar when the application settings enable it
        /// </summary>
        /// <param name="modulePlugin">Calling module. This</param>
        /// <param name="ex">Exception</param>
        public static void ReportInternalError(ModulePlugIn modulePlugin, Exception ex)
        {
            // Only a value bool.TryParse reads as true, in any case, enables reporting. Missing or
            // unparsable values leave it off.
            bool reportErrors = false;

            if (ConfigurationManager.AppSettings.Get(ReportInternalErrorsFlag) != null
                && !bool.TryParse(ConfigurationManager.AppSettings.Get(ReportInternalErrorsFlag), out reportErrors))
            {
                reportErrors = false;
            }

            if (reportErrors)
            {
                // Only the generic internal-error text is shown on the info bar.
                Error(modulePlugin, DisplayMethod.InfoBar, Strings.ErrorCommonInternal, ex);
            }
        }


        /// <summary>
        /// Helper to recreate numericUpDowns using the original layout
        /// </summary>
        /// <param name="pud">Control to replace</param>
        /// <returns>Copy of the original control</returns>
        public static PriceUpDown RecreateNumericUpDown(PriceUpDown pud)
        {
            // Returns null when pud has no parent. Otherwise pud is disposed, so callers must
            // switch their references to the returned control. Only the values read below are
            // copied; name, anchors, docking and event handlers are not.
            PriceUpDown createdPud = null;

            // Process this control only if the parent exists
            if (pud.Parent != null)
            {
                // Read the required properties to create the new controls
                double price = pud.Price;
                double minValue = pud.Minimum;
                double maxValue = pud.Maximum;
                int tabIndex = pud.TabIndex;
                int decimals = pud.Decimals;
                int displayedDecimals = pud.DisplayDecimals;
                double increment = pud.Increment;

                // Create the new spin
                createdPud = new PriceUpDown();

                // new location
                createdPud.SetBounds(pud.Left, pud.Top, pud.Width, pud.Height);
                // Set settings affeting the allowed values
                createdPud.Minimum = minValue;
                // The range is copied before Price, so Price is assigned with the original bounds
                // in place.
                createdPud.Maximum = maxValue;
                createdPud.Price = price;
                createdPud.TabIndex = tabIndex;
                // Set settings affecting the internal decimals and increment behavior
                createdPud.Decimals = decimals;
                createdPud.DisplayDecimals = displayedDecimals;
                createdPud.Increment = increment;

                // Held before removal because Remove clears pud.Parent.
                Control parent = pud.Parent;
                // Remove the original control and dispose it
                pud.Parent.Controls.Remove(pud);
                pud.Dispose();

                // Add appends to the collection, so the new control can sit at a different z-order
                // position than the old one.
                parent.Controls.Add(createdPud);
            }

            return createdPud;
        }

    }
}
