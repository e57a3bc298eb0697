using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation
{

    /// <summary>Represents a <see cref="DalnezaDataProvider"/> contact point.</summary>
    [System.Diagnostics.DebuggerDisplay("ContactType={ContactType}, Location={Location}, Name={Name}")]
    public class ContactPointInfo
    {
        /// <summary>The constant location name for generic locations.</summary>
        public const string GenericLocation = @"---";

        /// <summary>Represents no contact information.</summary>
        public static readonly ContactPointInfo None = new ContactPointInfo(
            ContactPointInfo.GenericLocation, ContactPointTypes.None, string.Empty, string.Empty,
            string.Empty, string.Empty, string.Empty);

        /// <summary>Gets the location name for region-specific contact points.</summary>
        public string Location { get; private set; }

        /// <summary>Gets the contact point type.</summary>
        public ContactPointTypes ContactType { get; private set; }

        /// <summary>Gets the name language code.</summary>
        public string NameLanguageCode { get; private set; }

        /// <summary>Gets the contact point name.</summary>
        public string Name { get; private set; }

        /// <summary>Gets the contact point URL.</summary>
        public string Url { get; private set; }

        /// <summary>Gets the contact point email.</summary>
        public string Email { get; private set; }

        /// <summary>Gets the contact point phone number.</summary>
        public string PhoneNumber { get; private set; }

        /// <summary>Creates a new instance of the <see cref="ContactPointInfo"/> with the provided details.</summary>
        public ContactPointInfo(
            string location, ContactPointTypes contactType, string nameLanguageCode, 
            string name, string url, string email, string phoneNumber)
        {
            this.Location = location;
            this.ContactType = contactType;
            this.NameLanguageCode = nameLanguageCode;
            this.Name = name;
            this.Url = url;
            this.Email = email;
            this.PhoneNumber = phoneNumber;
        }
    }
    
    /// <summary>Contains helper methods for using <see cref="ContactPointInfo"/> instances.</summary>
    public static class ContactPointHelper
    {
        /// <summary>Provides display text for displaying only the <paramref name="contact" />.</summary>
        /// <param name="contact">The contact point.</param>
        /// <returns>The <paramref name="contact" />'s name.</returns>
        public static string DisplayText(ContactPointInfo contact)
        {
            if (contact == null)
            {
                return string.Empty;
            }

            return contact.Name;
        }

        /// <summary>
        /// Provides display text with the <paramref name="format" /> for the
        /// <paramref name="contact" /> point's details.
        /// </summary>
        /// <param name="format">The display text format.</param>
        /// <param name="contact">The contact point.</param>
        /// <returns>A text based on <paramref name="format" /> for the <paramref name="contact" /> point.</returns>
        public static string DisplayText(string format, ContactPointInfo contact)
        {
            // Returns null, not empty text, when the format or contact is missing.
            if (contact == null || string.IsNullOrEmpty(format))
            {
                return null;
            }

            return string.Format(format, ContactPointHelper.DisplayText(contact));
        }

        /// <summary>Provides display text for contacting the <paramref name="contact" /> point.</summary>
        /// <param name="contact">The contact point.</param>
        /// <returns>A text for contacting the <paramref name="contact" /> point.</returns>
        public static string ContactText(ContactPointInfo contact)
        {
            if (contact == null)
            {
                return null;
            }

            // Without a phone number only the name is shown. The phone number is wrapped as
            // left-to-right text so it reads correctly inside right-to-left text.
            if (string.IsNullOrEmpty(contact.PhoneNumber))
            {
                return ContactPointHelper.DisplayText(contact);
            }

            return string.Format(
                ClientStation.Strings.ContactPointContactMessage2, ContactPointHelper.DisplayText(contact),
                RtlUtil.EmbedAsLTR(contact.PhoneNumber));
        }

        /// <summary>
        /// Provides display text with the <paramref name="format" /> for contacting the
        /// <paramref name="contact" /> point.
        /// </summary>
        /// <param name="format">The display text format.</param>
        /// <param name="contact">The contact point.</param>
        /// <returns>
        /// A text based on <paramref name="format" /> for contacting the <paramref name="contact" />
        /// point.
        /// </returns>
        public static string ContactText(string format, ContactPointInfo contact)
        {
            if (contact == null || string.IsNullOrEmpty(format))
            {
                return null;
            }

            if (string.IsNullOrEmpty(contact.PhoneNumber))
            {
                return ContactPointHelper.DisplayText(format, contact);
            }

            // The combined name and phone text becomes argument {0} of the caller's format.
            return string.Format(
                format, string.Format(
                    ClientStation.Strings.ContactPointContactMessage2, ContactPointHelper.DisplayText(contact),
                    RtlUtil.EmbedAsLTR(contact.PhoneNumber)));
        }

        /// <summary>Provides hyperlink text for the <paramref name="contact" /> point, if it has such.</summary>
        /// <param name="contact">The contact point.</param>
        /// <returns>A hyperlink text for the <paramref name="contact" /> point.</returns>
        public static string LinkText(ContactPointInfo contact)
        {
            if (contact == null)
            {
                return null;
            }

            // A contact without a name gets a fixed link text only for reset-password and
            // troubleshoot types; a URL or email is ignored in that case.
            if (string.IsNullOrEmpty(contact.Name))
            {
                switch (contact.ContactType)
                {
                    case ContactPointTypes.ResetPassword:
                        return ClientStation.Strings.ContactPointResetLink;
                    case ContactPointTypes.TroubleshootLogin:
                        return ClientStation.Strings.ContactPointTroubleshootLoginLink;
                }
            }
            else if (!string.IsNullOrEmpty(contact.Url))
            {
                return string.Format(ClientStation.Strings.ContactPointURLLink1, contact.Name);
            }
            else if (!string.IsNullOrEmpty(contact.Email))
            {
                return string.Format(ClientStation.Strings.ContactPointEMailLink2, contact.Name, contact.Email);
            }

            return null;
        }

        /// <summary>Provides hyperlink URL for the <paramref name="contact" /> point, if it has such.</summary>
        /// <param name="contact">The contact point.</param>
        /// <returns>A hyperlink URL for the <paramref name="contact" /> point.</returns>
        public static string LinkUrl(ContactPointInfo contact)
        {
            if (contact == null)
            {
                return null;
            }

            // A URL takes priority over an email, matching the order used in LinkText.
            if (!string.IsNullOrEmpty(contact.Url))
            {
                return contact.Url;
            }
            
            if (!string.IsNullOrEmpty(contact.Email))
            {
                return string.Format("mailto:{0}", contact.Email);
            }

            return null;
        }
    }
}
