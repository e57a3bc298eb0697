using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation
{
	/// <summary>
	/// Shows the partner's warning (the partner texts Warning_Title and Warning_Disclaimer) and asks
	/// the user to accept it: Accept closes with DialogResult.OK, Cancel with DialogResult.Cancel.
	/// Partners lay the window out in their own derived form.
	/// </summary>
	[SuppressMessage("Microsoft.StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "The partner form lays out these controls")]
	public class Warning : Form
	{
		protected Button buttonAccept;
		protected Button buttonCancel;
		protected RichTextBox richTextBoxWarning;

		public Warning()
		{
			buttonAccept = new Button { Name = "buttonAccept", DialogResult = DialogResult.OK, Dock = DockStyle.Right };
			buttonCancel = new Button { Name = "buttonCancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Right };
			richTextBoxWarning = new RichTextBox { Name = "richTextBoxWarning", ReadOnly = true, Dock = DockStyle.Fill };
			var buttons = new Panel { Dock = DockStyle.Bottom, Height = 29, Padding = new Padding(4) };
			buttons.Controls.Add(buttonAccept);
			buttons.Controls.Add(buttonCancel);
			Controls.Add(richTextBoxWarning);
			Controls.Add(buttons);
			AcceptButton = buttonAccept;
			CancelButton = buttonCancel;
		}

		protected override void OnLoad(System.EventArgs e)
		{
			base.OnLoad(e);
			if (!DesignMode)
			{
				Icon = ClientStation.Resources.GetApplicationIcon();
				Text = ClientStation.Resources.GetString(PartnerStrings.WarningTitle);
				richTextBoxWarning.Text = ClientStation.Resources.GetString(PartnerStrings.WarningDisclaimer);
			}
		}
	}
}
