/*
 * Loads a test module through ModuleSocket from its type name and assembly path, then records the
 * lifecycle calls that the socket and the shell cause. HostedTestModule appends each lifecycle
 * override to Calls and persists its Note under the key "Note". ShellProxy answers every
 * IShellMethods call with a default and collects event subscriptions, so a test can raise
 * LanguageChanged itself. The first test checks the call order from creation through dispose. The
 * second checks that a language change puts in a new module instance that receives the old one's
 * state.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using Dalneza.FrontEnd.ClientStation;
using Dalneza.FrontEnd.ClientStation.Module;
using Dalneza.Mits2.Communication;
using Xunit;

namespace Dalneza.Tests
{
    /// <summary>A module window as the socket creates it by type name.</summary>
    public class HostedTestModule : ModulePlugIn
    {
        /// <summary>
        /// Every lifecycle override appends its name here in call order, and the tests compare the
        /// whole list.
        /// </summary>
        public readonly List<string> Calls = new List<string>();
        public string Note = "";

        protected override void ModuleInitialize() { Calls.Add("Initialize"); }
        protected override void ModuleOnNotify(object sender, NotifyEventArgs e) { Calls.Add("Notify " + e.EventType); }
        protected override void ModuleSuspend() { Calls.Add("Suspend"); }
        protected override void ModuleResume() { Calls.Add("Resume"); }
        protected override void ModuleOnClosing() { Calls.Add("Closing"); }
        public override void ModulePersistState(IPersistedDataSetter data, bool workspaceClosing) { data.SetValue("Note", Note); }
        /// <summary>
        /// Falls back to "none" when no Note was persisted.
        /// </summary>
        public override void ModuleInitializeState(IPersistedDataGetter data) { Note = data.GetValue("Note", "none"); }
    }

    /// <summary>ModuleSocket (ModuleHost) loading a module and driving it through the shell's calls.</summary>
    [Collection("WinForms")]
    public class ModuleHostTests
    {
        /// <summary>Answers every interface call with a default; interface-typed results are proxies too, events are kept.</summary>
        private class ShellProxy : RealProxy
        {
            /// <summary>
            /// Handlers added through add_ accessors, combined per event name, which is the
            /// accessor name without "add_", so one invoke reaches every subscriber.
            /// </summary>
            public readonly Dictionary<string, Delegate> Events = new Dictionary<string, Delegate>();
            public ShellProxy(Type type) : base(type) { }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                var method = (System.Reflection.MethodInfo)call.MethodBase;
                object result = null;
                if (method.Name.StartsWith("add_"))
                {
                    // d is null on the first subscription, and Delegate.Combine(null, x) returns
                    // x.
                    Events.TryGetValue(method.Name.Substring(4), out var d);
                    Events[method.Name.Substring(4)] = Delegate.Combine(d, (Delegate)call.Args[0]);
                }
                else if (method.ReturnType.IsInterface)
                {
                    // Interface results get a fresh proxy with its own event table; void and
                    // reference-type results stay null.
                    result = new ShellProxy(method.ReturnType).GetTransparentProxy();
                }
                else if (method.ReturnType.IsValueType && method.ReturnType != typeof(void))
                {
                    result = Activator.CreateInstance(method.ReturnType);
                }
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
        }

        /// <summary>
        /// The socket loads the module from the full type name and assembly location given here;
        /// the other fields are defaults or empty.
        /// </summary>
        private static ModuleItem TestModuleItem()
        {
            return new ModuleItem(ClientModuleType.Module, 7, 0, "Test.Module", "Test module", typeof(HostedTestModule).FullName,
                typeof(HostedTestModule).Assembly.Location, "", ObjectAttributes.None, default(CompatibleParameters), default(InstrumentTypes), 0,
                ModuleSize.Empty, ModuleSize.Empty, default(PanelCreationModes));
        }

        [Fact]
        public void SocketLoadsInitializesAndClosesTheModule()
        {
            var shell = (IShellMethods)new ShellProxy(typeof(IShellMethods)).GetTransparentProxy();
            // No assembly instance is passed (null), so the socket has to load the module from the
            // descriptor's type name and path.
            var socket = new ModuleSocket(TestModuleItem(), null, shell);
            var module = Assert.IsType<HostedTestModule>(socket.PlugIn);
            Assert.Same(shell, module.Shell);
            Assert.Same(socket, module.Host);
            Assert.Same(module, socket.PlugInDisplayControl);

            // This Notify comes before initialization and is absent from the expected calls.
            module.Notify(this, new NotifyEventArgs(ClientStationEvent.Refresh, null));
            // Initialize(true) records Initialize followed by Suspend, which is why the later
            // Notify lands between Suspend and Resume.
            module.Initialize(true);
            module.Notify(this, new NotifyEventArgs(ClientStationEvent.Refresh, null));
            module.Resume();
            // Disposing the socket closes the module (Closing), disposes it and clears PlugIn.
            socket.Dispose();

            Assert.Equal(new[] { "Initialize", "Suspend", "Notify Refresh", "Resume", "Closing" }, module.Calls);
            Assert.True(module.IsDisposed);
            Assert.Null(socket.PlugIn);
        }

        [Fact]
        public void LanguageChangeReloadsTheModuleWithItsState()
        {
            var proxy = new ShellProxy(typeof(IShellMethods));
            var shell = (IShellMethods)proxy.GetTransparentProxy();
            var socket = new ModuleSocket(TestModuleItem(), null, shell);
            var first = (HostedTestModule)socket.PlugIn;
            first.Initialize();
            // Set after Initialize, so only the persist-and-restore path can carry it into the
            // reloaded module.
            first.Note = "kept";

            // Raises the handlers the socket subscribed to the shell's LanguageChanged, as the
            // shell would. This throws KeyNotFoundException if nothing has subscribed.
            proxy.Events["LanguageChanged"].DynamicInvoke(shell, new LanguageChangedEventArgs("ENG"));

            var second = Assert.IsType<HostedTestModule>(socket.PlugIn);
            Assert.NotSame(first, second);
            Assert.Contains("Closing", first.Calls);
            // "kept" reaching the second instance shows that the socket persisted the first
            // module's state and restored it into the new one.
            Assert.Equal("kept", second.Note);
            Assert.True(second.IsInitialized);
            Assert.Same(second, socket.PlugInDisplayControl);
        }
    }
}
