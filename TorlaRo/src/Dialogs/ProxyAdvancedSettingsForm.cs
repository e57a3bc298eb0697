/*
 * Edits proxy authentication settings. A checkbox switches authentication on, and the user name
 * and password boxes are enabled only while it is checked. The properties read and write the
 * controls directly. Their getters return trimmed text, or empty strings when authentication is
 * off, even though the boxes keep what was typed.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Dialogs {

public class ProxyAdvancedSettingsForm : Form {
    private System.ComponentModel.Container components;
    private Button buttonOK;
    private Button buttonCancel;
    private TextBox txtProxyUser;
    private TextBox txtProxyPassword;
    private Label labelProxyUsername;
    private Label labelProxyPassword;
    private CheckBox checkBoxProxyAuthorization;

    public ProxyAdvancedSettingsForm() {
        InitializeComponent();
        // Makes the boxes match the checkbox's starting state before any CheckStateChanged event
        // has run.
        UpdateControls();
    }

    protected override void Dispose(bool disposing) {
        if (disposing && components != null) {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    public bool UseAuthentication {
        get { return checkBoxProxyAuthorization.Checked; }
        // Changing Checked raises CheckStateChanged, which calls UpdateControls again.
        set { checkBoxProxyAuthorization.Checked = value; }
    }

    public string UserName {
        get { return checkBoxProxyAuthorization.Checked ? txtProxyUser.Text.Trim() : ""; }
        set { txtProxyUser.Text = value; }
    }

    public string Password {
        get { return checkBoxProxyAuthorization.Checked ? txtProxyPassword.Text.Trim() : ""; }
        set { txtProxyPassword.Text = value; }
    }

    private void checkBoxProxyAuthorization_CheckStateChanged(object sender, EventArgs e) {
        UpdateControls();
    }

    private void UpdateControls() {
        txtProxyUser.Enabled = checkBoxProxyAuthorization.Checked;
        txtProxyPassword.Enabled = checkBoxProxyAuthorization.Checked;
    }

    #region Windows Form Designer generated code

    private void InitializeComponent() {
        ComponentResourceManager resources = new ComponentResourceManager(typeof(ProxyAdvancedSettingsForm));
        buttonOK = new Button();
        buttonCancel = new Button();
        labelProxyUsername = new Label();
        txtProxyUser = new TextBox();
        txtProxyPassword = new TextBox();
        labelProxyPassword = new Label();
        checkBoxProxyAuthorization = new CheckBox();
        SuspendLayout();
        // 
        // buttonOK
        // 
        resources.ApplyResources(buttonOK, "buttonOK");
        buttonOK.DialogResult = DialogResult.OK;
        buttonOK.Name = "buttonOK";
        // 
        // buttonCancel
        // 
        resources.ApplyResources(buttonCancel, "buttonCancel");
        buttonCancel.DialogResult = DialogResult.Cancel;
        buttonCancel.Name = "buttonCancel";
        // 
        // labelProxyUsername
        // 
        resources.ApplyResources(labelProxyUsername, "labelProxyUsername");
        labelProxyUsername.Name = "labelProxyUsername";
        // 
        // txtProxyUser
        // 
        resources.ApplyResources(txtProxyUser, "txtProxyUser");
        txtProxyUser.Name = "txtProxyUser";
        // 
        // txtProxyPassword
        // 
        resources.ApplyResources(txtProxyPassword, "txtProxyPassword");
        txtProxyPassword.Name = "txtProxyPassword";
        // 
        // labelProxyPassword
        // 
        resources.ApplyResources(labelProxyPassword, "labelProxyPassword");
        labelProxyPassword.Name = "labelProxyPassword";
        // 
        // checkBoxProxyAuthorization
        // 
        resources.ApplyResources(checkBoxProxyAuthorization, "checkBoxProxyAuthorization");
        checkBoxProxyAuthorization.Name = "checkBoxProxyAuthorization";
        checkBoxProxyAuthorization.CheckStateChanged += new EventHandler(checkBoxProxyAuthorization_CheckStateChanged);
        // 
        // ProxyAdvancedSettingsForm
        // 
        AcceptButton = buttonOK;
        resources.ApplyResources(this, "$this");
        CancelButton = buttonCancel;
        Controls.Add(checkBoxProxyAuthorization);
        Controls.Add(labelProxyUsername);
        Controls.Add(txtProxyUser);
        Controls.Add(txtProxyPassword);
        Controls.Add(labelProxyPassword);
        Controls.Add(buttonCancel);
        Controls.Add(buttonOK);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "ProxySettingsForm";
        ShowInTaskbar = false;
        SizeGripStyle = SizeGripStyle.Hide;
        ResumeLayout(false);
        PerformLayout();
    }

    #endregion
}

}
