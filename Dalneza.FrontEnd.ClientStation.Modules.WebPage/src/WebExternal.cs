/*
 * Wraps another IWebExternal and exposes it to COM, forwarding each call unchanged to the wrapped
 * module while one is attached. Every member first checks the stored reference. Once that
 * reference is null, whether null was passed in or Dispose cleared it, void calls do nothing and
 * value calls return a fixed fallback: an empty string, false, -1 for sizes, or Int32.MinValue for
 * tradable instrument types. Dispose is the only member that changes this wrapper's own state.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
	/// <summary>
	/// Common class for COM visible module integration mechanisms
	/// </summary>
	[ComVisible(true), ClassInterface(ClassInterfaceType.None)]
    [SuppressMessage("Microsoft.Interoperability", "CA1409:ComVisibleTypesShouldBeCreatable")]
	public class WebExternal : IWebExternal, IDisposable
	{
		/// <summary>
		/// The only state here; every member reads it and only Dispose clears it, so calls made
		/// after Dispose get their fallback results instead of reaching the module.
		/// </summary>
		private IWebExternal _webModule;

        /// <summary>
        /// A null webModule is accepted and makes the wrapper behave exactly as if it were already
        /// disposed.
        /// </summary>
        public WebExternal(IWebExternal webModule)
		{
			_webModule = webModule;
		}

		#region IDisposable Members

		/// <summary>
		/// Only drops the reference; the wrapped module is not disposed here, and a second call has
		/// no further effect.
		/// </summary>
		public void Dispose()
		{
            _webModule = null;
		}

		#endregion

        #region IWebExternal Members

        public string GetPersistData(string name)
        {
            // Callers get an empty string, never null, when no module is attached.
            string result = "";

            if (_webModule != null)
            {
                result = _webModule.GetPersistData(name);
            }

            return result;
        }

        public bool IsModulePresent(string moduleName)
        {
            // Without a module the answer is false, the same as the module reporting that the
            // named module is absent.
            bool result = false;

            if (_webModule != null)
            {
                result = _webModule.IsModulePresent(moduleName);
            }

            return result;
        }

        public void SetPersistData(string name, string data)
        {
            if (_webModule != null)
            {
                _webModule.SetPersistData(name, data);
            }
        }

        public void ClearPersistData()
        {
            if (_webModule != null)
            {
                _webModule.ClearPersistData();
            }
        }

        public void SetWebModuleSettings(string data)
        {
            if (_webModule != null)
            {
                _webModule.SetWebModuleSettings(data);
            }
        }

        public string GetWebModuleSettings()
        {
            string result = "";

            if (_webModule != null)
            {
                result = _webModule.GetWebModuleSettings();
            }

            return result;
        }

        /// <summary>
        /// Without a module no prompt is shown and the caller receives an empty string.
        /// </summary>
        public string ShowPrompt(string title, string message)
        {
            string result = "";

            if (_webModule != null)
            {
                result = _webModule.ShowPrompt(title, message);
            }

            return result;
        }

        public bool ShowConfirm(string message)
        {
            // Without a module the confirmation returns false.
            bool result = false;

            if (_webModule != null)
            {
                result = _webModule.ShowConfirm(message);
            }

            return result;
        }

        public void AcknowledgeSuspendResume()
        {
            if (_webModule != null)
            {
                _webModule.AcknowledgeSuspendResume();
            }
        }

        public void RefreshHandled()
        {
            if (_webModule != null)
            {
                _webModule.RefreshHandled();
            }
        }

        public bool IsClientStation2()
        {
            bool result = false;

            if (_webModule != null)
            {
                result = _webModule.IsClientStation2();
            }

            return result;
        }

        /// <summary>
        /// All three arguments go through unchanged; this wrapper does not check the name or decide
        /// anything about reuse itself.
        /// </summary>
        public void LaunchModule(string moduleName, string parameter, bool reuseExisting)
        {
            if (_webModule != null)
            {
                _webModule.LaunchModule(moduleName, parameter, reuseExisting);
            }
        }

        public bool ShowAutoStartSkipOption()
        {
            bool result = false;

            if (_webModule != null)
            {
                result = _webModule.ShowAutoStartSkipOption();
            }

            return result;
        }

        public bool GetAutoStartSkipValue()
        {
            bool result = false;

            if (_webModule != null)
            {
                result = _webModule.GetAutoStartSkipValue();
            }

            return result;
        }

        public void SetAutoStartSkipValue(bool skipOnStartup)
        {
            if (_webModule != null)
            {
                _webModule.SetAutoStartSkipValue(skipOnStartup);
            }
        }

        public void CloseModule()
        {
            if (_webModule != null)
            {
                _webModule.CloseModule();
            }
        }

        #endregion

        #region IIntegrationFacade members

        /// <summary>
        /// Both strings are forwarded as given; eventType is not checked against any list of names
        /// here.
        /// </summary>
        public void Notify(string eventType, string parameter)
        {
            if (_webModule != null)
            {
                _webModule.Notify(eventType, parameter);
            }
        }

        #endregion

        #region Integration Methods

        /// <summary>
        /// The separators, position and menuFilterSetup are passed on as raw values; this wrapper
        /// neither parses nor checks them.
        /// </summary>
        public void ShowInstrumentContextMenu(string instrumentList, string listSeparator, string valuesSeparator,
            int x, int y, string menuFilterSetup)
        {
            if (_webModule != null)
            {
                _webModule.ShowInstrumentContextMenu(instrumentList, listSeparator, valuesSeparator, x, y,
                    menuFilterSetup);
            }
        }

        public int GetTradableInstrumentTypes(string instrumentId, string instrumentOrContractType)
        {
            // Int32.MinValue is the fallback when no module is attached; otherwise the module's
            // value is returned as is.
            int result = Int32.MinValue;

            if (_webModule != null)
            {
                result = _webModule.GetTradableInstrumentTypes(instrumentId, instrumentOrContractType);
            }

            return result;
        }

        #endregion

        #region IDialogBox interface implementation

        public int GetHeight()
        {
            // -1 is the fallback for both GetHeight and GetWidth when no module is attached.
            int result = -1;

            if (_webModule != null)
            {
                result = _webModule.GetHeight();
            }

            return result;
        }

        public int GetWidth()
        {
            int result = -1;

            if (_webModule != null)
            {
                result = _webModule.GetWidth();
            }

            return result;
        }

        public bool SetSize(int width, int height, bool centerToParent)
        {
            // False when no module is attached, so callers cannot tell this apart from the module
            // rejecting the requested size.
            bool result = false;

            if (_webModule != null)
            {
                result = _webModule.SetSize(width, height, centerToParent);
            }

            return result;
        }

        /// <summary>
        /// DialogAccepted, DialogRejected and DialogDismissed are forwarded one to one and are
        /// dropped without effect after Dispose.
        /// </summary>
        public void DialogAccepted()
        {
            if (_webModule != null)
            {
                _webModule.DialogAccepted();
            }
        }

        public void DialogRejected()
        {
            if (_webModule != null)
            {
                _webModule.DialogRejected();
            }
        }

        public void DialogDismissed()
        {
            if (_webModule != null)
            {
                _webModule.DialogDismissed();
            }
        }

        #endregion
    }
}
