/*
 * Shows triggered price alerts as an HTML page and reports them back to the server once the user
 * has seen them. AddAlerts puts each alert into the shared DisplayedMessages list, newest first
 * and without duplicates, then shows the form and signals a background loop. That loop runs on a
 * thread-pool thread started by the constructor. It waits until the previous render has finished,
 * builds XML from a snapshot of the messages, turns it into HTML with AlertConfirmation.xsl, and
 * marshals the result to the UI thread. Then it sleeps until the next alert arrives. Confirm and
 * the per-alert order button acknowledge messages through ProcessAlertHasBeenSeen, while Dispose
 * and OnClosed stop the loop by clearing _isRunning and releasing both wait handles.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Xsl;
using System.Threading;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Globalization;
using System.Diagnostics;

using Dalneza.FrontEnd.ClientStation.Modules.Common;
using Dalneza.FrontEnd.ClientStation.Modules.ModuleInfo;
using Dalneza.FrontEnd.ClientStation.Services;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.FrontEnd.ClientStation.Modules.Properties;
using Dalneza.PriceAlerter.SharedCommon.LanguageParser;
using Dalneza.PriceAlerter.SharedCommon.LanguageParser.Condition;
using Dalneza.PriceAlerter.SharedCommon;
using Dalneza.Mits2.Communication;

namespace Dalneza.FrontEnd.ClientStation.Modules.PriceAlerter
{
    internal class AlertConfirmationForm : HtmlMessageBaseForm
    {
        #region Constants

        /// <summary>
        /// BuildXmlDocument writes its element names as literal strings rather than through these
        /// node constants, so renaming a node constant here does not change the XML it produces.
        /// </summary>
        private static class PrivateConsts
        {
            public const string PriceAlertCaption = "PriceAlertCaption";
            public const string InstrumentCaption = "InstrumentCaption";
            public const string ConditionCaption = "ConditionCaption";
            public const string ActualCaption = "ActualCaption";
            public const string TimeDateCaption = "TimeDateCaption";
            public const string CommentCaption = "CommentCaption";
            public const string BuySellCaption = "BuySellCaption";
            public const string MessagesNode = "messages";
            public const string MessageNode = "message";
            public const string AlertDefinitionIdNode = "alertDefinitionId";
            public const string PlaceOrderButtonNode = "placeOrderButton";
            public const string SymbolNode = "symbol";
            public const string SymbolDescriptionNode = "symbolDescription";
            public const string SymbolImagePathNode = "symbolImagePath";
            public const string ConditionStringNode = "conditionString";
            public const string TriggeredValueNode = "triggeredValue";
            public const string TriggeredTimeNode = "triggeredTime";
            public const string TriggeredTimeUtcToolTip = "triggeredTimeUtcToolTip";
            public const string CommentNode = "comment";
            public const string DoesntNeedDividerLineNode = "doesntNeedDividerLine";
            public const string PriceAlerterSymbolImages = "PriceAlerterSymbolImages";
            public const string PNGExtension = ".png";
            public const string NonTradableInstrumentSuffix = "NT";
            /// <summary>
            /// ShowHtml looks up the element with this id in the rendered page and hooks its click
            /// to open the order dialog.
            /// </summary>
            public const string InputAlertDefinitionId = "inpAlertDefinitionId";
        }
        #endregion
        #region private classes

        /// <summary>
        /// Pairs a trigger with a confirmation flag, and equality depends on both. A fresh,
        /// unconfirmed message therefore matches an existing one only while that one is still
        /// unconfirmed, so a trigger equal to an already confirmed one is added again as a new
        /// entry.
        /// </summary>
        private class AlertNotificationMessage : NotificationMessage
        {
            private readonly AlertTriggerInfo _alertTriggerInfo;

            public AlertTriggerInfo AlertTriggerInfo
            {
                get { return _alertTriggerInfo; }
            }

            /// <summary>
            /// ProcessAlertHasBeenSeen sets this flag after reporting the alert, so later
            /// confirmations skip it.
            /// </summary>
            public bool WasConfirmed { get; set; }

            public AlertNotificationMessage(AlertTriggerInfo alertTriggerInfo)
            {
                _alertTriggerInfo = alertTriggerInfo;
                WasConfirmed = false;
            }

            /// <summary>
            /// XORs the hashes of the same two fields that Equals compares, so equal messages
            /// produce equal hashes.
            /// </summary>
            public override int GetHashCode()
            {
                return _alertTriggerInfo.GetHashCode() ^ WasConfirmed.GetHashCode();
            }

            /// <summary>
            /// The as-cast gives null for any other type, and the typed overload returns false for
            /// null.
            /// </summary>
            public override bool Equals(object obj)
            {
                AlertNotificationMessage nm = obj as AlertNotificationMessage;
                return Equals(nm);
            }

            public bool Equals(AlertNotificationMessage other)
            {
                if (other == null)
                    return false;

                if (ReferenceEquals(this, other))
                    return true;

                return _alertTriggerInfo.Equals(other._alertTriggerInfo) && WasConfirmed == other.WasConfirmed;
            }
        }
        #endregion

        /// <summary>
        /// Guards the closing and nulling of both events in Dispose against the loop's waits and
        /// the Set calls on other threads, which all check for null under this lock.
        /// </summary>
        private readonly object _synchronizationObject;

        /// <summary>
        /// Starts unsignaled. AddAlerts sets it to wake the loop for the next render, and as an
        /// AutoResetEvent it lets exactly one wait through for each Set.
        /// </summary>
        private AutoResetEvent _displayWaiter;
        /// <summary>
        /// Starts signaled so the loop's first pass renders straight away. WaitOne consumes the
        /// signal and the render's finally block restores it, so only one render runs at a time.
        /// </summary>
        private AutoResetEvent _readyToDisplay = new AutoResetEvent(true);
        /// <summary>
        /// Caches instruments by GetInstrumentKey and is filled only in BuildXmlDocument.
        /// InputAlertDefinitionId_Click reads it with the indexer, so an alert that was never
        /// rendered throws KeyNotFoundException there, and that handler's catch takes it.
        /// </summary>
        private Dictionary<string, InstrumentData> _instrumentMap;
        /// <summary>
        /// Locks DisplayedMessages for both the insert in AddAlertMessage and the snapshot copy in
        /// GetNotificationMessages.
        /// </summary>
        private readonly object _displayMessagesCacheSyncRoot = new object();
        /// <summary>
        /// Volatile because the UI thread clears the flag while the pool thread reads it in its
        /// loop condition.
        /// </summary>
        private volatile bool _isRunning;
        /// <summary>
        /// This is the culture used to format condition text, prices and times. The loop sets it
        /// when it starts, and SetLocale replaces it later.
        /// </summary>
        private volatile CultureInfo _currentLocale;
        private IContainer components;

        /// <summary>
        /// Starts true. It turns false once AddAlerts adds at least one alert and turns true again
        /// only after Confirm succeeds.
        /// </summary>
        public bool Ready { get; private set; }

        public int DisplayedMessagesCount
        {
            get
            {
                return DisplayedMessages.Count;
            }
        }

        /// <summary>
        /// Passes a null shell, so the null checks below skip owning the main window, reporting to
        /// the server, notifying deletions and opening the order dialog.
        /// </summary>
        protected AlertConfirmationForm() : this(null)
        { }

        /// <summary>
        /// The events and the instrument map must exist before the work item is queued, because the
        /// loop uses them as soon as it starts.
        /// </summary>
        public AlertConfirmationForm(IShell shell) : base(shell, (IConnectionControl)null)
        {
            InitializeComponent();

            _synchronizationObject = new object();
            HideOnClose = true;
            ConfirmOnClose = true;
            DelayEnableCloseOnChanges = true;

            _displayWaiter = new AutoResetEvent(false);
            _instrumentMap = new Dictionary<string, InstrumentData>();
            _isRunning = true;
            Ready = true;
            // Pool threads do not take on the creating thread's cultures, so both are captured
            // here and applied by the loop.
            ThreadPool.QueueUserWorkItem(DisplayMessagesCore, new CultureInfoContainer(CultureInfo.CurrentCulture, CultureInfo.CurrentUICulture));
        }

        #region protected methods

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }

                _isRunning = false;

                // The loop can be blocked in _displayWaiter.WaitOne while it holds
                // _synchronizationObject. Setting the event before taking the lock lets that wait
                // return and the lock free up; without this step the lock below would wait
                // forever.
                if (_displayWaiter != null)
                {
                    _displayWaiter.Set();
                }

                if (_readyToDisplay != null)
                {
                    _readyToDisplay.Set();
                }

                // The handles are closed and nulled under the lock so the loop and
                // DisplayMessages, which check for null under the same lock, never use a closed
                // handle.
                lock (_synchronizationObject)
                {
                    if (_displayWaiter != null)
                    {
                        _displayWaiter.Close();
                        _displayWaiter = null;
                    }

                    if (_readyToDisplay != null)
                    {
                        _readyToDisplay.Close();
                        _readyToDisplay = null;
                    }
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Acknowledges every displayed message in snapshot order, and already confirmed ones are
        /// skipped inside ProcessAlertHasBeenSeen. If one throws a non-critical exception, the
        /// method logs it and returns false with Ready unchanged, but messages processed before the
        /// failure stay confirmed; critical exceptions are rethrown.
        /// </summary>
        protected override bool Confirm()
        {
            bool isConfirmed = false;
            try
            {
                foreach (AlertNotificationMessage alert in GetNotificationMessages())
                {
                    ProcessAlertHasBeenSeen(alert);
                }
                isConfirmed = true;
                Ready = true;
            }
            catch (Exception err)
            {
                if (Util.IsCriticalException(err))
                    throw;

                ClientStation.Log.Error("AlertConfirmationForm.Confirm - alert acknowledge failed.", err);
            }
            return isConfirmed;
        }

        /// <summary>
        /// Runs on the loop thread through BuildHtmlText. It emits one message element per
        /// AlertNotificationMessage in list order, which is newest first. placeOrderButton appears
        /// only for tradable instruments, triggeredValue is left out when the value is NaN, the
        /// tooltip and comment are left out when empty, and doesntNeedDividerLine marks only the
        /// last message.
        /// </summary>
        protected override XmlDocument BuildXmlDocument()
        {
            XmlDocument xmlDocument = new XmlDocument();

            XmlNode messagesNode = xmlDocument.CreateElement("messages");
            xmlDocument.AppendChild(messagesNode);

            NotificationMessage[] messages = GetNotificationMessages();
            for (int mi = 0; mi < messages.Length; mi++)
            {
                AlertNotificationMessage alertInfo = messages[mi] as AlertNotificationMessage;
                if (alertInfo != null)
                {
                    BaseCondition condition = Language.ParseExpression(alertInfo.AlertTriggerInfo.AlertDefinition.TriggerCondition);

                    InstrumentData instrument = null;
                    // For example, UIC 21 with an instrument type whose numeric value is 3 gives
                    // the key "21#3".
                    string instrumentKey = GetInstrumentKey(condition);
                    if (_instrumentMap.ContainsKey(instrumentKey))
                    {
                        instrument = _instrumentMap[instrumentKey];
                    }
                    else
                    {
                        // Invoke runs the lookup on the UI thread and blocks this worker until it
                        // returns. The result is cached so later rebuilds skip the call.
                        instrument = (InstrumentData)Invoke(new GetInstrumentDataByUICCallback(PriceAlerterUtils.GetInstrumentDataByUIC),
                            new object[] { condition.InstrumentUIC, condition.InstrumentType });
                        _instrumentMap[instrumentKey] = instrument;
                    }

                    string symbol = instrument.Symbol;
                    string symbolDescription = instrument.Description;
                    string symbolImagePath = CreateSymbolImage(instrument, instrument.IsTradable);

                    // Uses _currentLocale rather than the thread culture, so SetLocale takes
                    // effect on the next render.
                    string conditionString = Language.GetUserFriendlyCondition(condition, instrument, _currentLocale);

                    string triggeredValue;
                    // Percent-change conditions show the triggered value as a percentage, and all
                    // other functions show it as an instrument price.
                    if (condition.InstrumentFunction == Language.InstrumentFunction.PercentChange)
                    {
                        triggeredValue = PriceAlerterUtils.Formatting.FormatPercentValue(alertInfo.AlertTriggerInfo.TriggeredValue);
                    }
                    else
                    {
                        triggeredValue = PriceAlerterUtils.Formatting.FormatInstrumentPrice(alertInfo.AlertTriggerInfo.TriggeredValue, instrument, _currentLocale);
                    }

                    string triggeredTime = Formatting.FormatDateTimeWithoutSeconds(_currentLocale, alertInfo.AlertTriggerInfo.TriggeredTime, DateTimeFormatFlags.None);
                    string triggeredTimeToolTip = UIHelper.FormatDateTimeToolTip(_currentLocale, alertInfo.AlertTriggerInfo.TriggeredTime, DateTimeFormatType.General, DateTimeToolTipType.ToUTC);

                    string comment = alertInfo.AlertTriggerInfo.Comment;

                    // Compares against all snapshot entries. With three messages, only the one at
                    // index 2 gets the divider-suppression element.
                    bool lastMessage = mi == messages.Length - 1;

                    XmlNode messageNode = xmlDocument.CreateElement("message");
                    messagesNode.AppendChild(messageNode);

                    XmlNode oneMessageNode;

                    if (instrument.IsTradable)
                    {
                        oneMessageNode = xmlDocument.CreateElement("placeOrderButton");
                        messageNode.AppendChild(oneMessageNode);
                    }

                    oneMessageNode = xmlDocument.CreateElement("symbol");
                    messageNode.AppendChild(oneMessageNode);
                    oneMessageNode.InnerText = symbol;

                    oneMessageNode = xmlDocument.CreateElement("symbolDescription");
                    messageNode.AppendChild(oneMessageNode);
                    oneMessageNode.InnerText = symbolDescription;

                    oneMessageNode = xmlDocument.CreateElement("symbolImagePath");
                    messageNode.AppendChild(oneMessageNode);
                    oneMessageNode.InnerText = symbolImagePath;

                    oneMessageNode = xmlDocument.CreateElement("conditionString");
                    messageNode.AppendChild(oneMessageNode);
                    oneMessageNode.InnerText = conditionString;

                    oneMessageNode = xmlDocument.CreateElement("alertDefinitionId");
                    messageNode.AppendChild(oneMessageNode);
                    oneMessageNode.InnerText = alertInfo.AlertTriggerInfo.AlertDefinition.AlertDefinitionID.ToString();

                    // A NaN value is still formatted above, but its element is not written.
                    if (!double.IsNaN(alertInfo.AlertTriggerInfo.TriggeredValue))
                    {
                        oneMessageNode = xmlDocument.CreateElement("triggeredValue");
                        messageNode.AppendChild(oneMessageNode);
                        oneMessageNode.InnerText = triggeredValue;
                    }

                    oneMessageNode = xmlDocument.CreateElement("triggeredTime");
                    messageNode.AppendChild(oneMessageNode);
                    oneMessageNode.InnerText = triggeredTime;

                    if (!String.IsNullOrEmpty(triggeredTimeToolTip))
                    {
                        oneMessageNode = xmlDocument.CreateElement("triggeredTimeUtcToolTip");
                        messageNode.AppendChild(oneMessageNode);
                        oneMessageNode.InnerText = triggeredTimeToolTip;
                    }

                    if (!String.IsNullOrEmpty(comment))
                    {
                        oneMessageNode = xmlDocument.CreateElement("comment");
                        messageNode.AppendChild(oneMessageNode);
                        oneMessageNode.InnerText = comment;
                    }

                    if (lastMessage)
                    {
                        oneMessageNode = xmlDocument.CreateElement("doesntNeedDividerLine");
                        messageNode.AppendChild(oneMessageNode);
                    }
                }
            }

            return xmlDocument;
        }

        /// <summary>
        /// The click handler is attached only after the base reports a successful render, and the
        /// close delay applies only then, with DelayEnableCloseOnChanges set to true by the
        /// constructor.
        /// </summary>
        protected override bool ShowHtml(string html)
        {
            if (base.ShowHtml(html))
            {
                HtmlElement alertDefinitionIdInputElement = Document.GetElementById(PrivateConsts.InputAlertDefinitionId);
                if (alertDefinitionIdInputElement != null)
                {
                    alertDefinitionIdInputElement.Click += InputAlertDefinitionId_Click;
                }

                if (DelayEnableCloseOnChanges)
                {
                    DisableCloseWithTimeout();
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Reads CurrentUICulture of the calling thread, which on the loop thread is the UI culture
        /// captured at construction. A right-to-left culture adds dir=rtl and switches to the RTL
        /// stylesheet, and the caption parameters are passed under the PrivateConsts names.
        /// </summary>
        protected override string BuildHtmlText()
        {
            string html = string.Empty;

            XmlDocument messagesXml = BuildXmlDocument();

            XsltArgumentList arguments = new XsltArgumentList();

            string cssFileName = "Common.css";

            if (CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft)
            {
                arguments.AddParam("dir", string.Empty, "rtl");
                cssFileName = "CommonRtl.css";
            }

            arguments.AddParam(PrivateConsts.PriceAlertCaption, string.Empty, Strings.PriceAlertCaption);
            arguments.AddParam(PrivateConsts.InstrumentCaption, string.Empty, Strings.InstrumentCaption);
            arguments.AddParam(PrivateConsts.ConditionCaption, string.Empty, Strings.ConditionCaption);
            arguments.AddParam(PrivateConsts.ActualCaption, string.Empty, Strings.ActualCaption);
            arguments.AddParam(PrivateConsts.TimeDateCaption, string.Empty, Strings.TimeDateCaption);
            arguments.AddParam(PrivateConsts.CommentCaption, string.Empty, Strings.CommentCaption);
            arguments.AddParam(PrivateConsts.BuySellCaption, string.Empty, ClientStation.Strings.XmlLabelOrderBuySell);

            html = XslTransformHelper.Transform(messagesXml, arguments, "AlertConfirmation.xsl", cssFileName);

            return html;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            if (!DesignMode)
            {
                Icon = ClientStation.Resources.GetApplicationIcon();
            }
        }

        /// <summary>
        /// Stops the loop the same way Dispose does but does not close the handles. Once the loop
        /// exits, nothing in this class restarts it.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            _isRunning = false;
            _displayWaiter.Set();
            _readyToDisplay.Set();

            base.OnClosed(e);
        }
        #endregion

        #region public methods

        /// <summary>
        /// Builds the HTML on the calling thread, usually the loop, and only the ShowHtml step is
        /// marshalled to the UI thread. If the form is disposed or stopped, the HTML is discarded.
        /// On an exception, _readyToDisplay is set again so the next render is not blocked, and the
        /// exception is rethrown to the loop's catch.
        /// </summary>
        public override void DisplayMessages()
        {
            try
            {
                string htmlText = BuildHtmlText();

                if (!IsDisposed && _isRunning)
                {
                    if (InvokeRequired)
                    {
                        Invoke(new DisplayMessagesCallback(DisplayMessages), htmlText);
                    }
                    else
                    {
                        DisplayMessages(htmlText);
                    }
                }
            }
            catch
            {
                lock (_synchronizationObject)
                {
                    if (_readyToDisplay != null)
                    {
                        _readyToDisplay.Set();
                    }
                }
                throw;
            }
        }

        /// <summary>
        /// Returns false for an empty sequence and changes nothing. Otherwise it returns true even
        /// when every alert was a duplicate. For example, with two infos it adds both, clears
        /// Ready, shows the form owned by the main window if it is hidden, brings it to front and
        /// wakes the loop.
        /// </summary>
        public bool AddAlerts(IEnumerable<AlertTriggerInfo> alertTriggerInfos)
        {
            bool messageAdded = false;
            foreach (var ati in alertTriggerInfos)
            {
                AddAlertMessage(ati);
                messageAdded = true;
            }

            if (!messageAdded)
            {
                return false;
            }

            Ready = false;

            if (!Visible && Shell != null)
            {
                Show((IWin32Window)Shell.MainWindow);
            }

            BringToFront();
            _displayWaiter.Set();
            return true;
        }

        /// <summary>
        /// An unknown culture name makes the CultureInfo constructor throw before the field
        /// changes.
        /// </summary>
        public void SetLocale(string locale)
        {
            _currentLocale = new CultureInfo(locale);
        }

        /// <summary>
        /// Turns off both close flags first so that this Close call bypasses the hide-on-close and
        /// confirm-on-close settings.
        /// </summary>
        public void CloseWithoutAlertsConfirmation()
        {
            HideOnClose = false;
            ConfirmOnClose = false;
            Close();
        }

        private void AlertConfirmationForm_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                ProcessKeyUp(e);
            }
            catch (Exception err)
            {
                ExceptionHandling.HandleException(err);
            }
        }

        /// <summary>
        /// The clicked element's Name must hold the alert definition id in decimal; otherwise
        /// Int32.Parse throws and the catch handles it. Only the first message with that id is
        /// used: it opens the order dialog for that message's cached instrument and account, then
        /// acknowledges only that alert.
        /// </summary>
        private void InputAlertDefinitionId_Click(object sender, HtmlElementEventArgs e)
        {
            try
            {
                HtmlElement alertDefinitionIdInputElement = sender as HtmlElement;
                int alertDefinitionId = Int32.Parse(alertDefinitionIdInputElement.Name);
                foreach (var nm in GetNotificationMessages())
                {
                    AlertNotificationMessage alertInfo = nm as AlertNotificationMessage;
                    if (alertInfo != null && alertInfo.AlertTriggerInfo.AlertDefinition.AlertDefinitionID == alertDefinitionId)
                    {
                        BaseCondition condition = Language.ParseExpression(alertInfo.AlertTriggerInfo.AlertDefinition.TriggerCondition);
                        string instrumentKey = GetInstrumentKey(condition);
                        InstrumentData instrument = _instrumentMap[instrumentKey];

                        if (Shell != null)
                        {
                            PriceAlerterUtils.CallPlaceOrderDialog(instrument, alertInfo.AlertTriggerInfo.ServerMessage.AccountId, Shell);
                        }

                        ProcessAlertHasBeenSeen(alertInfo);

                        break;
                    }
                }
            }
            catch (Exception err)
            {
                ExceptionHandling.HandleException(err);
            }
        }

        #endregion

        #region private methods

        /// <summary>
        /// Copies the list under the lock so callers can iterate, and even confirm messages,
        /// without holding the lock while AddAlertMessage inserts.
        /// </summary>
        private NotificationMessage[] GetNotificationMessages()
        {
            NotificationMessage[] messages;
            lock (_displayMessagesCacheSyncRoot)
            {
                messages = new NotificationMessage[DisplayedMessages.Count];
                DisplayedMessages.CopyTo(messages);
            }
            return messages;
        }

        private string GetInstrumentKey(BaseCondition condition)
        {
            return String.Format("{0}#{1}", condition.InstrumentUIC, (int)condition.InstrumentType);
        }

        /// <summary>
        /// Returns the path of the icon file written for the instrument's icon id, which
        /// BuildXmlDocument puts in symbolImagePath.
        /// </summary>
        private string CreateSymbolImage(InstrumentData instrument, bool isTradableInstrument)
        {
            int id = UIHelper.GetInstrumentIconId(instrument);

            return UIHelper.WriteResourceIconToFile(id);
        }

        /// <summary>
        /// Escape only hides the form and does not confirm any alert.
        /// </summary>
        private void ProcessKeyUp(KeyEventArgs e)
        {
            Keys key = e.KeyCode;

            if (key == Keys.Escape)
            {
                Hide();
            }
        }

        /// <summary>
        /// The foreach casts every DisplayedMessages item to AlertNotificationMessage, so any other
        /// NotificationMessage type in the list would throw InvalidCastException. A new message
        /// goes to index 0 so the newest shows first, and HasChanges is set only when a message is
        /// actually inserted.
        /// </summary>
        private void AddAlertMessage(AlertTriggerInfo alertTriggerInfo)
        {
            AllowChanges = true;
            var alertNotificationMessage = new AlertNotificationMessage(alertTriggerInfo);
            lock (_displayMessagesCacheSyncRoot)
            {
                bool messageAlreadyExist = false;
                foreach (AlertNotificationMessage nm in DisplayedMessages)
                {
                    if (alertNotificationMessage.Equals(nm))
                    {
                        messageAlreadyExist = true;
                        break;
                    }
                }

                if (!messageAlreadyExist)
                {
                    DisplayedMessages.Insert(0, alertNotificationMessage);
                    HasChanges = true;
                }
            }
        }

        /// <summary>
        /// Do not call this method.
        /// </summary>
        public override bool AddMessage(NotificationMessage message)
        {
            // Throws so that messages can only arrive wrapped as AlertNotificationMessage through
            // AddAlerts.
            throw new NotSupportedException("This method is not supported, use AddAlertMessage instead.");
        }

        /// <summary>
        /// Do not call this method.
        /// </summary>
        public override bool AddMessages(ICollection<NotificationMessage> messages)
        {
            // Throws for the same reason as AddMessage.
            throw new NotSupportedException("This method is not supported, use AddAlertMessage instead.");
        }

        /// <summary>
        /// Sends seven parameters: id, "every" or "next", symbol, value type, operator, threshold
        /// and triggered value. Any operator other than GreaterOrEqual is sent as "&lt;=". For
        /// example, a non-recurring price alert 42 with &gt;= 1.25 triggered at 1.2512 sends
        /// "42","next",symbol,type,"&gt;=","1.25","1.2512". A NaN triggered value is sent as "*",
        /// or "* %" for percent conditions. WasConfirmed is set last, so if an earlier step throws,
        /// the alert stays unconfirmed and is retried on the next Confirm.
        /// </summary>
        private void ProcessAlertHasBeenSeen(AlertNotificationMessage ati)
        {
            if (!ati.WasConfirmed)
            {
                BaseCondition condition = Language.ParseExpression(ati.AlertTriggerInfo.AlertDefinition.TriggerCondition);
                InstrumentData instrument = PriceAlerterUtils.GetInstrumentDataByUIC(condition.InstrumentUIC, condition.InstrumentType);
                string[] conditionParams = new string[7];
                conditionParams[0] = ati.AlertTriggerInfo.AlertDefinition.AlertDefinitionID.ToString();
                conditionParams[1] = ati.AlertTriggerInfo.AlertDefinition.IsRecurring ? "every" : "next";
                conditionParams[2] = instrument.Symbol;
                conditionParams[3] = Utility.GetConditionValueType(condition).ToString();
                conditionParams[4] = condition.ConditionOperator == Language.Operator.GreaterOrEqual ? ">=" : "<=";
                bool triggeredValueIsNaN = Double.IsNaN(ati.AlertTriggerInfo.TriggeredValue);

                if (Utility.GetConditionValueType(condition) == InstrumentPropertyType.PercentChange)
                {
                    conditionParams[5] = PriceAlerterUtils.Formatting.FormatPercentValue(condition.Value);
                    conditionParams[6] = !triggeredValueIsNaN ? PriceAlerterUtils.Formatting.FormatPercentValue(ati.AlertTriggerInfo.TriggeredValue) : "* %";
                }
                else
                {
                    conditionParams[5] = condition.Value.ToString(CultureInfo.InvariantCulture);
                    conditionParams[6] = !triggeredValueIsNaN ? ati.AlertTriggerInfo.TriggeredValue.ToString(CultureInfo.InvariantCulture) : "*";
                }

                if (Shell != null)
                {
                    Shell.Connection.ServerEventMessageSeen(ati.AlertTriggerInfo.ServerMessage, LogType.PriceAlertNotificationConfirmed, conditionParams);
                }

                // A null IsRecurring sends no notification. Only an explicit false announces the
                // alert as deleted.
                if (ati.AlertTriggerInfo.IsRecurring.HasValue)
                {
                    if (!ati.AlertTriggerInfo.IsRecurring.Value && Shell != null)
                    {
                        Shell.Notify(this, new NotifyEventArgs(ClientStationEvent.PriceAlerterAlertDeleted, new AlertDeletedNotificationInfo(ati.AlertTriggerInfo.AlertDefinition.AlertDefinitionID, AlertDeletedNotificationInfo.NotificationWay.FromServerToAllTriggered)));
                    }
                }

                ati.WasConfirmed = true;
            }
        }

        /// <summary>
        /// Runs on the pool thread until _isRunning is false. A typical pass starts with
        /// _readyToDisplay already signaled, renders the empty list and blocks on _displayWaiter.
        /// AddAlerts then wakes it, it takes the ready signal restored by the previous render's
        /// finally block, and it renders again. Exceptions are logged at Debug level, and the loop
        /// then waits for the next alert instead of retrying immediately.
        /// </summary>
        private void DisplayMessagesCore(object state)
        {
            CultureInfoContainer cultureContainer = state as CultureInfoContainer;
            Thread.CurrentThread.CurrentCulture = cultureContainer.Culture;
            Thread.CurrentThread.CurrentUICulture = cultureContainer.UICulture;
            _currentLocale = cultureContainer.Culture;

            do
            {
                try
                {
                    if (_isRunning && _readyToDisplay != null)
                    {
                        _ = _readyToDisplay.WaitOne();
                    }

                    if (_isRunning)
                    {
                        DisplayMessages();
                    }

                    // The loop waits while holding the lock so Dispose cannot close this handle
                    // under it. Dispose sets the event before locking to release the wait.
                    lock (_synchronizationObject)
                    {
                        if (_displayWaiter != null)
                        {
                            _ = _displayWaiter.WaitOne();
                        }
                    }
                }
                catch (Exception err)
                {
                    ClientStation.Log.Debug("PriceAlerter.DisplayMessagesCore unexpected error.", err);

                    // A failed render still waits for new alerts before the next attempt.
                    lock (_synchronizationObject)
                    {
                        if (_isRunning && _displayWaiter != null)
                        {
                            _ = _displayWaiter.WaitOne();
                        }
                    }
                }

            } while (_isRunning);
        }

        /// <summary>
        /// Carries both cultures through the single state argument of QueueUserWorkItem.
        /// </summary>
        private class CultureInfoContainer
        {
            public CultureInfoContainer(CultureInfo culture, CultureInfo uiCulture)
            {
                Culture = culture;
                UICulture = uiCulture;
            }

            public CultureInfo Culture { get; set; }

            public CultureInfo UICulture { get; set; }
        }

        /// <summary>
        /// Lets DisplayMessages pass the built HTML to Invoke so it runs on the UI thread.
        /// </summary>
        private delegate void DisplayMessagesCallback(string html);
        /// <summary>
        /// Lets BuildXmlDocument run the instrument lookup on the UI thread through Invoke.
        /// </summary>
        private delegate InstrumentData GetInstrumentDataByUICCallback(int uic, InstrumentType instrumentType);

        /// <summary>
        /// Runs on the UI thread. The finally block sets _readyToDisplay even if ShowHtml throws,
        /// so the loop's next WaitOne cannot block forever, and it does so under the lock so a
        /// handle that Dispose is closing is never set.
        /// </summary>
        private void DisplayMessages(string html)
        {
            try
            {
                _ = ShowHtml(html);
            }
            finally
            {
                lock (_synchronizationObject)
                {
                    if (_readyToDisplay != null)
                    {
                        _readyToDisplay.Set();
                    }
                }
            }
        }

        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// KeyPreview lets the form get key events before its child controls, which is how Escape
        /// reaches AlertConfirmationForm_KeyUp.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(AlertConfirmationForm));
            SuspendLayout();

            resources.ApplyResources(buttonClose, "buttonClose");
            resources.ApplyResources(buttonPrint, "buttonPrint");
            resources.ApplyResources(pnlBrowser, "pnlBrowser");
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            KeyPreview = true;
            Name = nameof(AlertConfirmationForm);
            KeyUp += new KeyEventHandler(AlertConfirmationForm_KeyUp);

            ResumeLayout(false);
        }

        #endregion
    }
}
