/*
 * Gives COM callers a narrow IWebExternal surface for a shell and one form. Module presence checks
 * and launches go to the shell, CloseModule closes the form, and IsClientStation2 always answers
 * true. Notify only logs an empty event type. Every other member throws NotSupportedException.
 * Dispose nulls both references, so any later call that needs the shell or form hits a null
 * reference.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Implementation of IWebExternal interface that supports only essential methods, 
    /// those essential for ClientStation2 - 1. Shell con, 2. OutrightModule con.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [SuppressMessage("Microsoft.Interoperability", "CA1409:ComVisibleTypesShouldBeCreatable")]
    public class WebExternalStrict : IWebExternal, IDisposable
    {
        /// <summary>
        /// Receives IsModulePresent and LaunchModule calls; null after Dispose.
        /// </summary>
        private IShell _shell;
        /// <summary>
        /// The form that CloseModule closes; null after Dispose.
        /// </summary>
        private Form _form;

        public WebExternalStrict(IShell shell, Form form)
        {
            _shell = shell;
            _form = form;
        }

        public void Dispose()
        {
            // Only drops the references; neither the shell nor the form is disposed or closed
            // here.
            _shell = null;
            _form = null;
        }
        #region IWebExternal Members

        public string GetPersistData(string name)
        {
            // Unsupported members throw rather than return defaults, so callers get an error
            // instead of a silent no-op.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Determines whether a module is present in the shell modules list.
        /// </summary>
        /// <param name="moduleName">The module.</param>
        public bool IsModulePresent(string moduleName)
        {
            // Always passes true as the shell's second argument; callers cannot choose it.
            return _shell.IsModulePresent(moduleName, true);
        }

        public void SetPersistData(string name, string data)
        {
            throw new NotSupportedException();
        }

        public void SetWebModuleSettings(string data)
        {
            throw new NotSupportedException();
        }

        public string GetWebModuleSettings()
        {
            throw new NotSupportedException();
        }

        public string ShowPrompt(string title, string message)
        {
            throw new NotSupportedException();
        }

        public bool ShowConfirm(string message)
        {
            throw new NotSupportedException();
        }

        public void ClearPersistData()
        {
            throw new NotSupportedException();
        }

        public void AcknowledgeSuspendResume()
        {
            throw new NotSupportedException();
        }

        public void RefreshHandled()
        {
            throw new NotSupportedException();
        }

        public bool IsClientStation2()
        {
            // Constant answer, so a caller can tell this restricted implementation from others
            // without probing the members that throw.
            return true;
        }

        /// <summary>
        /// Launches the module.
        /// </summary>
        /// <param name="moduleName">Name of the module.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="reuseExisting">if set to <c>true</c> [reuse existing].</param>
        public void LaunchModule(string moduleName, string parameter, bool reuseExisting)
        {
            // Stays null for a null or empty parameter, so the shell gets no parameter object at
            // all rather than an empty one.
            ModuleParameters moduleParameters = null;
            if (!String.IsNullOrEmpty(parameter))
            {
                moduleParameters = new ModuleParameters();
                // Fills moduleParameters from the parameter string parsed as a URL or query; the
                // third argument is always null.
                ModuleParameterHelper.PopulateFromUrlOrQuery(parameter, moduleParameters, null);
            }

            // reuseExisting true maps to LaunchState.Reuse and false to LaunchState.New; the
            // shell's own Statistics object is passed back to it.
            _shell.LaunchModule(moduleName, moduleParameters, reuseExisting ? LaunchState.Reuse : LaunchState.New, _shell.Statistics, null);
        }

        public bool ShowAutoStartSkipOption()
        {
            throw new NotSupportedException();
        }

        public bool GetAutoStartSkipValue()
        {
            throw new NotSupportedException();
        }

        public void SetAutoStartSkipValue(bool skipOnStartup)
        {
            throw new NotSupportedException();
        }

        public void CloseModule()
        {
            // Abort must be set before Close so the form reports that result once it has closed.
            _form.DialogResult = DialogResult.Abort; // To keep Tile Parent Form open
            _form.Close();
        }

        /// <summary>
        /// Notify the client station of an event
        /// </summary>
        /// <param name="parameter">json structured string</param>
        public void Notify(string eventType, string parameter)
        {
            // The only check made: a null or empty eventType is logged, while any other event type
            // and every parameter value is accepted and ignored.
            if (String.IsNullOrEmpty(eventType))
            {
                ClientStation.Log.ErrorFormat("WebExternalStrict.Notify() - Parameter eventType cannot be null or empty.");
            }
        }

        public void ShowInstrumentContextMenu(string insrumentList, string listSeparator, string valuesSeparator, int x, int y, string menuFilterSetup)
        {
            throw new NotSupportedException();
        }

        public int GetTradableInstrumentTypes(string instrumentId, string instrumentOrContractType)
        {
            throw new NotSupportedException();
        }

        public int GetHeight()
        {
            throw new NotSupportedException();
        }

        public int GetWidth()
        {
            throw new NotSupportedException();
        }

        public bool SetSize(int width, int height, bool centerToParent)
        {
            throw new NotSupportedException();
        }

        public void DialogAccepted()
        {
            throw new NotSupportedException();
        }

        public void DialogRejected()
        {
            throw new NotSupportedException();
        }

        public void DialogDismissed()
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
