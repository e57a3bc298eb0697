/*
 * A base dialog form that opens context help from the F1 key or a help button and keeps a default
 * settings-page size adjusted for display scaling. Both help paths check that ClientStation.Shell
 * is set and then call DoLaunchHelp. DoLaunchHelp builds a help topic from the runtime type name,
 * so each derived dialog gets its own topic. ScaleControl scales the default width and height
 * once, using the first scale factor other than 1.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;


namespace Dalneza.FrontEnd.ClientStation
{
  public class ShellDialogBase : Form
  {
    [SuppressMessage("Microsoft.StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Legacy use of this field prohibits the protected field to be private")]
    protected Button btnHelp;

    /// <summary>
    /// ScaleControl may scale these defaults. For example, a factor of 1.25 gives 550 wide, and 450
    /// × 1.25 = 562.5 is truncated to 562 high.
    /// </summary>
    public int DefaultSettingsPageWidth { get; private set; } = 440;
    public int DefaultSettingsPageHeight { get; private set; } = 450;

    /// <summary>
    /// Set after the first scaling pass whose factor is not 1, so later passes cannot scale the
    /// defaults again.
    /// </summary>
    private bool _autoScaled;
    private System.ComponentModel.Container components = null;

    public ShellDialogBase()
    {
      InitializeComponent();
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      if( disposing )
      {
        if ( components != null )
        {
          components.Dispose();
        }
      }
      base.Dispose( disposing );
    }

    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
      // F1 is handled here only when a shell exists; otherwise the key goes to normal processing.
      if ((keyData == Keys.F1) && (ClientStation.Shell != null))
      {
        DoLaunchHelp();
        return true;
      }
      return base.ProcessCmdKey(ref msg, keyData);
    }

    protected virtual void btnHelp_Click(object sender, EventArgs e)
    {
      if (ClientStation.Shell != null)
        DoLaunchHelp();
    }

    protected virtual void DoLaunchHelp()
    {
      // GetType returns the most derived type, so a subclass named OptionsDialog asks for
      // "display=Dalneza.FrontEnd.ClientStation.OptionsDialog".
      var formType = GetType();
      ClientStation.Shell.LaunchContextHelp($"display=Dalneza.FrontEnd.ClientStation.{formType.Name}");
    }

    protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
    {
      base.ScaleControl(factor, specified);
      if (!_autoScaled)
      {
        if ((factor.Height != 1.0f) || (factor.Width != 1.0f))
        {
          // Only the dimensions flagged in specified are scaled, yet the flag below is set either
          // way, so a dimension not flagged in that pass keeps its unscaled default.
          if ((specified & BoundsSpecified.Height) != 0)
            DefaultSettingsPageHeight = (int)(DefaultSettingsPageHeight * factor.Height);
          if ((specified & BoundsSpecified.Width) != 0)
            DefaultSettingsPageWidth = (int)(DefaultSettingsPageWidth * factor.Width);
          _autoScaled = true;
        }
      }
    }

    #region Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ShellDialogBase));
      this.btnHelp = new System.Windows.Forms.Button();
      this.SuspendLayout();
      // 
      // btnHelp
      // 
      resources.ApplyResources(this.btnHelp, "btnHelp");
      this.btnHelp.Name = "btnHelp";
      this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
      // 
      // ShellDialogBase
      // 
      resources.ApplyResources(this, "$this");
      this.Controls.Add(this.btnHelp);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "ShellDialogBase";
      this.ShowInTaskbar = false;
      this.ResumeLayout(false);

    }
    #endregion
  }
}
