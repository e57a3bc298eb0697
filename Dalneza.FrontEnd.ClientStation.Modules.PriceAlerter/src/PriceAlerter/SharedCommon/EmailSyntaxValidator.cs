/*
 * Checks an e-mail address by syntax alone. The trimmed text is split on '@': everything before
 * the last '@' is the name and the last piece is the domain. A name wrapped in double quotes is
 * checked piece by piece between escaped quotes. Any other name is checked against a character
 * blacklist and rules for where dots may go. The domain is checked label by label between dots.
 */
using System;
using System.Text.RegularExpressions;

namespace Dalneza.PriceAlerter.SharedCommon
{
    public sealed class EmailSyntaxValidator
    {
        private const char EmailSeparator = '@';
        private const char DomainPathSepatator = '.';
        /// <summary>
        /// Splitting on '.' runs before this pattern is applied, so each domain label must be
        /// non-empty and hold only letters, digits and hyphens.
        /// </summary>
        const string EmailDomainTokenRex = @"^[A-Za-z0-9\-\.]+$";
        private const char QuotationMark = '"';
        private const string EscapedQuotationMark = "\\\"";
        /// <summary>
        /// Unquoted names may not contain parentheses, brackets, backslash, semicolon, colon,
        /// comma, angle brackets, double quote or '@', and must not be empty.
        /// </summary>
        const string EmailNameUnquotedTokenRex = @"^[^\(\)\[\]\\;\:\,\<\>\""@]+$";
        /// <summary>
        /// Each piece between escaped quotes must be non-empty and contain no bare double quote.
        /// </summary>
        const string EmailNameQuotedTokenRex = @"^[^\""]+$";

        public static bool IsValidEmail(string email)
        {
            bool isValid = false;
            // With no '@' there is only one part, so the address is rejected; "a@" gives an empty
            // domain, which fails in IsEmailDomainValid.
            var parts = email.Trim().Split(EmailSeparator);

            if (parts.Length > 1)
            {
                // The name is rejoined with '@', so '"a@b"@x.com' splits into three parts and
                // yields the name '"a@b"' and the domain "x.com".
                isValid = IsEmailNameValid(string.Join(EmailSeparator.ToString(), parts, 0, parts.Length - 1))
                        && IsEmailDomainValid(parts[parts.Length - 1]);
            }

            return isValid;
        }

        private static bool IsEmailNameValid(string name)
        {
            bool isValid = true;

            // An empty name, as in "@x.com", is rejected.
            if (name.Length <= 0)
            {
                isValid = false;
            }
            else
            {
                // A lone '"' both starts and ends the name, so a quoted name needs at least two
                // characters; a lone '"' is checked as unquoted and rejected there.
                if (name.Length > 1 && name.StartsWith(QuotationMark.ToString()) && name.EndsWith(QuotationMark.ToString()))
                {
                    isValid = IsQuotedEmailNameValid(name.Substring(1, name.Length - 2));
                }
                else
                {
                    isValid = IsUnquotedEmailNameValid(name);
                }
            }

            return isValid;
        }

        private static bool IsUnquotedEmailNameValid(string name)
        {
            Regex regex = new Regex(EmailNameUnquotedTokenRex);

            if (regex.IsMatch(name))
            {
                // Dots are allowed only inside the name: ".a", "a." and "a..b" all fail.
                if (!name.StartsWith(DomainPathSepatator.ToString())
                    && !name.EndsWith(DomainPathSepatator.ToString())
                    && name.IndexOf(new string(new char[] {DomainPathSepatator, DomainPathSepatator})) < 0)
                {
                    return true;
                }
            }

            return false;
        }

        private static bool IsQuotedEmailNameValid(string name)
        {
            bool isValid = true;
            // The inner text 'a\"b' splits into "a" and "b"; an empty quoted name "" leaves one
            // empty piece and fails.
            var tokens = name.Split(new string[] { EscapedQuotationMark }, StringSplitOptions.None);
            Regex regex = new Regex(EmailNameQuotedTokenRex);

            foreach (string token in tokens)
            {
                if (!regex.IsMatch(token))
                {
                    isValid = false;
                    break;
                }
            }

            return isValid;
        }

        private static bool IsEmailDomainValid(string domain)
        {
            bool isValid = true;
            // "mail.example.com" gives three labels; "x..com" or a trailing dot gives an empty
            // label, which the pattern rejects.
            var subdomains = domain.Split(DomainPathSepatator);
            Regex regex = new Regex(EmailDomainTokenRex);

            foreach (string subdomain in subdomains)
            {
                if (!regex.IsMatch(subdomain))
                {
                    isValid = false;
                    break;
                }
            }

            return isValid;
        }
    }
}
