/*
 * Plays a multi-frame image on a transparent control. Showing the control through its own Visible
 * property reads one delay value per frame, selects the current frame and starts a timer. Each
 * tick moves to the next frame, wrapping to 0, repaints, and sets the timer to that frame's delay.
 * Hiding it stops the timer. OnPaint draws whichever frame is selected at the top-left corner.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;

namespace Dalneza.FrontEnd.ClientStation.Modules.News2Components
{
	public class AnimatedPictureBox : UserControl
	{
		public Image Image { get; set; }

		protected override CreateParams CreateParams
		{
			get
			{
				// The WS_EX_TRANSPARENT extended window style works with the Opaque style set in
				// the constructor: the control does not paint its own background, so only the
				// image is drawn over what lies behind it.
				const int WS_EX_TRANSPARENT = 0x20;

				CreateParams cp = base.CreateParams;
				cp.ExStyle = WS_EX_TRANSPARENT;
				return cp;
			}
		}
		
		/// <summary>
		/// This hides the base property with new, so only calls made through an AnimatedPictureBox
		/// reference start or stop the animation. Setting Visible through a Control reference
		/// changes visibility only.
		/// </summary>
		public new bool Visible
		{
			get => base.Visible;
			set
			{
				base.Visible = value;
				if (value)
				{
					StartAnimation();
				}
				else
				{
					StopAnimation();
				}
			}
		}
		private bool _currentlyAnimating;
		public AnimatedPictureBox()
		{
			this.InitializeComponent();
			this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
			this.SetStyle(ControlStyles.Opaque, true);
		}
		/// <summary>
		/// The _currentlyAnimating guard makes repeated shows harmless while the timer runs. A null
		/// Image leaves the control idle, and a later show tries again.
		/// </summary>
		private void StartAnimation()
		{
			if (!_currentlyAnimating)
			{
				if (Image != null)
				{
					_frameCount = Image.GetFrameCount(FrameDimension.Time);
					PropertyItem propItem = Image.GetPropertyItem(0x5100);
					// Each frame takes 4 bytes of the property value, so frame i is read as a
					// 32-bit integer at offset 4*i.
					for (int i = 0, j = 0; i < _frameCount; i++, j += 4)
					{
						_timeInterval.Add(BitConverter.ToInt32(propItem.Value, j));
					}
					ShowGif();
					// The stored value is scaled by 10 to give the timer interval. For example, 7
					// gives 70 ms, and 0 is clamped to 1 ms because a timer interval must be
					// positive.
					changeFrameTimer.Interval = Math.Max(1, _timeInterval[_currentFrameIndex] * 10);
					changeFrameTimer.Start();
					_currentlyAnimating = true;
				}
			}
		}
		private void StopAnimation()
		{
			if (_currentlyAnimating)
			{
				changeFrameTimer.Stop();
				_currentlyAnimating = false;
			}
		}

		private int _frameCount;
		private int _currentFrameIndex;
		private readonly List<int> _timeInterval = new List<int>();

		private IContainer components;
		private Timer changeFrameTimer;

		protected override void OnPaint(PaintEventArgs e)
		{
			if (Image != null)
			{
				e.Graphics.DrawImage(Image, new Point(0, 0));
			}
		}

		private void ShowGif()
		{
			Image.SelectActiveFrame(FrameDimension.Time, _currentFrameIndex);
			Invalidate();
		}

		/// <summary>
		/// With 3 frames, the index runs 1, 2, 0, 1 and so on. Each step picks up that frame's own
		/// delay.
		/// </summary>
		private void changeFrameTimer_Tick(object sender, EventArgs e)
		{
			_currentFrameIndex++;
			if (_currentFrameIndex >= _frameCount)
			{
				_currentFrameIndex = 0;
			}
			ShowGif();
			changeFrameTimer.Interval = Math.Max(1, _timeInterval[_currentFrameIndex] * 10);
		}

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
			this.components = new Container();
			this.changeFrameTimer = new Timer(this.components);
			this.SuspendLayout();
			// 
			// changeFrameTimer
			// 
			this.changeFrameTimer.Tick += new EventHandler(this.changeFrameTimer_Tick);
			// 
			// AnimatedPictureBox
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.BackColor = Color.Transparent;
			this.ForeColor = Color.Black;
			this.Name = "AnimatedPictureBox";
			this.Size = new Size(100, 100);
			this.ResumeLayout(false);
		}
	}
}
