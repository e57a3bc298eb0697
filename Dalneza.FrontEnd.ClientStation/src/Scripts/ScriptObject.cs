/*
 * Wrappers exposed to script in a web browser page pass every call and property on to an inner
 * script object of the matching interface. WebBrowserScriptObject forwards the window operations.
 * LoginScriptObject and ChangePasswordScriptObject derive from it and hold the same inner object
 * typed to their own interface. They forward caps-lock state, stored-password options, credentials
 * and persisting the password. Constructors reject a null inner object, and string setters turn
 * null into an empty string before passing it on.
 */
namespace Dalneza.FrontEnd.ClientStation.Scripts
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.InteropServices;

    /// <summary>
    /// With no class interface generated, COM callers reach these objects only through the
    /// interfaces they implement.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    [SuppressMessage("Microsoft.Interoperability", "CA1409:ComVisibleTypesShouldBeCreatable")]
    public class ChangePasswordScriptObject : WebBrowserScriptObject, IChangePasswordScriptObject
    {
        /// <summary>
        /// Same instance the base class stores as ScriptObject, kept here typed to the derived
        /// interface so its extra members can be called.
        /// </summary>
        private readonly IChangePasswordScriptObject _scriptObject;

        /// <summary>
        /// The base constructor runs first and already throws for null, so this check is reached
        /// only with a non-null argument.
        /// </summary>
        public ChangePasswordScriptObject(IChangePasswordScriptObject scriptObject)
            : base(scriptObject)
        {
            if (scriptObject == null)
            {
                throw new ArgumentNullException("scriptObject");
            }

            this._scriptObject = scriptObject;
        }

        public bool IsCapsLockOn
        {
            get { return this._scriptObject.IsCapsLockOn; }
        }

        /// <summary>
        /// Whatever the inner object returns is passed back unchanged; no handler is kept here.
        /// </summary>
        public bool AttachCapsLockChangedJSCallback(object handler)
        {
            return this._scriptObject.AttachCapsLockChangedJSCallback(handler);
        }

        public bool StorePassword
        {
            get
            {
                return this._scriptObject.StorePassword;
            }
            set
            {
                this._scriptObject.StorePassword = value;
            }
        }

        public bool AllowStorePassword
        {
            get
            {
                return this._scriptObject.AllowStorePassword;
            }
        }

        public string UserName
        {
            get
            {
                // A null user name from the inner object reaches script as an empty string.
                return this._scriptObject.UserName ?? string.Empty;
            }
            set
            {
                // Null and empty both become an empty string, so the inner object never receives
                // null.
                this._scriptObject.UserName = string.IsNullOrEmpty(value) ? string.Empty : value;
            }
        }

        public string Password
        {
            get
            {
                // Unlike UserName, the password is returned as the inner object gives it,
                // including null.
                return this._scriptObject.Password;
            }
            set
            {
                this._scriptObject.Password =
                    string.IsNullOrEmpty(value) ? string.Empty : value;
            }
        }

        public bool PersistPassword()
        {
            return this._scriptObject.PersistPassword();
        }
    }

    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    [SuppressMessage("Microsoft.Interoperability", "CA1409:ComVisibleTypesShouldBeCreatable")]
    public class LoginScriptObject : WebBrowserScriptObject, ILoginScriptObject
    {
        /// <summary>
        /// Same instance as the base ScriptObject, typed to the login interface.
        /// </summary>
        private readonly ILoginScriptObject _scriptObject;

        public LoginScriptObject(ILoginScriptObject scriptObject)
            : base(scriptObject)
        {
            if (scriptObject == null)
            {
                throw new ArgumentNullException("scriptObject");
            }

            this._scriptObject = scriptObject;
        }

        public bool IsCapsLockOn
        {
            get { return this._scriptObject.IsCapsLockOn; }
        }

        public bool AttachCapsLockChangedJSCallback(object handler)
        {
            return this._scriptObject.AttachCapsLockChangedJSCallback(handler);
        }

        public bool SwitchEnvironment()
        {
            return this._scriptObject.SwitchEnvironment();
        }

        public bool ShowSettingsDialog()
        {
            return this._scriptObject.ShowSettingsDialog();
        }

        public string Environment
        {
            get { return this._scriptObject.Environment; }
        }

        public bool HideChangeConnectionSettingsPanel()
        {
            return this._scriptObject.HideChangeConnectionSettingsPanel();
        }

        public bool StorePassword
        {
            get
            {
                return this._scriptObject.StorePassword;
            }
            set
            {
                this._scriptObject.StorePassword = value;
            }
        }

        public bool AllowStorePassword
        {
            get
            {
                return this._scriptObject.AllowStorePassword;
            }
        }

        public string UserName
        {
            get
            {
                // Returned as is, so here a null user name can reach script, unlike in
                // ChangePasswordScriptObject.
                return this._scriptObject.UserName;
            }
            set
            {
                this._scriptObject.UserName = string.IsNullOrEmpty(value) ? string.Empty : value;
            }
        }

        public string Password
        {
            get
            {
                return this._scriptObject.Password;
            }
            set
            {
                this._scriptObject.Password =
                    string.IsNullOrEmpty(value) ? string.Empty : value;
            }
        }

        public bool PersistPassword()
        {
            return this._scriptObject.PersistPassword();
        }
    }

    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    [SuppressMessage("Microsoft.Interoperability", "CA1409:ComVisibleTypesShouldBeCreatable")]
    public class WebBrowserScriptObject : IWebBrowserScriptObject
    {
        /// <summary>
        /// Set only by the constructor after its null check, so it is never null afterwards.
        /// </summary>
        protected IWebBrowserScriptObject ScriptObject { get; private set; }

        public WebBrowserScriptObject(IWebBrowserScriptObject scriptObject)
        {
            if (scriptObject == null)
            {
                throw new ArgumentNullException("scriptObject");
            }

            this.ScriptObject = scriptObject;
        }

        public void Hide()
        {
            this.ScriptObject.Hide();
        }

        public void Show()
        {
            this.ScriptObject.Show();
        }

        public void SetSize(int width, int height, bool centerToParent = false)
        {
            this.ScriptObject.SetSize(width, height, centerToParent);
        }

        public void Close()
        {
            this.ScriptObject.Close();
        }
    }
}
