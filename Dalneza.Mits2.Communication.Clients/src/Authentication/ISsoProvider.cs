/*
 * Defines a single sign-on contract whose requests return void. Callers learn outcomes from the
 * token and logout completed events, and SessionExpired signals an expired session.
 */
using System;

namespace Dalneza.Mits2.Communication.Clients.Authentication
{
    public interface ISsoProvider {
        event EventHandler<GetAuthenticationTokenCompletedEventArgs> AuthenticationTokenCompleted;
        event EventHandler<SsoLogoutCompletedEventArgs> LogoutCompleted;
        event EventHandler SessionExpired;

        void RequestAuthenticationToken();

        void RequestLogout();
    }
}
