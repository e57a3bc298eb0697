/*
 * Shows the order approval and pre-trade disclaimer dialogs for trade logic events. Each method
 * copies event data into a dialog, shows it modally, and turns the user's answer into changes on
 * the event args. Setting Cancel on the args is how the user's refusal is passed back to the
 * caller.
 */
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Dialogs;
using Dalneza.FrontEnd.ClientStation.Statistics;
using Dalneza.Mits2.Communication;

namespace Dalneza.FrontEnd.ClientStation
{
    public static class TradeUIHelper
    {
        public static DialogResult ShowOrderApprovalDialog(IWin32Window owner, ApproveOrderTradeEventArgs e)
        {
            DialogResult result;
            // The form is disposed when the using block ends, so only the DialogResult survives
            // it.
            using (var form = new OrderApprovalForm())
            {
                form.OrderApproval = e.OrderApproval;
                form.AccountId = e.AccountId;
                form.Instrument = e.Instrument;
                form.ContractParameters = e.ContractParameters;
                form.Order1 = e.Order;
                form.PositionInfo = e.RelatedPosition;
                form.AllocationKey = e.AllocationKey;
                form.PositionBuildUp = e.PositionBuildUp;
                result = form.ShowDialog(owner);
                // Abort also marks the event as cancelled. Every result, including Abort, is
                // returned to the caller.
                if (result == DialogResult.Abort) e.Cancel = true;
            }

            return result;
        }

        public static void ShowPreTradeDisclaimers(IShell shell, ShowPreTradeDisclaimerEventArgs e)
        {
            // Every disclaimer module is hidden, modal and changeable as admin.
            var attributes = ObjectAttributes.Hidden | ObjectAttributes.ChangeAsAdmin | ObjectAttributes.Modal;

            foreach (IPreTradeDisclaimer disclaimer in e.Disclaimers)
            {
                // The sign-on display flag is OR-ed into the shared attributes. It is therefore
                // set for the first disclaimer and stays set for the rest.
                attributes |= ObjectAttributes.DisplayedDuringClientSignon;
                var handlerId = 2000;
                // Each disclaimer is reset before it is shown, so that its state reflects only
                // this showing.
                disclaimer.ResetBeforDisplay();
                // The module is a web browser window that loads the disclaimer URL, keyed by
                // DisclaimerKey. It opens at 640×480 with 400×300 as its second size.
                var module = new ModuleItem(ClientModuleType.WebBrowser, 0x00004E20, handlerId,
                                            disclaimer.DisclaimerKey, "Pre Trade Disclaimer", string.Empty,
                                            disclaimer.Url.ToString(),
                                            string.Empty, attributes, CompatibleParameters.None, InstrumentTypes.None, 0,
                                            new ModuleSize(640, 480), new ModuleSize(400, 300),
                                            PanelCreationModes.DockNone, null, null, false, string.Empty, string.Empty,
                                            FileState.BelowMininumVersion,
                                            FileState.BelowMininumVersion, false, false, null, null, -1, -1);
                var result = shell.ShowModalDialogModule(module, null, null, null);
                switch (result)
                {
                    // Yes and OK both count as the client signing off on this disclaimer.
                    case DialogResult.Yes:
                    case DialogResult.OK:
                        disclaimer.ClientSignedOff();
                        break;
                    case DialogResult.Abort:
                        // Abort is signalled to the disclaimer, but the loop still goes on to the
                        // next one.
                        disclaimer.SignalAbortOccured();
                        break;
                    case DialogResult.None:
                    case DialogResult.Cancel:
                    case DialogResult.No:
                        // Declining or closing any disclaimer cancels the whole event and skips
                        // the remaining disclaimers. Any result not listed here changes nothing
                        // and moves on.
                        e.Cancel = true;
                        return;
                }
            }
        }
    }
}
