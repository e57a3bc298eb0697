/*
 * Asks for a PIN of at least four characters, typed twice unless EnableConfirm is off. Next
 * becomes enabled only when the required boxes hold enough characters. Clicking Next sets a flag
 * that the Closing handler checks: it either stores the PIN in Pin or cancels the close, warns,
 * and clears both boxes. EnableConfirm must be set before Load, which hides the confirm box and
 * changes the header when it is off.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Resources.Shell;

namespace Dalneza.FrontEnd.ClientStation.Dialogs {

internal class PinCodeKeyForm : Form {
    private bool _checkForPin;
    private System.ComponentModel.Container components;
    private Button btnCancel;
    private Button btnNext;
    private TextBox txtPin;
    private TextBox txtConfirm;
    private Label lblHeader;
    private Label lblPassword;
    private Label lblConfirm;

    public PinCodeKeyForm() {
        // Defaults to requiring confirmation until the caller turns it off before the form loads.
        EnableConfirm = true;

        InitializeComponent();
    }

    protected override void Dispose(bool disposing) {
        if (disposing && components != null) {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    public string Pin {
        get;
        set;
    }

    public bool EnableConfirm {
        get;
        set;
    }

    private void PinCodeKey_Load(object sender, EventArgs e) {
        if (!EnableConfirm) {
            lblHeader.Text = Strings.OptionsKeyRestoreEnterPassword;
        }
        txtConfirm.Visible = lblConfirm.Visible = EnableConfirm;
    }

    private void btnCancel_Click(object sender, EventArgs e) {
        // Clearing the flag makes Closing skip validation.
        _checkForPin = false;
        Close();
    }

    private void btnNext_Click(object sender, EventArgs e) {
        // Only marks the close for validation; the button's OK DialogResult closes the form, and
        // Closing checks the input.
        _checkForPin = true;
    }

    private void txtPin_TextChanged(object sender, EventArgs e) {
        CheckPin();
    }

    private void CheckPin() {
        // Checks lengths only. With confirmation on, "1234" and "12" keep Next disabled, while
        // "1234" and "5678" enable it, and that mismatch is rejected in Closing.
        if (txtPin.Text.Length >= 4 && (txtConfirm.Text.Length >= 4 || !EnableConfirm)) {
            btnNext.Enabled = true;
        } else {
            btnNext.Enabled = false;
        }
    }

    private void txtConfirm_TextChanged(object sender, EventArgs e) {
        CheckPin();
    }

    private void PinCodeKey_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
        if (_checkForPin) {
            if (txtPin.Text.Length >= 4 && (txtPin.Text == txtConfirm.Text || !EnableConfirm)) {
                Pin = txtPin.Text;
            } else {
                e.Cancel = true;
                UserMessage.Warning(Strings.OptionsChangePasswordErrorNotConfirmed);

                txtPin.Text = txtConfirm.Text = "";
                txtPin.Focus();
            }
            // Reset so that a later close through Cancel or the title bar is not validated.
            _checkForPin = false;
        }
    }

    #region Windows Form Designer generated code

    private void InitializeComponent() {
        ComponentResourceManager resources = new ComponentResourceManager(typeof(PinCodeKeyForm));
        lblHeader = new Label();
        lblPassword = new Label();
        txtPin = new TextBox();
        btnCancel = new Button();
        btnNext = new Button();
        lblConfirm = new Label();
        txtConfirm = new TextBox();
        SuspendLayout();
        // 
        // lblHeader
        // 
        resources.ApplyResources(lblHeader, "lblHeader");
        lblHeader.Name = "lblHeader";
        // 
        // lblPassword
        // 
        resources.ApplyResources(lblPassword, "lblPassword");
        lblPassword.Name = "lblPassword";
        // 
        // txtPin
        // 
        resources.ApplyResources(txtPin, "txtPin");
        txtPin.Name = "txtPin";
        txtPin.UseSystemPasswordChar = true;
        txtPin.TextChanged += new EventHandler(txtPin_TextChanged);
        // 
        // btnCancel
        // 
        btnCancel.DialogResult = DialogResult.Cancel;
        resources.ApplyResources(btnCancel, "btnCancel");
        btnCancel.Name = "btnCancel";
        btnCancel.Click += new EventHandler(btnCancel_Click);
        // 
        // btnNext
        // 
        btnNext.DialogResult = DialogResult.OK;
        resources.ApplyResources(btnNext, "btnNext");
        btnNext.Name = "btnNext";
        btnNext.Click += new EventHandler(btnNext_Click);
        // 
        // lblConfirm
        // 
        resources.ApplyResources(lblConfirm, "lblConfirm");
        lblConfirm.Name = "lblConfirm";
        // 
        // txtConfirm
        // 
        resources.ApplyResources(txtConfirm, "txtConfirm");
        txtConfirm.Name = "txtConfirm";
        txtConfirm.UseSystemPasswordChar = true;
        txtConfirm.TextChanged += new EventHandler(txtConfirm_TextChanged);
        // 
        // PinCodeKeyForm
        // 
        AcceptButton = btnNext;
        resources.ApplyResources(this, "$this");
        CancelButton = btnCancel;
        Controls.Add(txtConfirm);
        Controls.Add(txtPin);
        Controls.Add(lblConfirm);
        Controls.Add(btnNext);
        Controls.Add(btnCancel);
        Controls.Add(lblPassword);
        Controls.Add(lblHeader);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "PinCodeKeyForm";
        ShowInTaskbar = false;
        Load += new EventHandler(PinCodeKey_Load);
        Closing += new CancelEventHandler(PinCodeKey_Closing);
        ResumeLayout(false);
        PerformLayout();
    }

    #endregion
}

}
