using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Dialogs
{
    partial class DotNetBugger
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Windows

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DotNetBugger));
            this._btnSkip = new System.Windows.Forms.Button();
            this._btnDownload = new System.Windows.Forms.Button();
            this._lblAction = new System.Windows.Forms.Label();
            this._topPanel = new System.Windows.Forms.Panel();
            this._imageControl = new Dalneza.FrontEnd.ClientStation.Controls.ImageControl();
            this._txtMessage = new System.Windows.Forms.TextBox();
            this._progressBar = new System.Windows.Forms.ProgressBar();
            this._btnCancel = new System.Windows.Forms.Button();
            this._btnClose = new System.Windows.Forms.Button();
            this._btnRestart = new System.Windows.Forms.Button();
            this._progressBusy = new System.Windows.Forms.ProgressBar();
            this._timerBusy = new System.Windows.Forms.Timer(this.components);
            this._bottomPanel = new System.Windows.Forms.Panel();
            this._linkLabelDownload = new System.Windows.Forms.LinkLabel();
            this._topPanel.SuspendLayout();
            this._bottomPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // _btnSkip
            // 
            resources.ApplyResources(this._btnSkip, "_btnSkip");
            this._btnSkip.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._btnSkip.Name = "_btnSkip";
            this._btnSkip.Click += new System.EventHandler(this.BtnSkipClick);
            // 
            // _btnDownload
            // 
            resources.ApplyResources(this._btnDownload, "_btnDownload");
            this._btnDownload.Name = "_btnDownload";
            this._btnDownload.Click += new System.EventHandler(this.BtnDownloadClick);
            // 
            // _lblAction
            // 
            resources.ApplyResources(this._lblAction, "_lblAction");
            this._lblAction.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this._lblAction.Name = "_lblAction";
            // 
            // _topPanel
            // 
            this._topPanel.BackColor = System.Drawing.Color.White;
            this._topPanel.Controls.Add(this._imageControl);
            resources.ApplyResources(this._topPanel, "_topPanel");
            this._topPanel.Name = "_topPanel";
            // 
            // _imageControl
            // 
            this._imageControl.Image = ((System.Drawing.Image)(resources.GetObject("_imageControl.Image")));
            resources.ApplyResources(this._imageControl, "_imageControl");
            this._imageControl.Name = "_imageControl";
            this._imageControl.TabStop = false;
            // 
            // _txtMessage
            // 
            resources.ApplyResources(this._txtMessage, "_txtMessage");
            this._txtMessage.Name = "_txtMessage";
            this._txtMessage.ReadOnly = true;
            this._txtMessage.TabStop = false;
            // 
            // _progressBar
            // 
            resources.ApplyResources(this._progressBar, "_progressBar");
            this._progressBar.Name = "_progressBar";
            // 
            // _btnCancel
            // 
            resources.ApplyResources(this._btnCancel, "_btnCancel");
            this._btnCancel.Name = "_btnCancel";
            this._btnCancel.Click += new System.EventHandler(this.BtnCancelClick);
            // 
            // _btnClose
            // 
            resources.ApplyResources(this._btnClose, "_btnClose");
            this._btnClose.DialogResult = System.Windows.Forms.DialogResult.Abort;
            this._btnClose.Name = "_btnClose";
            this._btnClose.Click += new System.EventHandler(this.BtnCloseClick);
            // 
            // _btnRestart
            // 
            resources.ApplyResources(this._btnRestart, "_btnRestart");
            this._btnRestart.DialogResult = System.Windows.Forms.DialogResult.Retry;
            this._btnRestart.Name = "_btnRestart";
            // 
            // _progressBusy
            // 
            resources.ApplyResources(this._progressBusy, "_progressBusy");
            this._progressBusy.Name = "_progressBusy";
            // 
            // _timerBusy
            // 
            this._timerBusy.Tick += new System.EventHandler(this.TimerBusyTick);
            // 
            // _bottomPanel
            // 
            this._bottomPanel.Controls.Add(this._linkLabelDownload);
            this._bottomPanel.Controls.Add(this._lblAction);
            this._bottomPanel.Controls.Add(this._btnDownload);
            this._bottomPanel.Controls.Add(this._btnRestart);
            this._bottomPanel.Controls.Add(this._btnSkip);
            this._bottomPanel.Controls.Add(this._btnCancel);
            this._bottomPanel.Controls.Add(this._btnClose);
            this._bottomPanel.Controls.Add(this._progressBar);
            this._bottomPanel.Controls.Add(this._progressBusy);
            resources.ApplyResources(this._bottomPanel, "_bottomPanel");
            this._bottomPanel.Name = "_bottomPanel";
            // 
            // _linkLabelDownload
            // 
            resources.ApplyResources(this._linkLabelDownload, "_linkLabelDownload");
            this._linkLabelDownload.Name = "_linkLabelDownload";
            this._linkLabelDownload.TabStop = true;
            this._linkLabelDownload.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LinkLabelLinkClicked);
            // 
            // DotNetBugger
            // 
            this.AcceptButton = this._btnDownload;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this._btnSkip;
            this.Controls.Add(this._txtMessage);
            this.Controls.Add(this._bottomPanel);
            this.Controls.Add(this._topPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DotNetBugger";
            this.ShowInTaskbar = false;
            this._topPanel.ResumeLayout(false);
            this._bottomPanel.ResumeLayout(false);
            this._bottomPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion Windows

        #region Fields

        private Dalneza.FrontEnd.ClientStation.Controls.ImageControl _imageControl;
        private System.Windows.Forms.Button _btnSkip;
        private System.Windows.Forms.Button _btnDownload;
        private System.Windows.Forms.Label _lblAction;
        private System.Windows.Forms.Panel _topPanel;
        private TextBox _txtMessage;
        private ProgressBar _progressBar;
        private Button _btnCancel;
        private Button _btnClose;
        private Button _btnRestart;
        private ProgressBar _progressBusy;
        private Timer _timerBusy;
        private Panel _bottomPanel;
        private LinkLabel _linkLabelDownload;

        #endregion Fields
    }
}
