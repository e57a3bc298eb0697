/*
 * A borderless splash form that takes the size of the splash image, centres itself, shows the
 * version and closes when its timer fires or when it is clicked. Timeout must be set before the
 * form loads, because Splash_Load copies it into the timer only once, at load time.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;


namespace Dalneza.FrontEnd.ClientStation
{
  public class SplashScreen : Form
  {
    #region Construction and Destruction

    public SplashScreen()
    {
      InitializeComponent();
    }

    protected override void Dispose( bool disposing )
    {
      if( disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose( disposing );
    }

    #endregion

    #region Public Properties

    public int Timeout
    {
      get { return _timerInterval; }
      set
      {
        // Values below 100 milliseconds are rejected; the default is 5000.
        if (value < 100)
          throw new ArgumentException("SplashScreen timeout interval too small.");
        _timerInterval = value;
      }
    }

    #endregion


    #region Private Methods and Properties

    private void timer1_Tick( object sender, EventArgs e )
    {
      Close();
    }
		
    private void Splash_Load( object sender, EventArgs e )
    {
      BackgroundImage = ClientStation.Resources.GetImage( ImageType.Splash );
      // If no splash image is returned, the form size falls back to Size.Empty.
      Size = BackgroundImage?.Size ?? Size.Empty;
      CenterToScreen();
      labelInfo.Text = "v" + Util.GetVersionInfo();
      // The interval is read only here, so changing Timeout after load does not affect a timer
      // that is already running.
      timerClose.Interval = _timerInterval;
      timerClose.Enabled = true;
    }

    private void Splash_Click( object sender, EventArgs e )
    {
      Close();
    }

    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Timer timerClose;
    private System.Windows.Forms.Label labelInfo;
    private int _timerInterval = 5000;

    private void InitializeComponent()
    {
      components = new Container();
      this.timerClose = new System.Windows.Forms.Timer(this.components);
      this.labelInfo = new System.Windows.Forms.Label();
      this.SuspendLayout();

      this.timerClose.Interval = 5000;
      this.timerClose.Tick += new System.EventHandler(this.timer1_Tick);

      this.labelInfo.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
      this.labelInfo.BackColor = Color.Transparent;
      this.labelInfo.Location = new Point(16, 208);
      this.labelInfo.Name = "labelInfo";
      this.labelInfo.Size = new Size(120, 16);
      this.labelInfo.TabIndex = 0;
      this.labelInfo.Text = "<version>";
      this.labelInfo.TextAlign = ContentAlignment.BottomLeft;

      this.AutoScaleBaseSize = new Size(5, 14);
      this.BackColor = SystemColors.Control;
      this.CausesValidation = false;
      this.ClientSize = new Size(320, 240);
      this.ControlBox = false;
      this.Controls.Add(this.labelInfo);
      this.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
      this.FormBorderStyle = FormBorderStyle.None;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "SplashScreen";
      this.ShowInTaskbar = false;
      this.StartPosition = FormStartPosition.CenterScreen;
      this.Click += new System.EventHandler(this.Splash_Click);
      this.Load += new System.EventHandler(this.Splash_Load);

      this.ResumeLayout(false);

    }

    #endregion
  }
}
