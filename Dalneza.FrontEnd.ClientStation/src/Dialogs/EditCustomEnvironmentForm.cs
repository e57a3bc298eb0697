/*
 * Builds a small fixed-size modal dialog entirely in code: two text boxes, OK and Cancel. The
 * caller sets TradeServer and AuthenticationServiceUrl before showing the dialog and reads them
 * back after it returns OK. Both getters trim, so surrounding spaces never leave the dialog. The
 * only link between the controls is a TextChanged handler on the trade server box, which keeps
 * OK's enabled state in step with that box.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Dialogs
{
    /// <summary>
    /// Edits one custom trading environment: its trade server and authentication service URL. OK
    /// is enabled only while a trade server is given.
    /// </summary>
    public class EditCustomEnvironmentForm : Form
    {
        private readonly TextBox _textBoxTradeServer;
        private readonly TextBox _textBoxAuthenticationServiceUrl;
        private readonly Button _buttonOk;

        public EditCustomEnvironmentForm()
        {
            Text = "Trading environment";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(380, 130);

            var labelTradeServer = new Label { Text = "Trade server", Location = new Point(8, 10), AutoSize = true };
            _textBoxTradeServer = new TextBox { Location = new Point(8, 28), Width = 364, Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right };
            var labelAuthentication = new Label { Text = "Authentication service URL", Location = new Point(8, 54), AutoSize = true };
            _textBoxAuthenticationServiceUrl = new TextBox { Location = new Point(8, 72), Width = 364, Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right };
            // OK starts disabled. Setting a non-empty TradeServer before the dialog is shown
            // changes the text, which raises TextChanged and enables it.
            _buttonOk = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(216, 100), Enabled = false };
            var buttonCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(297, 100) };
            // Tests the trimmed value, so a box holding only spaces keeps OK disabled: "   " trims
            // to length 0.
            _textBoxTradeServer.TextChanged += (sender, e) => _buttonOk.Enabled = TradeServer.Length > 0;

            Controls.AddRange(new Control[] { labelTradeServer, _textBoxTradeServer, labelAuthentication, _textBoxAuthenticationServiceUrl, _buttonOk, buttonCancel });
            // Enter and Escape map to the two buttons, and each button's DialogResult closes the
            // form with OK or Cancel.
            AcceptButton = _buttonOk;
            CancelButton = buttonCancel;
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string TradeServer
        {
            // The setter stores the text as given but the getter trims, so setting " host " reads
            // back as "host".
            get { return _textBoxTradeServer.Text.Trim(); }
            set { _textBoxTradeServer.Text = value; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string AuthenticationServiceUrl
        {
            get { return _textBoxAuthenticationServiceUrl.Text.Trim(); }
            set { _textBoxAuthenticationServiceUrl.Text = value; }
        }
    }
}
