/*
 * Checks that calls page scripts make through window.external go through a WebPage module to its
 * shell. A RealProxy stands in for IShellMethods, so calls on its transparent proxy arrive in
 * Invoke as messages. The fake answers IsModulePresent for one module name and records each
 * LaunchModule as a name plus a launch state. The test builds the module, gives it the proxy as
 * its shell, and then wraps it in WebExternal.
 */
using System.Collections.Generic;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using Dalneza.FrontEnd.ClientStation;
using Dalneza.FrontEnd.ClientStation.Modules;
using Dalneza.Mits2.Communication;
using Xunit;

namespace Dalneza.Tests
{
    /// <summary>The web page module (WebPage): what page scripts reach through window.external.</summary>
    [Collection("WinForms")]
    public class WebModuleTests
    {
        /// <summary>A shell that knows one module and records the launches asked of it.</summary>
        private class ShellRecorder : RealProxy
        {
            /// <summary>
            /// Launches in call order, each as the module name, a space and the integer launch
            /// state.
            /// </summary>
            public readonly List<string> Launched = new List<string>();

            public ShellRecorder() : base(typeof(IShellMethods)) { }

            public override IMessage Invoke(IMessage msg)
            {
                // Every call made through the transparent proxy arrives here; any method other
                // than the two handled gets null back.
                var call = (IMethodCallMessage)msg;
                object result = null;
                if (call.MethodName == "IsModulePresent")
                    result = (string)call.Args[0] == "Account.TradeBlotter.List";
                else if (call.MethodName == "LaunchModule")
                    Launched.Add(call.Args[0] + " " + (int)call.Args[2]);   // LaunchState has aliases: compare values
                // Hands back the result with no out arguments, keeping the caller's call context.
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
        }

        [Fact]
        public void PageScriptsAskForModulesAndLaunchThemThroughWindowExternal()
        {
            var shell = new ShellRecorder();
            // Not disposed: its Dispose notifies the static ClientStation.Shell, which only the running program sets.
            var module = new WebPage();
            module.ModuleItem = new ModuleItem(ClientModuleType.Url, 11321, 0, "http://127.0.0.1/web/start.htm", "Web page", "", "http://127.0.0.1/web/start.htm", "",
                ObjectAttributes.None, default(CompatibleParameters), default(InstrumentTypes), 0, ModuleSize.Empty, ModuleSize.Empty, default(PanelCreationModes));
            module.Shell = (IShellMethods)shell.GetTransparentProxy();
            var external = new WebExternal(module);

            Assert.True(external.IsModulePresent("Account.TradeBlotter.List"));
            Assert.False(external.IsModulePresent("Other.Modules.Chat"));
            external.LaunchModule("Account.TradeBlotter.List", "", true);
            external.LaunchModule("Other.Modules.Chat", "", false);
            // The bool argument picks the state: true asks to reuse an open instance, and false
            // asks for a new one.
            Assert.Equal(new[] { "Account.TradeBlotter.List " + (int)LaunchState.ReuseExisting, "Other.Modules.Chat " + (int)LaunchState.NewInstance }, shell.Launched);

            external.Dispose();
            // After Dispose the external answers false, even for the module the shell still
            // reports present.
            Assert.False(external.IsModulePresent("Account.TradeBlotter.List"));
        }
    }
}
