/*
 * Turns a page returned by the SSO service into a state, a service type, a federated flag and a
 * decoded token. The first meta tag named Application-State (matched without regard to case)
 * supplies one content string. Three regex parsers scan it for state=, service= and federated=
 * settings, allowing optional spaces and quotes. The token comes from an attribute on the body
 * element and is kept only if it decodes from base64 to UTF-8 text that loads as XML. A null
 * document leaves every property at its default.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;



namespace Dalneza.FrontEnd.ClientStation.Authentication
{
	/// <summary>
	/// Contains a SSO server response.
	/// </summary>
	public class SsoResponse
	{
		private const string AuthenticationTokenHtmlElementId = "SSO_SAML2_TOKEN";
		
		
		/// <summary>
		/// Gets a value indicating whether the meta data are valid.
		/// </summary>
		public bool IsValid
		{
		    // Validity needs a recognised service and a state that is neither None nor Error; for
		    // example, "service=SP; state=Token" is valid and "service=SP; state=Error" is not.
		    get { return ServiceType != SsoResponseServiceType.None && State != SsoResponseState.None && State != SsoResponseState.Error; }
		}
		
		/// <summary>
		/// Gets a value indicating whether the request is a federated request.
		/// </summary>
		public bool IsFederated { get; private set; }

		/// <summary>
		/// Gets the state of the response.
		/// </summary>
		/// <value>The state of the response.</value>
		public SsoResponseState State { get; private set; }

		/// <summary>
		/// Gets the sso server service type.
		/// </summary>
		/// <value>The service type.</value>
		public SsoResponseServiceType ServiceType { get; private set; }
		
		/// <summary>
		/// Gets the authentication token.
		/// </summary>
		/// <value>The authentication token.</value>
		public string AuthenticationToken { get; private set; }


	    /// <summary>
		/// Initializes a new instance of the <see cref="SsoResponse"/> class.
		/// </summary>
		/// <param name="html">The HTML.</param>
		public SsoResponse(HtmlDocument html)
		{
			if (html != null)
			{
				ParseHtml(html);
			}
		}


        private void ParseHtml(HtmlDocument document)
        {
            var metaContent = GetContentFromMetaTag(document, "Application-State");

            State = GetStatusCode(metaContent);
            ServiceType = GetServiceType(metaContent);
            IsFederated = IsFederatedPage(metaContent);
            AuthenticationToken = GetAuthenticationToken(document);
        }

        /// <summary>
        /// The first matching meta tag wins. When none matches the result is null, and each parser
        /// below then returns its empty result.
        /// </summary>
        private string GetContentFromMetaTag(HtmlDocument document, string metaTagName)
        {
            foreach (HtmlElement metaElement in document.GetElementsByTagName("meta"))
            {
                if (string.Compare(metaElement.Name, metaTagName, StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    return metaElement.GetAttribute("content");
                }
            }
            return null;
        }


        /// <summary>
        /// Converts a base64 authentication token to xml
        /// </summary>
        /// <param name="base64">Base64 token</param>
        /// <returns>The xml as a string</returns>
        public static string ConvertAuthenticationToken(string base64)
        {
            // Null or empty input returns null without logging. Bad base64 logs an error and bad
            // XML logs a warning; both return null.
            if (string.IsNullOrEmpty(base64))
            {
                return null;
            }

            string xml;
            if (TryParseToXmlString(base64, out xml) && IsValidXml(xml))
            {
                return xml;
            }

            return null;
        }


        private static string GetAuthenticationToken(HtmlDocument document)
        {
            string token = null;
            
            // Without a body the token stays null, and ConvertAuthenticationToken returns null for
            // it.
            if (document.Body != null)
            {
                // The token is read as an attribute of the body element, under the name held in
                // this constant.
                token = document.Body.GetAttribute(AuthenticationTokenHtmlElementId);
                if (string.IsNullOrEmpty(token))
                {
                    return null;
                }
            }

            return ConvertAuthenticationToken(token);
        }

        private SsoResponseServiceType GetServiceType(string metaContent)
        {
            if (!string.IsNullOrEmpty(metaContent))
            {
                var idpRegex = new Regex(@"service\s*=\s*""?IDP""?", RegexOptions.IgnoreCase);
                var lsRegex = new Regex(@"service\s*=\s*""?LS""?", RegexOptions.IgnoreCase);
                var spRegex = new Regex(@"service\s*=\s*""?SP""?", RegexOptions.IgnoreCase);

                // Checked in the order IDP, LS, SP, so content naming several services reports the
                // first of these that matches.
                if (idpRegex.IsMatch(metaContent))
                {
                    return SsoResponseServiceType.Idp;
                }

                if (lsRegex.IsMatch(metaContent))
                {
                    return SsoResponseServiceType.Ls;
                }

                if (spRegex.IsMatch(metaContent))
                {
                    return SsoResponseServiceType.Sp;
                }
            }

            return SsoResponseServiceType.None;
        }

        private static SsoResponseState GetStatusCode(string metaContent)
        {
            if (!string.IsNullOrEmpty(metaContent))
            {
                var okRegex = new Regex(@"state\s*=\s*""?Ok""?", RegexOptions.IgnoreCase);
                var errorRegex = new Regex(@"state\s*=\s*""?Error""?", RegexOptions.IgnoreCase);
                var tokenRegex = new Regex(@"state\s*=\s*""?Token""?", RegexOptions.IgnoreCase);

                // Ok is tested first, so content that matches both Ok and Error reports Ok.
                if (okRegex.IsMatch(metaContent))
                {
                    return SsoResponseState.Ok;
                }

                if (errorRegex.IsMatch(metaContent))
                {
                    return SsoResponseState.Error;
                }

                if (tokenRegex.IsMatch(metaContent))
                {
                    return SsoResponseState.Token;
                }

                // Content with no recognised state value still counts as Ok; only missing or empty
                // meta content gives None.
                return SsoResponseState.Ok;
            }

            return SsoResponseState.None;
        }

        private static bool IsFederatedPage(string metaContent)
        {
            bool result = false;

            if (!string.IsNullOrEmpty(metaContent))
            {
                // Only an explicit True value, in any letter case, marks the page as federated.
                var federatedRegex = new Regex(@"federated\s*=\s*""?True""?", RegexOptions.IgnoreCase);
                result = federatedRegex.IsMatch(metaContent);
            }

            return result;
        }

        private static bool IsValidXml(string xml)
        {
            var xmlDocument = new XmlDocument();
            try
            {
                xmlDocument.LoadXml(xml);
                return true;
            }
            catch (XmlException)
            {
                ClientStation.Log.Warn("LoginWeb - Authentication token is not a valid xml document.");
            }

            return false;
        }

        /// <summary>
        /// On failure xmlString is null and false is returned, so the caller skips the XML check.
        /// </summary>
        private static bool TryParseToXmlString(string base64, out string xmlString)
        {
            xmlString = null;

            try
            {
                xmlString = Encoding.UTF8.GetString(Convert.FromBase64String(base64));
                return true;
            }
            catch (FormatException fe)
            {
                ClientStation.Log.Error("LoginWeb.TryParseToXmlString() - Unable to parse a base64 authentication token. " + fe.Message);
            }

            return false;
        }
    }
}
