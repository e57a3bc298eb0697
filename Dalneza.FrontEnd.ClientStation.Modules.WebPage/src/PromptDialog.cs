/*
 * A fixed-size modal prompt showing a message, a text box and OK/Cancel; the caller reads the
 * typed text afterwards.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
  /// <summary>
  /// The prompt a web page opens through window.external.ShowPrompt: the page's title and message,
  /// a text box and OK/Cancel; after OK the text typed is read back through inputText.
  /// </summary>
  public class PromptDialog : Form
  {
    private Label labelMessage;
    private TextBox textBoxInput;
    private Button buttonOk;
    private Button buttonCancel;

    public PromptDialog(string title, string message)
    {
      // Must run first, since it creates the label assigned below.
      InitializeComponent();
      Text = title;
      labelMessage.Text = message;
    }

    public string inputText
    {
      get { return textBoxInput.Text; }
    }

    /// <summary>
    /// The buttons' DialogResult values close the modal dialog, and Enter and Esc map to OK and
    /// Cancel; the text box takes focus first.
    /// </summary>
    private void InitializeComponent()
    {
      this.labelMessage = new Label();
      this.textBoxInput = new TextBox();
      this.buttonOk = new Button();
      this.buttonCancel = new Button();
      this.SuspendLayout();
      // 
      // labelMessage
      // 
      this.labelMessage.Location = new Point(12, 9);
      this.labelMessage.Name = "labelMessage";
      this.labelMessage.Size = new Size(310, 40);
      // 
      // textBoxInput
      // 
      this.textBoxInput.Location = new Point(12, 52);
      this.textBoxInput.Name = "textBoxInput";
      this.textBoxInput.Size = new Size(310, 20);
      this.textBoxInput.TabIndex = 0;
      // 
      // buttonOk
      // 
      this.buttonOk.DialogResult = DialogResult.OK;
      this.buttonOk.Location = new Point(166, 84);
      this.buttonOk.Name = "buttonOk";
      this.buttonOk.Size = new Size(75, 23);
      this.buttonOk.TabIndex = 1;
      this.buttonOk.Text = ClientStation.Strings.UserMessageBoxOK;
      // 
      // buttonCancel
      // 
      this.buttonCancel.DialogResult = DialogResult.Cancel;
      this.buttonCancel.Location = new Point(247, 84);
      this.buttonCancel.Name = "buttonCancel";
      this.buttonCancel.Size = new Size(75, 23);
      this.buttonCancel.TabIndex = 2;
      this.buttonCancel.Text = ClientStation.Strings.UserMessageBoxCancel;
      // 
      // PromptDialog
      // 
      this.AcceptButton = this.buttonOk;
      this.CancelButton = this.buttonCancel;
      this.ClientSize = new Size(334, 119);
      this.Controls.Add(this.labelMessage);
      this.Controls.Add(this.textBoxInput);
      this.Controls.Add(this.buttonOk);
      this.Controls.Add(this.buttonCancel);
      this.FormBorderStyle = FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "PromptDialog";
      this.ShowInTaskbar = false;
      this.StartPosition = FormStartPosition.CenterParent;
      this.ResumeLayout(false);
      this.PerformLayout();
    }
  }
}
