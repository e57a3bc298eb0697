using System;
using System.Drawing;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls;
using Dalneza.FrontEnd.ClientStation.Properties;
using Dalneza.FrontEnd.ClientStation.Statistics;
using Syncfusion.Windows.Forms.Tools;

namespace Dalneza.FrontEnd.ClientStation {
    /// <summary>
    /// The client station main form.
    /// </summary>
    internal partial class Shell : Form, IShellMethods, IShell {

        #region Windows Form Designer generated code

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.timerShellTick = new System.Windows.Forms.Timer(this.components);
            this.pnlBackground = new System.Windows.Forms.Panel();
            this.labelWait = new System.Windows.Forms.Label();
            this.tabViews = new Syncfusion.Windows.Forms.Tools.TabControlAdv();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.timer = new System.Windows.Forms.Timer(this.components);
            this.contextViewMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.statusStrip = new Dalneza.FrontEnd.ClientStation.Controls.ClientStationStatusStrip();
            this.statusPanelPowerLogo = new Dalneza.FrontEnd.ClientStation.Controls.ClientStationToolStripStatusLabel();
            this.statusPanelSeparator1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.statusPanelText = new Dalneza.FrontEnd.ClientStation.Controls.ClientStationToolStripStatusLabel();
            this.statusPanelDataDisclaimer = new Dalneza.FrontEnd.ClientStation.Controls.ClientStationToolStripStatusLabel();
            this.statusPanelChat = new Dalneza.FrontEnd.ClientStation.Controls.ClientStationToolStripStatusLabel();
            this.statusPanelTradeConfirmation = new Dalneza.FrontEnd.ClientStation.Controls.ClientStationToolStripStatusLabel();
            this.statusPanelLoginProgress = new Dalneza.FrontEnd.ClientStation.Controls.ClientStationToolStripStatusLabel();
            this.statusPanelBrowserWorking = new Dalneza.FrontEnd.ClientStation.Controls.ClientStationToolStripStatusLabel();
            this.statusPanelConnection = new Dalneza.FrontEnd.ClientStation.Controls.ClientStationToolStripStatusLabel();
            this.statusPanelEncryption = new Dalneza.FrontEnd.ClientStation.Controls.ClientStationToolStripStatusLabel();
            this.statusPanelServer = new Dalneza.FrontEnd.ClientStation.Controls.ClientStationToolStripStatusLabel();
            this.statusPanelSeparator2 = new Dalneza.FrontEnd.ClientStation.Controls.ClientStationToolStripStatusLabel();
            this.statusPanelLanguage = new Dalneza.FrontEnd.ClientStation.Controls.ClientStationToolStripStatusLabel();
            this.pnlBackground.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tabViews)).BeginInit();
            this.statusStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // timerShellTick
            // 
            this.timerShellTick.Enabled = true;
            this.timerShellTick.Tick += new System.EventHandler(this.timerShell_Tick);
            // 
            // pnlBackground
            // 
            this.pnlBackground.Controls.Add(this.labelWait);
            this.pnlBackground.Controls.Add(this.tabViews);
            this.pnlBackground.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlBackground.Location = new System.Drawing.Point(0, 0);
            this.pnlBackground.Name = "pnlBackground";
            this.pnlBackground.Padding = new System.Windows.Forms.Padding(0, 0, 0, 2);
            this.pnlBackground.Size = new System.Drawing.Size(792, 551);
            this.pnlBackground.TabIndex = 0;
            // 
            // labelWait
            // 
            this.labelWait.Cursor = System.Windows.Forms.Cursors.WaitCursor;
            this.labelWait.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelWait.Location = new System.Drawing.Point(0, 0);
            this.labelWait.Name = "labelWait";
            this.labelWait.Size = new System.Drawing.Size(792, 549);
            this.labelWait.TabIndex = 1;
            this.labelWait.Text = "...";
            this.labelWait.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // tabViews
            // 
            this.tabViews.AllowDrop = true;
            this.tabViews.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tabViews.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabViews.FixedSingleBorderColor = System.Drawing.SystemColors.ControlDark;
            this.tabViews.FocusOnTabClick = false;
            this.tabViews.Location = new System.Drawing.Point(0, 0);
            this.tabViews.Name = "tabViews";
            this.tabViews.RotateTextWhenVertical = true;
            this.tabViews.ShowCloseButtonForActiveTabOnly = true;
            this.tabViews.ShowTabCloseButton = true;
            this.tabViews.Size = new System.Drawing.Size(792, 549);
            this.tabViews.TabIndex = 2;
            this.tabViews.TabPanelBackColor = System.Drawing.SystemColors.Control;
            this.tabViews.TabStyle = typeof(Syncfusion.Windows.Forms.Tools.TabRendererDockingWhidbey);
            this.tabViews.UserMoveTabs = true;
            this.tabViews.VSLikeScrollButton = true;
            this.tabViews.SelectedIndexChanged += new System.EventHandler(this.tabViews_SelectedIndexChanged);
            this.tabViews.ControlAdded += new System.Windows.Forms.ControlEventHandler(this.tabViews_ControlAdded);
            this.tabViews.ControlRemoved += new System.Windows.Forms.ControlEventHandler(this.tabViews_ControlRemoved);
            this.tabViews.DragEnter += new System.Windows.Forms.DragEventHandler(this.tabViews_DragEnter);
            this.tabViews.DragOver += new System.Windows.Forms.DragEventHandler(this.tabViews_DragOver);
            this.tabViews.DoubleClick += new System.EventHandler(this.tabViews_DoubleClick);
            this.tabViews.MouseClick += new System.Windows.Forms.MouseEventHandler(this.tabViews_MouseClick);
            // 
            // timer
            // 
            this.timer.Enabled = true;
            this.timer.Interval = TimeBetweenTradeConfirmations;
            this.timer.Tick += new System.EventHandler(this.timer_Elapsed);
            // 
            // contextViewMenuStrip
            // 
            this.contextViewMenuStrip.Name = "contextViewMenuStrip";
            this.contextViewMenuStrip.Size = new System.Drawing.Size(61, 4);
            // 
            // statusStrip
            // 
            this.statusStrip.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.statusPanelPowerLogo,
            this.statusPanelSeparator1,
            this.statusPanelText,
            this.statusPanelDataDisclaimer,
            this.statusPanelChat,
            this.statusPanelTradeConfirmation,
            this.statusPanelLoginProgress,
            this.statusPanelBrowserWorking,
            this.statusPanelConnection,
            this.statusPanelEncryption,
            this.statusPanelServer,
            this.statusPanelSeparator2,
            this.statusPanelLanguage});
            this.statusStrip.Location = new System.Drawing.Point(0, 551);
            this.statusStrip.Name = "statusStrip";
            this.statusStrip.ShowItemToolTips = true;
            this.statusStrip.Size = new System.Drawing.Size(792, 22);
            this.statusStrip.TabIndex = 1;
            this.statusStrip.Text = "statusStrip";
            this.statusStrip.DoubleClick += new System.EventHandler(this.statusStrip_DoubleClick);
            // 
            // statusPanelPowerLogo
            // 
            this.statusPanelPowerLogo.AutoSize = false;
            this.statusPanelPowerLogo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.statusPanelPowerLogo.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.statusPanelPowerLogo.Margin = new System.Windows.Forms.Padding(0, 1, 2, 1);
            this.statusPanelPowerLogo.Name = "statusPanelPowerLogo";
            this.statusPanelPowerLogo.Size = new System.Drawing.Size(0, 20);
            // 
            // statusPanelSeparator1
            // 
            this.statusPanelSeparator1.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Right;
            this.statusPanelSeparator1.Margin = new System.Windows.Forms.Padding(0, 2, 0, 1);
            this.statusPanelSeparator1.Name = "statusPanelSeparator1";
            this.statusPanelSeparator1.Size = new System.Drawing.Size(4, 19);
            // 
            // statusPanelText
            // 
            this.statusPanelText.BorderStyle = System.Windows.Forms.Border3DStyle.Etched;
            this.statusPanelText.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.statusPanelText.Margin = new System.Windows.Forms.Padding(0, 2, 0, 1);
            this.statusPanelText.Name = "statusPanelText";
            this.statusPanelText.Size = new System.Drawing.Size(361, 19);
            this.statusPanelText.Spring = true;
            this.statusPanelText.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // statusPanelDataDisclaimer
            // 
            this.statusPanelDataDisclaimer.ActiveLinkColor = System.Drawing.SystemColors.ControlText;
            this.statusPanelDataDisclaimer.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Left;
            this.statusPanelDataDisclaimer.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.statusPanelDataDisclaimer.IsLink = true;
            this.statusPanelDataDisclaimer.LinkBehavior = System.Windows.Forms.LinkBehavior.NeverUnderline;
            this.statusPanelDataDisclaimer.LinkColor = System.Drawing.SystemColors.ControlText;
            this.statusPanelDataDisclaimer.Margin = new System.Windows.Forms.Padding(0, 2, 0, 1);
            this.statusPanelDataDisclaimer.Name = "statusPanelDataDisclaimer";
            this.statusPanelDataDisclaimer.Size = new System.Drawing.Size(4, 19);
            this.statusPanelDataDisclaimer.Click += new System.EventHandler(this.statusPanelDataDisclaimer_Click);
            // 
            // statusPanelChat
            // 
            this.statusPanelChat.AutoSize = false;
            this.statusPanelChat.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Left;
            this.statusPanelChat.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.statusPanelChat.DoubleClickEnabled = true;
            this.statusPanelChat.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.statusPanelChat.Margin = new System.Windows.Forms.Padding(0, 2, 0, 1);
            this.statusPanelChat.Name = "statusPanelChat";
            this.statusPanelChat.Size = new System.Drawing.Size(26, 19);
            this.statusPanelChat.DoubleClick += new System.EventHandler(this.statusPanelChat_DoubleClick);
            // 
            // statusPanelTradeConfirmation
            // 
            this.statusPanelTradeConfirmation.AutoSize = false;
            this.statusPanelTradeConfirmation.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Left;
            this.statusPanelTradeConfirmation.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.statusPanelTradeConfirmation.DoubleClickEnabled = true;
            this.statusPanelTradeConfirmation.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.statusPanelTradeConfirmation.Margin = new System.Windows.Forms.Padding(0, 2, 0, 1);
            this.statusPanelTradeConfirmation.Name = "statusPanelTradeConfirmation";
            this.statusPanelTradeConfirmation.Size = new System.Drawing.Size(26, 19);
            this.statusPanelTradeConfirmation.DoubleClick += new System.EventHandler(this.statusPanelTradeConfirmation_DoubleClick);
            // 
            // statusPanelLoginProgress
            // 
            this.statusPanelLoginProgress.AutoSize = false;
            this.statusPanelLoginProgress.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Left;
            this.statusPanelLoginProgress.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.statusPanelLoginProgress.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.statusPanelLoginProgress.Margin = new System.Windows.Forms.Padding(0, 2, 0, 1);
            this.statusPanelLoginProgress.Name = "statusPanelLoginProgress";
            this.statusPanelLoginProgress.Size = new System.Drawing.Size(26, 19);
            // 
            // statusPanelBrowserWorking
            // 
            this.statusPanelBrowserWorking.AutoSize = false;
            this.statusPanelBrowserWorking.BorderSides = ((System.Windows.Forms.ToolStripStatusLabelBorderSides)((System.Windows.Forms.ToolStripStatusLabelBorderSides.Left | System.Windows.Forms.ToolStripStatusLabelBorderSides.Right)));
            this.statusPanelBrowserWorking.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.statusPanelBrowserWorking.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.statusPanelBrowserWorking.Margin = new System.Windows.Forms.Padding(0, 2, 0, 1);
            this.statusPanelBrowserWorking.Name = "statusPanelBrowserWorking";
            this.statusPanelBrowserWorking.Size = new System.Drawing.Size(26, 19);
            // 
            // statusPanelConnection
            // 
            this.statusPanelConnection.AutoSize = false;
            this.statusPanelConnection.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.statusPanelConnection.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.statusPanelConnection.Margin = new System.Windows.Forms.Padding(0, 2, 0, 1);
            this.statusPanelConnection.Name = "statusPanelConnection";
            this.statusPanelConnection.Size = new System.Drawing.Size(24, 19);
            // 
            // statusPanelEncryption
            // 
            this.statusPanelEncryption.AutoSize = false;
            this.statusPanelEncryption.BorderSides = ((System.Windows.Forms.ToolStripStatusLabelBorderSides)((System.Windows.Forms.ToolStripStatusLabelBorderSides.Left | System.Windows.Forms.ToolStripStatusLabelBorderSides.Right)));
            this.statusPanelEncryption.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.statusPanelEncryption.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.statusPanelEncryption.Margin = new System.Windows.Forms.Padding(0, 2, 0, 1);
            this.statusPanelEncryption.Name = "statusPanelEncryption";
            this.statusPanelEncryption.Size = new System.Drawing.Size(26, 19);
            // 
            // statusPanelServer
            // 
            this.statusPanelServer.ActiveLinkColor = System.Drawing.SystemColors.ControlText;
            this.statusPanelServer.AutoSize = false;
            this.statusPanelServer.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.statusPanelServer.IsClientStationGradientLabel = true;
            this.statusPanelServer.IsLink = true;
            this.statusPanelServer.LinkBehavior = System.Windows.Forms.LinkBehavior.NeverUnderline;
            this.statusPanelServer.LinkColor = System.Drawing.SystemColors.ControlText;
            this.statusPanelServer.Margin = new System.Windows.Forms.Padding(2, 2, 0, 2);
            this.statusPanelServer.Name = "statusPanelServer";
            this.statusPanelServer.Size = new System.Drawing.Size(90, 18);
            this.statusPanelServer.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.statusPanelServer.Click += new System.EventHandler(this.statusPanelServer_Click);
            // 
            // statusPanelSeparator2
            // 
            this.statusPanelSeparator2.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Right;
            this.statusPanelSeparator2.Margin = new System.Windows.Forms.Padding(0, 2, 0, 1);
            this.statusPanelSeparator2.Name = "statusPanelSeparator2";
            this.statusPanelSeparator2.Size = new System.Drawing.Size(4, 19);
            // 
            // statusPanelLanguage
            // 
            this.statusPanelLanguage.ActiveLinkColor = System.Drawing.SystemColors.ControlText;
            this.statusPanelLanguage.AutoSize = false;
            this.statusPanelLanguage.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.statusPanelLanguage.IsLink = true;
            this.statusPanelLanguage.LinkBehavior = System.Windows.Forms.LinkBehavior.NeverUnderline;
            this.statusPanelLanguage.LinkColor = System.Drawing.SystemColors.ControlText;
            this.statusPanelLanguage.Margin = new System.Windows.Forms.Padding(0, 2, 0, 1);
            this.statusPanelLanguage.Name = "statusPanelLanguage";
            this.statusPanelLanguage.Size = new System.Drawing.Size(125, 19);
            this.statusPanelLanguage.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.statusPanelLanguage.Click += new System.EventHandler(this.statusPanelLanguage_Click);
            // 
            // Shell
            // 
            this.AllowDrop = true;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
            this.ClientSize = new System.Drawing.Size(792, 573);
            this.Controls.Add(this.pnlBackground);
            this.Controls.Add(this.statusStrip);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.KeyPreview = true;
            this.MinimumSize = new System.Drawing.Size(480, 240);
            this.Name = "Shell";
            this.Text = "Client Station";
            this.Load += new System.EventHandler(this.Shell_Load);
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.Shell_DragDrop);
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.Shell_DragEnter);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Shell_KeyDown);
            this.pnlBackground.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.tabViews)).EndInit();
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        #region Plugins

        /// <summary>
        /// Host given to modules embedded directly in the shell. Window operations are deliberately
        /// no-ops so a module cannot rename, hide, resize or close the main window. Only
        /// notifications, statistics and screen location are passed through.
        /// </summary>
        internal class ShellPluginHostHelper : IModuleSocketHost {
            private readonly Shell _shell;
            public ShellPluginHostHelper(Shell shell) {
                if(shell==null) {
                    throw new ArgumentNullException("shell");
                }

                _shell=shell;
            }

            #region IModuleSocketHost Members

            /// <summary>
            /// Returns an empty string rather than reading the form text, so no window-text request
            /// reaches a message-pumping control while a module is loading.
            /// </summary>
            public string GetCaption(ModuleSocket socket) {
                // if modules load some other child things into the Shell, they may use the WebBrowser and WebBrowser will pump messages when the call to get the window text occurs.
                return "";
            }

            public void SetCaption(ModuleSocket socket, string caption) {
                // do nothing with the new name
            }

            public void SetVisible(ModuleSocket socket, bool visible) {
                // shell never hides
            }

            /// <summary>
            /// Always false, so modules in the shell socket never see the socket as visible through
            /// this host.
            /// </summary>
            public bool IsVisible(ModuleSocket socket) {
                return false;
            }

            public void Close(ModuleSocket socket) {
                // do not close the shell
            }

            public void SetPreferredSize(ModuleSocket socket) {
                // do not restore the shell
            }

            public void SetMinimumSize(ModuleSocket socket) {
                // do not do this for the shell
            }

            public void SetResizable(ModuleSocket socket) {
                // do not do this for the shell
            }

            public bool IsFullScreen(ModuleSocket socket) {
                // shell is never full screen
                return false;
            }

            public void SetFullScreen(ModuleSocket socket, bool fullScreen) {
                // shell can never be full screen
            }

            public void SetCenterParent(ModuleSocket socket) {
                // shell cannot be centered on its parent
            }

            public void ModuleLinkingNotify(IModule caller, NotifyEventArgs e) {
                _shell.Notify(caller, e);
            }

            /// <summary>
            /// Subscriptions go straight onto the shell's event, so a handler added through one
            /// host helper is raised for notifications from any module.
            /// </summary>
            public event NotifyEventHandler Notification {
                add {
                    _shell.Notification += value;
                }
                remove {
                    _shell.Notification -= value;
                }
            }

            public IStatisticsContext GetStatisticsContext() {
                return ClientStation.Shell.Statistics;
            }

            /// <summary>
            /// Location is the socket's own client origin converted to screen coordinates, paired
            /// with the socket size.
            /// </summary>
            public ControlLocation GetScreenLocation(ModuleSocket socket) {
                return new ControlLocation(socket.PointToScreen(Point.Empty), socket.Size);
            }

            #endregion
        }

        /// <summary>
        /// Host for modules shown in dialogs. Every window operation is delegated to the shell,
        /// which finds the dialog form that owns the socket.
        /// </summary>
        internal class DialogPluginHostHelper : IModuleSocketHost {
            private readonly Shell _shell;
            public DialogPluginHostHelper(Shell shell) {
                if(shell==null) {
                    throw new ArgumentNullException("shell");
                }

                _shell=shell;
            }

            #region IModuleSocketHost Members

            public string GetCaption(ModuleSocket socket) {
                return _shell.DialogModuleGetCaption(socket);
            }

            public void SetCaption(ModuleSocket socket, string caption) {
                _shell.DialogModuleSetCaption(socket, caption);
            }

            public void SetVisible(ModuleSocket socket, bool visible) {
                _shell.DialogModuleSetVisible(socket, visible);
            }

            public bool IsVisible(ModuleSocket socket) {
                return _shell.DialogModuleIsVisible(socket);
            }

            public void Close(ModuleSocket socket) {
                _shell.DialogModuleClose(socket);
            }

            public void SetPreferredSize(ModuleSocket socket) {
                _shell.DialogModuleSetPreferredSize(socket);
            }

            public void SetMinimumSize(ModuleSocket socket) {
                _shell.DialogModuleSetMinimumSize(socket);
            }

            public void SetResizable(ModuleSocket socket) {
                _shell.DialogModuleSetResizable(socket);
            }

            /// <summary>
            /// The dialog has no full-screen state of its own, so maximized on its parent window
            /// counts as full screen. The true argument is passed on every lookup, and the result
            /// is dereferenced without a null check.
            /// </summary>
            public bool IsFullScreen(ModuleSocket socket) {
                // full-screen state for the dialog is determined by the state of its parent window
                var dialogParent=_shell.GetDialogParent(socket, true);
                return dialogParent.WindowState==FormWindowState.Maximized;
            }

            public void SetFullScreen(ModuleSocket socket, bool fullScreen) {
                // if this is true we maximize, else we restore to normal height/width
                var dialogParent=_shell.GetDialogParent(socket, true);
                // Normal restores the size the window had before it was maximized, not the
                // module's preferred size.
                dialogParent.WindowState=fullScreen ? FormWindowState.Maximized : FormWindowState.Normal;
            }

            public void SetCenterParent(ModuleSocket socket) {
                // need to get the dialog window
                Form dialogParent=_shell.GetDialogParent(socket, true);
                // Centers the dialog on the shell's outer bounds in screen coordinates, e.g. shell
                // at Left 100, Width 800 and dialog Width 400 gives Left 100+(800-400)/2 = 300.
                // Integer division rounds odd differences down by one pixel.
                dialogParent.Location=new Point(_shell.Left+(_shell.Width-dialogParent.Width)/2, _shell.Top+(_shell.Height-dialogParent.Height)/2);
            }

            public void ModuleLinkingNotify(IModule caller, NotifyEventArgs e) {
                _shell.Notify(caller, e);
            }

            public IStatisticsContext GetStatisticsContext() {
                return ClientStation.Shell.Statistics;
            }

            /// <summary>
            /// Unlike the shell host, this reports the whole dialog window including its frame, not
            /// just the socket area.
            /// </summary>
            public ControlLocation GetScreenLocation(ModuleSocket socket) {
                var dialogParent=_shell.GetDialogParent(socket, true);
                Rectangle screenBounds=dialogParent.Bounds;
                // Reported bounds are widened only when the build targets .NET 4.0 and the parent
                // uses a fixed tool-window or fixed-dialog border. Inflate(5, 5) grows each side
                // by 5, so a 400x300 window at (100,100) is reported as 410x310 at (95,95).
                if (UIHelper.TargetsNet40())
                {
                    if (dialogParent.FormBorderStyle == FormBorderStyle.FixedToolWindow || dialogParent.FormBorderStyle == FormBorderStyle.FixedDialog)
                        // These styles has additional border w/shading.
                        screenBounds.Inflate(5, 5);
                }
                return new ControlLocation(screenBounds.Location, screenBounds.Size);
            }

            public event NotifyEventHandler Notification {
                add {
                    _shell.Notification+=value;
                }
                remove {
                    _shell.Notification-=value;
                }
            }

            #endregion
        }

        /// <summary>
        /// Tracks one named web module. Launched is kept across ResetState, so a module can be
        /// retried without being counted as launched again; only the outcome flags are cleared.
        /// </summary>
        private class WebModuleItem {
            public WebModuleItem(string moduleName) {
                this.ResetState();
                this.ModuleName = moduleName;
            }

            public bool Launched {
                get;
                set;
            }

            public bool Succeeded {
                get;
                set;
            }

            public bool Failed {
                get;
                set;
            }

            public string ModuleName {
                get;
                private set;
            }

            public void ResetState() {
                this.Succeeded = false;
                this.Failed = false;
            }
        }

        #endregion

        #region Constants, events and local variables

        /// <summary>
        /// Flags may be combined, e.g. AllowCancel | ForceSave = 3; None = 0 means neither behavior
        /// applies.
        /// </summary>
        [Flags]
        internal enum WorkspaceCloseOption {
            None = 0,
            AllowCancel = 1,
            ForceSave = 2
        } ;

        #endregion

    }
}
