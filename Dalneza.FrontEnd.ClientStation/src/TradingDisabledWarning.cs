/*
 * A dialog in which the user picks a trading-enabled setting (none, current session or automatic)
 * and whether to skip it at startup. The caller assigns TradingEnabled and DontShowThisAtStartup
 * before showing it, and OnLoad copies them into the controls. The CheckedChanged handlers keep
 * the enable check box and the two radio buttons consistent and write the choice back into the
 * fields, which the caller reads after it closes. BottomEdgePanel draws the dividing line under
 * the header panel.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;
using Dalneza.FrontEnd.ClientStation.Types;
using Dalneza.FrontEnd.ClientStation.Controls;

namespace Dalneza.FrontEnd.ClientStation
{
	[SuppressMessage("Microsoft.StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Legacy use if this class prohibits the protected fields to be private")]
	public class TradingDisabledWarning : ShellDialogBase
	{
		private static ResourceHandler Resources => ClientStation.Resources;

		#region member variables

		/// <summary>
		/// what user has selected
		/// </summary>
		TradingEnabledSetting _tradingEnabled;

		/// <summary>
		/// Mirrors checkBoxDontShow once the dialog is loaded.
		/// </summary>
		bool _dontShowThisAtStartup;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		protected System.Windows.Forms.Button buttonOK;
		protected System.Windows.Forms.RadioButton radioButtonCurrent;
		protected System.Windows.Forms.CheckBox checkBoxEnable;
		protected System.Windows.Forms.RadioButton radioButtonAutomatic;
		protected System.Windows.Forms.Label labelInfoText;
        protected System.Windows.Forms.CheckBox checkBoxDontShow;
		protected System.Windows.Forms.Panel panelRadioButtons;
		protected System.Windows.Forms.Label labelHeader;
        private BottomEdgePanel panelCurrently;
		private Dalneza.FrontEnd.ClientStation.Controls.ImageControl imageControlHelp;
		private Dalneza.FrontEnd.ClientStation.Controls.ImageControl imageControlTopInfo;
		private System.Windows.Forms.GroupBox groupBox;
		private System.Windows.Forms.Panel panelHelp;
		private System.Windows.Forms.Button btnCancel;
		#endregion

		#region construction/destruction
        /// <summary>
        /// Only the info text comes from the constructor; the settings are assigned through the
        /// properties afterwards.
        /// </summary>
        public TradingDisabledWarning(string warning)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
            this.InfoLabelText = warning;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null ) 
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}
		#endregion

		#region public interface
		public TradingEnabledSetting TradingEnabled
		{
			get
			{
				return _tradingEnabled;
			}
			set
			{
				_tradingEnabled = value;
			}
		}

		public bool DontShowThisAtStartup
		{
			get
			{
				return _dontShowThisAtStartup;
			}
			set
			{
				_dontShowThisAtStartup = value;
			}
		}

        public string InfoLabelText
        {
            get { return this.labelInfoText.Text; }
            set { this.labelInfoText.Text = value; }
        }
		#endregion

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (!DesignMode)
                Icon = Resources.GetApplicationIcon();

            // The checkbox and radio buttons are set from the properties here rather than in the
            // constructor, so values the caller assigns after construction but before showing the
            // dialog are reflected. The setting is read first: checking the box picks the current
            // session when no radio button is on yet.
            TradingEnabledSetting tradingEnabled = _tradingEnabled;
            this.checkBoxEnable.Checked = tradingEnabled != TradingEnabledSetting.None;
            // Checking a radio button here fires its handler, which stores the same setting again.
            // Checking Automatic also disables checkBoxDontShow.
            this.radioButtonCurrent.Checked = tradingEnabled == TradingEnabledSetting.CurrentSession;
            this.radioButtonAutomatic.Checked = tradingEnabled == TradingEnabledSetting.Automatic;
            // Set last, and its handler writes the same value back into the field.
            this.checkBoxDontShow.Checked = _dontShowThisAtStartup;
			this.imageControlHelp.Icon = UIHelper.GetResourceIcon((Int32)ClientIconId.Help);
			this.imageControlTopInfo.Icon = UIHelper.GetResourceIcon((Int32)ClientIconId.InfoTrading);
        }

		private void checkBoxEnable_CheckedChanged(object sender, System.EventArgs e)
		{
			// Unchecking stores None before clearing both radio buttons. Their handlers then
			// ignore the uncheck (Current) or only re-enable checkBoxDontShow (Automatic), so None
			// stands.
			if (this.checkBoxEnable.Checked)
			{
				// If neither option is on when the user checks enable, default to the current session
				if (!this.radioButtonCurrent.Checked && !this.radioButtonAutomatic.Checked)
				{
					// This fires radioButtonCurrent_CheckedChanged, which finds the box already
					// checked and also stores CurrentSession.
					this.radioButtonCurrent.Checked = true;
					_tradingEnabled = TradingEnabledSetting.CurrentSession;
				}
			}
			else
			{
				_tradingEnabled = TradingEnabledSetting.None;
				this.radioButtonCurrent.Checked = false;
				this.radioButtonAutomatic.Checked = false;
			}
		}

		/// <summary>
		/// Both radio buttons sit in panelRadioButtons, so checking one unchecks the other and
		/// fires its handler with Checked false.
		/// </summary>
		private void radioButtonCurrent_CheckedChanged(object sender, System.EventArgs e)
		{
			// can get unchecked when other is checked, in which case should be ignored
			if (this.radioButtonCurrent.Checked)
			{
				if (!this.checkBoxEnable.Checked)
				{
					// The box handler sees this radio already checked, so it does not switch to
					// CurrentSession.
					this.checkBoxEnable.Checked = true;
				}
				_tradingEnabled = TradingEnabledSetting.CurrentSession;
			}
		}

		private void radioButtonAutomatic_CheckedChanged(object sender, System.EventArgs e)
		{
			if (this.radioButtonAutomatic.Checked)
			{
				if (!this.checkBoxEnable.Checked)
				{
					this.checkBoxEnable.Checked = true;
				}
				_tradingEnabled = TradingEnabledSetting.Automatic;
				// Only disables the check box; its Checked value and _dontShowThisAtStartup keep
				// whatever they were.
				this.checkBoxDontShow.Enabled = false;
			}
			else
				this.checkBoxDontShow.Enabled = true;
		}

		private void checkBoxDontShow_CheckedChanged(object sender, System.EventArgs e)
		{
			_dontShowThisAtStartup = this.checkBoxDontShow.Checked;
		}
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TradingDisabledWarning));
			this.buttonOK = new System.Windows.Forms.Button();
			this.radioButtonCurrent = new System.Windows.Forms.RadioButton();
			this.labelHeader = new System.Windows.Forms.Label();
			this.checkBoxEnable = new System.Windows.Forms.CheckBox();
			this.radioButtonAutomatic = new System.Windows.Forms.RadioButton();
			this.labelInfoText = new System.Windows.Forms.Label();
			this.checkBoxDontShow = new System.Windows.Forms.CheckBox();
			this.panelRadioButtons = new System.Windows.Forms.Panel();
			this.panelCurrently = new BottomEdgePanel();
			this.imageControlTopInfo = new Dalneza.FrontEnd.ClientStation.Controls.ImageControl();
			this.imageControlHelp = new Dalneza.FrontEnd.ClientStation.Controls.ImageControl();
			this.groupBox = new System.Windows.Forms.GroupBox();
			this.panelHelp = new System.Windows.Forms.Panel();
			this.btnCancel = new System.Windows.Forms.Button();
			this.panelRadioButtons.SuspendLayout();
			this.panelCurrently.SuspendLayout();
			this.panelHelp.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnHelp
			// 
			resources.ApplyResources(this.btnHelp, "btnHelp");
			// 
			// buttonOK
			// 
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Name = "buttonOK";
			// 
			// radioButtonCurrent
			// 
			this.radioButtonCurrent.BackColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this.radioButtonCurrent, "radioButtonCurrent");
			this.radioButtonCurrent.Name = "radioButtonCurrent";
			this.radioButtonCurrent.UseVisualStyleBackColor = false;
			this.radioButtonCurrent.CheckedChanged += new System.EventHandler(this.radioButtonCurrent_CheckedChanged);
			// 
			// labelHeader
			// 
			resources.ApplyResources(this.labelHeader, "labelHeader");
			this.labelHeader.BackColor = System.Drawing.Color.Transparent;
			this.labelHeader.Name = "labelHeader";
			// 
			// checkBoxEnable
			// 
			this.checkBoxEnable.BackColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this.checkBoxEnable, "checkBoxEnable");
			this.checkBoxEnable.Name = "checkBoxEnable";
			this.checkBoxEnable.UseVisualStyleBackColor = false;
			this.checkBoxEnable.CheckedChanged += new System.EventHandler(this.checkBoxEnable_CheckedChanged);
			// 
			// radioButtonAutomatic
			// 
			this.radioButtonAutomatic.BackColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this.radioButtonAutomatic, "radioButtonAutomatic");
			this.radioButtonAutomatic.Name = "radioButtonAutomatic";
			this.radioButtonAutomatic.UseVisualStyleBackColor = false;
			this.radioButtonAutomatic.CheckedChanged += new System.EventHandler(this.radioButtonAutomatic_CheckedChanged);
			// 
			// labelInfoText
			// 
			resources.ApplyResources(this.labelInfoText, "labelInfoText");
			this.labelInfoText.BackColor = System.Drawing.Color.Transparent;
			this.labelInfoText.Name = "labelInfoText";
			// 
			// checkBoxDontShow
			// 
			resources.ApplyResources(this.checkBoxDontShow, "checkBoxDontShow");
			this.checkBoxDontShow.BackColor = System.Drawing.SystemColors.Control;
			this.checkBoxDontShow.Name = "checkBoxDontShow";
			this.checkBoxDontShow.UseVisualStyleBackColor = false;
			this.checkBoxDontShow.CheckedChanged += new System.EventHandler(this.checkBoxDontShow_CheckedChanged);
			// 
			// panelRadioButtons
			// 
			resources.ApplyResources(this.panelRadioButtons, "panelRadioButtons");
			this.panelRadioButtons.BackColor = System.Drawing.Color.Transparent;
			this.panelRadioButtons.Controls.Add(this.radioButtonCurrent);
			this.panelRadioButtons.Controls.Add(this.radioButtonAutomatic);
			this.panelRadioButtons.Name = "panelRadioButtons";
			// 
			// panelCurrently
			// 
			resources.ApplyResources(this.panelCurrently, "panelCurrently");
            this.panelCurrently.BackColor = System.Drawing.SystemColors.Info;
			this.panelCurrently.Controls.Add(this.labelHeader);
			this.panelCurrently.Controls.Add(this.imageControlTopInfo);
			this.panelCurrently.Name = "panelCurrently";
			// 
			// imageControlTopInfo
			// 
			resources.ApplyResources(this.imageControlTopInfo, "imageControlTopInfo");
			this.imageControlTopInfo.Name = "imageControlTopInfo";
			// 
			// imageControlHelp
			// 
			resources.ApplyResources(this.imageControlHelp, "imageControlHelp");
			this.imageControlHelp.Name = "imageControlHelp";
			// 
			// groupBox
			// 
			resources.ApplyResources(this.groupBox, "groupBox");
			this.groupBox.BackColor = System.Drawing.Color.Transparent;
			this.groupBox.Name = "groupBox";
			this.groupBox.TabStop = false;
			// 
			// panelHelp
			// 
			resources.ApplyResources(this.panelHelp, "panelHelp");
			this.panelHelp.BackColor = System.Drawing.Color.Transparent;
			this.panelHelp.Controls.Add(this.labelInfoText);
			this.panelHelp.Controls.Add(this.imageControlHelp);
			this.panelHelp.Name = "panelHelp";
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.btnCancel, "btnCancel");
			this.btnCancel.Name = "btnCancel";
			// 
			// TradingDisabledWarning
			// 
			this.AcceptButton = this.buttonOK;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.btnCancel;
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.groupBox);
			this.Controls.Add(this.panelHelp);
			this.Controls.Add(this.panelCurrently);
			this.Controls.Add(this.panelRadioButtons);
			this.Controls.Add(this.checkBoxDontShow);
			this.Controls.Add(this.checkBoxEnable);
			this.Controls.Add(this.btnCancel);
			this.Name = "TradingDisabledWarning";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.Controls.SetChildIndex(this.btnCancel, 0);
			this.Controls.SetChildIndex(this.checkBoxEnable, 0);
			this.Controls.SetChildIndex(this.checkBoxDontShow, 0);
			this.Controls.SetChildIndex(this.panelRadioButtons, 0);
			this.Controls.SetChildIndex(this.panelCurrently, 0);
			this.Controls.SetChildIndex(this.panelHelp, 0);
			this.Controls.SetChildIndex(this.groupBox, 0);
			this.Controls.SetChildIndex(this.buttonOK, 0);
			this.Controls.SetChildIndex(this.btnHelp, 0);
			this.panelRadioButtons.ResumeLayout(false);
			this.panelCurrently.ResumeLayout(false);
			this.panelHelp.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}

    /// <summary>
    /// A panel that paints its normal background and then a one-pixel ControlDark line along its
    /// bottom row.
    /// </summary>
    public class BottomEdgePanel : Panel
    {
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
            Graphics graphics = e.Graphics;
            Rectangle rect = ClientRectangle;
            // Skips drawing when the panel has no area.
            if (rect.Height > 0 && rect.Width > 0)
            {
                    // Bottom is exclusive, so Bottom - 1 is the last visible row of pixels.
                    graphics.DrawLine(SystemPens.ControlDark,rect.Left, rect.Bottom - 1, rect.Right,
                                      rect.Bottom - 1);
            }
        }
    }

}
