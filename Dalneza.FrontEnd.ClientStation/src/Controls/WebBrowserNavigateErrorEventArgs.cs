/*
 * Carries the details of a failed browser navigation (address, frame name and status code) to
 * event handlers, together with a Cancel flag they can change. It also turns a small set of status
 * codes into readable messages.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel.Design;
using System.Drawing.Design;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
    public class WebBrowserNavigateErrorEventArgs : EventArgs
    {
        /// <summary>
        /// Sets every property once; after construction only Cancel can be changed.
        /// </summary>
        public WebBrowserNavigateErrorEventArgs(string url, string frame, int statusCode, bool cancel)
        {
            Url = url;
            Frame = frame;
            StatusCode = statusCode;
            Cancel = cancel;
        }

        public string Url { get; private set; }
        public string Frame { get; private set; }
        public int StatusCode { get; private set; }
        /// <summary>
        /// Unlike the other properties, this has a public setter, so a handler can change the value
        /// the event was raised with.
        /// </summary>
        public bool Cancel { get; set; }

        /// <summary>
        /// Returns a message for known codes and an empty string for any other code, so callers
        /// should check for empty text before showing it.
        /// </summary>
        public string StatusCodeText
        {
            get
            {
                // The cast to uint lets negative int codes match the large case values; for
                // example, -2146697205 becomes 2148270091 (0x800C000B), while 404 and 503 stay the
                // same.
                switch ((uint)StatusCode)
                {
                    case 404: // 404 - page not found
                        {
                            // Read from the localized Strings resources, unlike the other
                            // messages, which are fixed English text.
                            return ClientStation.Strings.BrowserPage404Error;
                        }

                    case 503: // 503 - service unavailable
                        {
                            return "Service unavailable.";
                        }

                    // browser network errors:
                    case 2148270091: // 0x800C000B
                        {
                            return "The Internet connection has timed out.";
                        }

                    case 2148270084: // 0x800C0004
                        {
                            return "The attempt to connect to the Internet has failed.";
                        }

                    case 2148270085: // 0x800C0005
                        {
                            return "The server or proxy was not found. Make sure TLS settings are enabled in the Windows Internet Options.";
                        }

                    case 2148270087: // 0x800C0007
                        {
                            return "An Internet connection was established, but the data cannot be retrieved.";
                        }

                    case 2148270088: // 0x800C0008
                        {
                            return "The download has failed (the connection was interrupted).";
                        }

                    case 2148270089: // 0x800C0009
                        {
                            return "Authentication is needed to access the object.";
                        }

                    case 2148270105: // 0x800C0019
                        {
                            return "The SSL certificate is invalid.";
                        }
                }

                // Reached for any code not listed above, including 0.
                return "";
            }
        }
    }
}
