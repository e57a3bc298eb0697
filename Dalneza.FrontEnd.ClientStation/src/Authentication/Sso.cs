/*
 * Obtains SAML authentication tokens and performs logout against an SSO service by posting
 * form-encoded SAML requests through a WebBrowserEx created per request, then reading the page
 * that comes back. A public request method builds the body, creates a one-shot SsoInternalRequest
 * subclass and starts navigation. The browser's completion or error event comes back into that
 * request, which calls one of the owner's On* methods; those dispose the request before raising
 * AuthenticationTokenCompleted, SessionExpired or LogoutCompleted. Every service URL is rebuilt
 * from the settings on each access through GetBaseUrl, so an environment mode other than Live,
 * Simulation or Custom yields empty URLs.
 */
namespace Dalneza.FrontEnd.ClientStation.Authentication
{
	using System;
	using System.Globalization;
	using System.Text;
	using System.Windows.Forms;


	using Controls;
	using Dalneza.Mits2.Communication.Clients.Authentication;

	/// <summary>
	/// Represents an SSO
	/// </summary>
	public class Sso : ISsoProvider
	{
        /// <summary>
        /// One-shot wrapper around a browser navigation. RequestAsync creates the browser and hooks
        /// its events, subclasses react through the two virtual hooks, and Dispose unhooks and
        /// releases the browser.
        /// </summary>
        private class SsoInternalRequest : IDisposable
        {

            protected Sso Owner { get; }

            /// <summary>
            /// Null until RequestAsync runs and null again after Dispose; a non-null value marks a
            /// navigation in progress.
            /// </summary>
            protected WebBrowserEx WebBrowser { get; private set; }

            protected SsoInternalRequest(Sso owner)
            {
                // Owner is required because every subclass reports its result back through it.
                if (owner == null)
                {
                    throw new ArgumentNullException("owner");
                }

                Owner = owner;
            }

            /// <summary>
            /// IDisposable
            /// </summary>
            public void Dispose()
            {
                // Dispose can run more than once: after the first call WebBrowser is null and
                // later calls do nothing.
                if (WebBrowser != null)
                {
                    // Handlers are detached before disposing, so no late event reaches a request
                    // that has already reported its result.
                    WebBrowser.DocumentCompleted -= WebBrowser_DocumentCompleted;
                    WebBrowser.NavigateError -= WebBrowser_NavigateError;
                    WebBrowser.Dispose();
                    WebBrowser = null;
                }
            }

            internal void RequestAsync(string requestedUri, byte[] postData)
            {
                if (WebBrowser != null)
                {
                    // Each public Sso call creates a new request object, so this only fires if the
                    // same object is asked to navigate twice.
                    throw new InvalidOperationException("Asynchronous operation already in process.");
                }

                // Shortcuts and the context menu are turned off on a browser that is only used to
                // carry the request.
                WebBrowser = new WebBrowserEx
                {
                    WebBrowserShortcutsEnabled = false,
                    IsWebBrowserContextMenuEnabled = false
                };

                WebBrowser.DocumentCompleted += WebBrowser_DocumentCompleted;
                WebBrowser.NavigateError += WebBrowser_NavigateError;
                // Passing post data makes the navigation an HTTP POST; HttpContentType supplies
                // the form-urlencoded header, and the empty string targets no named frame.
                WebBrowser.Navigate(requestedUri, string.Empty, postData, HttpContentType);
            }

            /// <summary>
            /// Private relays keep the subscribed delegates fixed, so Dispose can remove exactly
            /// the handlers added in RequestAsync.
            /// </summary>
            private void WebBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
            {
                OnDocumentCompleted(sender, e);
            }

            private void WebBrowser_NavigateError(object sender, WebBrowserNavigateErrorEventArgs e)
            {
                OnNavigateError(sender, e);
            }

            protected virtual void OnDocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
            {
            }

            protected virtual void OnNavigateError(object sender, WebBrowserNavigateErrorEventArgs e)
            {
            }
        }

        /// <summary>
        /// Reads the token from the page that the authentication POST lands on.
        /// </summary>
        private class AuthenticationTokenRequest : SsoInternalRequest
        {
            internal AuthenticationTokenRequest(Sso owner) : base(owner)
            {
            }

            protected override void OnDocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
            {
                base.OnDocumentCompleted(sender, e);

                // GetResponse parses the loaded document; a page without a usable token yields a
                // null AuthenticationToken.
                var response = GetResponse(WebBrowser.Document);
                var token = response.AuthenticationToken;

                // An empty token, whether it is missing or failed the base64 or XML checks, is
                // treated as an expired session rather than an error, and
                // AuthenticationTokenCompleted is not raised in that case.
                if (string.IsNullOrEmpty(token))
                {
                    Owner.OnSessionExpired(this, EventArgs.Empty);
                    return;
                }

                // Success path: the decoded XML token with no error message. The owner disposes
                // this request before raising the event.
                Owner.OnAuthenticationTokenComplete(this, new GetAuthenticationTokenCompletedEventArgs(token, null));
            }

            protected override void OnNavigateError(object sender, WebBrowserNavigateErrorEventArgs e)
            {
                // Failure path: reports a null token with a message. The owner disposes the
                // request.
                Owner.OnAuthenticationTokenComplete(this,
                    new GetAuthenticationTokenCompletedEventArgs(null, "Unable to navigate to the authentication service."));
            }
        }

        /// <summary>
        /// Any loaded page counts as a successful logout; the page content is not inspected.
        /// </summary>
        private class LogoutRequest : SsoInternalRequest
        {
            internal LogoutRequest(Sso owner) : base(owner)
            {
            }

            protected override void OnNavigateError(object sender, WebBrowserNavigateErrorEventArgs e)
            {
                // Cancel is set on the error args before the failure is reported.
                e.Cancel = true;
                Owner.OnLogoutComplete(this, new SsoLogoutCompletedEventArgs(false, "Unable to navigate to the logout service."));
                // The owner has already disposed this request in OnLogoutComplete, so this second
                // call finds WebBrowser null and does nothing.
                Dispose();
            }

            protected override void OnDocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
            {
                Owner.OnLogoutComplete(this, new SsoLogoutCompletedEventArgs(true, null));
                Dispose();
            }
        }

        private readonly ISettings _settings;
        /// <summary>
        /// Wraps the culture name in dollar signs for RelayState; for example, "en-US" becomes
        /// "$en-US$".
        /// </summary>
        const string LanguageFormat = "${0}$";
        /// <summary>
        /// The placeholders receive values that are already escaped; the format strings themselves
        /// add no escaping.
        /// </summary>
        const string RequestLoginPostDataFormat = "field_userid={0}&field_password={1}&AuthnRequest={2}&RelayState={3}";
        const string RequestAuthenticatePostDataFormat = "SAMLRequest={0}&RelayState={1}";
        const string RequestLogoutPostDataFormat = "SAMLRequest={0}";

        /// <summary>
        /// Extra header passed to Navigate; the trailing CRLF ends the header line.
        /// </summary>
        const string HttpContentType = "Content-Type: application/x-www-form-urlencoded\r\n";


		/// <summary>
		/// Occurs when [authentication token completed].
		/// </summary>
		public event EventHandler<GetAuthenticationTokenCompletedEventArgs> AuthenticationTokenCompleted;

		/// <summary>
		/// Occurs when [logout completed].
		/// </summary>
		public event EventHandler<SsoLogoutCompletedEventArgs> LogoutCompleted;
        public event EventHandler SessionExpired;


	    /// <summary>
	    /// Recomputed on every access, so changes to the settings take effect without rebuilding
	    /// this object.
	    /// </summary>
	    private string BaseUrl { get { return GetBaseUrl(_settings); } }
        /// <summary>
        /// Gets the authentication service URL.
        /// </summary>
        public string AuthenticationServiceUrl
        {
            get 
            {
                // An empty base URL gives an empty service URL rather than a relative path.
                if (string.IsNullOrEmpty(BaseUrl))
                {
                    return string.Empty;
                }

                // Appends "authnrequest" and then the current UI culture name (for example
                // "de-DE") as path segments through HttpHelper.AddToUrlPath.
                return HttpHelper.AddToUrlPath(HttpHelper.AddToUrlPath(BaseUrl, "authnrequest"),
                                                                               CultureInfo.CurrentUICulture.Name);
            }
        }

        private string LogoutServiceUrl
        {
			get 
            {
                if (string.IsNullOrEmpty(BaseUrl))
                {
                    return string.Empty;
                }

                // Same layout as the authentication URL, with "logout" as the first segment.
                return HttpHelper.AddToUrlPath(HttpHelper.AddToUrlPath(BaseUrl, "logout"),
                                                                               CultureInfo.CurrentUICulture.Name);
            }
        }

		/// <summary>
		/// Gets the Authentication service URL for changing the password.
		/// </summary>
		/// <value>The change password service URL.</value>
		public string ChangePasswordServiceUrl
		{
			get 
			{
                if (string.IsNullOrEmpty(BaseUrl))
                {
                    return string.Empty;
                }

                return HttpHelper.AddToUrlPath(HttpHelper.AddToUrlPath(BaseUrl, "changepassword"),
                                                                               CultureInfo.CurrentUICulture.Name);
			}
		}

        private string AssertionConsumerServiceUrl
        {
            get 
            {
                if (string.IsNullOrEmpty(BaseUrl))
                {
                    return string.Empty;
                }

                // Unlike the other service URLs, this one ends in the partner platform id
                // formatted with the invariant culture, not in the UI culture name.
                return HttpHelper.AddToUrlPath(HttpHelper.AddToUrlPath(BaseUrl, "cs"),
                                                                               _settings.PartnerPlatformId.ToString(CultureInfo.InvariantCulture));
            }
        }

	    public Sso(ISettings settings)
	    {
	        // Every URL and body builder reads _settings, so it must be present from construction
	        // on.
	        if (settings == null) throw new ArgumentNullException("settings");
	        _settings = settings;
	    }

        /// <summary>
        /// Requests an user authentication.
        /// </summary>
        public void RequestAuthenticationToken()
	    {
            // Each call gets a fresh request object, so several token requests can be in flight at
            // once, each with its own browser.
            var request = new AuthenticationTokenRequest(this);
			request.RequestAsync(AuthenticationServiceUrl, CreateAuthenticationPostData());
	    }

		/// <summary>
		/// Requests a logut on all portals.
		/// </summary>
		public void RequestLogout()
		{
			var request = new LogoutRequest(this);
			request.RequestAsync(LogoutServiceUrl, CreateLogoutPostData());
		}

		/// <summary>
		/// Creates an authentication post data.
		/// </summary>
		/// <returns>An authentication post data.</returns>
		public byte[] CreateAuthenticationPostData()
		{
			// Feeds this instance's settings into the static overload and encodes the result as
			// UTF-8 bytes for the POST body.
			return Encoding.UTF8.GetBytes(CreateAuthenticationPostData(BaseUrl, 
                AuthenticationServiceUrl, _settings.PartnerPlatformId.ToString(CultureInfo.CurrentUICulture), CultureInfo.CurrentUICulture));
		}

		/// <summary>
		/// Creates an authentication post data.
		/// </summary>
		/// <param name="baseUrl">The base URL.</param>
		/// <param name="authenticationServiceUrl">The authentication service URL.</param>
		/// <param name="partnerPlatformId">The partner platform id.</param>
		/// <param name="culture">The culture.</param>
		/// <returns>String containing an authentication post data.</returns>
		public static string CreateAuthenticationPostData(string baseUrl, string authenticationServiceUrl, string partnerPlatformId, CultureInfo culture)
		{
            // The assertion consumer URL is base + "cs" + partner id and the issuer is base + "0",
            // the same layout as the private AssertionConsumerServiceUrl.
            var samlRequest = new SamlAuthenticationRequest
            {
                Destination = authenticationServiceUrl,
                AssertionConsumerServiceUrl = HttpHelper.AddToUrlPath(HttpHelper.AddToUrlPath(baseUrl, "cs"), partnerPlatformId),
                Issuer = { Name = HttpHelper.AddToUrlPath(baseUrl, "0") }
            };

            string xmlString = samlRequest.ToStringXml();
			// The XML is base64-encoded and then percent-escaped, so '+', '/' and '=' survive form
			// decoding.
			string samlRequestString = ToEscapedBase64String(xmlString);
            string cultureString = string.Format(LanguageFormat, culture.Name);
            // RelayState here is the plain "$culture$" string, whereas the login body
            // base64-escapes it.
            string postData = string.Format(RequestAuthenticatePostDataFormat, samlRequestString, cultureString);

			return postData;
		}

        /// <summary>
        /// Create an Http POST body for a login HTTP request
        /// </summary>
        /// <param name="baseUrl"></param>
        /// <param name="authenticationServiceUrl"></param>
        /// <param name="partnerPlatformId"></param>
        /// <param name="culture"></param>
        /// <param name="userLogin"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public static string CreateLoginPostData(string baseUrl, string authenticationServiceUrl, string partnerPlatformId, CultureInfo culture, string userLogin, string password)
		{
			// Both credentials are required. Each is percent-escaped below, so an '&' or '='
			// inside them cannot break the form fields.
			if (userLogin == null)
            {
                throw new ArgumentNullException("userLogin");
            }

            if (password == null)
            {
                throw new ArgumentNullException("password");
            }

		    var samlRequest = new SamlAuthenticationRequest
		    {
		        Destination = authenticationServiceUrl,
		        AssertionConsumerServiceUrl = HttpHelper.AddToUrlPath(HttpHelper.AddToUrlPath(baseUrl, "cs"), partnerPlatformId),
		        Issuer = {Name = HttpHelper.AddToUrlPath(baseUrl, "0")}
		    };

		    string xmlString = samlRequest.ToStringXml();
            string samlRequestString = ToEscapedBase64String(xmlString);
            // This uses the culture passed in, as the authentication body does.
            string cultureString = string.Format(LanguageFormat, culture.Name);
            // Fields in order: escaped user id, escaped password, SAML request, and the culture
            // marker as escaped base64.
            string postData = string.Format(RequestLoginPostDataFormat, Uri.EscapeDataString(userLogin), Uri.EscapeDataString(password), samlRequestString, ToEscapedBase64String(cultureString));

			return postData;
		}


		private byte[] CreateLogoutPostData()
		{
		    // The issuer is the assertion consumer URL, and the name id is the connected user's id
		    // in invariant format.
		    var samlRequest = new SamlLogoutRequest
		    {
		        Destination = LogoutServiceUrl,
		        Issuer = {Name = AssertionConsumerServiceUrl},
		        NameId = {NameId = ClientStation.Shell.Connection.UserId.ToString(CultureInfo.InvariantCulture)}
		    };

		    string samlRequestString = ToEscapedBase64String(samlRequest.ToStringXml());
            string postData = string.Format(RequestLogoutPostDataFormat, samlRequestString);

		    // Returns UTF-8 bytes ready for use as Navigate post data.
		    return Encoding.UTF8.GetBytes(postData);
		}

        /// <summary>
        /// The sender is the finishing request. It is disposed before subscribers run, so a handler
        /// may start a new request at once. A sender that is not an SsoInternalRequest is skipped
        /// by the null-conditional call.
        /// </summary>
        protected virtual void OnAuthenticationTokenComplete(object sender, GetAuthenticationTokenCompletedEventArgs e)
        {
            var request = sender as SsoInternalRequest;
            request?.Dispose();

            AuthenticationTokenCompleted.SafeInvoke(this, e);
        }

        protected virtual void OnSessionExpired(object sender, EventArgs e)
        {
            var request = sender as SsoInternalRequest;
            request?.Dispose();

            SessionExpired.SafeInvoke(this, e);
        }

		protected virtual void OnLogoutComplete(object sender, SsoLogoutCompletedEventArgs e)
		{
            var request = sender as SsoInternalRequest;
            request?.Dispose();

            LogoutCompleted.SafeInvoke(this, e);
		}

        /// <summary>
        /// A null document gives an SsoResponse with no parsed values.
        /// </summary>
        public static SsoResponse GetResponse(HtmlDocument htmlDocument)
        {
            return new SsoResponse(htmlDocument);
        }


		// Escaped base 64 string = escaped(base64(utf8 text))
		public static string ToEscapedBase64String(string text)
		{
			// Null is rejected; an empty string yields an empty result.
			if (text == null)
			{
				throw new ArgumentNullException("text");
			}

            // Example: "a" becomes "YQ==" and then "YQ%3D%3D".
            string base64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
			return Uri.EscapeDataString(base64);
		}

        public static string GetBaseUrl(ISettings settings)
        {
            // Live and Simulation use fixed service hosts and Custom resolves from the settings.
            // Any other mode gives an empty string, which makes every service URL empty.
            switch (settings.EnvironmentMode)
            {
                case EnvironmentMode.Live:
                    return "https://live.sso-service.example";
                case EnvironmentMode.Simulation:
                    return "https://sim.sso-service.example";
                case EnvironmentMode.Custom:
                    // Custom mode resolves in this order: a non-empty active URL wins. Otherwise
                    // the fallback is used when it is forced or the primary is empty, provided the
                    // fallback is non-empty. Otherwise the primary is returned, which may itself
                    // be null or empty.
                    if (!string.IsNullOrEmpty(settings.ActiveAuthenticationServiceUrl))
                    {
                        return settings.ActiveAuthenticationServiceUrl;
                    }

                    if (settings.ForceFallbackAuthenticationServiceUrl ||
                        string.IsNullOrEmpty(settings.AuthenticationServiceUrl))
                    {
                        if (!string.IsNullOrEmpty(settings.FallbackAuthenticationServiceUrl))
                        {
                            return settings.FallbackAuthenticationServiceUrl;
                        }
                    }

                    return settings.AuthenticationServiceUrl;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Records a user-supplied service address. It becomes the primary URL if none is set, and
        /// is kept as the fallback only when it differs from the primary. The result is false on
        /// every path.
        /// </summary>
        public static bool UpdateFromAuthenticationServiceUrl(string baseAuthenticationServiceUrl, Settings settings)
        {
            if (string.IsNullOrEmpty(baseAuthenticationServiceUrl))
            {
                return false;
            }

            if (!baseAuthenticationServiceUrl.StartsWith("Http://", StringComparison.InvariantCultureIgnoreCase) &&
                !baseAuthenticationServiceUrl.StartsWith("Https://", StringComparison.InvariantCultureIgnoreCase))
            {
                baseAuthenticationServiceUrl = "https://" + baseAuthenticationServiceUrl;
            }
            // On a first call with an empty primary, the address becomes the primary, and the
            // comparison below then clears the fallback.
            if (string.IsNullOrEmpty(settings.AuthenticationServiceUrl))
            {
                settings.AuthenticationServiceUrl = baseAuthenticationServiceUrl;
            }

            // The comparison ignores case, so an address that differs only in letter case counts
            // as equal and clears the fallback.
            if (string.Compare(settings.AuthenticationServiceUrl, baseAuthenticationServiceUrl, StringComparison.InvariantCultureIgnoreCase) != 0)
            {
                settings.FallbackAuthenticationServiceUrl = baseAuthenticationServiceUrl;
            }
            else
            {
                settings.FallbackAuthenticationServiceUrl = null;
            }

            return false;
        }
	}
}
