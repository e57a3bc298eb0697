/*
 * A shell state-handler step that runs once login and product-area data have arrived. It checks
 * the registry for .NET Framework 4.6.2 or later and, if it is missing, shows the DotNetBugger
 * dialog. The date of the first showing is stored in shell settings and drives a countdown of
 * GracePeriod days; once that has passed, the dialog is marked serious. The dialog's result may
 * set ForceQuit or RestartAutomatically on the shared ShellState. The Running and Done flags make
 * the step run at most once.
 */
using System;

using Dalneza.FrontEnd.ClientStation.Dialogs;
using Dalneza.FrontEnd.ClientStation.Properties;

using Microsoft.Win32;

namespace Dalneza.FrontEnd.ClientStation.ShellExtensions
{
    internal class DotNetBuggerStateLogic : IStateHandlerExtension, IDotNetBuggerStateLogic
    {
        /// <summary>
        /// The grace period, in days, between first showing the dialog and making it serious.
        /// </summary>
        private const int GracePeriod = 60;
        
        /// <summary>
        /// IStateHandlerExtension.IsValidState
        /// </summary>
        public bool IsValidState(StateHandlerExtensionState extensionState)
        {
            if (extensionState == null)
            {
                throw new ArgumentNullException(nameof(extensionState));
            }

            // True only when login has completed, product-area data has arrived, and the step has
            // neither started nor finished.
            return ShouldEnforceDotNetFrameworkInstallation(extensionState)
                   && (extensionState.ShellState.WebServerLoginCompleted
                       && extensionState.ShellState.ClientProductAreaDataUpdatedReceived
                       && !extensionState.ShellState.DotNetBuggerRunning
                       && !extensionState.ShellState.DotNetBuggerDone);
        }

        /// <summary>
        /// IStateHandlerExtension.HandleState
        /// </summary>
        public void HandleState(StateHandlerExtensionState extensionState)
        {
            if (extensionState == null)
            {
                throw new ArgumentNullException(nameof(extensionState));
            }

            // The check is repeated here so that a direct call made when the step is not valid
            // does nothing.
            if (!IsValidState(extensionState))
            {
                return;
            }

            if (IsDotNet462Installed())
            {
                // When the framework is already present, the step is marked done without showing a
                // dialog.
                extensionState.ShellState.DotNetBuggerDone = true;
                return;
            }

            // Setting Running makes IsValidState false while the modal dialog is open. The finally
            // block sets Done even if the dialog throws, so the step is not retried.
            extensionState.ShellState.DotNetBuggerRunning = true;
            try
            {
                DateTime dnbp = extensionState.ShellSettings.DnbPresentation;
                // The time of day is dropped. DateTime.MinValue means the dialog has never been
                // shown, so today is recorded as the first showing.
                dnbp = dnbp.Date;
                if (dnbp.CompareTo(DateTime.MinValue) == 0)
                {
                    extensionState.ShellSettings.DnbPresentation = DateTime.Today;
                }

                ShowDialog(extensionState);
            }
            finally
            {
                extensionState.ShellState.DotNetBuggerRunning = false;
                extensionState.ShellState.DotNetBuggerDone = true;
            }
        }

        /// <summary>
        /// Virtual, so a subclass can replace the dialog while keeping HandleState's flag handling.
        /// </summary>
        internal virtual void ShowDialog(StateHandlerExtensionState extensionState)
        {
            using (var dotNetBugger = new DotNetBugger(this, extensionState.ShellSettings, new DownloadHelper()))
            {
                // For example, first shown 10 days ago gives daysShown 10 and DaysLeft 50. At 60
                // days, DaysLeft is 0 and Serious becomes true; later, DaysLeft goes negative.
                int daysShown = DateTime.Today.Subtract(extensionState.ShellSettings.DnbPresentation).Days;
                dotNetBugger.DaysLeft = GracePeriod - daysShown;
                dotNetBugger.Serious = MustUpdateDotNetNow(daysShown);
                dotNetBugger.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
                System.Windows.Forms.DialogResult result = dotNetBugger.ShowDialog();
                // Abort forces the shell to quit. Retry, or OK with a successful install, requests
                // an automatic restart. Any other result leaves both flags unchanged.
                if (result == System.Windows.Forms.DialogResult.Abort)
                {
                    extensionState.ShellState.ForceQuit = true;
                }
                else
                {
                    if (result == System.Windows.Forms.DialogResult.Retry)
                    {
                        extensionState.ShellState.RestartAutomatically = true;
                    }
                    else
                    {
                        if (result == System.Windows.Forms.DialogResult.OK && dotNetBugger.Result == DotNetBugger.DotNetBuggerDialogResult.DotNetSuccessfullyInstalled)
                        {
                            extensionState.ShellState.RestartAutomatically = true;
                        }
                    }
                }
            }
        }

        public bool IsDotNet462Installed()
        {
            const string dotNetSubKey = @"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full";
            // The local machine's registry (Mono has no remote registry, not even for "this machine").
            using (RegistryKey reg = Registry.LocalMachine.OpenSubKey(dotNetSubKey))
            {
                if (reg != null)
                {
                    // Release   Version
                    // 394806    .NET Framework 4.6.2 on Windows 10 Anniversary Update
                    // 394802    .NET Framework 4.6.2 on Windows 10 and Windows Server 2016 Technical Preview 4
                    // 394254    .NET Framework 4.6.1 on Windows 10 November Update systems
                    // 394271    .NET Framework 4.6.1 on all other Windows operating systems
                    // 393297    .NET Framework 4.6 installed with Windows 10
                    // 393295    .NET Framework 4.6 installed on all other Windows operating systems
                    int value = RegistryHelper.GetIntegerSetting(reg, "Release", 0);
                    // 0 is passed as the fallback, which fails this check.
                    return (value >= 394802);
                }
            }
            // A missing key counts as not installed.
            return false;
        }

        private static bool MustUpdateDotNetNow(int daysShown)
        {
            return daysShown >= GracePeriod;
        }

        private static bool ShouldEnforceDotNetFrameworkInstallation(StateHandlerExtensionState extensionState)
        {
            // True only when neither the Running flag nor the Done flag is set.
            return !(extensionState.ShellState.DotNetBuggerRunning | extensionState.ShellState.DotNetBuggerDone);
        }
    }
}
