/*
 * Shows a modal warning dialog with Yes and No buttons, each of which closes it with the matching
 * DialogResult. Callers must go through ShowTradeConfirmationWarning because the constructor is
 * private. The Load handler then fills in the caption, icons and message text. AcceptButton and
 * CancelButton are both btnNo, so Enter and Esc both answer No.
 */
using System;
using System.Drawing;
using System.Web;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Dialogs
{
	public class TradeConfirmationWarning : Form
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private Button btnNo;
		private Button btnYes;
		private Label lblText;
		private Label lblAreYouSure;
		private Controls.ImageControl imageStatusbar;
		private Controls.ImageControl imageIcon;

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


		#region Constructor
		/// <summary>
		/// Private, so the only way to get an instance is the static helper, which also disposes
		/// it.
		/// </summary>
		private TradeConfirmationWarning()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}
		#endregion // Constructor

		#region Methods
		internal static DialogResult ShowTradeConfirmationWarning(Form owner)
		{
			DialogResult result;
			// A form shown with ShowDialog is not disposed when it closes, so the using block
			// releases it once the user has answered.
			using(TradeConfirmationWarning form = new TradeConfirmationWarning())
			{
				result = form.ShowDialog(owner);
				// Repaints the owner right away so the area the dialog covered is redrawn before
				// the caller acts on the answer.
				owner.Refresh();
			}
			return result;
		}
		#endregion // Methods



		#region Events
		/// <summary>
		/// Runs before the form first appears, after InitializeComponent has filled lblText from
		/// resources.
		/// </summary>
		private void TradeConfirmationWarning_Load(object sender, EventArgs e)
		{
			this.Text = ClientStation.Resources.GetString("Application_Name");
			Icon = ClientStation.Resources.GetApplicationIcon();

			imageIcon.Icon = SystemIcons.Question;
			imageStatusbar.Image = ClientStation.Resources.GetImage(ImageType.YellowAlertForm32);

            string path = String.Format("{0} &gt; {1}", Resources.Shell.Strings.SystemMenuFile, Resources.Shell.Strings.SystemMenuViewTradeConfirmations);

			// lblText.Text from resources is a format string. {0} receives the menu path, and
			// decoding turns the &gt; entity into a plain '>' between the two menu names.
			lblText.Text = String.Format(lblText.Text, HttpUtility.HtmlDecode(path));
		}
		#endregion // Events
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TradeConfirmationWarning));
			this.btnNo = new System.Windows.Forms.Button();
			this.btnYes = new System.Windows.Forms.Button();
			this.lblText = new System.Windows.Forms.Label();
			this.lblAreYouSure = new System.Windows.Forms.Label();
			this.imageIcon = new Dalneza.FrontEnd.ClientStation.Controls.ImageControl();
			this.imageStatusbar = new Dalneza.FrontEnd.ClientStation.Controls.ImageControl();
			this.SuspendLayout();
            // 
			// btnNo
			// 
			resources.ApplyResources(this.btnNo, "btnNo");
			this.btnNo.DialogResult = System.Windows.Forms.DialogResult.No;
			this.btnNo.Name = "btnNo";
            // 
			// btnYes
			// 
			resources.ApplyResources(this.btnYes, "btnYes");
			this.btnYes.DialogResult = System.Windows.Forms.DialogResult.Yes;
			this.btnYes.Name = "btnYes";
            // 
			// lblText
			// 
			resources.ApplyResources(this.lblText, "lblText");
			this.lblText.Name = "lblText";
            // 
			// lblAreYouSure
			// 
			resources.ApplyResources(this.lblAreYouSure, "lblAreYouSure");
			this.lblAreYouSure.Name = "lblAreYouSure";
			// 
			// imageIcon
			// 
			this.imageIcon.ImageSizeMode = Dalneza.FrontEnd.ClientStation.Controls.ImageControlSizeMode.StretchImage;
			resources.ApplyResources(this.imageIcon, "imageIcon");
			this.imageIcon.Name = "imageIcon";
            // 
			// imageStatusbar
			// 
			resources.ApplyResources(this.imageStatusbar, "imageStatusbar");
			this.imageStatusbar.Name = "imageStatusbar";
            // 
			// $this
			// 
			this.AcceptButton = this.btnNo;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.btnNo;
			this.Controls.Add(this.imageIcon);
			this.Controls.Add(this.lblAreYouSure);
			this.Controls.Add(this.imageStatusbar);
			this.Controls.Add(this.lblText);
			this.Controls.Add(this.btnYes);
			this.Controls.Add(this.btnNo);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "TradeConfirmationWarning";
			this.ShowInTaskbar = false;
			this.Load += new System.EventHandler(this.TradeConfirmationWarning_Load);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
