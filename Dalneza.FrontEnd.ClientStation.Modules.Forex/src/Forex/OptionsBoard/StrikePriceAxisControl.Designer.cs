using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Modules.Forex.OptionsBoard
{
	public class StrikePriceAxisControl : BaseAxisControl
	{
		private IContainer components = null;


		public StrikePriceAxisControl()
		{
			InitializeComponent();
			Orientation = Orientation.Vertical;
		}

		protected override void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			base.ViewModel_PropertyChanged(sender, e);

			if (e.PropertyName == "FirstDisplayedStrikePriceIndex" || e.PropertyName == "HighlightedStrikePriceIndex" 
				|| e.PropertyName == "Decimals")
			{
				PopulateControls();
			}
		}

		protected override void PopulateControls()
		{
			if (ViewModel == null) return;

			IList<double> strikePriceAxis = ViewModel.StrikePriceAxis;
			int index = ViewModel.FirstDisplayedStrikePriceIndex;
			foreach (StrikePriceControl control in OrderedControls)
			{
				if (index >= 0 && index < strikePriceAxis.Count)
				{
					control.Visible = true;
					control.StrikePrice = strikePriceAxis[index];
					control.Decimals = ViewModel.Decimals;
					control.FaceColor = (index == ViewModel.HighlightedStrikePriceIndex) ? Color.Gold : Color.White;
				}
				else
				{
					control.Visible = false;
				}
				index++;
			}
		}

		protected override Control CreateNewControl()
		{
			return new StrikePriceControl();
		}


		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// StrikePriceAxisControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "StrikePriceRangeControl";
			this.Size = new System.Drawing.Size(79, 240);
			this.ResumeLayout(false);

		}

		#endregion
	}
}
