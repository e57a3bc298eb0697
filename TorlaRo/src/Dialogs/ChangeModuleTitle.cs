/*
 * Edits a title in several languages. A caller sets Title or MultilingualTitle before showing the
 * dialog. On Load, the editor receives that multi-language string, or one built from Title when
 * none was given. OK copies the editor's string back and sets its Text to the entry for the
 * current UI culture. Edits enable OK only after the form has been shown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using Label = System.Windows.Forms.Label;
using Cursor = System.Windows.Forms.Cursor;

namespace Dalneza.FrontEnd.ClientStation.Dialogs {

public class ChangeModuleTitle : Form {
    private Label _lblTitle;
    private string _title = string.Empty;
    private bool _initiationDone;
    private MultiLanguageString _multilingualTitle;
    private System.ComponentModel.Container components;
    private Button btnCancel;
    private Button btnOK;
    private Button btnReset;
    private Controls.MultiLanguageTextBox multiLanguageTextBoxTitle;

    public ChangeModuleTitle() {
        InitializeComponent();
    }

    protected override void Dispose(bool disposing) {
        if (disposing && components != null) {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    public string Title {
        get {
            return _title;
        }
        set {
            // Sets only the plain text and leaves _multilingualTitle alone, so a MultilingualTitle
            // set earlier still wins at Load.
            multiLanguageTextBoxTitle.Text = _title = value;
        }
    }

    public MultiLanguageString MultilingualTitle {
        get {
            // Reading this before Load stores an empty object, and then Load no longer builds one
            // from Title.
            if (_multilingualTitle == null) { _multilingualTitle = new MultiLanguageString(); }
            return _multilingualTitle;
        }
        set {
            _multilingualTitle = value;
            multiLanguageTextBoxTitle.Text = _multilingualTitle.Text;
        }
    }

    private void btnOK_Click(object sender, EventArgs e) {
        _multilingualTitle = multiLanguageTextBoxTitle.MultiLanguageString;
        string currullcult = multiLanguageTextBoxTitle.Text;
        // The out argument replaces the earlier value either way. Text changes only when the
        // editor holds an entry keyed by the current UI culture name, for example "de-DE".
        if (multiLanguageTextBoxTitle.MultiLanguageString.Strings.TryGetValue(CultureInfo.CurrentUICulture.Name, out currullcult)) {
            _multilingualTitle.Text = currullcult;
        }
    }

    private void ChangeModuleTitle_Load(object sender, EventArgs e) {
        multiLanguageTextBoxTitle.SelectText();
        // Starting from the label, this moves focus to the next control in tab order.
        SelectNextControl(_lblTitle, true, true, true, true);

        // Reads the field, not the property, so the editor gets exactly what MultilingualTitle was
        // given; when nothing was given, one is made from Title.
        if (_multilingualTitle == null) {
            _multilingualTitle = new MultiLanguageString();
            _multilingualTitle.Text = _title;
        }
        multiLanguageTextBoxTitle.MultiLanguageString = _multilingualTitle;
        UIHelper.SetMultiLanguageStringControl(multiLanguageTextBoxTitle, _multilingualTitle, (IEnumerable<string>)null, ClientStation.Shell.EditMode);

        Cursor.Current = Cursors.Default;
    }

    private void btnReset_Click(object sender, EventArgs e) {
        // Clears both the editor and the stored Text, then closes with OK, so the caller gets an
        // empty title as an accepted result.
        multiLanguageTextBoxTitle.Text = _multilingualTitle.Text = string.Empty;
        DialogResult = DialogResult.OK;
        Close();
    }

    private void multiLanguageTextBoxTitle_TextChanged(object sender, EventArgs e) {
        // The flag is set in Shown, so LanguageTextChanged events raised while Load fills the
        // editor do not enable OK.
        if (_initiationDone) {
            btnOK.Enabled = true;
        }
    }

    private void ChangeModuleTitle_Shown(object sender, EventArgs e) {
        _initiationDone = true;
    }

    #region Windows Form Designer generated code

    private void InitializeComponent() {
        ComponentResourceManager resources = new ComponentResourceManager(typeof(ChangeModuleTitle));
        _lblTitle = new Label();
        btnCancel = new Button();
        btnOK = new Button();
        btnReset = new Button();
        multiLanguageTextBoxTitle = new Controls.MultiLanguageTextBox();
        SuspendLayout();
        // 
        // _lblTitle
        // 
        resources.ApplyResources(_lblTitle, "_lblTitle");
        _lblTitle.Name = "_lblTitle";
        // 
        // btnCancel
        // 
        resources.ApplyResources(btnCancel, "btnCancel");
        btnCancel.DialogResult = DialogResult.Cancel;
        btnCancel.Name = "btnCancel";
        // 
        // btnOK
        // 
        resources.ApplyResources(btnOK, "btnOK");
        btnOK.DialogResult = DialogResult.OK;
        btnOK.Name = "btnOK";
        btnOK.Click += new EventHandler(btnOK_Click);
        // 
        // btnReset
        // 
        resources.ApplyResources(btnReset, "btnReset");
        btnReset.Name = "btnReset";
        btnReset.Click += new EventHandler(btnReset_Click);
        // 
        // multiLanguageTextBoxTitle
        // 
        multiLanguageTextBoxTitle.EditWorkSpaceMode = false;
        resources.ApplyResources(multiLanguageTextBoxTitle, "multiLanguageTextBoxTitle");
        multiLanguageTextBoxTitle.MaximumSize = new System.Drawing.Size(400, 21);
        multiLanguageTextBoxTitle.Name = "multiLanguageTextBoxTitle";
        multiLanguageTextBoxTitle.LanguageTextChanged += new EventHandler(multiLanguageTextBoxTitle_TextChanged);
        // 
        // ChangeModuleTitle
        // 
        AcceptButton = btnOK;
        resources.ApplyResources(this, "$this");
        CancelButton = btnCancel;
        Controls.Add(multiLanguageTextBoxTitle);
        Controls.Add(btnReset);
        Controls.Add(btnOK);
        Controls.Add(btnCancel);
        Controls.Add(_lblTitle);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "ChangeModuleTitle";
        ShowInTaskbar = false;
        Load += new EventHandler(ChangeModuleTitle_Load);
        Shown += new EventHandler(ChangeModuleTitle_Shown);
        ResumeLayout(false);
    }

    #endregion
}

}
