/*
 * Shows a modal options dialog that puts each supplied setting control on its own tab, and writes
 * back only the controls that report changes. ShowOptionsDailog builds the form through the
 * private constructor and shows it modally over the setup's Owner. The Load event then creates the
 * tabs, fills each control from its data and subscribes to its DataChanged event, which keeps the
 * OK button enabled only while some control has changes. Clicking OK makes each changed control
 * write its UI values to its data and passes it to the setup's save callback. Dispose removes the
 * DataChanged subscriptions again.
 */
namespace Dalneza.FrontEnd.ClientStation.Dialogs
{
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Forms;

    public class ModuleOptionsForm : ShellDialogBase
    {
        private readonly IModuleSettingControl<Control>[] _controls;
        private readonly ModuleOptionsFormSetup<IModuleSettingControl<Control>> _moduleOptionsFormSetup;

        private IContainer components;
        private TabControl tabControl;
        private Button btnOK;
        private Button btnCancel;


        /// <summary>
        /// Initializes a new instance of the <see cref="ModuleOptionsForm"/> class.
        /// </summary>
        public ModuleOptionsForm()
        {
            InitializeComponent();

            // Scaling is set after InitializeComponent, so it applies on top of the
            // resource-applied layout.
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;

            Icon = ClientStation.Resources.GetIcon(20);
        }

        /// <summary>
        /// The constructor should be hidden because the construction
        /// should be done only in the <code>ShowOptionsDailog</code> method
        /// that would initialize the dialog with its own data.
        /// </summary>
        /// <param name="moduleOptionsFormSetup"></param>
        /// <param name="controls"></param>
        private ModuleOptionsForm(ModuleOptionsFormSetup<IModuleSettingControl<Control>> moduleOptionsFormSetup, params IModuleSettingControl<Control>[] controls)
            : this() // calling the designer constructor
        {
            // Stored before Load fires, because InsertControlsOnPages and Dispose iterate this
            // array.
            _controls = controls;
            _moduleOptionsFormSetup = moduleOptionsFormSetup;
            Text = _moduleOptionsFormSetup.FormHeaderText;
        }

        #region destructors
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (IModuleSettingControl<Control> control in _controls)
                {
                    control.DataChanged -= control_DataChanged;
                }

                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion destructors


        #region operations
        public static DialogResult ShowOptionsDailog(
            ModuleOptionsFormSetup<IModuleSettingControl<Control>> moduleOptionsFormSetup
            , params IModuleSettingControl<Control>[] controls)
        {
            var dialog = new ModuleOptionsForm(moduleOptionsFormSetup, controls);
            // ShowDialog blocks until the dialog closes. The result comes from the OK or Cancel
            // button's DialogResult.
            return dialog.ShowDialog(dialog._moduleOptionsFormSetup.Owner);
        }
        #endregion operations


        #region event handlers

        private void ModuleOptionsForm_Load(object sender, EventArgs e)
        {
            InsertControlsOnPages();
        }

        void control_DataChanged(object sender, EventArgs e)
        {
            // Re-evaluates every control on each change, so reverting an edit can disable OK
            // again.
            btnOK.Enabled = HasChanges();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // btnOK has DialogResult.OK, so the dialog closes with OK after this handler returns,
            // even when nothing was saved.
            SaveSettings();
        }

        #endregion event handlers


        #region private methods
        private void SaveSettings()
        {
            // With no changes the method returns at once, and no control is written back.
            if (!HasChanges()) // Directly provoked by the OK button
                return;

            // With no callback, even WriteUIValuesToData is skipped, so UI edits never reach the
            // data.
            if (_moduleOptionsFormSetup.SaveChangesCallback != null)
            {
                foreach (IModuleSettingControl<Control> control in _controls)
                {
                    if (control.HasChanges)
                    {
                        // there were changes. Get them in the data as well:
                        control.WriteUIValuesToData();
                        // The callback is invoked once per changed control, in array order, after
                        // that control's data is updated.
                        _moduleOptionsFormSetup.SaveChangesCallback(control);
                    }
                }
            }
        }

        /// <summary>
        /// Checks if there were any changes in any or the controls.
        /// </summary>
        private bool HasChanges()
        {
            // An empty control array yields false.
            var r = _controls.Any(o => o.HasChanges);
            return r;
        }

        private void InsertControlsOnPages()
        {
            // int.MinValue marks "no match" so that the check at the end skips selection.
            var preferedTab = int.MinValue;

            for (int i = 0; i < _controls.Length; i++) // for each module's control
            {
                IModuleSettingControl<Control> control = _controls[i];

                var tabPage = new TabPage(control.TabCaption)
                {
                    AutoScroll = false,
                    UseVisualStyleBackColor = true,
                    Name = $"tabPage{i}"
                };

                // The match ignores case, and a later match overwrites an earlier one. For
                // example, with captions "General" and "Print" and a preferred tab of "print",
                // preferedTab becomes 1.
                if (string.Compare(control.TabCaption, _moduleOptionsFormSetup.TheTabToMakeActive, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    preferedTab = i;
                }

                // Initial values are loaded before the DataChanged subscription below, so events
                // raised while loading don't reach control_DataChanged.
                control.InitUIFromData();

                // Fill makes the control take the whole tab page, which has AutoScroll off.
                control.UIElement.Dock = DockStyle.Fill;
                tabPage.Controls.Add(control.UIElement);
                tabControl.TabPages.Add(tabPage);
                VerifyPageSize(tabPage);

                control.DataChanged += control_DataChanged;
            }

            if (preferedTab >= 0)
            {
                tabControl.SelectedIndex = preferedTab;
            }
        }

        private void VerifyPageSize(TabPage page)
        {
            // Here we can change the page layout.
        }
        #endregion private methods


        #region designer
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(ModuleOptionsForm));
            tabControl = new TabControl();
            btnOK = new Button();
            btnCancel = new Button();
            SuspendLayout();
            // btnHelp
            resources.ApplyResources(btnHelp, "btnHelp");
            // tabControl
            resources.ApplyResources(tabControl, "tabControl");
            tabControl.Name = "tabControl";
            tabControl.SelectedIndex = 0;
            // btnOK
            btnOK.DialogResult = DialogResult.OK;
            resources.ApplyResources(btnOK, "btnOK");
            btnOK.Name = "btnOK";
            btnOK.UseVisualStyleBackColor = true;
            btnOK.Click += btnOK_Click;
            // btnCancel
            btnCancel.DialogResult = DialogResult.Cancel;
            resources.ApplyResources(btnCancel, "btnCancel");
            btnCancel.Name = "btnCancel";
            btnCancel.UseVisualStyleBackColor = true;
            // ModuleOptionsForm
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            resources.ApplyResources(this, "$this");
            Controls.Add(btnCancel);
            Controls.Add(btnOK);
            Controls.Add(tabControl);
            Name = "ModuleOptionsForm";
            Load += ModuleOptionsForm_Load;
            Controls.SetChildIndex(btnHelp, 0);
            Controls.SetChildIndex(tabControl, 0);
            Controls.SetChildIndex(btnOK, 0);
            Controls.SetChildIndex(btnCancel, 0);
            ResumeLayout(false);
        }
        #endregion designer
    }
}
