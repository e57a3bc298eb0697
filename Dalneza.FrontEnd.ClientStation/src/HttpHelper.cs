using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation
{
    public static partial class HttpHelper
    {
        private enum TextLinkTokenType
        {
            UrlWww,
            UrlHttp,
            UrlHttps,
            AOpen,
            AClose
        }

        /// <summary>
        /// One recorded position: the index where the token's text begins and the kind of token it
        /// is; each span handled by ConvertTextToLinks runs from one token's Index to the next
        /// token's Index.
        /// </summary>
        [DebuggerDisplay("Index={Index} LType={TextLinkTokenType}")]
        private class TextLinkToken
        {
            public int Index { get; private set; }

            public TextLinkTokenType TextLinkTokenType { get; private set; }

            public TextLinkToken(int index, TextLinkTokenType textLinkTokenType)
            {
                Index = index;
                TextLinkTokenType = textLinkTokenType;
            }
        }

        /// <summary>
        /// Literal markers searched for by the link conversion; "target=" is looked for only inside
        /// an existing anchor's start tag.
        /// </summary>
        private static class PrivateConsts
        {
            public const string AOpen = "<a";
            public const string AClose = "</a>";
            public const string Http = "http://";
            public const string Https = "https://";
            public const string Www = "www.";
            public const string TargetAttributeMarker = "target=";
        }

        public static string AddToUrlPath(string baseUrl, string extra)
        {
            if (baseUrl.EndsWith("/"))
                return baseUrl + extra;
            else
                return baseUrl + "/" + extra;
        }

        /// <summary>
        /// Each nameValue entry is appended as given, without encoding: the first after "?" and the
        /// rest after "&amp;", so ("page", "a=1", "b=2") gives "page?a=1&amp;b=2"; an empty array
        /// returns url unchanged.
        /// </summary>
        public static string AddQueryString(string url, params string[] nameValue)
        {
            if (url == null)
            {
                throw new ArgumentNullException("url");
            }

            if (url.Length == 0)
            {
                throw new ArgumentOutOfRangeException("url", "The lenght of the argument must be greater than zero.");
            }

            if (nameValue == null)
            {
                throw new ArgumentNullException("nameValue");
            }

            for (int i = 0; i < nameValue.Length; i++)
            {
                if (i == 0)
                {
                    url += "?" + nameValue[i];
                }
                else
                {
                    url += "&" + nameValue[i];
                }
            }
            return url;
        }

        /// <summary>
        /// Reads the detection method and the manual proxy details from the settings and hands them
        /// to the overload below.
        /// </summary>
        public static IWebProxy CreateProxy(ISettings settings)
        {
            return CreateProxy(settings.HttpProxyDetectionMethod, settings.HttpProxy);
        }

        /// <summary>
        /// Maps the detection method to a proxy: the system-configured proxy, a fixed host and
        /// port, or a WebProxy with no address; any other enum value yields null.
        /// </summary>
        public static IWebProxy CreateProxy(ProxyDetectionMethod httpProxyDetectionMethod, ProxyInfo httpProxy)
        {
            switch (httpProxyDetectionMethod)
            {
                case ProxyDetectionMethod.Auto:
                    // Auto uses the proxy configured for the system and authenticates as the
                    // current user.
                    IWebProxy systemWebProxy = WebRequest.GetSystemWebProxy();
                    systemWebProxy.Credentials = CredentialCache.DefaultCredentials;
                    return systemWebProxy;

                // Manual bypasses the proxy for local addresses; without a user name the current
                // user's default credentials are sent, otherwise the configured name and password.
                case ProxyDetectionMethod.Manual:
                    return new WebProxy(httpProxy.Host, httpProxy.Port)
                        {
                            BypassProxyOnLocal = true,
                            Credentials =
                                string.IsNullOrEmpty(httpProxy.UserName)
                                    ? CredentialCache.DefaultCredentials
                                    : new NetworkCredential(httpProxy.UserName, httpProxy.Password)
                        };

                // A WebProxy created without an address sends requests directly.
                case ProxyDetectionMethod.Off:
                    return new WebProxy();
            }

            return null;
        }

        /// <summary>
        /// Converts urls to links in your string
        /// </summary>
        /// <param name="textWithUrls">The text with url which will be displayed as a links.</param>
        public static string ConvertTextToLinks(string textWithUrls)
        {
            string result = textWithUrls;

            // Null or empty input is returned as it is.
            if (!string.IsNullOrEmpty(textWithUrls))
            {
                List<TextLinkToken> tokens = new List<TextLinkToken>();
                // Only these four characters end a URL; the tokenizer and every span below use the
                // same set.
                char[] whitespace = new[] { ' ', '\t', '\r', '\n' };

                // Fills tokens in text order; URLs inside an existing anchor are skipped by the
                // tokenizer, so they never get a second anchor.
                PrepareTokensMap(textWithUrls, tokens, whitespace);

                // An anchor start with no matching end is dropped as a token, so the text from it
                // onward is copied unchanged as part of the preceding span, or the input is
                // returned as it is when that anchor start was the only token.
                if (tokens.Count > 0 && tokens[tokens.Count - 1].TextLinkTokenType == TextLinkTokenType.AOpen)
                {
                    tokens.RemoveAt(tokens.Count - 1);
                }

                if (tokens.Count > 0)
                {
                    StringBuilder builder = new StringBuilder(textWithUrls.Length * 2);
                    // Text before the first token needs no change and is copied first.
                    builder.Append(textWithUrls.Substring(0, tokens[0].Index));

                    // Characters trimmed from the end of a URL; a candidate made only of these
                    // after its prefix is not linked.
                    char[] specialCharacters = new[] { '.', ',', '~', '!', '@', '#', '$', '%', '^', '&', '*', '(', ')', '-', '+', '=', ':', ';', '"', '\'', '?', '\\' };

                    // Each token owns the text up to the next token's index; the last token has no
                    // next one and is left to ProcessLastToken.
                    for (int tokenIndex = 0; tokenIndex < tokens.Count - 1; tokenIndex++)
                    {
                        var token = tokens[tokenIndex];
                        var nextToken = tokens[tokenIndex + 1];

                        switch (token.TextLinkTokenType)
                        {
                            case TextLinkTokenType.UrlWww:
                            case TextLinkTokenType.UrlHttp:
                            case TextLinkTokenType.UrlHttps:

                                // The tokenizer jumped from the URL start to the next whitespace
                                // before it could find the next token, so whitespace lies in this
                                // range and the index is never negative.
                                int indexWithWhitespace = textWithUrls.IndexOfAny(whitespace, token.Index, nextToken.Index - token.Index);

                                var urlCandidate = textWithUrls.Substring(token.Index, indexWithWhitespace - token.Index);

                                if (IsInvalidUrl(urlCandidate, specialCharacters))
                                {
                                    builder.Append(textWithUrls.Substring(token.Index, nextToken.Index - token.Index));
                                    continue;
                                }

                                builder.Append("<a target=\"_blank\" href=\"");

                                EnsureUrlProtocol(builder, urlCandidate);

                                // Set by PrepareEscapedUrl to the count of trailing special
                                // characters cut from the URL; they are kept out of both the href
                                // and the link text and are written after the closing tag.
                                int numberOfRemovedCharacters = 0;
                                builder.Append(PrepareEscapedUrl(urlCandidate, specialCharacters, token, ref numberOfRemovedCharacters));

                                builder.Append("\">");
                                // The visible link text is the original, unescaped candidate
                                // without the trimmed tail.
                                builder.Append(textWithUrls.Substring(token.Index, indexWithWhitespace - token.Index - numberOfRemovedCharacters));
                                builder.Append("</a>");
                                builder.Append(textWithUrls.Substring(indexWithWhitespace - numberOfRemovedCharacters, numberOfRemovedCharacters));
                                // The whitespace and plain text after the URL, up to the next
                                // token.
                                builder.Append(textWithUrls.Substring(indexWithWhitespace, nextToken.Index - indexWithWhitespace));

                                break;
                            case TextLinkTokenType.AOpen:

                                // The search for ">" is limited to this token's span; since the
                                // token index holds "<", a found ">" is always after it.
                                int startTagEndIndex = textWithUrls.IndexOf(">", token.Index, nextToken.Index - token.Index);

                                if (startTagEndIndex > token.Index)
                                {
                                    // Looks for a lowercase target= attribute inside the start tag
                                    // only.
                                    int targetTagStart = textWithUrls.IndexOf(PrivateConsts.TargetAttributeMarker, token.Index, startTagEndIndex - token.Index);

                                    // An existing target is replaced: the text up to the attribute
                                    // is kept, target="_blank" is written, and copying resumes at
                                    // the first whitespace after the old value, or at ">" when the
                                    // attribute ends the tag; <a target="_self" href="x"> becomes
                                    // <a target="_blank" href="x">.
                                    if (targetTagStart > token.Index)
                                    {
                                        builder.Append(textWithUrls.Substring(token.Index, targetTagStart - token.Index));

                                        // Keeps a separating space when the attribute directly
                                        // follows a quote, as in href="x"target=.
                                        if (!whitespace.Contains(textWithUrls[targetTagStart - 1]))
                                        {
                                            builder.Append(" ");
                                        }

                                        builder.Append("target=\"_blank\"");

                                        int aOpenTagEndIndex = textWithUrls.IndexOfAny(whitespace, targetTagStart, startTagEndIndex - targetTagStart);

                                        if (aOpenTagEndIndex > token.Index)
                                        {
                                            builder.Append(textWithUrls.Substring(aOpenTagEndIndex, nextToken.Index - aOpenTagEndIndex));
                                        }
                                        else
                                        {
                                            builder.Append(textWithUrls.Substring(startTagEndIndex, nextToken.Index - startTagEndIndex));
                                        }
                                    }
                                    else
                                    {
                                        // Without a target attribute one is inserted just before
                                        // ">", so <a href="x"> becomes <a href="x"
                                        // target="_blank">.
                                        builder.Append(textWithUrls.Substring(token.Index, startTagEndIndex - token.Index));
                                        builder.Append(" target=\"_blank\">");
                                        builder.Append(textWithUrls.Substring(startTagEndIndex + 1, nextToken.Index - startTagEndIndex - 1));
                                    }
                                }
                                else
                                {
                                    // With no ">" before the next token the span is copied
                                    // unchanged.
                                    builder.Append(textWithUrls.Substring(token.Index, nextToken.Index - token.Index));
                                }
                                break;
                            case TextLinkTokenType.AClose:
                                // The end tag and the text after it up to the next token need no
                                // change.
                                builder.Append(textWithUrls.Substring(token.Index, nextToken.Index - token.Index));
                                break;
                        }
                    }

                    // The last span has no following token and runs to the end of the text.
                    ProcessLastToken(textWithUrls, builder, whitespace, specialCharacters, tokens[tokens.Count - 1]);

                    result = builder.ToString();
                }
            }

            return result;
        }

        /// <summary>
        /// Converts enabled html tags and attributes to HTML side representation
        /// </summary>
        /// <param name="textWithUrls">The text with format used as input</param>
        /// <param name="enabledTags">Enabled Tags</param>
        /// <param name="enabledAttributes">Enabled attributes</param>
        /// <param name="enableHtmlValidation">enable html valudation (if false then only convertion will work)</param>
        public static string EscapeDisabledTags(string textWithUrls, string[] enabledTags, string[] enabledAttributes, bool enableHtmlValidation = true)
        {
            string result = textWithUrls;

            // Builds one alternative per enabled tag, matching its opening tag with optional
            // attributes, its closing tag, or its self-closing form; every alternative captures
            // the name in the tagName group, and the names go into the pattern as given.
            var tags = string.Join("|", ((string[])enabledTags).Select(o => string.Format(@"<(?<tagName>{0})(\s+[^><]+|\s*)>|</(?<tagName>{0})>|<(?<tagName>{0})(\s+[^><]*|\s*)/>", o)));

            Regex rexTags = new Regex(tags, RegexOptions.IgnoreCase);

            var matchTags = rexTags.Matches(textWithUrls);

            // Per-tag balance, case-insensitive like the regex: 0 when every opened tag is closed,
            // 1 while one is open, and int.MinValue once a tag breaks the nesting rules.
            var allowedTagsValidationCounter = new Dictionary<string, int>(StringComparer.InvariantCultureIgnoreCase);

            foreach (var tag in enabledTags)
            {
                allowedTagsValidationCounter[tag] = 0;
            }

            // Matches an enabled attribute name, "=" and a double-quoted value up to but not
            // including its closing quote, e.g. href="page from href="page"; single-quoted or
            // unquoted values do not match.
            var attributeFilterPattern = string.Format(@"({0})\s*\=\s*""[^""]*", string.Join("|", enabledAttributes));

            Regex rexAllowedAttributes = new Regex(attributeFilterPattern, RegexOptions.IgnoreCase);

            if (matchTags.Count > 0)
            {
                StringBuilder builder = new StringBuilder(textWithUrls.Length * 2);

                for (int index = 0; index < matchTags.Count; index++)
                {
                    if (index > 0)
                    {
                        // Text between the previous match and this one is HTML-encoded, so any tag
                        // not on the enabled list shows as plain text.
                        builder.Append(WebUtility.HtmlEncode(textWithUrls.Substring(matchTags[index - 1].Index + matchTags[index - 1].Length, matchTags[index].Index - matchTags[index - 1].Index - matchTags[index - 1].Length)));
                    }
                    else
                    {
                        builder.Append(WebUtility.HtmlEncode(textWithUrls.Substring(0, matchTags[index].Index)));
                    }

                    if (enableHtmlValidation)
                    {
                        var tagName = matchTags[index].Groups["tagName"].Value;

                        // A closing tag is accepted only while the same tag is open (odd counter),
                        // which brings the counter back to 0.
                        if (allowedTagsValidationCounter[tagName] % 2 > 0 && matchTags[index].Value.StartsWith("</"))
                        {
                            builder.Append(CutOffDisabledAttributes(matchTags[index].Value, tagName, rexAllowedAttributes));
                            allowedTagsValidationCounter[tagName]--;
                        }
                        else
                        {
                            // An opening tag is accepted only when no tag of that name is open, so
                            // in <b><b> the second one fails.
                            if (allowedTagsValidationCounter[tagName] % 2 == 0 && !matchTags[index].Value.StartsWith("</") && !matchTags[index].Value.EndsWith("/>"))
                            {
                                builder.Append(CutOffDisabledAttributes(matchTags[index].Value, tagName, rexAllowedAttributes));
                                allowedTagsValidationCounter[tagName]++;
                            }
                            else
                            {
                                // Self-closing tags leave the counter unchanged but fail while a
                                // tag of the same name is open.
                                if (matchTags[index].Value.EndsWith("/>"))
                                {
                                    if (index > 0 && allowedTagsValidationCounter[tagName] % 2 > 0)
                                    {
                                        // int.MinValue marks the failure and stops the loop; the
                                        // partly built output is then discarded by the check after
                                        // the loop.
                                        allowedTagsValidationCounter[tagName] = int.MinValue;
                                        break;
                                    }

                                    builder.Append(CutOffDisabledAttributes(matchTags[index].Value, tagName, rexAllowedAttributes));
                                }
                                else
                                {
                                    // Reached by a closing tag with nothing open, or by a second
                                    // opening tag of a name that is already open.
                                    allowedTagsValidationCounter[tagName] = int.MinValue;
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Without validation every match is rebuilt and the counters stay 0, so
                        // the built output is what gets returned.
                        builder.Append(CutOffDisabledAttributes(matchTags[index].Value, matchTags[index].Groups["tagName"].Value, rexAllowedAttributes));
                    }

                    if (index == matchTags.Count - 1)
                    {
                        // Text after the last match is encoded as well.
                        builder.Append(WebUtility.HtmlEncode(textWithUrls.Substring(matchTags[index].Index + matchTags[index].Length)));
                    }
                }

                // Any unclosed tag or failure encodes the whole original input instead: with "b"
                // enabled, "a<b>x" gives "a&lt;b&gt;x", while "a<b>x</b>" keeps its tags.
                if (allowedTagsValidationCounter.Values.Any(o => o != 0))
                {
                    result = WebUtility.HtmlEncode(result);
                }
                else
                {
                    result = builder.ToString();
                }
            }
            else
            {
                // No enabled tag was found, so the whole input is plain text and is encoded.
                result = WebUtility.HtmlEncode(result);
            }

            return result;
        }
        /// <summary>
        /// Rebuilds an opening or self-closing tag from its name plus only the allowed attribute
        /// matches, and returns closing tags unchanged; with "style" enabled, &lt;b class="x"
        /// style="y"&gt; becomes &lt;b style="y"&gt;, and &lt;br/&gt; becomes &lt;br /&gt;.
        /// </summary>
        private static string CutOffDisabledAttributes(string tagInnerHtml, string tagName, Regex rexAllowedAttributes)
        {
            string result = tagInnerHtml;

            if (!tagInnerHtml.StartsWith("</"))
            {
                StringBuilder builder = new StringBuilder(tagInnerHtml.Length * 2);

                var matchAttributes = rexAllowedAttributes.Matches(tagInnerHtml);

                builder.AppendFormat("<{0} ", tagName);

                foreach (Match href in matchAttributes)
                {
                    // Each match lacks its closing quote, which is added here together with the
                    // separating space.
                    builder.AppendFormat("{0}\" ", EnsureHrefUrlIsAbsolute(href.Value));
                }

                if (tagInnerHtml.EndsWith("/>"))
                {
                    builder.Append("/>");
                }
                else
                {
                    // Drops the space left after the name or the last attribute before closing the
                    // tag.
                    builder.Remove(builder.Length - 1, 1);
                    builder.Append(">");
                }

                result = builder.ToString();
            }

            return result;
        }

        private static void EnsureUrlProtocol(StringBuilder builder, string hrefUrl)
        {
            if (!hrefUrl.StartsWith(PrivateConsts.Http, StringComparison.InvariantCultureIgnoreCase) &&
                    !hrefUrl.StartsWith(PrivateConsts.Https, StringComparison.InvariantCultureIgnoreCase))
            {
                builder.Append(PrivateConsts.Http);
            }
        }

        /// <summary>
        /// Performs the same URL conversion as the loop in ConvertTextToLinks, but for the final
        /// token, whose span ends at the end of the text; a final anchor-end token has its
        /// remaining text copied unchanged.
        /// </summary>
        private static void ProcessLastToken(string textWithUrls, StringBuilder builder, char[] whitespace, char[] specialCharacters, TextLinkToken currentToken)
        {
            if (currentToken.TextLinkTokenType == TextLinkTokenType.UrlWww ||
                currentToken.TextLinkTokenType == TextLinkTokenType.UrlHttp ||
                currentToken.TextLinkTokenType == TextLinkTokenType.UrlHttps)
            {
                int indexWithWhitespace = textWithUrls.IndexOfAny(whitespace, currentToken.Index);

                // A URL at the very end of the text has no whitespace after it.
                if (indexWithWhitespace < 0)
                {
                    indexWithWhitespace = textWithUrls.Length;
                }

                string urlCandidate = textWithUrls.Substring(currentToken.Index, indexWithWhitespace - currentToken.Index);

                if (IsInvalidUrl(urlCandidate, specialCharacters))
                {
                    builder.Append(textWithUrls.Substring(currentToken.Index));
                    return;
                }

                builder.Append("<a target=\"_blank\" href=\"");

                EnsureUrlProtocol(builder, urlCandidate);

                int numberOfRemovedCharacters = 0;
                builder.Append(PrepareEscapedUrl(urlCandidate, specialCharacters, currentToken, ref numberOfRemovedCharacters));

                builder.Append("\">");
                builder.Append(textWithUrls.Substring(currentToken.Index, indexWithWhitespace - currentToken.Index - numberOfRemovedCharacters));
                builder.Append("</a>");
                builder.Append(textWithUrls.Substring(indexWithWhitespace - numberOfRemovedCharacters, numberOfRemovedCharacters));

                // Only when whitespace was found is there text left to copy after the link.
                if (indexWithWhitespace <= textWithUrls.Length - 1)
                {
                    builder.Append(textWithUrls.Substring(indexWithWhitespace));
                }
            }
            else
            {
                builder.Append(textWithUrls.Substring(currentToken.Index));
            }
        }

        private static string EnsureHrefUrlIsAbsolute(string href)
        {
            string result = href;

            if (!string.IsNullOrEmpty(href) && href.StartsWith("href", StringComparison.InvariantCultureIgnoreCase))
            {
                result = string.Empty;
                var startUlrQuoteIndex = href.IndexOf("=");
                var endUlrQuoteIndex = startUlrQuoteIndex < 0 ? -1 : href.IndexOf("\"", startUlrQuoteIndex);

                if (endUlrQuoteIndex >= 0)
                {
                    string url = href.Substring(Math.Min(endUlrQuoteIndex + 1, href.Length - 1)).Trim();

                    if (url.StartsWith(PrivateConsts.Http, StringComparison.InvariantCultureIgnoreCase) ||
                        url.StartsWith(PrivateConsts.Https, StringComparison.InvariantCultureIgnoreCase))
                    {
                        result = string.Format("href=\"{0}", url);
                    }
                    else
                    {
                        result = string.Format("href=\"{1}{0}", url, PrivateConsts.Http);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// A URL candidate is not a link when nothing but special characters follows its
        /// "http://", "https://" or "www." start, e.g. "www.," at the end of a sentence.
        /// </summary>
        private static bool IsInvalidUrl(string url, char[] specialCharacters)
        {
            string rest = url;
            foreach (var prefix in new[] { PrivateConsts.Https, PrivateConsts.Http, PrivateConsts.Www })
            {
                if (rest.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                {
                    rest = rest.Substring(prefix.Length);
                    break;
                }
            }
            return rest.All(c => specialCharacters.Contains(c));
        }

        private static string PrepareEscapedUrl(string url, char[] specialCharacters, TextLinkToken currentToken, ref int numberOfRemovedCharacters)
        {
            string result = url;

            if (!string.IsNullOrEmpty(result))
            {
                int protocalHttpOffset = 0;
                numberOfRemovedCharacters = 0;

                switch (currentToken.TextLinkTokenType)
                {
                    case TextLinkTokenType.UrlHttp:
                        protocalHttpOffset = PrivateConsts.Http.Length;
                        break;
                    case TextLinkTokenType.UrlHttps:
                        protocalHttpOffset = PrivateConsts.Https.Length;
                        break;
                    case TextLinkTokenType.UrlWww:
                        protocalHttpOffset = PrivateConsts.Www.Length;
                        break;
                    default:
                        break;
                }

                int current = result.Length - 1;

                // The loop checks from the end; both callers run IsInvalidUrl first, so a
                // non-special character exists after the prefix and stops the loop.
                while (specialCharacters.Contains(result[current]) && current >= protocalHttpOffset)
                {
                    current--;
                    numberOfRemovedCharacters++;
                }

                // Escaping happens after trimming, so the count refers to characters of the
                // unescaped candidate, which is what the callers' substrings use.
                result = Uri.EscapeUriString(result.Substring(0, current + 1));
            }

            return result;
        }

        /// <summary>
        /// Scans the text once from left to right, adding a token at each anchor start, anchor end
        /// and bare URL start; lookingForOpenTag makes anchor starts and ends alternate, and URLs
        /// are recorded only outside an anchor.
        /// </summary>
        private static void PrepareTokensMap(string textWithUrls, List<TextLinkToken> tokens, char[] whitespace)
        {
            int index = 0;
            int length = textWithUrls.Length;
            bool lookingForOpenTag = true;

            while (index < length)
            {
                // Matches "<a" in any case at exactly this position; the count is clipped so the
                // search never runs past the end of the text.
                if (textWithUrls.IndexOf(PrivateConsts.AOpen, index, Math.Min(PrivateConsts.AOpen.Length, length - index), StringComparison.CurrentCultureIgnoreCase) == index)
                {
                    if (lookingForOpenTag)
                    {
                        tokens.Add(new TextLinkToken(index, TextLinkTokenType.AOpen));
                        lookingForOpenTag = false;
                    }

                    // Jumps to the next "</a>" so nothing inside the anchor becomes a token;
                    // without one the scan ends.
                    int innerStringEndIndex = textWithUrls.IndexOf(PrivateConsts.AClose, index);
                    if (innerStringEndIndex > 0)
                    {
                        index = innerStringEndIndex;
                    }
                    else
                    {
                        index = length;
                    }

                }
                else if (textWithUrls.IndexOf(PrivateConsts.AClose, index, Math.Min(PrivateConsts.AClose.Length, length - index), StringComparison.CurrentCultureIgnoreCase) == index)
                {
                    // An end tag seen while no anchor is open adds no token but is still skipped.
                    if (!lookingForOpenTag)
                    {
                        tokens.Add(new TextLinkToken(index, TextLinkTokenType.AClose));
                        lookingForOpenTag = true;
                    }

                    index += PrivateConsts.AClose.Length;
                }
                else
                {
                    if (textWithUrls.IndexOf(PrivateConsts.Http, index, Math.Min(PrivateConsts.Http.Length, length - index), StringComparison.CurrentCultureIgnoreCase) == index)
                    {
                        if (lookingForOpenTag)
                        {
                            tokens.Add(new TextLinkToken(index, TextLinkTokenType.UrlHttp));
                        }

                        // A URL runs to the next whitespace and the scan resumes there, so markers
                        // inside the URL are ignored; a URL with no whitespace after it ends the
                        // scan.
                        int indexWithWhitespace = textWithUrls.IndexOfAny(whitespace, index);

                        if (indexWithWhitespace > 0)
                        {
                            index = indexWithWhitespace;
                        }
                        else
                        {
                            index = length;
                        }
                    }
                    else
                    {
                        if (textWithUrls.IndexOf(PrivateConsts.Https, index, Math.Min(PrivateConsts.Https.Length, length - index), StringComparison.CurrentCultureIgnoreCase) == index)
                        {
                            if (lookingForOpenTag)
                            {
                                tokens.Add(new TextLinkToken(index, TextLinkTokenType.UrlHttps));
                            }

                            int indexWithWhitespace = textWithUrls.IndexOfAny(whitespace, index);

                            if (indexWithWhitespace > 0)
                            {
                                index = indexWithWhitespace;
                            }
                            else
                            {
                                index = length;
                            }
                        }
                        else
                        {
                            if (textWithUrls.IndexOf(PrivateConsts.Www, index, Math.Min(PrivateConsts.Www.Length, length - index), StringComparison.CurrentCultureIgnoreCase) == index)
                            {
                                if (lookingForOpenTag)
                                {
                                    tokens.Add(new TextLinkToken(index, TextLinkTokenType.UrlWww));
                                }

                                int indexWithWhitespace = textWithUrls.IndexOfAny(whitespace, index);

                                if (indexWithWhitespace > 0)
                                {
                                    index = indexWithWhitespace;
                                }
                                else
                                {
                                    index = length;
                                }
                            }
                            else
                            {
                                // Nothing starts here, so the scan moves one character on.
                                index++;
                            }
                        }
                    }
                }
            }
        }
    }
}
