using Dalneza.FrontEnd.ClientStation.Controls;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
  partial class WebPage
  {
    #region Designer generated code

    private IContainer components;
    private WebBrowserEx webBrowser;
    private FlowLayoutPanel panelToolBar;
    private Panel panelInstrument;
    private Label labelInstrument;
    private InstrumentSelectorSingle instrumentSelector;
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.webBrowser = new WebBrowserEx();
      panelToolBar = new FlowLayoutPanel();
      panelInstrument = new Panel();
      labelInstrument = new Label();
      instrumentSelector = new InstrumentSelectorSingle();
      panelToolBar.SuspendLayout();
      panelInstrument.SuspendLayout();
      this.SuspendLayout();
      // 
      // webBrowser
      // 
      this.webBrowser.WebBrowserShortcutsEnabled = false;
      this.webBrowser.AllowWebBrowserDrop = false;
      this.webBrowser.Dock = DockStyle.Fill;
      this.webBrowser.Location = new Point(0, 35);
      this.webBrowser.Name = "webBrowser";
      this.webBrowser.RegisterAsBrowser = false;
      this.webBrowser.Size = new Size(314, 149);
      this.webBrowser.TabIndex = 0;
      this.webBrowser.NavigateError += webBrowser_NavigateError;
      this.webBrowser.NewWindow3 += webBrowser_NewWindow3;
      this.webBrowser.DocumentCompleted += webBrowser_DocumentCompleted;
      this.webBrowser.DocumentTitleChanged += webBrowser_DocumentTitleChanged;
      this.webBrowser.Navigating += webBrowser_Navigating;
      this.webBrowser.ProgressChanged += webBrowser_ProgressChanged;
      this.webBrowser.HandleDestroyed += webBrowser_HandleDestroyed;
      // 
      // panelToolBar
      // 
      this.panelToolBar.AutoSize = true;
      this.panelToolBar.Controls.Add(this.panelInstrument);
      this.panelToolBar.Dock = DockStyle.Top;
      this.panelToolBar.Location = new Point(0, 0);
      this.panelToolBar.Name = "panelToolBar";
      this.panelToolBar.Padding = new Padding(10, 0, 0, 0);
      this.panelToolBar.Size = new Size(314, 35);
      this.panelToolBar.TabIndex = 1;
      this.panelToolBar.Visible = false;
      // 
      // panelInstrument
      // 
      this.panelInstrument.AutoSize = true;
      this.panelInstrument.Controls.Add(this.labelInstrument);
      this.panelInstrument.Controls.Add(this.instrumentSelector);
      this.panelInstrument.Dock = DockStyle.Left;
      this.panelInstrument.Location = new Point(10, 0);
      this.panelInstrument.Margin = new Padding(0);
      this.panelInstrument.Name = "panelInstrument";
      this.panelInstrument.Size = new Size(302, 35);
      this.panelInstrument.TabIndex = 2;
      // 
      // labelInstrument
      // 
      this.labelInstrument.Dock = DockStyle.Left;
      this.labelInstrument.Location = new Point(0, 0);
      this.labelInstrument.Margin = new Padding(0);
      this.labelInstrument.Name = "labelInstrument";
      this.labelInstrument.Size = new Size(95, 35);
      this.labelInstrument.TabIndex = 2;
      this.labelInstrument.Text = "Instrument:";
      this.labelInstrument.TextAlign = ContentAlignment.MiddleLeft;
      // 
      // instrumentSelector
      // 
      this.instrumentSelector.BackColor = Color.Transparent;
      this.instrumentSelector.CueText = "";
      this.instrumentSelector.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
      this.instrumentSelector.Location = new Point(100, 5);
      this.instrumentSelector.Margin = new Padding(5);
      this.instrumentSelector.Name = "instrumentSelector";
      this.instrumentSelector.Size = new Size(197, 25);
      this.instrumentSelector.TabIndex = 3;
      this.instrumentSelector.ToolTipProvider = base.ModuleToolTip;
      this.instrumentSelector.InstrumentSelected += instrumentSelector_InstrumentSelected;
      // 
      // WebPage
      // 
      this.Controls.Add(this.webBrowser);
      this.Controls.Add(this.panelToolBar);
      this.Name = "WebPage";
      this.Size = new Size(314, 184);
      this.DragDrop += WebPage_DragDrop;
      this.DragEnter += WebPage_DragEnter;
      panelToolBar.ResumeLayout(false);
      panelToolBar.PerformLayout();
      panelInstrument.ResumeLayout(false);
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion
  }
  }
