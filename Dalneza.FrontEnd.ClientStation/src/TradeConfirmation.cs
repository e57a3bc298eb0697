/*
 * Wraps a notification message that is a trade confirmation and splits its text lazily into a
 * heading, a second line exposed as TimeText, and the remaining body. The first read of any of the
 * three properties runs the parser, which sets all three fields to non-null strings. Later reads
 * return that cached result, including the empty strings left by a failed parse.
 */
using System;

using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation
{
    public class TradeConfirmation : NotificationMessage
    {
        private readonly ILog _log;
        private string _heading;
        private string _body;
        private string _timeText;

        public TradeConfirmation(ILog log, string accountId, int orderId, string confirmation, int messageId = 0,
            long publishId = 0, DateTime? messageTime = null)
            : base(accountId, orderId, confirmation, messageId, publishId, messageTime)
        {
            // These checks run after the base constructor has already received the arguments,
            // because the base call executes first.
            if (log == null)
                throw new ArgumentNullException("log");
            _log = log;
            if (accountId == null)
                throw new ArgumentNullException("accountId");
            if (confirmation == null)
                throw new ArgumentNullException("confirmation");
            if (accountId.Length == 0)
                throw new ArgumentException("Trade confirmation account ID is empty.", "accountId");
            if (confirmation.Length == 0)
                throw new ArgumentException("Trade confirmation text is empty.", "confirmation");
        }

        public TradeConfirmation(ILog log, NotificationMessage message)
            : base(message)
        {
            if (log == null)
                throw new ArgumentNullException("log");
            _log = log;
            // This overload accepts only messages that are already flagged as trade confirmations.
            if (!message.IsTradeConfirmation)
                throw new ArgumentException("Notification message is not a trade confirmation", "message");
        }

        public string Heading
        {
            get
            {
                if (_heading == null)
                    ExtractHeadingAndBody();
                return _heading;
            }
        }

        public string BodyText
        {
            get
            {
                if (_body == null)
                    ExtractHeadingAndBody();
                return _body;
            }
        }

        public string TimeText
        {
            get
            {
                if (_timeText == null)
                    ExtractHeadingAndBody();
                return _timeText;
            }
        }

        private void ExtractHeadingAndBody()
        {
            _heading = "";
            _body = "";
            _timeText = "";
            try
            {
                // Format is like this:
                //   "Order #54546 Confirmation:\r\n" +
                //   "Bought 50,000 CHF/JPY@90.826\r\n" +
                //   "Price Feed  May 26 12:44:19\r\n" +
                //   "Trade confirmation text.\r\n" +

                int idx = Text.IndexOf("\r\n");
                // Without any line break nothing is parsed, all three parts stay empty, and the
                // final check logs a warning.
                if (idx >= 0)
                {
                    _heading = Text.Substring(0, idx).Trim();

                    int idx2 = _heading.IndexOf(":");
                    // Keeps only the text after the first colon; for a first line like "Order #1
                    // Confirmation:" the colon is last, so the heading becomes empty and gains
                    // text only from the time prefix below.
                    if (idx2 >= 0)
                        _heading = _heading.Substring(idx2 + 1).Trim();

                    if (idx < Text.Length)
                    {
                        // Starting one past idx keeps the newline of the line break, which Trim
                        // then removes.
                        string afterHeading = Text.Substring(idx + 1).Trim();
                        int idx3 = afterHeading.IndexOf("\r\n");
                        if (idx3 >= 0)
                        {
                            // MessageTime is preferred over the Time string, and no prefix is
                            // added when the remaining text has no second line break. Under a
                            // right-to-left UI culture, the time is embedded left-to-right and the
                            // rest is marked right-to-left.
                            if (MessageTime != DateTime.MinValue)
                                _heading = RtlUtil.EmbedAsLTRIfCurrentUICultureIsRightToLeft(Formatting.FormatDateTimeSmart(MessageTime))
                                    + RtlUtil.MarkAsRTLIfCurrentUICultureIsRightToLeft(" " + _heading);
                            else if (!string.IsNullOrEmpty(Time))
                                _heading = RtlUtil.EmbedAsLTRIfCurrentUICultureIsRightToLeft(Time) +
                                           RtlUtil.MarkAsRTLIfCurrentUICultureIsRightToLeft(" " + _heading);

                            _timeText = afterHeading.Substring(0, idx3).Trim();
                            afterHeading = afterHeading.Substring(idx3 + 1).Trim();
                        }
                        _body = afterHeading.Trim();
                    }
                }
            }
            catch (ArgumentException ex)
            {
                // Also catches range errors from Substring, since ArgumentOutOfRangeException
                // derives from ArgumentException; the fields keep whatever was set before the
                // throw.
                _log.Error("TradeConfirmation.ExtractHeadingAndBody failed", ex);
            }

            // Missing either the heading or the body counts as a failure: all three parts are
            // cleared and the raw text is logged.
            if (_heading.Length == 0 || _body.Length == 0)
            {
                _heading = _body = _timeText = "";
                _log.Warn("Failed to get heading/body for TradeConfirmation: " + Text);
            }
        }
    }
}
