using System;
using System.Windows.Forms;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Provides functionality needed when applications pops up an user-interaction
    /// log in-dialog on some kind of error.
    /// </summary>
    public interface ILoginForm : IDisposable
    {
        /// <summary>
        /// User typed username.
        /// </summary>
        string UserLoginId { get; set; }
        /// <summary>
        /// User typed password.
        /// </summary>
        string Password { get; set; }
        /// <summary>
        /// Token returned when successfully authenticated through a federated service.
        /// </summary>
        string AuthenticationToken { get; }
        /// <summary>
        /// True if the dialog is re-activated after the service returned with a support for Federation.
        /// </summary>
        bool IsFederated { get; }
        /// <summary>
        /// True if the username/password should be stored.
        /// </summary>
        bool StorePassword { get; set; }
        /// <summary>
        /// True if the dialog allow to store the username/password.
        /// </summary>
        bool AllowStorePassword { get; set; }
        /// <summary>
        /// Selected target environment (prod, sim, demo) in the dialog.
        /// </summary>
        string TargetEnvironment { get; set; }
        /// <summary>
        /// Settings object passed in the constructor of the dialog.
        /// </summary>
        Settings Settings { get; set; }
        /// <summary>
        /// Result of the user interaction in the dialog, ie. the buttons clicked.
        /// </summary>
        LoginDialogResult LoginDialogResult { get; }
        /// <summary>
        /// Shows the dialog modal to its parent.
        /// </summary>
        /// <returns>The result of the <see cref="LoginDialogResult"/>.</returns>
        DialogResult ShowDialog();
    }
}
