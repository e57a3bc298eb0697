/*
 * A Windows Forms control for editing ten preset amounts, a default amount and a step for changing
 * them. Load, save, maximum and step changes all run through the shared ten-field array; the
 * default field is handled beside it and the step field stays outside. Values are pushed in
 * through SetupHandler, which gives each field's handler a RollbackAmountStrategy before setting
 * the value. The checkbox and the step field's events decide which step the preset and default
 * fields use, and TargetInputFormat switches the layout between the full view and the Other view.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Controls.Amount
{
    public class CustomAmountsControl : UserControl
    {
        /// <summary>
        /// Current layout mode. It is changed only through SetTargetInputFormat, which compares
        /// against it so that assigning the same mode again does nothing.
        /// </summary>
        private AmountInputFormat _targetInputFormat;
        /// <summary>
        /// Holds only the ten preset fields, so every method that covers the default field as well
        /// must handle it separately, and the step field must stay out.
        /// </summary>
        private readonly AmountUpDown[] _amountUpDowns;
        private IContainer components;
        private GroupBox grpOther;
        private Label lblDefault;
        private AmountUpDown amountUpDownDefaultAmount;
        private Label lblIncrement;
        private AmountUpDown amountUpDownIncrement;
        private CheckBox chkUseIncrement;
        private Label lblNote;
        private AmountUpDown amountUpDown10;
        private AmountUpDown amountUpDown9;
        private Label lblAmount10;
        private Label lblAmount9;
        private Label lblAmount4;
        private Label lblAmount6;
        private AmountUpDown amountUpDown1;
        private AmountUpDown amountUpDown2;
        private Label lblAmount8;
        private AmountUpDown amountUpDown3;
        private AmountUpDown amountUpDown4;
        private AmountUpDown amountUpDown5;
        private Label lblAmount7;
        private AmountUpDown amountUpDown6;
        private Label lblAmount5;
        private AmountUpDown amountUpDown7;
        private AmountUpDown amountUpDown8;
        private Label lblAmount3;
        private Label lblAmount1;
        private Label lblComment;
        private Label lblAmount2;
        private GroupBox grpAmounts;

        /// <summary>
        /// Changing this to a different value raises CheckedChanged, so setting it from code also
        /// enables or disables the step field and reapplies the step.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool UseIncrement
        {
            get { return chkUseIncrement.Checked; }
            set { chkUseIncrement.Checked = value; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double DefaultAmount
        {
            get { return amountUpDownDefaultAmount.Amount; }
            // The value goes through the field's handler rather than the Amount property, so the
            // handler has a RollbackAmountStrategy before the value arrives.
            set
            {
                SetupHandler(value, amountUpDownDefaultAmount.ControlHandler);
            }
        }

        /// <summary>
        /// The getter returns the stored step even while the checkbox is unticked, and ticking the
        /// box reads it back from here.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double Increment
        {
            get { return amountUpDownIncrement.Amount; }
            set
            {
                SetupHandler(value, amountUpDownIncrement.ControlHandler);
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public AmountInputFormat TargetInputFormat
        {
            get { return _targetInputFormat; }
            set
            {
                SetTargetInputFormat(value);
            }
        }

        /// <summary>
        /// Only the default field is enabled or disabled; its label is left unchanged.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool DefaultAmountEnabled
        {
            get
            {
                return amountUpDownDefaultAmount.Enabled;
            }
            set
            {
                amountUpDownDefaultAmount.Enabled = value;
            }
        }

        public CustomAmountsControl()
        {
            // This must run first, because it creates every field used below and wires the
            // checkbox and step field events.
            InitializeComponent();
            _targetInputFormat = AmountInputFormat.Note;
            // CheckedChanged does not run during construction, so the step field's enabled state
            // is synced to the checkbox here.
            amountUpDownIncrement.Enabled = UseIncrement;
            // Order must match amounts 1 to 10, because array index i maps to preset amount i+1 on
            // load and save.
            _amountUpDowns = new[]
            {
                amountUpDown1, amountUpDown2, amountUpDown3, amountUpDown4, amountUpDown5,
                amountUpDown6, amountUpDown7, amountUpDown8, amountUpDown9, amountUpDown10
            };
        }

        /// <summary>
        /// The step field is not capped by this maximum.
        /// </summary>
        public void SetMaxAmount(double value)
        {
            // The same cap goes on all ten preset fields and on the default field.
            foreach (var amountUpDown in _amountUpDowns)
            {
                amountUpDown.Maximum = value;
            }

            amountUpDownDefaultAmount.Maximum = value;
        }

        public void SetupAmountsFromArray(double[] array)
        {
            // A null array throws before any field is touched, so the fields keep their earlier
            // values.
            if (array == null)
            {
                throw new ArgumentNullException("array");
            }

            // i is declared outside the loops so that the second loop continues where the first
            // one stopped. For example, [5, 10, 20] fills fields 1 to 3 with 5, 10 and 20 and then
            // sets fields 4 to 10 to 0.
            int i = 0;
            // Array entries past the tenth are ignored.
            for (; i < Math.Min(array.Length, _amountUpDowns.Length); i++)
            {
                SetAmount(i, array[i]);
            }
            // Fields with no array entry are reset to zero, so earlier values never linger.
            for (; i < _amountUpDowns.Length; i++)
            {
                SetAmount(i, 0);
            }
        }

        public double[] GetAmounts()
        {
            // Trailing zero fields are dropped but inner zeros stay, so 5, 0, 20, 0, … returns [5,
            // 0, 20]. If every field is zero, FindLastIndex gives -1 and the result is an empty
            // array.
            int usedAmountUpDownLength = Array.FindLastIndex(_amountUpDowns, x => x.Amount != 0) + 1;
            // Values come back in field order, so index 0 is the first preset field.
            double[] amounts = _amountUpDowns.Select(amountUpDown => amountUpDown.Amount).Take(usedAmountUpDownLength).ToArray();

            return amounts;
        }

        /// <summary>
        /// This runs on the step field's AmountSelected event. The designer sets that field's
        /// minimum to 1.
        /// </summary>
        private void amountUpDownIncrement_AmountChanged(object sender, EventArgs e)
        {
            // Only a positive step while the checkbox is ticked is applied. Otherwise the new
            // value is kept but the fields keep their current step.
            if (amountUpDownIncrement.Amount > 0 && UseIncrement)
            {
                double increment = amountUpDownIncrement.Amount;
                SetUpdownIncrement(increment);
            }
        }

        private void chkUseIncrement_CheckedChanged(object sender, EventArgs e)
        {
            amountUpDownIncrement.Enabled = UseIncrement;
            // Unticking resets every preset field and the default to a step of 1. Ticking
            // reapplies the stored step.
            SetUpdownIncrement(UseIncrement ? Increment : 1d);
        }

        private void SetAmount(int index, double value)
        {
            // index must be 0 to 9, the range of _amountUpDowns.
            SetupHandler(value, _amountUpDowns[index].ControlHandler);
        }

        /// <summary>
        /// Replaces any other amount strategy on the handler with a RollbackAmountStrategy before
        /// the value is pushed in. A handler that already has one keeps it.
        /// </summary>
        private static void SetupHandler(double value, IAmountControlHandler handler)
        {
            // The check is by type, so a handler whose strategy is a RollbackAmountStrategy keeps
            // its existing instance.
            var strategy = handler.AmountStrategy as RollbackAmountStrategy;
            if (strategy == null)
            {
                handler.AmountStrategy = new RollbackAmountStrategy(handler);
            }

            handler.DoSetAmount(value, true, true);
        }

        private void SetTargetInputFormat(AmountInputFormat newValue)
        {
            // Because the constructor starts at Note, assigning Note first leaves the designer
            // layout untouched.
            if (_targetInputFormat == newValue)
            {
                return;
            }

            // The new mode is stored before the layout changes, and the lines below read it back.
            _targetInputFormat = newValue;

            // In Other mode only the default and step fields remain, and grpOther fills the
            // control.
            var show = !(_targetInputFormat == AmountInputFormat.Other);
            // Leaving Other mode sets the dock back to None, so grpOther stops filling the
            // control.
            grpOther.Dock = _targetInputFormat == AmountInputFormat.Other ? DockStyle.Fill : DockStyle.None;
            chkUseIncrement.Visible = show;
            lblNote.Visible = show;
            grpAmounts.Visible = show;
        }

        /// <summary>
        /// The step field itself is left out, so its own step never changes.
        /// </summary>
        private void SetUpdownIncrement(double increment)
        {
            foreach (var amountUpDown in _amountUpDowns)
            {
                amountUpDown.Increment = increment;
            }

            // The default field gets the same step as the preset fields.
            amountUpDownDefaultAmount.Increment = increment;
        }

        protected override void Dispose(bool disposing)
        {
            // components is disposed only when disposing is true and the field is set.
            // base.Dispose always runs afterwards.
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates every child control and applies its position and text from the resources. It
        /// sets the step field's minimum to 1 and subscribes the step field's AmountSelected event
        /// and the checkbox's CheckedChanged event to this control's handlers. Layout is suspended
        /// while the controls are added and resumed at the end.
        /// </summary>
        void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(CustomAmountsControl));
            this.grpOther = new System.Windows.Forms.GroupBox();
            this.lblDefault = new System.Windows.Forms.Label();
            this.amountUpDownDefaultAmount = new Dalneza.FrontEnd.ClientStation.Controls.AmountUpDown();
            this.lblIncrement = new System.Windows.Forms.Label();
            this.amountUpDownIncrement = new Dalneza.FrontEnd.ClientStation.Controls.AmountUpDown();
            this.chkUseIncrement = new System.Windows.Forms.CheckBox();
            this.lblNote = new System.Windows.Forms.Label();
            this.amountUpDown10 = new Dalneza.FrontEnd.ClientStation.Controls.AmountUpDown();
            this.amountUpDown9 = new Dalneza.FrontEnd.ClientStation.Controls.AmountUpDown();
            this.lblAmount10 = new System.Windows.Forms.Label();
            this.lblAmount9 = new System.Windows.Forms.Label();
            this.lblAmount4 = new System.Windows.Forms.Label();
            this.lblAmount6 = new System.Windows.Forms.Label();
            this.amountUpDown1 = new Dalneza.FrontEnd.ClientStation.Controls.AmountUpDown();
            this.amountUpDown2 = new Dalneza.FrontEnd.ClientStation.Controls.AmountUpDown();
            this.lblAmount8 = new System.Windows.Forms.Label();
            this.amountUpDown3 = new Dalneza.FrontEnd.ClientStation.Controls.AmountUpDown();
            this.amountUpDown4 = new Dalneza.FrontEnd.ClientStation.Controls.AmountUpDown();
            this.amountUpDown5 = new Dalneza.FrontEnd.ClientStation.Controls.AmountUpDown();
            this.lblAmount7 = new System.Windows.Forms.Label();
            this.amountUpDown6 = new Dalneza.FrontEnd.ClientStation.Controls.AmountUpDown();
            this.lblAmount5 = new System.Windows.Forms.Label();
            this.amountUpDown7 = new Dalneza.FrontEnd.ClientStation.Controls.AmountUpDown();
            this.amountUpDown8 = new Dalneza.FrontEnd.ClientStation.Controls.AmountUpDown();
            this.lblAmount3 = new System.Windows.Forms.Label();
            this.lblAmount1 = new System.Windows.Forms.Label();
            this.lblComment = new System.Windows.Forms.Label();
            this.lblAmount2 = new System.Windows.Forms.Label();
            this.grpAmounts = new System.Windows.Forms.GroupBox();
            this.grpOther.SuspendLayout();
            this.grpAmounts.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpOther
            // 
            this.grpOther.Controls.Add(this.lblDefault);
            this.grpOther.Controls.Add(this.amountUpDownDefaultAmount);
            this.grpOther.Controls.Add(this.lblIncrement);
            this.grpOther.Controls.Add(this.amountUpDownIncrement);
            this.grpOther.Controls.Add(this.chkUseIncrement);
            this.grpOther.Controls.Add(this.lblNote);
            this.grpOther.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            resources.ApplyResources(this.grpOther, "grpOther");
            this.grpOther.Name = "grpOther";
            this.grpOther.TabStop = false;
            // 
            // lblDefault
            // 
            resources.ApplyResources(this.lblDefault, "lblDefault");
            this.lblDefault.Name = "lblDefault";
            // 
            // amountUpDownDefaultAmount
            // 
            resources.ApplyResources(this.amountUpDownDefaultAmount, "amountUpDownDefaultAmount");
            this.amountUpDownDefaultAmount.Name = "amountUpDownDefaultAmount";
            // 
            // lblIncrement
            // 
            resources.ApplyResources(this.lblIncrement, "lblIncrement");
            this.lblIncrement.Name = "lblIncrement";
            // 
            // amountUpDownIncrement
            // 
            resources.ApplyResources(this.amountUpDownIncrement, "amountUpDownIncrement");
            this.amountUpDownIncrement.Minimum = 1D;
            this.amountUpDownIncrement.Name = "amountUpDownIncrement";
            this.amountUpDownIncrement.AmountSelected += amountUpDownIncrement_AmountChanged;
            // 
            // chkUseIncrement
            // 
            resources.ApplyResources(this.chkUseIncrement, "chkUseIncrement");
            this.chkUseIncrement.Name = "chkUseIncrement";
            this.chkUseIncrement.UseVisualStyleBackColor = true;
            this.chkUseIncrement.CheckedChanged += new EventHandler(this.chkUseIncrement_CheckedChanged);
            // 
            // lblNote
            // 
            resources.ApplyResources(this.lblNote, "lblNote");
            this.lblNote.Name = "lblNote";
            // 
            // amountUpDown10
            // 
            resources.ApplyResources(this.amountUpDown10, "amountUpDown10");
            this.amountUpDown10.Name = "amountUpDown10";
            // 
            // amountUpDown9
            // 
            resources.ApplyResources(this.amountUpDown9, "amountUpDown9");
            this.amountUpDown9.Name = "amountUpDown9";
            // 
            // lblAmount10
            // 
            resources.ApplyResources(this.lblAmount10, "lblAmount10");
            this.lblAmount10.Name = "lblAmount10";
            // 
            // lblAmount9
            // 
            resources.ApplyResources(this.lblAmount9, "lblAmount9");
            this.lblAmount9.Name = "lblAmount9";
            // 
            // lblAmount4
            // 
            resources.ApplyResources(this.lblAmount4, "lblAmount4");
            this.lblAmount4.Name = "lblAmount4";
            // 
            // lblAmount6
            // 
            resources.ApplyResources(this.lblAmount6, "lblAmount6");
            this.lblAmount6.Name = "lblAmount6";
            // 
            // amountUpDown1
            // 
            resources.ApplyResources(this.amountUpDown1, "amountUpDown1");
            this.amountUpDown1.Name = "amountUpDown1";
            // 
            // amountUpDown2
            // 
            resources.ApplyResources(this.amountUpDown2, "amountUpDown2");
            this.amountUpDown2.Name = "amountUpDown2";
            // 
            // lblAmount8
            // 
            resources.ApplyResources(this.lblAmount8, "lblAmount8");
            this.lblAmount8.Name = "lblAmount8";
            // 
            // amountUpDown3
            // 
            resources.ApplyResources(this.amountUpDown3, "amountUpDown3");
            this.amountUpDown3.Name = "amountUpDown3";
            // 
            // amountUpDown4
            // 
            resources.ApplyResources(this.amountUpDown4, "amountUpDown4");
            this.amountUpDown4.Name = "amountUpDown4";
            // 
            // amountUpDown5
            // 
            resources.ApplyResources(this.amountUpDown5, "amountUpDown5");
            this.amountUpDown5.Name = "amountUpDown5";
            // 
            // lblAmount7
            // 
            resources.ApplyResources(this.lblAmount7, "lblAmount7");
            this.lblAmount7.Name = "lblAmount7";
            // 
            // amountUpDown6
            // 
            resources.ApplyResources(this.amountUpDown6, "amountUpDown6");
            this.amountUpDown6.Name = "amountUpDown6";
            // 
            // lblAmount5
            // 
            resources.ApplyResources(this.lblAmount5, "lblAmount5");
            this.lblAmount5.Name = "lblAmount5";
            // 
            // amountUpDown7
            // 
            resources.ApplyResources(this.amountUpDown7, "amountUpDown7");
            this.amountUpDown7.Name = "amountUpDown7";
            // 
            // amountUpDown8
            // 
            resources.ApplyResources(this.amountUpDown8, "amountUpDown8");
            this.amountUpDown8.Name = "amountUpDown8";
            // 
            // lblAmount3
            // 
            resources.ApplyResources(this.lblAmount3, "lblAmount3");
            this.lblAmount3.Name = "lblAmount3";
            // 
            // lblAmount1
            // 
            resources.ApplyResources(this.lblAmount1, "lblAmount1");
            this.lblAmount1.Name = "lblAmount1";
            // 
            // lblComment
            // 
            resources.ApplyResources(this.lblComment, "lblComment");
            this.lblComment.Name = "lblComment";
            // 
            // lblAmount2
            // 
            resources.ApplyResources(this.lblAmount2, "lblAmount2");
            this.lblAmount2.Name = "lblAmount2";
            // 
            // grpAmounts
            // 
            this.grpAmounts.BackColor = System.Drawing.Color.Transparent;
            this.grpAmounts.Controls.Add(this.amountUpDown10);
            this.grpAmounts.Controls.Add(this.amountUpDown9);
            this.grpAmounts.Controls.Add(this.lblAmount10);
            this.grpAmounts.Controls.Add(this.lblAmount9);
            this.grpAmounts.Controls.Add(this.lblAmount4);
            this.grpAmounts.Controls.Add(this.lblAmount6);
            this.grpAmounts.Controls.Add(this.amountUpDown1);
            this.grpAmounts.Controls.Add(this.amountUpDown2);
            this.grpAmounts.Controls.Add(this.lblAmount8);
            this.grpAmounts.Controls.Add(this.amountUpDown3);
            this.grpAmounts.Controls.Add(this.amountUpDown4);
            this.grpAmounts.Controls.Add(this.lblAmount7);
            this.grpAmounts.Controls.Add(this.amountUpDown5);
            this.grpAmounts.Controls.Add(this.amountUpDown6);
            this.grpAmounts.Controls.Add(this.lblAmount5);
            this.grpAmounts.Controls.Add(this.amountUpDown7);
            this.grpAmounts.Controls.Add(this.amountUpDown8);
            this.grpAmounts.Controls.Add(this.lblAmount3);
            this.grpAmounts.Controls.Add(this.lblAmount2);
            this.grpAmounts.Controls.Add(this.lblAmount1);
            this.grpAmounts.Controls.Add(this.lblComment);
            resources.ApplyResources(this.grpAmounts, "grpAmounts");
            this.grpAmounts.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.grpAmounts.Name = "grpAmounts";
            this.grpAmounts.TabStop = false;
            // 
            // CustomAmountsControl
            // 
            this.Controls.Add(this.grpOther);
            this.Controls.Add(this.grpAmounts);
            this.Name = "CustomAmountsControl";
            resources.ApplyResources(this, "$this");
            this.grpOther.ResumeLayout(false);
            this.grpAmounts.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}
