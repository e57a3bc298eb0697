/*
 * A dialog form that shows read-only warning text above Accept and Cancel buttons. Enter and
 * Escape map to those buttons, and derived forms reach the three controls through the protected
 * fields.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation
{
	/// <summary>
	/// A warning text the user accepts or cancels; Accept closes with OK, Cancel with Cancel. A
	/// partner form derives from it and lays out the same controls.
	/// </summary>
	[SuppressMessage("Microsoft.StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Legacy use if this class prohibits the protected fields to be private")]
	public class Warning : Form
	{
		protected Button buttonAccept;
		protected Button buttonCancel;
		protected RichTextBox richTextBoxWarning;

		public Warning()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.buttonAccept = new Button();
			this.buttonCancel = new Button();
			this.richTextBoxWarning = new RichTextBox();
			this.SuspendLayout();
			// 
			// buttonAccept
			// 
			this.buttonAccept.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.buttonAccept.DialogResult = DialogResult.OK;
			this.buttonAccept.Location = new System.Drawing.Point(232, 230);
			this.buttonAccept.Name = "buttonAccept";
			this.buttonAccept.Size = new System.Drawing.Size(75, 23);
			this.buttonAccept.TabIndex = 1;
			this.buttonAccept.Text = "Accept";
			// 
			// buttonCancel
			// 
			this.buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(313, 230);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 2;
			this.buttonCancel.Text = "Cancel";
			// 
			// richTextBoxWarning
			// 
			this.richTextBoxWarning.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.richTextBoxWarning.Location = new System.Drawing.Point(8, 8);
			this.richTextBoxWarning.Name = "richTextBoxWarning";
			this.richTextBoxWarning.ReadOnly = true;
			this.richTextBoxWarning.Size = new System.Drawing.Size(380, 214);
			this.richTextBoxWarning.TabIndex = 0;
			// 
			// Warning
			// 
			this.AcceptButton = this.buttonAccept;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(396, 261);
			this.Controls.Add(this.richTextBoxWarning);
			this.Controls.Add(this.buttonAccept);
			this.Controls.Add(this.buttonCancel);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Warning";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Warning";
			this.ResumeLayout(false);
		}
	}
}
