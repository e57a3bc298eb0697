using Dalneza.FrontEnd.ClientStation.Controls;

namespace Dalneza.FrontEnd.ClientStation.Modules.Panels.Components
{
  partial class TimeSelector
  {
    private System.ComponentModel.IContainer components = null;

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.spinHour = new NumericSpinControl();
      this.lblSeparator = new System.Windows.Forms.Label();
      this.spinMinute = new MinuteSelector();
      ((System.ComponentModel.ISupportInitialize)(this.spinHour)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.spinMinute)).BeginInit();
      this.SuspendLayout();
      // 
      // spinHour
      // 
      this.spinHour.Location = new System.Drawing.Point(0, 0);
      this.spinHour.Maximum = new decimal(new int[] {
      24,
      0,
      0,
      0});
      this.spinHour.Minimum = new decimal(new int[] {
      1,
      0,
      0,
      -2147483648});
      this.spinHour.Name = "spinHour";
      this.spinHour.Size = new System.Drawing.Size(40, 20);
      this.spinHour.TabIndex = 1;
      this.spinHour.ValueChanged += new System.EventHandler(this.SpinHour_ValueChanged);
      // 
      // lblSeparator
      // 
      this.lblSeparator.AutoSize = true;
      this.lblSeparator.Location = new System.Drawing.Point(42, 3);
      this.lblSeparator.Name = "lblSeparator";
      this.lblSeparator.Size = new System.Drawing.Size(10, 13);
      this.lblSeparator.TabIndex = 2;
      this.lblSeparator.Text = ":";
      // 
      // spinMinute
      // 
      this.spinMinute.Increment = new decimal(new int[] {
      15,
      0,
      0,
      0});
      this.spinMinute.Location = new System.Drawing.Point(54, 0);
      this.spinMinute.Maximum = new decimal(new int[] {
      60,
      0,
      0,
      0});
      this.spinMinute.Minimum = new decimal(new int[] {
      15,
      0,
      0,
      -2147483648});
      this.spinMinute.Name = "spinMinute";
      this.spinMinute.Size = new System.Drawing.Size(40, 20);
      this.spinMinute.TabIndex = 3;
      this.spinMinute.ValueChanged += new System.EventHandler(this.SpinMinute_ValueChanged);
      // 
      // TimeSelector
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.spinMinute);
      this.Controls.Add(this.lblSeparator);
      this.Controls.Add(this.spinHour);
      this.MaximumSize = new System.Drawing.Size(95, 21);
      this.MinimumSize = new System.Drawing.Size(95, 21);
      this.Name = "TimeSelector";
      this.Size = new System.Drawing.Size(95, 21);
      ((System.ComponentModel.ISupportInitialize)(this.spinHour)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.spinMinute)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    private NumericSpinControl spinHour;
    private System.Windows.Forms.Label lblSeparator;
    private MinuteSelector spinMinute;
  }
}
