/*
 * A reusable pop-up editor for a single piece of text. Show places it near a point, keeps it
 * inside the working area of that screen, loads the text and arms it for one completion. Tab, the
 * tick icon, losing focus or closing the window submit it and raise ClosedSubmitted; Escape or the
 * cross icon abandon it and raise ClosedAbandoned. In either case the form is then hidden and its
 * text cleared, ready for the next Show. Edits in the text box are forwarded through
 * TextBoxTextChanged.
 */
namespace Dalneza.FrontEnd.ClientStation.Controls.Grid.View
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    public class TextBoxPopUpForm : Form
    {
        /// <summary>
        /// Margin in pixels that Show keeps between the form and the edges of the screen's working
        /// area.
        /// </summary>
        private static readonly int s_screenPadding = 5;
        /// <summary>
        /// True only between a Show and the first Submit or Abandon that follows it, so each
        /// showing completes once.
        /// </summary>
        private bool _submittable;
        private GridView _gridView;
        private System.ComponentModel.IContainer components;
        private TextBoxAllowingTab _textBox;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.PictureBox _cancelIcon;
        private System.Windows.Forms.PictureBox _okIcon;

        public class TextBoxAllowingTab : TextBox
        {
            protected override bool IsInputKey(Keys keyData)
            {
                // Reported as an input key so that Tab reaches KeyDown, where it submits, instead
                // of moving focus.
                if(keyData == Keys.Tab)
                {
                    return true;
                }
                return base.IsInputKey(keyData);
            }
        }

        /// <summary>
        /// Also raised when Show loads the content and when Submit or Abandon clear it, not only
        /// for typing.
        /// </summary>
        public event EventHandler<EventArgs> TextBoxTextChanged;

        protected void OnTextBoxTextChanged(EventArgs args)
        {
            TextBoxTextChanged.SafeInvoke(this, args);
        }

        public event EventHandler<EventArgs> ClosedSubmitted;

        protected void OnClosedSubmitted(EventArgs args)
        {
            ClosedSubmitted.SafeInvoke(this, args);
        }

        public event EventHandler<EventArgs> ClosedAbandoned;

        protected void OnClosedAbandoned(EventArgs args)
        {
            ClosedAbandoned.SafeInvoke(this, args);
        }

        /// <summary>
        /// Outer size of the form, which Show restores on each showing. The designer sets a client
        /// size of 192x92 inside this.
        /// </summary>
        private System.Drawing.Size _initialSize = new System.Drawing.Size(200, 100);

        public TextBoxPopUpForm()
        {
            InitializeComponent();

            _textBox.TextChanged += TextBox_TextChanged;
            _textBox.KeyDown += TextBox_KeyDown;
            _textBox.LostFocus += TextBox_LostFocus;
            this.FormClosing += this.TextBoxPopUpForm_FormClosing;

            System.IO.Stream stream;
            // The images are embedded resources named after this class's namespace plus the file
            // name, so they must stay in that namespace.
            stream = typeof(TextBoxPopUpForm).Assembly.GetManifestResourceStream(typeof(TextBoxPopUpForm).Namespace + ".cross.png");
            _cancelIcon.Image = System.Drawing.Image.FromStream(stream);
            stream = typeof(TextBoxPopUpForm).Assembly.GetManifestResourceStream(typeof(TextBoxPopUpForm).Namespace + ".tick.png");
            _okIcon.Image = System.Drawing.Image.FromStream(stream);
        }

        /// <summary>
        /// Turns every close request into a submit and cancels a close requested by the user. In
        /// that case the instance is not closed here, only hidden, so Show can reuse it.
        /// </summary>
        void TextBoxPopUpForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            Submit();
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
            }
        }

        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // KeyData includes modifiers, so only a plain Tab matches. Shift+Tab falls to default,
            // which matches IsInputKey in TextBoxAllowingTab, since that also lets only a plain
            // Tab through.
            switch(e.KeyData)
            {
                case Keys.Tab:
                    Submit();
                    e.Handled = true;
                    break;
                case Keys.Escape:
                    Abandon();
                    e.Handled = true;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Submits when the user moves focus elsewhere, so clicking away from the pop-up keeps the
        /// edit.
        /// </summary>
        private void TextBox_LostFocus(object sender, EventArgs e)
        {
            Submit();
        }

        private void TextBox_TextChanged(object sender, EventArgs e)
        {
            OnTextBoxTextChanged(e);
        }

        private void CancelIcon_Click(object sender, EventArgs e)
        {
            Abandon();
        }

        private void OkIcon_Click(object sender, EventArgs e)
        {
            Submit();
        }

        public string TextBoxText
        {
            get
            {
                return _textBox.Text;
            }
            set
            {
                _textBox.Text = value;
            }
        }

        /// <summary>
        /// Placement is worked out from the fixed _initialSize, so the form is on screen before it
        /// is shown.
        /// </summary>
        public void Show(GridView owner, System.Drawing.Point preferredLocation, string contentText, string titleText, bool controlBox)
        {
            _gridView = owner;
            // Each showing starts from the same size, which the placement below is computed from.
            Size = _initialSize;
            var location = preferredLocation;
            var screen = Screen.FromPoint(location);
            // Overhang past the right edge of the working area plus padding. For example, with a
            // screen at X=0 and width 1920, X=1800 and width 200 gives 1800+200-1920+5 = 85, so X
            // becomes 1715.
            var excessRight = location.X + Size.Width - screen.WorkingArea.Width + s_screenPadding - screen.Bounds.Location.X;
            if (excessRight > 0)
            {
                location.X -= excessRight;
            }
            // Same as the horizontal case. For example, with a working-area height of 1040, Y=1000
            // and height 100 give 1000+100-1040+5 = 65, so Y becomes 935.
            var excessBottom = location.Y + Size.Height - screen.WorkingArea.Height + s_screenPadding - screen.Bounds.Location.Y;
            if (excessBottom > 0)
            {
                location.Y -= excessBottom;
            }
            // The left and top limits are applied last, so they win when the form is larger than
            // the screen.
            if (location.X < screen.WorkingArea.X + s_screenPadding)
            {
                location.X = screen.WorkingArea.X + s_screenPadding;
            }
            if (location.Y < screen.WorkingArea.Y + s_screenPadding)
            {
                location.Y = screen.WorkingArea.Y + s_screenPadding;
            }
            // This takes effect because the designer sets StartPosition to Manual.
            Location = location;
            // Setting the text here raises TextBoxTextChanged before _submittable is armed.
            TextBoxText = contentText;
            // Enables exactly one Submit or Abandon for this showing.
            _submittable = true;
            this.Text = titleText;
            // With the control box on, the close button raises FormClosing, which submits rather
            // than abandons.
            this.ControlBox = controlBox;
            // Calls the modeless Form.Show, so the caller continues at once and learns the outcome
            // only from the Closed events.
            this.Show();
        }

        /// <summary>
        /// Reached from Escape and the cross icon. If a handler throws, the flag is not restored,
        /// so this showing stays finished.
        /// </summary>
        private void Abandon()
        {
            if(_submittable)
            {
                try
                {
                    // Cleared first for the same reason as in Submit, so an abandon is not
                    // followed by a submit from LostFocus.
                    _submittable = false;
                    OnClosedAbandoned(new EventArgs());
                    this.Hide();
                    _textBox.Text = null;
                }
                catch(Exception)
                {
                }
            }
        }

        /// <summary>
        /// Reached from Tab, the tick icon, LostFocus and FormClosing.
        /// </summary>
        private void Submit()
        {
            if(_submittable)
            {
                try
                {
                    // Cleared before raising the event, so the LostFocus that Hide causes, or a
                    // re-entrant call, finds it false and does nothing. Each Show completes at
                    // most one of ClosedSubmitted or ClosedAbandoned.
                    _submittable = false;
                    OnClosedSubmitted(new EventArgs());
                    this.Hide();
                    // Cleared only after the event has been raised, so handlers can still read
                    // TextBoxText.
                    _textBox.Text = null;
                }
                catch(Exception)
                {
                    // A failed handler leaves the form open, so it can be submitted again or abandoned.
                    _submittable = true;
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if(disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the form: the text box fills the area above an 18-pixel strip docked at the
        /// bottom, which holds the two 16-pixel icons anchored to the right. The window is a fixed
        /// tool window that does not appear in the taskbar.
        /// </summary>
        private void InitializeComponent()
        {
            this.panel1 = new System.Windows.Forms.Panel();
            this._okIcon = new System.Windows.Forms.PictureBox();
            this._cancelIcon = new System.Windows.Forms.PictureBox();
            this._textBox = new TextBoxAllowingTab();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._okIcon)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._cancelIcon)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.SystemColors.Window;
            this.panel1.Controls.Add(this._okIcon);
            this.panel1.Controls.Add(this._cancelIcon);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 74);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(192, 18);
            this.panel1.TabIndex = 1;
            // 
            // _okIcon
            // 
            this._okIcon.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this._okIcon.Cursor = System.Windows.Forms.Cursors.Hand;
            this._okIcon.Location = new System.Drawing.Point(156, 1);
            this._okIcon.Name = "_okIcon";
            this._okIcon.Size = new System.Drawing.Size(16, 16);
            this._okIcon.TabIndex = 2;
            this._okIcon.TabStop = false;
            this._okIcon.Click += new System.EventHandler(this.OkIcon_Click);
            // 
            // _cancelIcon
            // 
            this._cancelIcon.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this._cancelIcon.Cursor = System.Windows.Forms.Cursors.Hand;
            this._cancelIcon.Location = new System.Drawing.Point(175, 1);
            this._cancelIcon.Name = "_cancelIcon";
            this._cancelIcon.Size = new System.Drawing.Size(16, 16);
            this._cancelIcon.TabIndex = 2;
            this._cancelIcon.TabStop = false;
            this._cancelIcon.Click += new System.EventHandler(this.CancelIcon_Click);
            // 
            // _textBox
            // 
            this._textBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this._textBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this._textBox.Location = new System.Drawing.Point(0, 0);
            this._textBox.Multiline = true;
            this._textBox.Name = "_textBox";
            this._textBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this._textBox.Size = new System.Drawing.Size(192, 74);
            this._textBox.TabIndex = 0;
            // 
            // TextBoxPopUpForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(192, 92);
            this.ControlBox = false;
            this.Controls.Add(this._textBox);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TextBoxPopUpForm";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._okIcon)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._cancelIcon)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
