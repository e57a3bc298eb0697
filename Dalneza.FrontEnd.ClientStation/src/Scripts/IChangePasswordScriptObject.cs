namespace Dalneza.FrontEnd.ClientStation.Scripts
{
    /// <summary>
    /// This interface represents scp Change Password flow dynamically.
    /// </summary>
    public interface IChangePasswordScriptObject: IWebBrowserScriptObject, ICredentialsStoreScriptObject
    {
        bool IsCapsLockOn { get; }
        /// <summary>
        /// Takes the handler as object, so a script callback can be passed in.
        /// </summary>
        bool AttachCapsLockChangedJSCallback(object handler);
    }
}
