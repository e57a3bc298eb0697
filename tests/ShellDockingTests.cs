using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation;
using View = Dalneza.FrontEnd.ClientStation.View;
using Syncfusion.Runtime.Serialization;
using Syncfusion.Windows.Forms.Tools;
using Xunit;

namespace Dalneza.Tests
{
    /// <summary>
    /// The Shell (TorlaRo) docks a module onto its parent module's floating panel as a tab (FX orders onto the FX ticket).
    /// The crash (Mono recursing while showing a panel that grows from height 0) kills the test run, so the rule
    /// the docking stand-in keeps against it is tested: a module asking its size while the window is being laid
    /// out, or from a tab that is not shown, does not resize the floating window.
    /// </summary>
    [Collection("WinForms")]
    public class ShellDockingTests
    {
        [Fact]
        public void TabIntoFloatingPanelKeepsTheWindowSize()
        {
            using (var main = new Form())
            {
                var manager = new DockingManager(null) { HostControl = main };
                main.Show();
                var ticket = new Form { TopLevel = false, Name = "Trade.Forex.Unified.1" };
                var orders = new Form { TopLevel = false, Name = "Trade.Forex.Orders" };
                manager.SetEnableDocking(ticket, true);
                manager.FloatControl(ticket, new Rectangle(300, 150, 290, 440), true);
                ticket.Visible = true;
                var window = ticket.Parent.FindForm();
                var size = window.Size;

                // the ticket asks its preferred size when the docking change resizes it, as ModuleSetPreferredSize does
                EventHandler once = null;
                once = (s, e) => { ticket.Resize -= once; manager.SetControlSize(ticket, new Size(276, 800)); };
                ticket.Resize += once;
                manager.DockControl(orders, ticket, DockingStyle.Tabbed, 100);
                Application.DoEvents();
                Assert.Equal(size, window.Size);

                manager.SetControlSize(ticket, new Size(276, 800));
                Assert.Equal(size, window.Size);
                Assert.True(manager.IsFloating(orders));
            }
        }

        /// <summary>
        /// View add hides the first view of a new workspace (made current without a view change): its docking
        /// state is saved as it hides, so the workspace file keeps its modules' places (they came back at the left).
        /// </summary>
        [Fact]
        public void ViewAddKeepsTheHiddenFirstViewsLayoutForTheWorkspaceFile()
        {
            IShell previous = ClientStation.Shell;
            try
            {
                using (var shell = new Shell(new Settings()))
                {
                    shell.Show();
                    var ws = new WorkSpace();
                    ws.AddView();   // as the Shell makes a new workspace current
                    ws.ResumeCurrentView();
                    View first = ws.SelectedView;
                    var prices = new Panel { Name = "Price.All.List.1" };
                    first.GetDockingManager().SetEnableDocking(prices, true);
                    first.GetDockingManager().DockControl(prices, first, DockingStyle.Bottom, 200);

                    ws.AddView();
                    var info = new SerializationInfo(typeof(View), new FormatterConverter());
                    first.GetObjectData(info, new StreamingContext());
                    var layout = (MemoryStream)info.GetValue("DockingManager", typeof(MemoryStream));
                    layout.Position = 0;
                    var saved = (DockStateInfo[])new AppStateSerializer(SerializeMode.BinaryFmtStream, layout).DeserializeObject("DockingManager.DockState");

                    Assert.False(first.Visible);
                    Assert.NotNull(saved);
                    Assert.Equal(DockingStyle.Bottom, saved.Single(i => i.Name == prices.Name).Style);
                    ws.Clear();
                }
            }
            finally
            {
                ClientStation.Shell = previous;
            }
        }
    }
}
