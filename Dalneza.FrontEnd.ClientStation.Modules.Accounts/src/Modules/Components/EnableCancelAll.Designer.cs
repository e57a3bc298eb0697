namespace Dalneza.FrontEnd.ClientStation.Modules.Components
{
    using System;
    using System.Windows.Forms;
    using System.Drawing;

    public class EnableCancelAll : UserControl
    {
        private string _enableCancelAllBaseText;
        private int _enableCancelAllCountdown;

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EnableCancelAll));
            this._btnCancelAll = new System.Windows.Forms.Button();
            this._btnEnableCancelAll = new System.Windows.Forms.Button();
            this._cancelAllTimer = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // _btnCancelAll
            // 
            resources.ApplyResources(this._btnCancelAll, "_btnCancelAll");
            this._btnCancelAll.Name = "_btnCancelAll";
            this._btnCancelAll.Click += new System.EventHandler(this._btnCancelAll_Click);
            // 
            // _btnEnableCancelAll
            // 
            resources.ApplyResources(this._btnEnableCancelAll, "_btnEnableCancelAll");
            this._btnEnableCancelAll.Name = "_btnEnableCancelAll";
            this._btnEnableCancelAll.Click += new System.EventHandler(this._btnEnableCancelAll_Click);
            // 
            // _cancelAllTimer
            // 
            this._cancelAllTimer.Interval = 1000;
            this._cancelAllTimer.Tick += new System.EventHandler(this._cancelAllTimer_Tick);
            // 
            // EnableCancelAll
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._btnCancelAll);
            this.Controls.Add(this._btnEnableCancelAll);
            this.Name = "EnableCancelAll";
            this.ResumeLayout(false);
        }

        #endregion

        private Button _btnCancelAll;
        private Button _btnEnableCancelAll;
        private Timer _cancelAllTimer;
        public event EventHandler CancelAllClicked;

        public EnableCancelAll()
        {
            EnableCancelAllCountDown = 6;
            this.InitializeComponent();
        }

        private void _btnEnableCancelAll_Click(object sender, EventArgs e)
        {
            if (_btnEnableCancelAll.Enabled)
            {
                _btnEnableCancelAll.Enabled = false;
                _enableCancelAllCountdown = EnableCancelAllCountDown;
                _enableCancelAllBaseText = _btnCancelAll.Text;
                _btnCancelAll.Text = Strings.Wait;

                _btnCancelAll.BackColor = Color.DarkRed;
                _btnCancelAll.ForeColor = Color.White;
                _btnCancelAll.FlatStyle = FlatStyle.Standard;

                _cancelAllTimer.Enabled = true;
            }
        }

        private void _btnCancelAll_Click(object sender, EventArgs e)
        {
            StopEnableCancelAllCountdown();
            var cancelAll = CancelAllClicked;
            cancelAll.SafeInvoke(sender, e);
        }

        private void _cancelAllTimer_Tick(object sender, EventArgs e)
        {
            _enableCancelAllCountdown--;
            if (_enableCancelAllCountdown < 0)
            {
                StopEnableCancelAllCountdown();
                return;
            }

            _btnCancelAll.Enabled = Shell.IsTradingEnabled;

            _btnCancelAll.Text = _enableCancelAllBaseText + " (" + _enableCancelAllCountdown + ")";
        }

        public string CancelAllText
        {
            get
            {
                return _enableCancelAllBaseText;
            }
            set
            {
                _enableCancelAllBaseText = value;
                _btnCancelAll.Text = value;
            }
        }

        private void StopEnableCancelAllCountdown()
        {
            _enableCancelAllCountdown = 0;

            _cancelAllTimer.Enabled = false;

            _btnCancelAll.Enabled = false;
            _btnCancelAll.BackColor = _btnEnableCancelAll.BackColor;
            _btnCancelAll.ForeColor = _btnEnableCancelAll.ForeColor;
            _btnCancelAll.Text = _enableCancelAllBaseText;
            _btnCancelAll.FlatStyle = FlatStyle.System;

            _btnEnableCancelAll.Enabled = Shell.IsTradingEnabled;
        }

        public int EnableCancelAllCountDown { get; set; }

        public IShell Shell { get; set; }


        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
