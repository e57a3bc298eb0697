/*
 * Builds SAML 2.0 protocol messages as XML: an AuthnRequest from SamlAuthenticationRequest and a
 * LogoutRequest from SamlLogoutRequest, with optional attributes written only when their values
 * are filled in. Each message type creates its child elements by calling ToXml on its Issuer,
 * Extensions, NameIdPolicy or NameId helper objects, passing the same XmlDocument so every node
 * belongs to one owner document. ToStringXml makes a fresh document, appends the element as its
 * root and returns the element's markup. Two EventArgs types carry the results of logout and token
 * requests.
 */
using System;
using System.Xml;

namespace Dalneza.Mits2.Communication.Clients.Authentication
{
    /// <summary>
    /// Authentication information.
    /// </summary>
    public class SamlAuthenticationRequest
    {
        /// <summary>
        /// The private setter means the constructor assigns a fresh identifier to each instance and
        /// callers cannot replace it afterwards.
        /// </summary>
        public string Id { get; private set; }
        public string Version { get; set; }
        public DateTime IssueInstant { get; set; }
        public string Destination { get; set; }
        public bool ForceAuthn { get; set; }
        public bool IsPassive { get; set; }
        public int AssertionConsumerServiceIndex { get; set; }
        public string AssertionConsumerServiceUrl { get; set; }
        public int AttributeConsumingServiceIndex { get; set; }
        public string ProtocolBinding { get; set; }
        public string ProviderName { get; set; }
        public SamlNameIdPolicy NameIdPolicy { get; set; }
        public SamlIssuer Issuer { get; set; }
        public SamlExtensions Extensions { get; set; }

        public SamlAuthenticationRequest()
        {
            // The leading underscore keeps the value a valid XML name even when the GUID text
            // starts with a digit, which SAML ID attributes require.
            Id = "_" + Guid.NewGuid().ToString();
            Version = "2.0";
            IssueInstant = DateTime.UtcNow;
            // -1 marks both indexes as unset; ToXml writes an index only when it is zero or
            // greater, so 0 is still emitted.
            AssertionConsumerServiceIndex = -1;
            AttributeConsumingServiceIndex = -1;
            // Issuer and NameIdPolicy start non-null, so their elements are emitted unless a
            // caller sets them to null; Extensions starts null and is omitted by default.
            Issuer = new SamlIssuer();
            NameIdPolicy = new SamlNameIdPolicy();
        }


        public string ToStringXml()
        {
            // The element is built against this document and then made its root, because an
            // XmlDocument accepts only nodes it created; the result is the element's markup with
            // no XML declaration.
            var doc = new XmlDocument { PreserveWhitespace = true };
            XmlElement node = ToXml(doc);
            doc.AppendChild(node);
            return node.OuterXml;
        }

        public XmlElement ToXml(XmlDocument document)
        {
            XmlElement node = document.CreateElement("samlp", "AuthnRequest", "urn:oasis:names:tc:SAML:2.0:protocol");

            if (!string.IsNullOrEmpty(Id))
            {
                node.SetAttribute("ID", Id);
            }
            if (!string.IsNullOrEmpty(Version))
            {
                node.SetAttribute("Version", Version);
            }
            // DateTime.MinValue counts as unset and drops the attribute.
            if (IssueInstant != DateTime.MinValue)
            {
                node.SetAttribute("IssueInstant", ToDateTimeString(IssueInstant));
            }
            if (!string.IsNullOrEmpty(Destination))
            {
                node.SetAttribute("Destination", Destination);
            }
            // Both flags are written on every call, as the lowercase text true or false.
            node.SetAttribute("ForceAuthn", ForceAuthn ? "true" : "false");
            node.SetAttribute("IsPassive", IsPassive ? "true" : "false");
            if (!string.IsNullOrEmpty(ProtocolBinding))
            {
                node.SetAttribute("ProtocolBinding", ProtocolBinding);
            }
            if (AssertionConsumerServiceIndex >= 0)
            {
                // The invariant culture keeps the number free of culture-specific digits or
                // separators.
                node.SetAttribute("AssertionConsumerServiceIndex", AssertionConsumerServiceIndex.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            if (!string.IsNullOrEmpty(AssertionConsumerServiceUrl))
            {
                node.SetAttribute("AssertionConsumerServiceURL", AssertionConsumerServiceUrl);
            }
            if (AttributeConsumingServiceIndex >= 0)
            {
                node.SetAttribute("AttributeConsumingServiceIndex", AttributeConsumingServiceIndex.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            if (!string.IsNullOrEmpty(ProviderName))
            {
                node.SetAttribute("ProviderName", ProviderName);
            }
            // Children are appended in the order Issuer, Extensions, NameIDPolicy, which is the
            // order the SAML schema sequence requires; changing the order of these calls would
            // produce a request that fails schema validation.
            if (Issuer != null)
            {
                node.AppendChild(Issuer.ToXml(document));
            }
            if (Extensions != null)
            {
                node.AppendChild(Extensions.ToXml(document));
            }
            if (NameIdPolicy != null)
            {
                node.AppendChild(NameIdPolicy.ToXml(document));
            }
            return node;
        }

        /// <summary>
        /// Formats the value with the sortable pattern yyyy-MM-ddTHH:mm:ss and appends Z without
        /// converting it, so the input must already be UTC, as the constructor's DateTime.UtcNow
        /// is; fractional seconds are dropped.
        /// </summary>
        static string ToDateTimeString(System.DateTime dt)
        {
            var value = new System.Text.StringBuilder();
            value.Append(dt.ToString("s"));
            value.Append("Z");
            return value.ToString();
        }
    }


    public class SamlExtensions
    {
        public XmlElement ToXml(XmlDocument document)
        {
            XmlElement node = document.CreateElement("samlp", "Extensions", "urn:oasis:names:tc:SAML:2.0:protocol");
            // The Extensions content is fixed markup and is the same on every call.
            node.InnerXml = "<Token><TransactionSigningAuthentication /></Token>";
            return node;
        }
    }


    public class SamlIssuer
    {
        /// <summary>
        /// Issuer Name. Sets value of Issuer element.
        /// </summary>
        public string Name { get; set; }

        public XmlElement ToXml(XmlDocument document)
        {
            XmlElement node = document.CreateElement("saml", "Issuer", "urn:oasis:names:tc:SAML:2.0:assertion");
            // A null or empty Name produces an empty Issuer element rather than omitting the
            // element.
            if (!string.IsNullOrEmpty(Name))
            {
                node.InnerText = Name;
            }
            return node;
        }
    }

    public class SamlLogoutRequest
    {
        public string Id { get; }
        public string Version { get; }
        public DateTime IssueInstant { get; }
        public string Destination { get; set; }
        /// <summary>
        /// These are get-only, so Issuer and NameId are created in the constructor and callers fill
        /// them in through the returned objects, for example by setting Issuer.Name.
        /// </summary>
        public SamlIssuer Issuer { get; }
        public SamlNameId NameId { get; }

        public SamlLogoutRequest()
        {
            // String concatenation formats the GUID the same way an explicit ToString does, so
            // these IDs have the same form as AuthnRequest IDs.
            Id = "_" + Guid.NewGuid();
            Version = "2.0";
            IssueInstant = DateTime.UtcNow;
            Issuer = new SamlIssuer();
            NameId = new SamlNameId();
        }

        public string ToStringXml()
        {
            var doc = new XmlDocument { PreserveWhitespace = true };
            XmlElement node = ToXml(doc);
            doc.AppendChild(node);
            return node.OuterXml;
        }

        public XmlElement ToXml(XmlDocument document)
        {
            // After the attributes, Issuer and then NameID are appended, in that order.
            XmlElement node = document.CreateElement("samlp", "LogoutRequest", "urn:oasis:names:tc:SAML:2.0:protocol");
            if (!string.IsNullOrEmpty(Id))
            {
                node.SetAttribute("ID", Id);
            }
            if (!string.IsNullOrEmpty(Version))
            {
                node.SetAttribute("Version", Version);
            }
            if (IssueInstant != DateTime.MinValue)
            {
                node.SetAttribute("IssueInstant", ToDateTimeString(IssueInstant));
            }
            if (!string.IsNullOrEmpty(Destination))
            {
                node.SetAttribute("Destination", Destination);
            }
            if (Issuer != null)
            {
                node.AppendChild(Issuer.ToXml(document));
            }
            if (NameId != null)
            {
                node.AppendChild(NameId.ToXml(document));
            }
            return node;
        }

        /// <summary>
        /// Uses the same formatting as the AuthnRequest helper: the sortable pattern followed by Z,
        /// with no conversion.
        /// </summary>
        static string ToDateTimeString(DateTime dt)
        {
            var value = new System.Text.StringBuilder();
            value.Append(dt.ToString("s"));
            value.Append("Z");
            return value.ToString();
        }
    }

    public class SamlNameId
    {
        public string NameId { get; set; }

        public XmlElement ToXml(XmlDocument document)
        {
            XmlElement node = document.CreateElement("saml", "NameID", "urn:oasis:names:tc:SAML:2.0:assertion");
            if (!string.IsNullOrEmpty(NameId))
            {
                node.InnerText = NameId;
            }
            return node;
        }
    }


    public class SamlNameIdPolicy
    {
        public string NameId { get; set; }

        /// <summary>
        /// Allow IdP to implicitly register users. Sets value of AllowCreate attribute.
        /// </summary>
        public bool AllowCreate { get; set; }

        public XmlElement ToXml(XmlDocument document)
        {
            XmlElement node = document.CreateElement("samlp", "NameIDPolicy", "urn:oasis:names:tc:SAML:2.0:protocol");
            // AllowCreate is written on every call as true or false; a non-empty NameId becomes
            // the element's text content.
            node.SetAttribute("AllowCreate", AllowCreate ? "true" : "false");
            if (!string.IsNullOrEmpty(NameId))
            {
                node.InnerText = NameId;
            }
            return node;
        }
    }


    /// <summary>
    /// Result and Error are set only through the constructor; because Error is typed as object,
    /// handlers must check its runtime type.
    /// </summary>
    public class SsoLogoutCompletedEventArgs : EventArgs
    {  
        public bool Result { get; private set; }
        public object Error { get; private set; }

        public SsoLogoutCompletedEventArgs(bool result, object error)
        {
            Result = result;
            Error = error;
        }
    }

    /// <summary>
    /// AuthenticationToken and Error are fixed at construction; Error is typed as object.
    /// </summary>
    public class GetAuthenticationTokenCompletedEventArgs : EventArgs
    {
        public string AuthenticationToken { get; private set; }
        public object Error { get; private set; }

        public GetAuthenticationTokenCompletedEventArgs(string authenticationToken, object error)
        {
            AuthenticationToken = authenticationToken;
            Error = error;
        }
    }
}
