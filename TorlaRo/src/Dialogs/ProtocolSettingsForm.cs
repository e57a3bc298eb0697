/*
 * Lets the user choose how connections find a proxy (automatically, a manual host and port, or
 * none) and, through a nested dialog, the proxy user name and password. Callers set
 * ConnectionType, ProxyDetectionMethod and ProxyInfo, show the form, and read the same properties
 * back. UpdateUIState keeps the radio buttons and the enabled host, port and Advanced controls in
 * step with the detection method. The edit handlers write parsed values straight into the
 * ProxyInfo object the form holds, so changes reach that object as they are made, whatever button
 * closes the dialog.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Resources.Shell;
using Dalneza.Mits2.Communication;
using ListViewItem = System.Windows.Forms.ListViewItem;

namespace Dalneza.FrontEnd.ClientStation.Dialogs {
/// <summary>
/// Connection options
/// </summary>
public class ProtocolSettingsForm : Form {
    private IContainer components;
    private Label labelCaption;
    private GroupBox groupBox1;
    private RadioButton rbManual;
    private RadioButton rbNeverUse;
    private RadioButton rbAutodetect;
    private Label lblHttpProxyPort;
    private Button btnAdvanced;
    private TextBox tbProxyPort;
    private TextBox tbProxyHost;
    private Label lblHttpProxyUrl;
    private Button btnCancel;
    private Button btnOk;
    /// <summary>
    /// Shows port and host errors beside their boxes; it is created inside components, so Dispose
    /// releases it with them.
    /// </summary>
    private ErrorProvider errorProvider;

    public ProtocolSettingsForm() {
        InitializeComponent();
        // Match host, port and Advanced enabling to the designer's radio defaults.
        UpdateUIState();
    }
    
    public ConnectionType ConnectionType {
        set {
            // Only a change refreshes the caption, so assigning the current type leaves the
            // caption as it is.
            if (_connectionType != value) {
                _connectionType = value;
                UpdateControls();
                UpdateUIState();
            }
        }

        get { return _connectionType; }
    }
    /// <summary>
    /// Starts at the enum's default, so assigning that value first calls neither UpdateControls nor
    /// UpdateUIState.
    /// </summary>
    private ConnectionType _connectionType;


    public ProxyDetectionMethod ProxyDetectionMethod {
        get { return _proxyDetectionMethod; }
        set {
            if (_proxyDetectionMethod != value) {
                // Compared with the field, so setting the current method does nothing.
                _proxyDetectionMethod = value;
                UpdateUIState();
            }
        }
    }
    private ProxyDetectionMethod _proxyDetectionMethod;


    /// <summary>
    /// Keeps the reference it is given, so the caller's object receives every edit; for example
    /// Port 8080 shows as "8080" in the box.
    /// </summary>
    public ProxyInfo ProxyInfo {
        get { return _proxyInfo; }
        set {
            _proxyInfo = value ?? new ProxyInfo();
            // A null value is replaced by an empty instance and leaves the text boxes as they are.
            if (value != null) {
                tbProxyHost.Text = _proxyInfo.Host;
                // Port 0 is shown as an empty box.
                tbProxyPort.Text = _proxyInfo.Port != 0 ? _proxyInfo.Port.ToString(CultureInfo.InvariantCulture) : string.Empty;
            }
        }
    }
    /// <summary>
    /// Starts with an instance so the edit handlers can write to it before ProxyInfo is assigned.
    /// </summary>
    private ProxyInfo _proxyInfo = new ProxyInfo();

    private void UpdateUIState() {
        // A method outside the three cases leaves the radio buttons as they are.
        switch (ProxyDetectionMethod) {
            case ProxyDetectionMethod.Auto: rbAutodetect.Checked = true; break;
            case ProxyDetectionMethod.Manual: rbManual.Checked = true; break;
            case ProxyDetectionMethod.Never: rbNeverUse.Checked = true; break;
        }
        // Host and port are editable only for a manual proxy.
        tbProxyHost.Enabled = rbManual.Checked;
        tbProxyPort.Enabled = rbManual.Checked;
        // Credentials apply to automatic and manual proxies, never when no proxy is used.
        btnAdvanced.Enabled = rbManual.Checked || rbAutodetect.Checked;
    }

    private void UpdateControls() {
        SuspendLayout();
        switch (ConnectionType) {
            // Only HTTPS sets a caption; other types keep the designer text.
            case ConnectionType.HttpsBidirectional:
                labelCaption.Text = string.Format(Strings.ProxySettingsFormCaption1, "HTTPS");
                break;
        }
        ResumeLayout();
    }

    #region Control event handlers

    private void btnAdvanced_Click(object sender, EventArgs e) {
        // The using block disposes the credentials dialog once its values have been read.
        using (ProxyAdvancedSettingsForm form = new ProxyAdvancedSettingsForm()) {
            // Authentication starts checked when a user name is stored; cancelling leaves the
            // stored credentials unchanged.
            form.UseAuthentication = !string.IsNullOrEmpty(_proxyInfo.UserName);
            form.UserName = _proxyInfo.UserName;
            form.Password = _proxyInfo.Password;

            if (form.ShowDialog(this) == DialogResult.OK) {
                if (form.UseAuthentication) {
                    _proxyInfo.UserName = form.UserName;
                    _proxyInfo.Password = form.Password;
                } else {
                    _proxyInfo.UserName = string.Empty;
                    _proxyInfo.Password = string.Empty;
                }
            }
        }
    }

    private void tbProxyPort_TextChanged(object sender, EventArgs e) {
        int port;
        // Updates Port live and flags bad input without blocking; invalid text leaves the last
        // valid port in ProxyInfo. The range passed is 1 to 65535.
        if (OptionsForm.TryParsePort(tbProxyPort.Text, out port, 1, 65535)) {
            _proxyInfo.Port = port;
            errorProvider.SetError(tbProxyPort, string.Empty);
        } else {
            errorProvider.SetError(tbProxyPort, ClientStation.Strings.ErrorInputValidPortNumber);
        }
    }

    /// <summary>
    /// Repeats the TextChanged check as focus leaves the box; only this handler blocks, while
    /// TextChanged just flags the error.
    /// </summary>
    private void tbProxyPort_Validating(object sender, System.ComponentModel.CancelEventArgs e) {
        int port;
        if (OptionsForm.TryParsePort(tbProxyPort.Text, out port, 1, 65535)) {
            _proxyInfo.Port = port;
            errorProvider.SetError(tbProxyPort, string.Empty);
        } else {
            errorProvider.SetError(tbProxyPort, ClientStation.Strings.ErrorInputValidPortNumber);
            // Keeps focus in the port box until it parses.
            e.Cancel = true;
        }
    }

    private void tbProxyHost_Validating(object sender, System.ComponentModel.CancelEventArgs e) {
        string hostStr = tbProxyHost.Text.Trim();
        // An empty host is accepted; otherwise Uri.CheckHostName must recognize a DNS name or an
        // IP address. The trimmed text is what gets stored.
        if (hostStr.Length > 0 && Uri.CheckHostName(hostStr) == UriHostNameType.Unknown) {
            errorProvider.SetError(tbProxyHost, ClientStation.Strings.ErrorInputValidHostnameOrIpAddress);
            e.Cancel = true;
        } else {
            _proxyInfo.Host = hostStr;
            errorProvider.SetError(tbProxyHost, string.Empty);
        }
    }

    /// <summary>
    /// Each of the three buttons is wired here, including the one being unchecked, so the method is
    /// read from which button is checked now rather than from sender.
    /// </summary>
    private void radioButton_CheckedChanged(object sender, EventArgs e) {
        if (rbNeverUse.Checked) {
            // Writes the field directly; UpdateUIState then re-checks the already selected button,
            // which raises no further change event.
            _proxyDetectionMethod = ProxyDetectionMethod.Never;
        } else if (rbManual.Checked) {
            _proxyDetectionMethod = ProxyDetectionMethod.Manual;
        } else {
            _proxyDetectionMethod = ProxyDetectionMethod.Auto;
        }
        // Brings the host, port and Advanced enabling in line with the newly chosen method.
        UpdateUIState();
    }

    #endregion

    /// <summary>
    /// Disposing components also releases the error provider it contains.
    /// </summary>
    protected override void Dispose(bool disposing) {
        if (disposing && components != null) {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// rbAutodetect is checked before its CheckedChanged handler is attached, so building the form
    /// runs no handler and the detection field keeps its default until the constructor calls
    /// UpdateUIState.
    /// </summary>
    private void InitializeComponent() {
        components = new System.ComponentModel.Container();
        ComponentResourceManager resources = new ComponentResourceManager(typeof(ProtocolSettingsForm));
        labelCaption = new Label();
        groupBox1 = new GroupBox();
        tbProxyPort = new TextBox();
        lblHttpProxyPort = new Label();
        btnAdvanced = new Button();
        tbProxyHost = new TextBox();
        lblHttpProxyUrl = new Label();
        rbManual = new RadioButton();
        rbNeverUse = new RadioButton();
        rbAutodetect = new RadioButton();
        btnCancel = new Button();
        btnOk = new Button();
        errorProvider = new ErrorProvider(components);
        groupBox1.SuspendLayout();
        ((ISupportInitialize)errorProvider).BeginInit();
        SuspendLayout();
        // 
        // labelCaption
        // 
        resources.ApplyResources(labelCaption, "labelCaption");
        labelCaption.Name = "labelCaption";
        // 
        // groupBox1
        // 
        groupBox1.Controls.Add(tbProxyPort);
        groupBox1.Controls.Add(lblHttpProxyPort);
        groupBox1.Controls.Add(btnAdvanced);
        groupBox1.Controls.Add(tbProxyHost);
        groupBox1.Controls.Add(lblHttpProxyUrl);
        groupBox1.Controls.Add(rbManual);
        groupBox1.Controls.Add(rbNeverUse);
        groupBox1.Controls.Add(rbAutodetect);
        resources.ApplyResources(groupBox1, "groupBox1");
        groupBox1.Name = "groupBox1";
        groupBox1.TabStop = false;
        // 
        // tbProxyPort
        // 
        resources.ApplyResources(tbProxyPort, "tbProxyPort");
        tbProxyPort.Name = "tbProxyPort";
        tbProxyPort.TextChanged += new EventHandler(tbProxyPort_TextChanged);
        tbProxyPort.Validating += new CancelEventHandler(tbProxyPort_Validating);
        // 
        // lblHttpProxyPort
        // 
        resources.ApplyResources(lblHttpProxyPort, "lblHttpProxyPort");
        lblHttpProxyPort.Name = "lblHttpProxyPort";
        // 
        // btnAdvanced
        // 
        resources.ApplyResources(btnAdvanced, "btnAdvanced");
        btnAdvanced.Name = "btnAdvanced";
        btnAdvanced.Click += new EventHandler(btnAdvanced_Click);
        // 
        // tbProxyHost
        // 
        resources.ApplyResources(tbProxyHost, "tbProxyHost");
        tbProxyHost.Name = "tbProxyHost";
        tbProxyHost.Validating += new CancelEventHandler(tbProxyHost_Validating);
        // 
        // lblHttpProxyUrl
        // 
        resources.ApplyResources(lblHttpProxyUrl, "lblHttpProxyUrl");
        lblHttpProxyUrl.Name = "lblHttpProxyUrl";
        // 
        // rbManual
        // 
        resources.ApplyResources(rbManual, "rbManual");
        rbManual.Name = "rbManual";
        rbManual.UseVisualStyleBackColor = true;
        rbManual.CheckedChanged += new EventHandler(radioButton_CheckedChanged);
        // 
        // rbNeverUse
        // 
        resources.ApplyResources(rbNeverUse, "rbNeverUse");
        rbNeverUse.Name = "rbNeverUse";
        rbNeverUse.UseVisualStyleBackColor = true;
        rbNeverUse.CheckedChanged += new EventHandler(radioButton_CheckedChanged);
        // 
        // rbAutodetect
        // 
        resources.ApplyResources(rbAutodetect, "rbAutodetect");
        rbAutodetect.Checked = true;
        rbAutodetect.Name = "rbAutodetect";
        rbAutodetect.TabStop = true;
        rbAutodetect.UseVisualStyleBackColor = true;
        rbAutodetect.CheckedChanged += new EventHandler(radioButton_CheckedChanged);
        // 
        // btnCancel
        // 
        btnCancel.DialogResult = DialogResult.Cancel;
        resources.ApplyResources(btnCancel, "btnCancel");
        btnCancel.Name = "btnCancel";
        btnCancel.UseVisualStyleBackColor = true;
        // 
        // btnOk
        // 
        btnOk.DialogResult = DialogResult.OK;
        resources.ApplyResources(btnOk, "btnOk");
        btnOk.Name = "btnOk";
        btnOk.UseVisualStyleBackColor = true;
        // 
        // errorProvider
        // 
        errorProvider.ContainerControl = this;
        // 
        // ProtocolSettingsForm
        // 
        AcceptButton = btnOk;
        AutoScaleMode = AutoScaleMode.Inherit;
        CancelButton = btnCancel;
        resources.ApplyResources(this, "$this");
        Controls.Add(btnOk);
        Controls.Add(btnCancel);
        Controls.Add(groupBox1);
        Controls.Add(labelCaption);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "ProtocolSettingsForm";
        ShowIcon = false;
        ShowInTaskbar = false;
        groupBox1.ResumeLayout(false);
        groupBox1.PerformLayout();
        ((ISupportInitialize)errorProvider).EndInit();
        ResumeLayout(false);
        PerformLayout();
    }

    #endregion
}

}
