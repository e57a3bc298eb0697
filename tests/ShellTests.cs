/*
 * Tests the Shell's menu bar, key bindings, partner dialogs, view tabs, command-line parsing,
 * key-binding XML, module linking, notifications and grid padding column, each building only the
 * pieces it needs in-process. Each test that constructs a Shell saves ClientStation.Shell first
 * and restores it in finally, so later tests see the value from before. Private members (Shell
 * fields and handlers, Form.ProcessCmdKey, Control.WndProc) are reached through reflection to
 * drive paths that would otherwise need real input or deferred messages. The class shares the
 * "WinForms" collection, so xunit runs it one test after another with the other form tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.ViewModel.ObjectModel;
using Dalneza.FrontEnd.ClientStation.Keybindings;
using Dalneza.FrontEnd.ClientStation.Menus;
using Dalneza.Mits2.Communication;
using Xunit;

namespace Dalneza.Tests
{
    /// <summary>TorlaRo: the Shell's menu model on the WinForms menu bar it uses when the ribbon cannot load.</summary>
    [Collection("WinForms")]
    public class ShellTests
    {
        /// <summary>
        /// Walks the menu tree depth first and lazily, yielding each menu item before its
        /// descendants; entries that are not ToolStripMenuItem, such as separators, are skipped
        /// along with anything under them.
        /// </summary>
        private static IEnumerable<ToolStripMenuItem> AllItems(ToolStripItemCollection items)
        {
            // OfType filters each level, so a drop-down is only searched below a
            // ToolStripMenuItem.
            foreach (var item in items.OfType<ToolStripMenuItem>())
            {
                yield return item;
                foreach (var child in AllItems(item.DropDownItems))
                {
                    yield return child;
                }
            }
        }

        /// <summary>
        /// A click on an entry whose model item is disabled must not execute; once the model item
        /// is enabled, the same clicks must raise MenuItemExecute with its id.
        /// </summary>
        [Fact]
        public void EntryTheShellEnablesIsClickableOnTheMenuBarAndExecutesInTheModel()
        {
            var settings = new Settings();
            // The model is built without a Shell; the adapter below mirrors it onto a MenuStrip.
            IMenuModel menu = new MenuFactory().CreateMenu(settings, false, null, null);
            IMenuItemModel executed = null;
            menu.MenuItemExecute += (sender, e) => executed = e.MenuItem;

            using (var adapter = new MenuStripAdapter())
            {
                adapter.Init(menu, null, settings);
                // Single also asserts that MenuUI holds exactly one MenuStrip.
                var strip = adapter.MenuUI.Controls.OfType<MenuStrip>().Single();
                IMenuItemModel login = menu.Search(SystemMenuItem.FileLogin);
                // The platform menu has a login entry of the same text.
                var loginItems = AllItems(strip.Items).Where(item => item.Text == login.Text).ToList();

                // Entries are made disabled; the Shell enables them once the menu is built.
                loginItems.ForEach(item => item.PerformClick());
                // No click reached the model while the entry was disabled.
                Assert.Null(executed);

                // Enabling the model item must carry through to the strip entries found above,
                // with no rebuild of the strip.
                login.Enabled = true;
                loginItems.ForEach(item => item.PerformClick());

                // If both same-text entries raised the event, executed holds the last one, and it
                // still has to be the login id.
                Assert.Equal((int)SystemMenuItem.FileLogin, executed.MenuItemId);
            }
        }

        /// <summary>
        /// The default key bindings (Ctrl+S, Ctrl+P, Ctrl+O) are set on the menu bar after it is built, as the Shell
        /// does when its key bindings change: pressing them runs File save, print and open.
        /// </summary>
        [Fact]
        public void DefaultKeyBindingsRunFileSavePrintAndOpenFromTheShellsMenuBar()
        {
            // Kept so the finally block can put back whatever Shell was current before.
            IShell previous = ClientStation.Shell;
            try
            {
                var settings = new Settings();
                using (var shell = new Shell(settings))
                using (var adapter = new MenuStripAdapter())
                {
                    IMenuModel menu = new MenuFactory().CreateMenu(settings, false, null, null);
                    adapter.Init(menu, null, settings);
                    // The menu UI is hosted in the Shell's form, so key handling on the Shell can
                    // reach its menu.
                    shell.Controls.Add(adapter.MenuUI);
                    var ids = new[] { SystemMenuItem.FileSave, SystemMenuItem.FilePrint, SystemMenuItem.FileOpen };
                    // Enabled first, because the previous test shows that disabled entries do not
                    // execute.
                    foreach (var id in ids)
                        menu.Search(id).Enabled = true;
                    var executed = new List<SystemMenuItem>();
                    menu.MenuItemExecute += (sender, e) => executed.Add((SystemMenuItem)e.MenuItem.MenuItemId);

                    // The Shell's own menu model is replaced with this one, so its key handling
                    // executes items that the test observes.
                    typeof(Shell).GetField("_menuModel", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(shell, menu);
                    typeof(Shell).GetField("_updatingKeybindings", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(shell, true);
                    ((KeyHandler)TradeModuleHost.Field(shell, "_keyHandler")).Actions = new KeybindingSettingsService().DefaultActions;

                    // ProcessCmdKey is called directly with Control plus the key as keyData; the
                    // message itself carries only the key in WParam, so the modifier comes from
                    // the keyData argument alone.
                    MethodInfo processCmdKey = typeof(Form).GetMethod("ProcessCmdKey", BindingFlags.NonPublic | BindingFlags.Instance);
                    foreach (Keys key in new[] { Keys.S, Keys.P, Keys.O })
                    {
                        var message = Message.Create(shell.Handle, Interop.WM_KEYDOWN, (System.IntPtr)key, System.IntPtr.Zero);
                        processCmdKey.Invoke(shell, new object[] { message, Keys.Control | key });
                    }
                    // Order matters: S, P and O must run Save, Print and Open in that order, and
                    // nothing else.
                    Assert.Equal(ids, executed.ToArray());
                }
            }
            finally
            {
                ClientStation.Shell = previous;
            }
        }

        /// <summary>
        /// A key bound to launch a module, pressed in a box of a module docked in the Shell's main window, opens the
        /// bound module (nothing handled the main window's previewed keys); a key with no binding still reaches the box.
        /// </summary>
        [Fact]
        public void AKeyBoundToLaunchAModuleOpensItFromAModuleDockedInTheMainWindow()
        {
            // Kept so the finally block can put back the previous Shell.
            IShell previous = ClientStation.Shell;
            try
            {
                using (var shell = new Shell(new Settings()))
                {
                    shell.Show();
                    var items = new List<ModuleItem>();
                    // Two module items get ids 1 and 2 from items.Count + 1, and both name
                    // HostedTestModule from this test assembly as their type and location.
                    foreach (string name in new[] { "Test.Docked", "Test.Bound" })
                        items.Add(new ModuleItem(ClientModuleType.Module, items.Count + 1, 0, name, name, typeof(HostedTestModule).FullName, typeof(HostedTestModule).Assembly.Location,
                            "", ObjectAttributes.None, default(CompatibleParameters), default(InstrumentTypes), 0, ModuleSize.Empty, ModuleSize.Empty, default(PanelCreationModes)));
                    // The module list is set through the handler's private SetModuleList, so
                    // LaunchModule can find both names.
                    object handler = TradeModuleHost.Field(shell, "_moduleHandler");
                    handler.GetType().GetMethod("SetModuleList", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(handler, new object[] { items });
                    var ws = new WorkSpace();
                    shell.CurrentWorkspace = ws;
                    // The box is placed inside the docked module, so a key goes down from the
                    // module rather than from the main window.
                    var box = new TextBox();
                    ((Control)shell.LaunchModule("Test.Docked")).Controls.Add(box);
                    // Mono takes a key message's modifiers from the keyboard, so the bound key here has none.
                    var actions = new SerializableKeyActionDictionary();
                    // F12 with no modifiers is bound to launch Test.Bound, and it is the only
                    // binding in the dictionary.
                    actions.Add(KeyHandler.MapKeys(Keys.F12), new LaunchModuleAction("Test.Bound", new ModuleParameters()));
                    // The flag is set as the Shell has it while its key bindings change, before
                    // the new actions are installed.
                    typeof(Shell).GetField("_updatingKeybindings", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(shell, true);
                    ((KeyHandler)TradeModuleHost.Field(shell, "_keyHandler")).Actions = actions;
                    var reached = new List<Keys>();
                    box.KeyDown += (sender, e) => reached.Add(e.KeyData);

                    // WndProc is invoked on the box with a raw WM_KEYDOWN, so each key follows the
                    // box's normal message path, preview included.
                    MethodInfo wndProc = typeof(Control).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance);
                    foreach (Keys key in new[] { Keys.F12, Keys.A })
                        wndProc.Invoke(box, new object[] { Message.Create(box.Handle, Interop.WM_KEYDOWN, (IntPtr)key, IntPtr.Zero) });

                    // items[1] is Test.Bound; a socket for it in the selected view means F12
                    // launched it.
                    Assert.NotNull(ws.SelectedView.SearchModuleSocket(items[1]));
                    // F12 was consumed by the binding, so only the unbound A reached the box's
                    // KeyDown.
                    Assert.Equal(Keys.A, Assert.Single(reached));
                    ws.Clear();
                }
            }
            finally
            {
                ClientStation.Shell = previous;
            }
        }

        /// <summary>Help about and the data disclaimer open the partner part's forms; the disclaimer shows the partner's legal notice.</summary>
        [Fact]
        public void TheShellOpensThePartnersAboutBoxAndDataDisclaimerWithTheLegalNotice()
        {
            // Kept so the finally block can put back the previous Shell.
            IShell previous = ClientStation.Shell;
            try
            {
                using (var shell = new Shell(new Settings()))
                {
                    var shown = new List<Form>();
                    string legal = null;
                    // The timer fires on the UI thread every 50 ms, records each About or
                    // disclaimer form it finds open and closes it, so each invoked Show method can
                    // return and the loop below can move on.
                    var timer = new Timer { Interval = 50 };
                    timer.Tick += (sender, e) =>
                    {
                        // ToList copies the matches before Close changes Application.OpenForms
                        // during the loop.
                        foreach (Form form in Application.OpenForms.OfType<Form>().Where(f => f is AboutBox || f is DataDisclaimer).ToList())
                        {
                            shown.Add(form);
                            if (form is DataDisclaimer)
                                legal = form.Controls.OfType<TextBox>().Single().Text;
                            form.Close();
                        }
                    };
                    timer.Start();
                    foreach (string method in new[] { "ShowAboutBox", "ShowDataDisclaimerBox" })
                        typeof(Shell).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(shell, null);
                    // Both dialogs have been shown and closed by this point, so the timer is no
                    // longer needed.
                    timer.Dispose();

                    // shown follows the order of the invocations: the About box first, then the
                    // disclaimer.
                    Assert.IsType<Dalneza.FrontEnd.ClientStation.Partner.AboutBox>(shown[0]);
                    Assert.IsType<Dalneza.FrontEnd.ClientStation.Partner.DataDisclaimer>(shown[1]);
                    Assert.Equal(ClientStation.Resources.GetString("Legal_Notice"), legal);
                }
            }
            finally
            {
                ClientStation.Shell = previous;
            }
        }

        /// <summary>Middle-clicking the header of a view tab that is not selected closes that view, not the selected one.</summary>
        [Fact]
        public void MiddleClickingAViewTabThatIsNotSelectedClosesThatView()
        {
            // Kept so the finally block can put back the previous Shell.
            IShell previous = ClientStation.Shell;
            try
            {
                using (var shell = new Shell(new Settings()))
                {
                    shell.Show();
                    var ws = new WorkSpace();
                    shell.CurrentWorkspace = ws;
                    // The workspace starts with one view; AddView adds a second, which becomes the
                    // selected one, as the next assert checks.
                    ws.AddView();
                    var second = ws.ViewList[1];
                    Assert.Same(second, ws.SelectedView);

                    // The first header starts at the strip's left edge; the close the click defers is run here.
                    typeof(Shell).GetMethod("tabViews_MouseClick", BindingFlags.NonPublic | BindingFlags.Instance)
                        .Invoke(shell, new object[] { shell.TabViews, new MouseEventArgs(MouseButtons.Middle, 1, 5, 5, 0) });
                    // The click only marks the view for closing; invoking OnViewDelete runs that
                    // close at once. The point (5, 5) lies in the first header, the one that is
                    // not selected.
                    typeof(Shell).GetMethod("OnViewDelete", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(shell, null);

                    // Only the second view remains, which shows the clicked view was closed, not
                    // the selected one.
                    Assert.Equal(new[] { second }, ws.ViewList.ToArray());
                    ws.Clear();
                }
            }
            finally
            {
                ClientStation.Shell = previous;
            }
        }

        /// <summary>
        /// The first argument is the workspace; a following switch takes name/value pairs and must
        /// not overwrite it.
        /// </summary>
        [Fact]
        public void AWorkspaceArgumentStaysWhenThePartnerOrReportSwitchFollowsWithItsValues()
        {
            // "-P" with "partnerId" "7" gives PreferredPartnerId 7, while the workspace stays
            // "Trading.cs2".
            var partner = new CommandLineArguments(new[] { "Trading.cs2", "-P", "partnerId", "7" });
            Assert.Equal("Trading.cs2", partner.Workspace);
            Assert.Equal(7, partner.PreferredPartnerId);
            // "/R" reads its pairs into ProblemReport, including its own "workspace" value, which
            // stays apart from the top-level one.
            var report = new CommandLineArguments(new[] { "Trading.cs2", "/R", "clientId", "5", "userId", "9", "workspace", "Other.cs2" });
            Assert.Equal("Trading.cs2", report.Workspace);
            Assert.Equal("Other.cs2", report.ProblemReport.Workspace);
        }

        /// <summary>A root with another attribute (here a namespace declaration) but no trading keyboard flag keeps the flag and reads the bindings.</summary>
        [Fact]
        public void KeyBindingsWhoseRootHasOtherAttributesButNoTradingKeyboardFlagLoad()
        {
            // The flag starts true, and the XML root has no attribute for it; reading must leave
            // it true.
            var bindings = new SerializableKeyActionDictionary { TradingKeyboardEnabled = true };
            string xml = "<KeyBindings xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"><KeyBinding key=\"112\" type=\"0\" action=\"5\" /></KeyBindings>";
            using (var reader = System.Xml.XmlReader.Create(new System.IO.StringReader(xml)))
                Assert.True(((ISerializableKeyActionDictionary)bindings).ReadXml(reader));
            Assert.True(bindings.TradingKeyboardEnabled);
            // The binding is looked up by its key value from the XML and must come back as a
            // system action carrying menu item 5.
            Assert.Equal((SystemMenuItem)5, ((SystemKeyAction)bindings[112]).MenuItem);
        }

        [Fact]
        public void InitializingModuleLinkingTellsTheShellOfTheDefaultGroupsItAdds()
        {
            var notified = new List<NotifyEventArgs>();
            var shell = new TradeModuleHost.Answering(typeof(IShell), call =>
            {
                if (call.MethodName == "Notify")
                    notified.Add((NotifyEventArgs)call.Args[1]);
                return null;
            });
            var handler = new ModuleLinkingHandler((IShell)shell.GetTransparentProxy(), ClientStationEvent.ModuleLoad);
            handler.Initialize();
            // Initialize must add five default groups and report the change with a
            // ModuleLinkingChanged notification.
            Assert.Equal(5, handler.Groups.Count());
            Assert.Contains(notified, n => n.EventType == ClientStationEvent.ModuleLinkingChanged);
        }

        /// <summary>A forwarded trading disclaimer reaches the modules as a disclaimer event with its rule: they got a ViewAdded event, which the Shell keeps to itself.</summary>
        [Fact]
        public void AForwardedTradingDisclaimerReachesTheModulesAsADisclaimerEvent()
        {
            // Kept so the finally block can put back the previous Shell.
            IShell previous = ClientStation.Shell;
            try
            {
                using (var shell = new Shell(new Settings()))
                {
                    // The rule's values serve only to be matched by reference after forwarding.
                    var rule = new PreTradeDisclaimerRule(7, "risk", 1, 0, InstrumentTypes.None, default(Dalneza.Mits2.Communication.Enums.InstrumentSubTypeMask), "en", "http://127.0.0.1/disclaimer", false, 0, 0, false, null);
                    var received = new List<NotifyEventArgs>();
                    shell.Notification += (sender, e) => received.Add(e);
                    // Called with a null sender, as the forwarded event is not tied to any module.
                    shell.HandleNotify(null, new NotifyEventArgs(ClientStationEvent.TradingDisclaimerForwarded, rule));

                    // Exactly one event goes out, of the forwarded type and carrying the same rule
                    // object.
                    NotifyEventArgs forwarded = Assert.Single(received);
                    Assert.Equal(ClientStationEvent.TradingDisclaimerForwarded, forwarded.EventType);
                    Assert.Same(rule, forwarded.Data);
                }
            }
            finally
            {
                ClientStation.Shell = previous;
            }
        }

        /// <summary>
        /// Minimal row type; its Name property backs the grid's only data column.
        /// </summary>
        public class Row
        {
            public string Name { get; set; }
        }

        [Fact]
        public void GridPaddingColumnFillsTheLeftoverWidthAndKeepsItAcrossPaints()
        {
            using (var form = new Form { Width = 500, Height = 300 })
            {
                // The view model has no rows, so only the column widths decide the layout.
                var grid = new GridView { Dock = DockStyle.Fill, ViewModel = new ObjectViewModel<Row>() };
                grid.Columns.Add(GridViewConfigHelper.CreateColumn("Name", "Name"));
                form.Controls.Add(grid);
                form.Show();
                var dataGrid = grid.Controls.OfType<DataGridView>().Single();
                // The padding column is looked up by name without having been added, so the grid
                // supplies it itself.
                GridViewColumn padding = grid.GetColumnByName(GridViewPaddingColumn.SColumnName);

                // Width is read after one paint and compared after a second, so a paint that
                // resizes the padding column fails the test.
                dataGrid.Refresh();
                int width = padding.Width;
                dataGrid.Refresh();

                Assert.Equal(width, padding.Width);
                // The visible columns together must stay narrower than the grid's display
                // rectangle.
                Assert.True(dataGrid.Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).Sum(c => c.Width) < dataGrid.DisplayRectangle.Width);
            }
        }
    }
}
