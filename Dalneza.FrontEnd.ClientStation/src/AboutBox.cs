/*
 * Shows an about dialog listing the .NET runtime version and, for client-station and
 * hardware-driver modules supplied through Modules, each module's name, file, local version and a
 * short state code. The caller must set Modules before the form loads, because the list is built
 * once in OnLoad. The constructor records the designer title so OnLoad can restore it if Text was
 * cleared. The close button acts as both accept and cancel button.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Legacy use if this class prohibits the protected fields to be private")]
    public class AboutBox : Form
    {
        private readonly string _title;
        public AboutBox()
        {
            InitializeComponent();
            // Captures the title that InitializeComponent applied from resources, so it must come
            // after that call.
            _title = Text;
        }
        public ICollection<ModuleItem> Modules { get; set; }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (!DesignMode)
            {
                // Restores the designer title when a caller blanked it; the application name may
                // then be appended to it.
                if (Text == string.Empty)
                {
                    Text = _title;
                }
                Icon = ClientStation.Resources.GetApplicationIcon();
                // The runtime row uses "-" as its file name and an empty state so it fills the
                // same four columns as module rows.
                listViewComponents.Items.Add(new ListViewItem(new[]
                {
                    ".NET Runtime",
                    "-",
                    Environment.Version.ToString(),
                    string.Empty
                }));
                string appName = ClientStation.Resources.GetString("Application_Name");
                if (!string.IsNullOrEmpty(appName))
                {
                    // Runs only when the resource string exists; otherwise the label keeps its
                    // designer text and the title is left as is.
                    labelAppName.Text = string.Format("{0} v{1} {2}", appName, Util.GetVersionInfo(), Util.GetProcessBitInfo());
                    Text = string.Format("{0} {1}", Text, appName);
                }

                // Lower-cased file names of assemblies already loaded into this process; dynamic
                // assemblies are skipped because they have no file location.
                var originalFiles = new HashSet<string>();
                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic))
                {
                    originalFiles.Add(Path.GetFileName(assembly.Location).ToLowerInvariant());
                }

                if (Modules != null)
                {
                    foreach (var module in Modules)
                    {
                        if (module.ModuleTypeId == ClientModuleType.ClientStation ||
                            module.ModuleTypeId == ClientModuleType.HardwareDriver)
                        {
                            // A missing file shows "÷" instead of a version, though the comparison
                            // below still uses LocalVersion.
                            string version = module.FileState != FileState.DoesNotExists ? module.LocalVersion.ToString() : "÷";
                            int compareResult = module.LocalVersion.CompareTo(module.LatestVersion);
                            // Empty when local equals latest, "*" when local is older and "¤" when
                            // it is newer; for example, local 2.0 against latest 2.1 gives "*".
                            string stateInfo = compareResult == 0 ? "" : compareResult < 0 ? "*" : "¤";
                            if (module.FileState == FileState.DifferentFilesWithSameVersion)
                            {
                                stateInfo += "#";
                            }
                            if (module.IsDebugVersion)
                            {
                                version += " D";
                            }
                            if (module.FileIsInCache)
                            {
                                stateInfo += "C";
                            }
                            if (module.FileIsInCache)
                            {
                                stateInfo += "R";
                            }
                            
                            // Matches case-insensitively against the loaded assemblies; a module
                            // whose file is not loaded gets a leading "-", as in "-*".
                            if (!originalFiles.Contains(module.FileName.ToLowerInvariant()))
                            {
                                stateInfo = "-" + stateInfo;
                            }
                            var item = new ListViewItem(new[]
                            {
                                module.DisplayName,
                                module.FileName,
                                version,
                                stateInfo
                            });
                            listViewComponents.Items.Add(item);
                        }
                    }

                    // The ListView sorts by item text, which is the first column, so the runtime
                    // row is sorted in among the modules.
                    listViewComponents.Sorting = SortOrder.Ascending;
                    listViewComponents.Sort();
                }
            }
        }

        protected Button buttonClose;
        protected Label labelCopyright;
        protected PictureBox pictureBoxLogo;
        protected Label labelAppName;
        protected ListView listViewComponents;
        ColumnHeader columnVersion;
        ColumnHeader columnUpdated;
        protected Label labelComponents;
        ColumnHeader columnComponent;
        ColumnHeader columnFileName;

        private Container components;

        /// <summary>
        /// Resources supply the control texts, sizes and positions; the code sets only behaviour
        /// such as the details view and the dialog result.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(AboutBox));
            this.buttonClose = new Button();
            this.listViewComponents = new ListView();
            this.columnComponent = new System.Windows.Forms.ColumnHeader();
            this.columnFileName = new System.Windows.Forms.ColumnHeader();
            this.columnVersion = new System.Windows.Forms.ColumnHeader();
            this.columnUpdated = new System.Windows.Forms.ColumnHeader();
            this.labelCopyright = new System.Windows.Forms.Label();
            this.pictureBoxLogo = new System.Windows.Forms.PictureBox();
            this.labelAppName = new System.Windows.Forms.Label();
            this.labelComponents = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxLogo)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonClose
            // 
            resources.ApplyResources(this.buttonClose, "buttonClose");
            this.buttonClose.CausesValidation = false;
            this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonClose.Name = "buttonClose";
            // 
            // listViewComponents
            // 
            resources.ApplyResources(this.listViewComponents, "listViewComponents");
            this.listViewComponents.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnComponent,
            this.columnFileName,
            this.columnVersion,
            this.columnUpdated});
            this.listViewComponents.FullRowSelect = true;
            this.listViewComponents.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.listViewComponents.Name = "listViewComponents";
            this.listViewComponents.UseCompatibleStateImageBehavior = false;
            this.listViewComponents.View = View.Details;
            // 
            // columnComponent
            // 
            resources.ApplyResources(this.columnComponent, "columnComponent");
            // 
            // columnFileName
            // 
            resources.ApplyResources(this.columnFileName, "columnFileName");
            // 
            // columnVersion
            // 
            resources.ApplyResources(this.columnVersion, "columnVersion");
            // 
            // columnUpdated
            // 
            resources.ApplyResources(this.columnUpdated, "columnUpdated");
            // 
            // labelCopyright
            // 
            this.labelCopyright.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.labelCopyright, "labelCopyright");
            this.labelCopyright.Name = "labelCopyright";
            // 
            // pictureBoxLogo
            // 
            resources.ApplyResources(this.pictureBoxLogo, "pictureBoxLogo");
            this.pictureBoxLogo.BackColor = System.Drawing.Color.Transparent;
            this.pictureBoxLogo.Name = "pictureBoxLogo";
            this.pictureBoxLogo.TabStop = false;
            // 
            // labelAppName
            // 
            this.labelAppName.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.labelAppName, "labelAppName");
            this.labelAppName.Name = "labelAppName";
            // 
            // labelComponents
            // 
            this.labelComponents.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.labelComponents, "labelComponents");
            this.labelComponents.Name = "labelComponents";
            // 
            // AboutBox
            // 
            this.AcceptButton = this.buttonClose;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.buttonClose;
            this.Controls.Add(this.labelComponents);
            this.Controls.Add(this.labelAppName);
            this.Controls.Add(this.pictureBoxLogo);
            this.Controls.Add(this.labelCopyright);
            this.Controls.Add(this.listViewComponents);
            this.Controls.Add(this.buttonClose);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AboutBox";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxLogo)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
