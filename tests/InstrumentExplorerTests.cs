/*
 * Drives the instrument explorer module through its private controls and handlers by reflection,
 * over an instrument cache built from the data.xml file in the test output folder. Proxy turns any
 * interface into a transparent proxy whose calls a lambda answers, so the shell, connections,
 * option cache and tradability check need no real classes. Cache writes the instrument files into
 * a fresh temp folder and builds a cache from them. Open then wires the shell, the
 * InstrumentHandler and the explorer together, loads favorites, restores persisted state and
 * initializes the explorer, in that order. Each test reads the explorer's list or trees through
 * Field, or invokes its private handlers directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation;
using Dalneza.FrontEnd.ClientStation.Modules;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Clients.Instruments;
using Dalneza.Mits2.Communication.Clients.Internal;
using Dalneza.Mits2.Communication.InstrumentBitmask;
using Dalneza.Mits2.Server;
using Xunit;

namespace Dalneza.Tests
{
    /// <summary>The instrument explorer (InstrumentExplorer) over the framework's InstrumentHandler and the stand-in's instrument files.</summary>
    [Collection("WinForms")]
    public class InstrumentExplorerTests
    {
        /// <summary>Answers an interface's calls through a function; unanswered interface results are proxies too, values their default.</summary>
        private class Proxy : RealProxy
        {
            /// <summary>
            /// Called for every intercepted call; Invoke then fits its answer to the method's
            /// return type.
            /// </summary>
            private readonly Func<IMethodCallMessage, object> _answer;
            public Proxy(Type type, Func<IMethodCallMessage, object> answer) : base(type) { _answer = answer; }

            /// <summary>
            /// The cast to T works because the RealProxy was built for typeof(T), so every call on
            /// the returned object lands in Invoke.
            /// </summary>
            public static T Of<T>(Func<IMethodCallMessage, object> answer) { return (T)new Proxy(typeof(T), answer).GetTransparentProxy(); }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                // The return type decides how a null answer is filled in. Void always returns
                // null, an interface gets a fresh proxy that answers null to everything, and a
                // value type gets its default, e.g. false for a bool getter, so the caller never
                // unboxes null.
                Type type = ((MethodInfo)call.MethodBase).ReturnType;
                // The answer runs even for void methods, so side effects such as the store write
                // for SetData in Open still happen.
                object result = _answer(call);
                if (type == typeof(void))
                    result = null;
                else if (result == null && type.IsInterface)
                    result = new Proxy(type, c => null).GetTransparentProxy();
                else if (result == null && type.IsValueType)
                    result = Activator.CreateInstance(type);
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
        }

        /// <summary>
        /// Answers both ModuleName and FileNameOrUrl with the same file name, so each written file
        /// is listed as a module named after itself; any other column reads as null.
        /// </summary>
        private sealed class Row : IDataRow
        {
            private readonly string _file;
            public Row(string file) { _file = file; }
            public object GetValue(string columnName) { return columnName == "ModuleName" || columnName == "FileNameOrUrl" ? _file : null; }
        }

        /// <summary>The client's cache of the instruments it builds from the stand-in's instrument files.</summary>
        private static IInstrumentCache Cache(InstrumentTypes legal)
        {
            // A random folder per call keeps tests and runs from sharing instrument files.
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            // Writes the instrument files described in data.xml into dir; the builder below reads
            // them back from there.
            ServerData.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.xml")).WriteInstrumentCache(dir);
            var modules = new ModuleInfoList();
            // Every file written becomes one module entry, and the builder finds the files only
            // through this list.
            foreach (string file in Directory.GetFiles(dir))
                modules.Add(new ModuleInfo(new Row(Path.GetFileName(file))));
            // The same types serve as both partner and client legal types. Every instrument counts
            // as tradable, because the tradability proxy answers true to every call.
            InstrumentCacheData data = InstrumentBuilder.BuildInstrumentData(new InstrumentBuilder.InstrumentCacheInputData
            {
                Log = Logger.Log, DataPath = dir, ModuleList = modules, PartnerLegalInstruments = legal, ClientLegalInstruments = legal,
                TradeableInstruments = Proxy.Of<ITradableInstruments>(c => true),
            }, new DynamicTickSizeSchemeManager());
            // The connection proxy returns legal for any method whose name ends in
            // LegalInstruments; every other call goes through Invoke's defaults.
            return new InstrumentCache(Proxy.Of<IConnectionInternal>(c => c.MethodName.EndsWith("LegalInstruments") ? legal : null), Proxy.Of<IOptionCache>(c => null), data);
        }

        /// <summary>Opens the explorer on a shell whose instruments come from the cache and whose data store is <paramref name="store"/>.</summary>
        private static InstrumentExplorer Open(Dictionary<string, object> store, string search, InstrumentTypes visible = InstrumentTypes.None)
        {
            // Declared before the shell so that the shell's lambda captures the variable:
            // get_Instruments returns null until the handler is assigned below, and the handler
            // afterwards.
            InstrumentHandler handler = null;
            // SetData writes into store and GetData reads from it, so whatever the handler saves
            // can be asserted on afterwards. The assignment expression is SetData's answer, which
            // Invoke drops if SetData returns void.
            var shell = Proxy.Of<IShellMethods>(c =>
                c.MethodName == "get_Instruments" ? handler
                : c.MethodName == "get_ReadyToGetSetData" ? true
                : c.MethodName == "get_ClientTradePreferences" ? new ClientTradePreferences(default(TradeRegion), InstrumentTypes.AllInstruments)
                : c.MethodName == "SetData" ? store[(string)c.Args[0]] = c.Args[1]
                : c.MethodName == "GetData" ? (store.TryGetValue((string)c.Args[0], out object value) ? value : null)
                : null);
            // Visible None means the cache is built with AllInstruments as the legal types, while
            // the connection still reports None as the client-visible types. For example,
            // Open(store, "usd") builds every instrument in data.xml.
            handler = new InstrumentHandler(shell, Proxy.Of<IInstrumentDefaultsHandler>(c => null), Cache(visible == InstrumentTypes.None ? InstrumentTypes.AllInstruments : visible),
                Proxy.Of<IConnection>(c => c.MethodName == "get_ClientVisibleInstruments" ? visible : null));
            // Runs before the explorer is created and initialized; this order has to stay.
            handler.LoadFavorites();
            var explorer = new InstrumentExplorer { Shell = shell };
            // The state getter returns search for the Search key. Otherwise it returns the
            // caller's default, which is the second argument, or null when only a key is passed.
            explorer.ModuleInitializeState(Proxy.Of<IPersistedDataGetter>(c => (string)c.Args[0] == "Search" ? search : c.ArgCount > 1 ? c.Args[1] : null));
            // Initialize comes after the state is restored, so the search text is already set when
            // the explorer starts.
            explorer.Initialize();
            return explorer;
        }

        /// <summary>
        /// Reads a private instance field by name. A misspelt name makes GetField return null, and
        /// the GetValue call then throws NullReferenceException.
        /// </summary>
        private static T Field<T>(InstrumentExplorer explorer, string name)
        {
            return (T)typeof(InstrumentExplorer).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(explorer);
        }

        [Fact]
        public void SearchBySymbolListsTheInstrumentsOfTheCache()
        {
            var list = Field<ListView>(Open(new Dictionary<string, object>(), "usd"), "lviSearch");

            // Each row's text starts with the symbol, so splitting at the first space and sorting
            // makes the check independent of row order. The list is virtual, so VirtualListSize
            // gives the row count.
            Assert.Equal(new[] { "EURUSD", "USDJPY" }, Enumerable.Range(0, list.VirtualListSize).Select(i => list.Items[i].Text.Split(' ')[0]).OrderBy(s => s));
        }

        [Fact]
        public void ANewFavouritesFolderIsAddedToTheTreeAndSaved()
        {
            var store = new Dictionary<string, object>();
            InstrumentExplorer explorer = Open(store, "");
            // Calls the private menu handler with a null sender, as a menu click would.
            typeof(InstrumentExplorer).GetMethod("mnuNewFavorite_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(explorer, new object[] { null, EventArgs.Empty });

            // New folders are added as children of the favorites tree's first root node.
            TreeNode top = Field<TreeView>(explorer, "treeViewFavorites").Nodes[0];
            Assert.Contains(ClientStation.Strings.InstrumentTreeNewFolder, top.Nodes.Cast<TreeNode>().Select(n => n.Text));
            // Saving goes through the shell's SetData, so its result appears in store.
            explorer.Shell.Instruments.SaveFavorites();
            // With a single folder, the count key holds 1 and the folder is stored under
            // FavoriteFolder1, with text that starts with the new-folder name.
            Assert.Equal(1, store["FavoriteFolderCount"]);
            Assert.StartsWith(ClientStation.Strings.InstrumentTreeNewFolder, (string)store["FavoriteFolder1"]);
        }

        [Fact]
        public void InstrumentsDroppedOnANewFavouritesFolderGoIntoIt()
        {
            // Uses the Partner element's Instruments attribute from data.xml as the client-visible
            // types, so the tree holds the partner's instrument categories.
            var partner = System.Xml.Linq.XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.xml")).Root.Element("Partner");
            InstrumentExplorer explorer = Open(new Dictionary<string, object>(), "", ServerData.ParseTypes((string)partner.Attribute("Instruments")));
            // The private method fills args[1] with the instruments below every node of the
            // instrument tree; reflection hands the list back through the same array.
            var args = new object[] { Field<TreeView>(explorer, "treeViewInstrument").Nodes, new List<Dalneza.Mits2.Communication.Clients.InstrumentData>() };
            typeof(InstrumentExplorer).GetMethod("GetInstrumentsBelowTreeNodes", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(explorer, args);
            var data = new DataObject();
            // Packs the collected instruments into the data object, the same way a drag from the
            // tree would.
            DragAssist.Create((List<Dalneza.Mits2.Communication.Clients.InstrumentData>)args[1]).PrepareDataObject(data);
            typeof(InstrumentExplorer).GetMethod("mnuNewFavorite_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(explorer, new object[] { null, EventArgs.Empty });
            var tree = Field<TreeView>(explorer, "treeViewFavorites");
            TreeNode folder = tree.Nodes[0].Nodes.Cast<TreeNode>().Single(n => n.Text == ClientStation.Strings.InstrumentTreeNewFolder);
            // Aims two pixels inside the folder's bounds. The point is converted to screen
            // coordinates because DragEventArgs carries screen positions.
            System.Drawing.Point at = tree.PointToScreen(new System.Drawing.Point(folder.Bounds.X + 2, folder.Bounds.Y + 2));
            typeof(InstrumentExplorer).GetMethod("treeViewFavorites_DragDrop", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(explorer, new object[] { null, new DragEventArgs(data, 0, at.X, at.Y, DragDropEffects.Copy, DragDropEffects.Copy) });

            // The folder node is looked up again after the drop, so the check reads the tree as it
            // stands after the drop.
            folder = tree.Nodes[0].Nodes.Cast<TreeNode>().Single(n => n.Text == ClientStation.Strings.InstrumentTreeNewFolder);
            // A node's symbol is its text up to the first space.
            var symbols = folder.Nodes.Cast<TreeNode>().Select(n => n.Text.Split(' ')[0]).ToList();
            Assert.Contains("EURUSD", symbols);   // a forex entry: it holds all the forex types
            Assert.Contains("AAPL:xnas", symbols);   // a stock: no forex type
        }

        [Fact]
        public void TheForexFilterButtonTakesTheForexCrossesOffTheSearch()
        {
            InstrumentExplorer explorer = Open(new Dictionary<string, object>(), "usd");
            var list = Field<ListView>(explorer, "lviSearch");
            // The search "usd" gives two rows before the filter is toggled.
            Assert.Equal(2, list.VirtualListSize);

            ClientStation.Shell = explorer.Shell;   // the module tells the Shell its state changed
            try
            {
                // PerformClick runs the button's click handler as a user click would. The finally
                // block clears the static Shell, so later tests in the collection do not see this
                // test's shell.
                Field<ToolStripButton>(explorer, "tsbShowForex").PerformClick();
            }
            finally
            {
                ClientStation.Shell = null;
            }
            // Both "usd" matches are forex crosses, so hiding forex leaves the list empty.
            Assert.Equal(0, list.VirtualListSize);
        }

        [Fact]
        public void TheInstrumentTreeHasNoUnnamedGroupOfForexSpotsCountedAsSwaps()
        {
            var partner = System.Xml.Linq.XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.xml")).Root.Element("Partner");
            InstrumentExplorer explorer = Open(new Dictionary<string, object>(), "", ServerData.ParseTypes((string)partner.Attribute("Instruments")));

            // Trim catches a node whose text is only spaces as well as one that is empty.
            Assert.DoesNotContain("", Field<TreeView>(explorer, "treeViewInstrument").Nodes.Cast<TreeNode>().Select(n => n.Text.Trim()));
        }

        [Fact]
        public void TheInstrumentTreeShowsTheForexCategoryToAClientSeeingTheStandInPartnersTypes()
        {
            var partner = System.Xml.Linq.XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.xml")).Root.Element("Partner");
            InstrumentExplorer explorer = Open(new Dictionary<string, object>(), "", ServerData.ParseTypes((string)partner.Attribute("Instruments")));

            // The category node shows the localized MarketForex text, so the test compares against
            // that resource string rather than a literal.
            Assert.Contains(ClientStation.Strings.MarketForex,
                Field<TreeView>(explorer, "treeViewInstrument").Nodes.Cast<TreeNode>().Select(n => n.Text));
        }
    }
}
