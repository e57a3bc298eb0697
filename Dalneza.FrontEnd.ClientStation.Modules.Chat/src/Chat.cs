/*
 * Keeps a time-ordered set of chat messages, adds messages received from the chat connection and
 * messages the user types, and saves the whole set to an XML log file named per user and host.
 * Each change rebuilds an XML history document, transforms it with Chat.xsl into HTML and replaces
 * the page in the embedded browser wrapper. RefreshControlLayout places the input and output
 * panels in the split container; it waits for OnResize while the control has no size. Layout, time
 * display and text size are read from and written to the workspace's persisted state. When the
 * trade-maker feature is on, newly seen active trade ideas are written into the chat as messages.
 */
namespace Dalneza.FrontEnd.ClientStation.Modules
{
	using Dalneza.FrontEnd.ClientStation.Controls;
	using Dalneza.FrontEnd.ClientStation.Types;
	using Dalneza.FrontEnd.Utils;
	using Dalneza.Mits2.Communication.Clients;
	using Dalneza.Mits2.Communication.Clients.Internal;
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using System.Globalization;
	using System.IO;
	using System.Linq;
	using System.Runtime.CompilerServices;
	using System.Text.RegularExpressions;
	using System.Threading;
	using System.Windows.Forms;
	using System.Xml;
	using System.Xml.Xsl;
	using Formatting = Dalneza.FrontEnd.ClientStation.Formatting;

	/// <summary>
	/// Class with a main functionality to chat.
	/// </summary>
	public class Chat : ModulePlugIn
	{
		#region Fields

		/// <summary>
		/// Sorted by ChatMessageComparer: by Time, then by the order in which the comparer first
		/// saw each message. Every render and every export walks this set in that order.
		/// </summary>
		private readonly SortedSet<ChatMessage> _chatMessages;
		/// <summary>
		/// Set when a layout refresh is asked for while Height or Width is 0; OnResize clears it
		/// and runs the refresh once the control has a size.
		/// </summary>
		private bool _refreshLayoutDeferred;
		private IChat _chatConnection;
		private IClientInformation _clientInformation;
		private BrowserWrapper _wrapper;
		private bool _showInputOnTop;
		private bool _showMessageTime = true;
		/// <summary>
		/// Passed to the stylesheet as the "showbroadcast" parameter.
		/// </summary>
		private bool _showBroadcasts = true;
		/// <summary>
		/// -1 means "use the shell's common text size"; 0 to 4 run from smallest to largest,
		/// matching the context menu tags. The initial 2 applies until ModuleInitializeState loads
		/// a value, whose default there is -1.
		/// </summary>
		private int _textSize = 2;
		/// <summary>
		/// -1 means "keep the current height of the panel holding the input"; other values become
		/// that panel's height in RefreshControlLayout.
		/// </summary>
		private int _inputPanelHeight = -1;
		private ITradeMakerSupport _tradeMakerSupport;
		/// <summary>
		/// Local cache of trade ideas already taken in, looked up by id so that each idea is
		/// written into the chat at most once.
		/// </summary>
		private readonly TradeIdeaList _tradeIdeaList;
		private System.Windows.Forms.Timer _timerDisplayBeep;
		/// <summary>
		/// Stays false until the first processed trade idea update, so that first batch only fills
		/// the cache and writes nothing into the chat.
		/// </summary>
		private bool _tradeIdeaListInitialized;
		/// <summary>
		/// Either "ltr" or "rtl", taken from the current UI culture. It mirrors the controls in
		/// RefreshControlLayout and is passed to the stylesheet as "dir".
		/// </summary>
		private string _direction = "ltr";
		/// <summary>
		/// Set when a message is received. The next click, focus, typing or send clears it and
		/// raises a single ChatDisplayedUnread notification.
		/// </summary>
		private bool _chatDisplayedQueued;

		#endregion

		#region Constructors

		/// <summary>
		/// Constructor.
		/// </summary>
		public Chat()
		{
			// The set needs its own comparer instance, because the comparer holds the sequence
			// numbers used to break ties between messages with the same Time.
			_chatMessages = new SortedSet<ChatMessage>(new ChatMessageComparer());
			_tradeIdeaList = new TradeIdeaList();

			InitializeComponent();
		}
		#endregion

		protected override void Dispose(bool disposing)
		{
			// The IsDisposed check keeps a second Dispose call from unsubscribing or disposing the
			// services again.
			if (!IsDisposed && disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
				if (_clientInformation != null)
				{
					// Subscriptions that point back to this module are removed before the client
					// information service is disposed and released.
					_clientInformation.UnsubscribeAll(this);
					_clientInformation.Dispose();
					_clientInformation = null;
				}
				if (_chatConnection != null)
				{
					// The ChatReceived handler is detached first, so the connection no longer
					// calls into a module that is being torn down.
					_chatConnection.ChatReceived -= chatconnection_ChatReceived;
					_chatConnection.Dispose();
					_chatConnection = null;
				}

				if (_tradeMakerSupport != null)
				{
					// Only the handler is detached and the reference dropped; this method does not
					// dispose the trade-maker service.
					_tradeMakerSupport.TradeIdeaListUpdated -= tradeMakerSupport_TradeIdeaListUpdated;
					_tradeMakerSupport = null;
				}
			}
			base.Dispose(disposing);
		}

		#region Protected methods

		/// <summary>
		/// Initializes Chat module.
		/// </summary>
		protected override void ModuleInitialize()
		{
			try
			{
				ShellSetCaption(Strings.DealerChat);

				// The receive handler is attached before anything else; any later step that throws
				// is caught below, which leaves the module initialized only up to that step.
				_chatConnection = ServiceProvider.GetService<IChat>();
				_chatConnection.ChatReceived += chatconnection_ChatReceived;

				//ClientID is unique throughout the server
				ChatMessage.ClientName = ServerConnection.ClientId.ToString(CultureInfo.InvariantCulture);
				// The client id is used as ClientName until RefreshClients calls back;
				// OnClientsUpdated then replaces it with the client's name.
				_clientInformation = ServiceProvider.GetService<IClientInformation>();
				_clientInformation.RefreshClients(clientInformation_ClientsUpdated, false);

				// _direction must be set before RefreshControlLayout, which mirrors the controls
				// from it.
				DetermineRTL();

				// -1 ("use common setting") resolves to the shell's text size. This has no effect
				// while the browser wrapper has not been created yet.
				SetTextSize(_textSize == -1 ? Shell.Settings.TextSize : _textSize);

				RefreshControlLayout(_showInputOnTop, _inputPanelHeight);

				// This only fills _chatMessages from disk. The history is drawn by the next
				// RefreshHistory, for example the one run when the browser document initializes.
				ImportChatHistory();

				HandleMifidChatDisclaimer();
				// Trade ideas are subscribed to only when the shell has the advertising feature
				// enabled; otherwise _tradeMakerSupport stays null.
				if (((IShell)Shell).IsFeatureEnabled(ClientStationFeature.TradeMakerAdvertising))
				{
					_tradeMakerSupport = ServiceProvider.GetService<ITradeMakerSupport>();
					_tradeMakerSupport.TradeIdeaListUpdated += tradeMakerSupport_TradeIdeaListUpdated;
				}
			}
			catch (Exception ex)
			{
				// Non-critical errors are shown to the user and logged, and initialization stops
				// at the failing step. Critical exceptions are rethrown.
				UserMessage.Error(Strings.ErrorInitializingModule);
				ClientStation.Log.Error("Error initializing the chat module: " + ex.Message);
				if (Util.IsCriticalException(ex))
					throw;
			}
		}

		protected override Control GetControlToFocusOnCreation()
		{
			return txtMessage;
		}

		/// <summary>
		/// Returns an empty string for messages that are not trade-maker ideas. For ideas, it
		/// writes the instrument's icon resource to a file and returns that file's location for the
		/// stylesheet.
		/// </summary>
		private static string GetTradeMakerIcon(ChatMessage m)
		{
			string iconLocation = string.Empty;
			if (m.IsTradeMakerIdea)
			{
				int iconId = UIHelper.GetInstrumentIconId(m.InstrumentType, m.InstrumentSubType, ContractIconType.TradeIdea);
				iconLocation = UIHelper.WriteResourceIconToFile(iconId);
			}
			return iconLocation;
		}

		/// <summary>
		/// Initialized if required when module was already initialized once.
		/// </summary>
		/// <param name="parameters">Parameters that were sent to the module</param>
		protected override bool DoModuleInitializeForReuse(ModuleParameters parameters)
		{
			// On reuse the module is only made visible again; its messages, connection and layout
			// are kept as they are.
			ShellSetVisibility(true);
			// Returns true to indicate a reuse was successful. Prevent re-initialization.
			return true;
		}

		/// <summary>
		/// Processes shell's events.
		/// </summary>
		/// <param name="sender">Object that raized an event</param>
		/// <param name="e">Event information</param>
		protected override void ModuleOnNotify(object sender, NotifyEventArgs e)
		{
			// The module is disabled whenever the connection state changes and enabled again once
			// login completes. Other events are ignored.
			switch (e.EventType)
			{
				case ClientStationEvent.IsConnectedChanged:
					Enabled = false;
					break;
				case ClientStationEvent.IsLoginCompleteChanged:
					Enabled = true;
					break;
			}
		}

		/// <summary>
		/// Handles the event when module locale is changed.
		/// </summary>
		/// <param name="sender">Object that raised the event</param>
		/// <param name="e">Event Parameters</param>
		protected override void ModuleOnLocaleChanged(object sender, LocaleChangedEventArgs e)
		{
			// Recomputes the direction from the new UI culture and re-renders, so the stylesheet
			// receives the new "dir" value.
			DetermineRTL();

			RefreshHistory();
		}

		protected override void ModuleOnTextSizeChanged(object sender, TextSizeChangedEventArgs e)
		{
			// Apply only if text size is set to "Use common setting".
			if (_textSize == -1)
			{
				// The module follows the shell's text size only while its own setting is -1.
				SetTextSize(e.TextSize);
			}
		}

		/// <summary>
		/// If module was initialized from workspace, this method will be called with persisted data.
		/// </summary>
		/// <param name="data">Contains persisted data</param>
		public override void ModuleInitializeState(IPersistedDataGetter data)
		{
			try
			{
				if (data != null)
				{
					// Missing keys fall back to these defaults: input at the bottom, times shown,
					// common text size, and current panel height.
					_showInputOnTop = data.GetValue("ShowInputOnTop", false);
					_showMessageTime = data.GetValue("ShowMessageTime", true);
					_textSize = data.GetValue("TextSize", -1);
					_inputPanelHeight = data.GetValue("InputPanelHeight", -1);
				}

				// Runs even when data is null, so the designer layout is rearranged to match the
				// defaults. It is deferred if the control has no size yet.
				RefreshControlLayout(_showInputOnTop, _inputPanelHeight);
			}
			catch (Exception ex)
			{
				UserMessage.Error(Strings.ErrorLoadingSettings, ex);
				ClientStation.Log.Error("Error importing chat-settings: " + ex.Message);
				if (Util.IsCriticalException(ex))
					throw;
			}
		}

		/// <summary>
		/// Called when the system tries to persist the state of the module.
		/// </summary>
		/// <param name="data">Contains persisted data</param>
		/// <param name="workspaceClosing">Indicates if workspace is about to close</param>
		public override void ModulePersistState(IPersistedDataSetter data, bool workspaceClosing)
		{
			data.SetValue("ShowInputOnTop", _showInputOnTop);
			data.SetValue("ShowMessageTime", _showMessageTime);
			data.SetValue("TextSize", _textSize);
			// The input height is read from whichever split panel currently holds pnlInput. If
			// neither holds it, the last known value is saved.
			if (splitContainer.Panel1.Controls.Contains(pnlInput))
			{
				_inputPanelHeight = splitContainer.Panel1.Height;
			}
			else if (splitContainer.Panel2.Controls.Contains(pnlInput))
			{
				_inputPanelHeight = splitContainer.Panel2.Height;
			}
			data.SetValue("InputPanelHeight", _inputPanelHeight);
		}

		/// <summary>
		/// Suspends the module.
		/// </summary>
		protected override void ModuleSuspend()
		{ }

		/// <summary>
		/// Resumes the module.
		/// </summary>
		protected override void ModuleResume()
		{
			// Only when the input is at the bottom is the view scrolled to the "bottomobj"
			// element, so the newest messages show again on resume.
			if (_wrapper != null && !_showInputOnTop)
			{
				_wrapper.ScrollIntoView("bottomobj", false);
			}
		}

		/// <summary>
		/// Prints the contents of the chat control.
		/// </summary>
		public override void ModulePrint()
		{
			// Nothing happens until the browser wrapper exists.
			if (_wrapper != null)
			{
				_wrapper.InternalBrowser.ShowPrintDialog();
			}
		}

		/// <summary>
		/// Displays the print preview for Chat module.
		/// </summary>
		public override void ModulePrintPreview()
		{
			if (_wrapper != null)
			{
				_wrapper.InternalBrowser.ShowPrintPreviewDialog();
			}
		}

		/// <summary>
		/// Builds module's context menu.
		/// </summary>
		/// <param name="sender">Object that raised the event</param>
		/// <param name="menu">Menu to build</param>
		protected override void ModuleBuildContextMenu(object sender, ContextMenuStrip menu)
		{
			// The menu is rebuilt on each request, and every item's checked or enabled state is
			// read from the module's current state.
			ToolStripMenuItem itemCopy = ContextMenuHelper.MakeModuleMenuCopyItem(mnuCopy_Click);
			ToolStripMenuItem itemInputTop = new ToolStripMenuItem_WithClickCleanup(Strings.ContextMenuInputFieldOnTop, null, mnuInputFieldOnTop_Click);
			ToolStripMenuItem itemTime = new ToolStripMenuItem_WithClickCleanup(Strings.ContextMenuShowMessageTime, null, mnuShowMessageTime_Click);
			ToolStripMenuItem itemClear = new ToolStripMenuItem_WithClickCleanup(Strings.ContextMenuClear, null, mnuClear_Click);

			ToolStripMenuItem notificationsItem = new ToolStripMenuItem_WithClickCleanup(Strings.ContextMenuNotifications);
			// Go by the texts and handlers, not the variable names: itemSoundNotify toggles the
			// show-window setting and itemPopupNotify toggles the play-sound setting. Their
			// Checked values below match this.
			ToolStripMenuItem itemSoundNotify = new ToolStripMenuItem_WithClickCleanup(Strings.ContextMenuPopUpChatOnMessage, null, mnuPopUpChatOnMessage_Click);
			ToolStripMenuItem itemPopupNotify = new ToolStripMenuItem_WithClickCleanup(Strings.ContextMenuPlaySoundOnMessage, null, mnuPlaySoundOnMessage_Click);

			ToolStripMenuItem textSizeItem = new ToolStripMenuItem_WithClickCleanup(Strings.ContextMenuTextSize);
			ToolStripMenuItem textSizeSubDefault = new ToolStripMenuItem_WithClickCleanup(Strings.OptionsTextSizeDefault, null, mnuTextSizeChange_Click);
			ToolStripMenuItem textSizeSubLargest = new ToolStripMenuItem_WithClickCleanup(Strings.OptionsTextSizeLargest, null, mnuTextSizeChange_Click);
			ToolStripMenuItem textSizeSubLarger = new ToolStripMenuItem_WithClickCleanup(Strings.OptionsTextSizeLarger, null, mnuTextSizeChange_Click);
			ToolStripMenuItem textSizeSubMedium = new ToolStripMenuItem_WithClickCleanup(Strings.OptionsTextSizeMedium, null, mnuTextSizeChange_Click);
			ToolStripMenuItem textSizeSubSmaller = new ToolStripMenuItem_WithClickCleanup(Strings.OptionsTextSizeSmaller, null, mnuTextSizeChange_Click);
			ToolStripMenuItem textSizeSubSmallest = new ToolStripMenuItem_WithClickCleanup(Strings.OptionsTextSizeSmallest, null, mnuTextSizeChange_Click);

			// Copy is enabled only while the browser has a selection.
			itemCopy.Enabled = _wrapper.HasSelection;

			itemInputTop.Checked = _showInputOnTop;
			itemTime.Checked = _showMessageTime;
			itemSoundNotify.Checked = Shell.Settings.ChatNotificationShowWindow;
			itemPopupNotify.Checked = Shell.Settings.ChatNotificationPlaySound;
			itemClear.Enabled = _chatMessages.Count > 0;

			// Each text size item carries its level in Tag; mnuTextSizeChange_Click parses it back
			// into _textSize.
			textSizeSubDefault.Checked = _textSize == -1;
			textSizeSubDefault.Tag = -1;
			textSizeSubLargest.Checked = _textSize == 4;
			textSizeSubLargest.Tag = 4;
			textSizeSubLarger.Checked = _textSize == 3;
			textSizeSubLarger.Tag = 3;
			textSizeSubMedium.Checked = _textSize == 2;
			textSizeSubMedium.Tag = 2;
			textSizeSubSmaller.Checked = _textSize == 1;
			textSizeSubSmaller.Tag = 1;
			textSizeSubSmallest.Checked = _textSize == 0;
			textSizeSubSmallest.Tag = 0;

			notificationsItem.DropDown.ImageList = menu.ImageList;
			notificationsItem.DropDownItems.AddRange(new ToolStripItem[] {
																			 itemSoundNotify,
																			 itemPopupNotify
																		 });
			textSizeItem.DropDown.ImageList = menu.ImageList;
			textSizeItem.DropDownItems.AddRange(new ToolStripItem[] {
																		textSizeSubDefault,
																		new ToolStripSeparator(),
																		textSizeSubLargest,
																		textSizeSubLarger,
																		textSizeSubMedium,
																		textSizeSubSmaller,
																		textSizeSubSmallest
																	});

			// The resulting order is: copy, separator, input-on-top, show-time, the notifications
			// submenu, separator, clear.
			menu.Items.AddRange(new ToolStripItem[] {
														itemCopy,
														new ToolStripSeparator(),
														itemInputTop,
														itemTime,
														notificationsItem,
												   		new ToolStripSeparator(),
														itemClear
													});
		}
		#endregion

		#region Private methods

		private void CreateBrowser()
		{
			// The wrapper is created only once, from OnLoad. Later calls keep the existing
			// instance and its handlers.
			if (_wrapper == null)
			{
				_wrapper = new BrowserWrapper
				{
					Dock = DockStyle.Fill
				};
				pnlOutput.Controls.Add(_wrapper);
				// Focusing or clicking the history counts as reading it and releases a queued
				// unread notification.
				_wrapper.GotFocus += HandleQueuedNotification;
				_wrapper.Click += HandleQueuedNotification;
				_wrapper.RequestContextMenu += wrapper_RequestContextMenu;
				_wrapper.TradeMakerTradeIdeaSelected += wrapper_TradeMakerTradeIdeaSelected;
				// The history is rendered once the browser's document is ready, including any
				// messages imported before that point.
				_wrapper.DocumentInitialized += WrapperDocumentInitialized;
			}
		}

		private void WrapperDocumentInitialized(object sender, EventArgs e)
		{
			RefreshHistory();
		}

		private void SetTextSize(int size)
		{
			// Ignored when the wrapper is not yet created.
			if (_wrapper != null)
			{
				_wrapper.SetZoomFactor(size);
			}
		}

		private void DetermineRTL()
		{
			_direction = CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft ? "rtl" : "ltr";
		}

		/// <summary>
		/// Resize events handler. Unless there is an assignment we can't refresh layouts
		/// </summary>
		/// <param name="e"></param>
		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			// Together with RefreshControlLayout, this retries a layout that was skipped while the
			// control had zero size.
			if (_refreshLayoutDeferred
				&& Height > 0 && Width > 0)
			{
				_refreshLayoutDeferred = false;
				// The issue with layout not refreshing is because
				// we are trying to refresh the layour when workpace is invisible
				RefreshControlLayout(_showInputOnTop, _inputPanelHeight);
			}
		}

		/// <summary>
		/// Sets SplitContainer layout to display input and output panels properly.
		/// The layout consists of SplitContainer and two Panel controls. Panels are positioned
		/// in the FixedPanel and the remaining one is used for SplitterDistance.
		/// This how it is treated:
		///		SplitContainer division is interpreted as height of FixedPanel,
		///		additional panel is placed in the remaining panel,
		///		remaining panel is currently set to be the fixed one this way
		///		additional panel height will be computed (SplitterDistance - Splitter Width)
		///		
		/// </summary>
		/// <param name="showInputOnTop">If necessary to show input field on top</param>
		/// <param name="inputpaneHeight">Heigth of the input panel</param>
		private void RefreshControlLayout(bool showInputOnTop, int inputpaneHeight)
		{
			// Heigth, Width is 0 e.g. during PM login. The window reset is triggered by resize event
			// in OnResize the method will be triggered again when application gets WM_POSCHANGED
			if (Height == 0 || Width == 0)
			{
				_refreshLayoutDeferred = true;
				return;
			}
			SuspendLayout();

			// In right-to-left cultures the send button panel docks on the left, and the text box,
			// button and split container are mirrored.
			panelButton.Dock = _direction == "ltr" ? DockStyle.Right : DockStyle.Left;
			btnSend.RightToLeft = _direction == "ltr" ? RightToLeft.No : RightToLeft.Yes;
			txtMessage.RightToLeft = _direction == "ltr" ? RightToLeft.No : RightToLeft.Yes;
			splitContainer.RightToLeft = _direction == "ltr" ? RightToLeft.No : RightToLeft.Yes;

			// FixedPanel is cleared while the panels are moved; the correct fixed side is set
			// again below once the input's position is known.
			splitContainer.FixedPanel = FixedPanel.None;
			// remove panels of splitContainer
			if (splitContainer.Panel1.Controls.Contains(pnlOutput))
			{
				splitContainer.Panel1.Controls.Remove(pnlOutput);
			}
			else if (splitContainer.Panel2.Controls.Contains(pnlOutput))
			{
				splitContainer.Panel2.Controls.Remove(pnlOutput);
			}
			// Stays 0 if pnlInput is in neither split panel.
			int panelHeight = 0;
			if (splitContainer.Panel1.Controls.Contains(pnlInput))
			{
				splitContainer.Panel1.Controls.Remove(pnlInput);
				// With -1 the input panel keeps its current height, taken before it is removed.
				if (inputpaneHeight == -1)
				{
					panelHeight = splitContainer.Panel1.Height;
				}
				else
				{
					panelHeight = inputpaneHeight;
				}
			}
			else if (splitContainer.Panel2.Controls.Contains(pnlInput))
			{
				splitContainer.Panel2.Controls.Remove(pnlInput);
				if (inputpaneHeight == -1)
				{
					panelHeight = splitContainer.Panel2.Height;
				}
				else
				{
					panelHeight = inputpaneHeight;
				}
			}
			// place panels
			if (showInputOnTop)
			{
				splitContainer.FixedPanel = FixedPanel.Panel1;
				splitContainer.Panel1.Controls.Add(pnlInput);
				splitContainer.Panel2.Controls.Add(pnlOutput);
				// With the input on top, SplitterDistance is the input's height. For example, a
				// panelHeight of 80 puts the splitter 80 pixels from the top.
				if (panelHeight >= 0 && splitContainer.Height > 0)//sometimes Height is 0 with input on top
				{
					splitContainer.SplitterDistance = panelHeight;
				}
			}
			else
			{
				splitContainer.FixedPanel = FixedPanel.Panel2;
				splitContainer.Panel1.Controls.Add(pnlOutput);
				splitContainer.Panel2.Controls.Add(pnlInput);
				// Splitter starts after the last output pixel and ends before first input one
				int splitterdistance = splitContainer.Height - panelHeight - splitContainer.SplitterWidth;
				// Ignores some invalid cases, e.g. sometimes Splitter window is created with 0 size
				if (splitterdistance >= 0 && splitContainer.Height > 0)
				{
					splitContainer.SplitterDistance = splitterdistance;
				}
			}
			// Layout resumes only after both panels are in place and the splitter is set, so the
			// control is laid out once.
			ResumeLayout();
		}

		private void SendMessage()
		{
			try
			{
				// Sending a message counts as having read any queued received messages.
				HandleQueuedNotification(null, EventArgs.Empty);

				// The ends are trimmed first, then each run of tabs and spaces becomes one space.
				// For example, "  hi \t there  " becomes "hi there". Whitespace-only input becomes
				// empty and nothing is sent.
				string message = TrimWhitespaceSpans(txtMessage.Text.Trim());
				if (String.Empty != message)
				{
					// The message is added to the history, saved and shown only if Send reports
					// success. The input box is cleared either way.
					bool messageSuccessfullySent = _chatConnection.Send(message);
					if (messageSuccessfullySent)
					{
						_chatMessages.Add(ChatMessage.FromClient(message));

						// The set is saved before rendering, so the log already holds the message
						// if rendering fails.
						ExportChatHistory();
						RefreshHistory();
					}
					txtMessage.Text = string.Empty;
				}
			}
			catch (Exception ex)
			{
				// Send failures are shown through the shell and logged, not rethrown; the typed
				// text stays if Send threw.
				ShellShowMessage(Strings.ErrorSendingMessage, 304);
				ClientStation.Log.Error("Error sending message: " + ex.Message);
			}
		}

		private XmlDocument GetMessageHistoryXml()
		{
			XmlDocument document = new XmlDocument();
			document.LoadXml("<history/>");

			// A snapshot in sorted order. The index becomes the "no" attribute and is used to
			// compare each message with its neighbours.
			var chatMessages = _chatMessages.ToArray();

			for (int i = 0; i < chatMessages.Length; i++)
			{
				ChatMessage message = chatMessages[i];

				XmlElement node = document.CreateElement("message");
				node.SetAttribute("no", i.ToString(CultureInfo.InvariantCulture));
				node.SetAttribute("broadcast", message.IsBroadcast ? "true" : "false");
				node.SetAttribute("instrumentTag", message.InstrumentTag);
				node.SetAttribute("instrumentIcon", message.InstrumentIcon);
				node.SetAttribute("recommendation", message.IsRecommendation ? "true" : "false");
				node.SetAttribute("productinfo", message.IsProductInfo ? "true" : "false");
				node.SetAttribute("equityinfo", message.IsEquityInfo ? "true" : "false");
				node.SetAttribute("fromclient", message.IsFromClient ? "true" : "false");

				string iconLocation = GetTradeMakerIcon(message);
				node.SetAttribute("iconLocation", iconLocation);

				// A message is marked as trade-maker only when it is an idea and has a non-zero
				// recommendation id.
				if (message.IsTradeMakerIdea && message.RecommendationId != 0)
				{
					node.SetAttribute("trademaker", "true");
					node.SetAttribute("recommendationid", message.RecommendationId.ToString(CultureInfo.InvariantCulture));
				}
				else
					node.SetAttribute("trademaker", "false");

				// The sender attribute is left out for an empty sender.
				if (string.Empty != message.Sender)
				{
					node.SetAttribute("sender", message.Sender);
				}

				DateTime localTime = message.Time;

				// The date is printed only where it changes from the neighbouring message.
				// Example: Mon 09:00, Mon 10:00, Tue 08:00 with input at the bottom gives full,
				// time only, full. With input on top each message is compared with the next one,
				// which gives time only, full, full.
				bool printTimeFull = true;
				if (_showInputOnTop)
				{
					if (i < chatMessages.Length - 1)
					{
						if (message.Time.Date == chatMessages[i + 1].Time.Date)
							printTimeFull = false;
					}
				}
				else if (i > 0)
				{
					if (message.Time.Date == chatMessages[i - 1].Time.Date)
						printTimeFull = false;
				}

				// Broadcasts show times without seconds and carry the full date and time with
				// seconds in "datetime". Other messages are formatted the other way round.
				if (message.IsBroadcast)
				{
					node.SetAttribute("time", printTimeFull
						? Formatting.FormatDateTimeWithoutSeconds(Thread.CurrentThread.CurrentCulture, localTime)
						: Formatting.FormatTimeWithoutSeconds(Thread.CurrentThread.CurrentCulture, localTime));
					node.SetAttribute("datetime", Formatting.FormatDateTime(Thread.CurrentThread.CurrentCulture, localTime));
				}
				else
				{
					node.SetAttribute("time", printTimeFull
						? Formatting.FormatDateTime(Thread.CurrentThread.CurrentCulture, localTime)
						: Formatting.FormatTime(Thread.CurrentThread.CurrentCulture, localTime));
					node.SetAttribute("datetime", Formatting.FormatDateTimeWithoutSeconds(Thread.CurrentThread.CurrentCulture, localTime));
				}

				// The text is passed through ConvertTextToLinks and then EscapeDisabledTags, with
				// "a" as the tag list and "target" and "href" as the attribute list. Assigning it
				// to InnerText XML-escapes the result inside the document.
				node.InnerText = HttpHelper.EscapeDisabledTags(HttpHelper.ConvertTextToLinks(message.Message), new[] { "a" },new[] { "target", "href" },true);
				document.DocumentElement?.AppendChild(node);
			}
			return document;
		}

		private string GetMessageHistoryHtml()
		{
			// These parameters steer Chat.xsl. "order" is "up" when the input is on top and "down"
			// when it is at the bottom.
			XsltArgumentList parameters = new XsltArgumentList();
			parameters.AddParam("showtime", "", _showMessageTime ? "true" : "false");
			parameters.AddParam("showbroadcast", "", _showBroadcasts ? "true" : "false");
			parameters.AddParam("dir", "", _direction);
			parameters.AddParam("order", "", _showInputOnTop ? "up" : "down");
			parameters.AddParam("trademakertooltip", "", Strings.TooltipTradeMaker);
			XmlDocument xml = GetMessageHistoryXml();
			string html = XslTransformHelper.Transform(xml, parameters, "Chat.xsl");
			return html;
		}

		private void RefreshHistory()
		{
			try
			{
				// The HTML is built even when the wrapper is null, so transform errors still reach
				// the handler below.
				string messageHtml = GetMessageHistoryHtml();

				if (_wrapper != null)
				{
					// The whole page is replaced on each refresh, so the cost grows with the size
					// of the history.
					_wrapper.SetHtml(messageHtml);
					if (!_showInputOnTop)
					{
						_wrapper.ScrollIntoView("bottomobj", false);
					}
					// After 750 ms the timer returns focus to the input box and stops itself.
					timerResetFocusHack.Start();
				}
			}
			catch (Exception ex)
			{
				UserMessage.Error(Strings.ErrorRefreshingView, ex);
				ClientStation.Log.Error("Error refreshing chat-display: " + ex.Message);
				if (Util.IsCriticalException(ex))
					throw;
			}
		}

		private string ChatHistoryPath
		{
			get
			{
				// Null when the shell or its settings are missing. Both import and export then
				// skip disk access.
				string path = null;
				if (null != Shell && null != Shell.Settings)
				{
					// The file name without the host is moved to the host-specific name the first
					// time it is found and the new file does not yet exist. This check runs on
					// every read of the property.
					string logFile = Path.Combine(Shell.Settings.GetApplicationDataFolder(), String.Format("Chat{0}.log", ServerConnection.UserId));
					path = Path.Combine(Shell.Settings.GetApplicationDataFolder(), String.Format("Chat{0}.{1}.log", ServerConnection.UserId, Shell.Settings.Host));
					try
					{
						if (File.Exists(logFile) && !File.Exists(path))
						{
							// Directory.Move also moves a single file. If the move fails, the
							// error is logged and the new path is still returned.
							Directory.Move(logFile, path);
						}
					}
					catch (Exception ex)
					{
						ClientStation.Log.Error($"Unable to rename the old log file \"{logFile}\" to the new one \"{path}\".", ex);
					}
				}
				return path;
			}
		}

		private void ImportChatHistory()
		{
			try
			{
				string path = ChatHistoryPath;
				if (!String.IsNullOrEmpty(path) && File.Exists(path))
				{
					// The set is cleared only when a log file exists, so messages already in
					// memory survive when there is none.
					_chatMessages.Clear();
					XmlDocument xml = new XmlDocument();
					xml.Load(path);
					// Reads every "message" element below the root, whatever the root's name.
					// Elements that ChatMessage.Deserialize rejects are skipped.
					foreach (XmlElement element in xml.DocumentElement.GetElementsByTagName("message"))
					{
						if (ChatMessage.Deserialize(element, out var message))
						{
							_chatMessages.Add(message);
						}
					}
				}
			}
			catch (Exception ex)
			{
				UserMessage.Error(Strings.ErrorLoadingLog, ex);
				ClientStation.Log.Error("Error loading chat-log: " + ex.Message);
				if (Util.IsCriticalException(ex))
					throw;
			}
		}

		private void ExportChatHistory()
		{
			try
			{
				string path = ChatHistoryPath;
				if (!String.IsNullOrEmpty(path))
				{
					XmlDocument xml = new XmlDocument();
					// The whole file is rewritten from the full set on each call, including after
					// a clear, which leaves an empty history.
					xml.LoadXml("<chathistory />");
					if (null != _chatMessages)
					{
						foreach (ChatMessage message in _chatMessages)
						{
							XmlElement element = xml.CreateElement("message");
							message.Serialize(element);
							xml.DocumentElement?.AppendChild(element);
						}
						xml.Save(path);
					}
				}
			}
			catch (Exception ex)
			{
				UserMessage.Error(Strings.ErrorSavingLog, ex);
				ClientStation.Log.Error("Error saving chat-log: " + ex.Message);
				// A NullReferenceException is only reported and logged, never rethrown. Other
				// critical exceptions are rethrown.
				if (!(ex is NullReferenceException) && Util.IsCriticalException(ex))
					throw;
			}
		}

		#region Error handling/User input validation
		private void DisplayBeep()
		{
			// The input box flashes red; the 150 ms display-beep timer's tick sets it back to
			// white.
			txtMessage.BackColor = Color.Red;
			_timerDisplayBeep.Start();
		}
		#endregion

		/// <summary>
		/// Removes excessive whitespace from the text.
		/// This allows nonbreaking spaces to create visual effect not available with regular whitespace.
		/// Not applied to the start of the line.
		/// </summary>
		/// <param name="text">The text to process</param>
		/// <returns></returns>
		private string TrimWhitespaceSpans(string text)
		{
			// Matches runs of one or more tabs or spaces anywhere, including at the start of later
			// lines. Newlines are kept, so "a\n   b" becomes "a\n b".
			var whitespaceSpanRegex = new Regex("[\\t\\x20]{1,}", RegexOptions.Multiline);
			return whitespaceSpanRegex.Replace(text, " ");
		}

		private void SetMifidDisclaimerPanelText()
		{
			// The panel title is taken from the headline label's text.
			pnlMifidDisclaimer.Text = lblHeadline.Text;

			string disclaimerText = ClientStation.Resources.GetString("Mifid_Chat_Disclaimer");

			// An empty or missing resource keeps the text box's existing text; line breaks are
			// fixed in either case.
			if (!String.IsNullOrEmpty(disclaimerText))
			{
				textBoxSummaryPanel.Text = disclaimerText;
			}
			textBoxSummaryPanel.Text = textBoxSummaryPanel.Text.FixBrokenLineBreaks();
		}

		private void HandleMifidChatDisclaimer()
		{
			// Without a connection or partner info, the panel keeps its current visibility.
			if (ServerConnection != null && ServerConnection.PartnerInfo != null)
			{
				// The disclaimer is shown only when the partner's MiFID flags include
				// ShowChatDisclaimer.
				if ((ServerConnection.PartnerInfo.MifidConfiguration & Dalneza.Mits2.Communication.MifidConfigurationFlags.ShowChatDisclaimer) != 0)
				{
					SetMifidDisclaimerPanelText();
					pnlMifidDisclaimer.Visible = true;
					pnlMifidDisclaimer.Collapsed = ClientStation.Shell.Settings.ChatDisclaimerCollapsedByUser;
					// Whenever the user collapses or expands the panel, that state is saved to the
					// shell settings and applied the next time this runs.
					pnlMifidDisclaimer.CollapsedChanged += (sender, args) => {
						ClientStation.Shell.Settings.ChatDisclaimerCollapsedByUser = pnlMifidDisclaimer.Collapsed;};
				}
				else
					pnlMifidDisclaimer.Visible = false;
			}
		}

		/// <summary>
		/// Event handler for clients update
		/// </summary>
		private void OnClientsUpdated()
		{
			// The client id set during initialization is replaced by the client's name, once
			// client information is available.
			Client client = _clientInformation.ClientInfo;
			if (client != null)
			{
				ChatMessage.ClientName = client.Name;
			}
		}
		#endregion

		#region Event Handlers

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			// The browser is created on load, not in the constructor.
			CreateBrowser();
		}

		private void btnSend_Click(object sender, EventArgs e)
		{
			SendMessage();
			// Focus goes back to the input box after a send through the button.
			txtMessage.Focus();
		}

		private void chatconnection_ChatReceived(object sender, ChatReceivedEventArgs e)
		{
			try
			{
				// Each received text is parsed into a message and inserted into the set by its
				// time, not simply appended.
				ChatMessage message = ChatMessage.FromServer(e.Text);
				_chatMessages.Add(message);
				ExportChatHistory();
				// The unread notification waits until the user interacts; ChatDisplayed is raised
				// right away with the message.
				_chatDisplayedQueued = true;

				Shell.Notify(this, new NotifyEventArgs(ClientStationEvent.ChatDisplayed, message));

				RefreshHistory();
				txtMessage.Focus();
			}
			catch (Exception ex)
			{
				// Receive errors are shown through the shell and logged, not rethrown.
				ShellShowMessage(Strings.ErrorRecievingMessage, 304);
				ClientStation.Log.Error("Chat ChatReceived", ex);
			}
		}

		private void txtMessage_KeyDown(object sender, KeyEventArgs e)
		{
			// Ctrl+A without Alt or Shift selects all of the input text.
			if (e.KeyCode == Keys.A && e.Control && !e.Alt && !e.Shift)
			{
				txtMessage.SelectAll();
			}
			// Enter without Shift sends and is marked handled; Shift+Enter is left to the text
			// box.
			if (e.KeyCode == Keys.Return && !e.Shift)
			{
				e.Handled = true;
				SendMessage();
			}
		}

		private void txtMessage_KeyPress(object sender, KeyPressEventArgs e)
		{
			//Check for Backspace - 8
			if (e.KeyChar != (char)8 && txtMessage.Text.Length >= txtMessage.MaxLength)
			{
				e.Handled = true;
				DisplayBeep();
			}
		}

		private void txtMessage_TextChanged(object sender, EventArgs e)
		{
			// Catches text that grew past the limit without a key press, such as pasted text. With
			// MaxLength 500, a 520-character paste is cut to 499 characters and the caret is moved
			// to at most 499.
			if (txtMessage.Text.Length >= txtMessage.MaxLength)
			{
				int selIndex = txtMessage.SelectionStart;
				txtMessage.Text = txtMessage.Text.Substring(0, txtMessage.MaxLength - 1);
				txtMessage.SelectionStart = Math.Min(txtMessage.MaxLength - 1, selIndex);
				txtMessage.ScrollToCaret();
				DisplayBeep();
			}

			// Text that is only a line break is cleared.
			if (Environment.NewLine == txtMessage.Text)
			{
				txtMessage.Text = string.Empty;
			}

			// Send is enabled only when the text has non-whitespace characters.
			btnSend.Enabled = string.Empty != txtMessage.Text.Trim();

			HandleQueuedNotification(null, EventArgs.Empty);
		}

		private void HandleQueuedNotification(object sender, EventArgs e)
		{
			// The flag is cleared before notifying, so a burst of received messages produces a
			// single ChatDisplayedUnread.
			if (_chatDisplayedQueued)
			{
				_chatDisplayedQueued = false;
				Shell.Notify(this, new NotifyEventArgs(ClientStationEvent.ChatDisplayedUnread, null));
				txtMessage.Focus();
			}
		}

		private void wrapper_TradeMakerTradeIdeaSelected(object sender, BrowserWrapper.TradeIdeaSelectedEventArgs e)
		{
			// Clicking a trade idea in the history opens the trade-maker dialog for that idea's
			// id.
			ModuleParameters parameters = new ModuleParameters
			{
				TradeMakerId = e.Id
			};
			((IShell)Shell).LaunchModule(@"Trade.All.TradeMakerDialog", parameters, LaunchState.Default,
				ModuleStatistics, null);
		}

		private void wrapper_RequestContextMenu(object sender, BrowserWrapper.ContextMenuEventArgs e)
		{
			// Defaults to this control's screen mapping; when the sender is a Control, its own
			// mapping is used instead.
			Point location = PointToScreen(e.Location);

			// If we have the sender information, find the proper screen coordinates.
			Control control = sender as Control;
			if (null != control)
			{
				location = control.PointToScreen(e.Location);
			}
			ModuleContextMenuStrip.Show(location);
		}

		private void mnuInputFieldOnTop_Click(object sender, EventArgs e)
		{
			_showInputOnTop = !_showInputOnTop;
			// Passing -1 keeps the input panel's current height while it moves to the other side.
			// The history is re-rendered because the "order" parameter depends on the input
			// position.
			RefreshControlLayout(_showInputOnTop, -1);
			RefreshHistory();
		}

		private void mnuShowMessageTime_Click(object sender, EventArgs e)
		{
			_showMessageTime = !_showMessageTime;
			RefreshHistory();
		}

		private void mnuPlaySoundOnMessage_Click(object sender, EventArgs e)
		{
			Shell.Settings.ChatNotificationPlaySound = !Shell.Settings.ChatNotificationPlaySound;
		}

		private void mnuPopUpChatOnMessage_Click(object sender, EventArgs e)
		{
			Shell.Settings.ChatNotificationShowWindow = !Shell.Settings.ChatNotificationShowWindow;
		}

		private void mnuTextSizeChange_Click(object sender, EventArgs e)
		{
			ToolStripMenuItem item = sender as ToolStripMenuItem;
			if (null != item && null != item.Tag)
			{
				// The Tag holds an int. If parsing fails, TryParse sets _textSize to 0. The parsed
				// value, including -1, goes straight to SetTextSize.
				int.TryParse(item.Tag.ToString(), out _textSize);
				SetTextSize(_textSize);
				RefreshHistory();
			}
		}

		/// <summary>
		/// Clears the chat history.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void mnuClear_Click(object sender, EventArgs e)
		{
			// The cleared set is also saved, so the log on disk becomes empty.
			_chatMessages.Clear();
			ExportChatHistory();
			RefreshHistory();
		}

		private void mnuCopy_Click(object sender, EventArgs e)
		{
			_wrapper.CopySelectionToClipboard();
		}

		private void timerResetFocusHack_Elapsed(object sender, EventArgs e)
		{
			// Stopping on the first tick makes this a one-shot delay after each refresh.
			timerResetFocusHack.Stop();
			txtMessage.Focus();
		}

		private void timerDisplayBeep_Elapsed(object sender, EventArgs e)
		{
			txtMessage.BackColor = Color.White;
		}

		private void clientInformation_ClientsUpdated(object sender, EventArgs e)
		{
			// Called by the client information service once RefreshClients has updated the
			// clients.
			OnClientsUpdated();
		}
		#endregion

		#region TM Recommendations
		private void WriteRecommendationInChat(TradeIdea recommendation)
		{
			// Ideas that are not active are ignored. Active ones become chat messages that are
			// saved, announced with ChatDisplayed and rendered. Unlike received messages, they do
			// not queue an unread notification.
			if (recommendation.State == TradeIdeaState.Active)
			{
				ChatMessage message = new ChatMessage(recommendation);
				_chatMessages.Add(message);
				ExportChatHistory();
				Shell.Notify(this, new NotifyEventArgs(ClientStationEvent.ChatDisplayed, message));
				RefreshHistory();
			}
		}

		private void tradeMakerSupport_TradeIdeaListUpdated(object sender, EventArgs e)
		{
			// Nothing happens, and the initialized flag is not set, unless the service, its list
			// and the advertising setting are all present.
			if (_tradeMakerSupport != null
				&& _tradeMakerSupport.TradeIdeaList != null
				&& Shell.Settings.IsTradeMakerAdvertisingEnabled)
			{
				if (_tradeIdeaList != null)
				{
					// Copy to the local cache
					foreach (TradeIdea idea in _tradeMakerSupport.TradeIdeaList)
					{
						InstrumentData instrument = ClientStation.Shell.Instruments.GetInstrument(idea.Instrument);
						// An idea is taken in only if its id is not cached yet and its instrument
						// passes the trade-maker check; ideas that fail the check are reconsidered
						// on later updates.
						if (_tradeIdeaList.Find(idea.Id) == null
							&& TradeMakerHelper.IsInstrumentOkForTm(instrument))
						{
							_tradeIdeaList.Add(idea);
							// The first processed update only fills the cache, so existing ideas
							// are not written into the chat.
							if (_tradeIdeaListInitialized)
							{
								WriteRecommendationInChat(idea);
							}
						}
					}
				}
				_tradeIdeaListInitialized = true;
			}
		}
		#endregion TM Recommendations

		#region Component Designer generated code

		private IContainer components;
		/// <summary>
		/// Fires 750 ms after each history refresh to return focus to the input box.
		/// </summary>
		private System.Windows.Forms.Timer timerResetFocusHack;
		/// <summary>
		/// pnlInput holds the message box and the button panel. RefreshControlLayout moves it and
		/// pnlOutput between the two split panels.
		/// </summary>
		private Panel pnlInput;
		private Panel pnlOutput;
		private TextBox txtMessage;
		private Button btnSend;
		/// <summary>
		/// Shown or hidden by HandleMifidChatDisclaimer; docked beside the split container.
		/// </summary>
		private SummaryPanel pnlMifidDisclaimer;
		private TextBox textBoxSummaryPanel;
		private Label lblHeadline;
		private SplitContainer splitContainer;
		private Panel panelButton;

		/// <summary>
		/// Required method for Designer support.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(Chat));
			this.pnlInput = new Panel();
			this.txtMessage = new TextBox();
			this.panelButton = new Panel();
			this.btnSend = new Button();
			this.pnlOutput = new Panel();
			this.pnlMifidDisclaimer = new SummaryPanel();
			this.textBoxSummaryPanel = new TextBox();
			this.lblHeadline = new Label();
			this.timerResetFocusHack = new System.Windows.Forms.Timer(this.components);
			this._timerDisplayBeep = new System.Windows.Forms.Timer(this.components);
			this.splitContainer = new SplitContainer();
			this.pnlInput.SuspendLayout();
			this.panelButton.SuspendLayout();
			this.pnlMifidDisclaimer.SuspendLayout();
			this.splitContainer.Panel1.SuspendLayout();
			this.splitContainer.Panel2.SuspendLayout();
			this.splitContainer.SuspendLayout();
			this.SuspendLayout();
			// 
			// pnlInput
			// 
			this.pnlInput.Controls.Add(this.txtMessage);
			this.pnlInput.Controls.Add(this.panelButton);
			resources.ApplyResources(this.pnlInput, "pnlInput");
			this.pnlInput.Name = "pnlInput";
			// 
			// txtMessage
			// 
			resources.ApplyResources(this.txtMessage, "txtMessage");
			this.txtMessage.Name = "txtMessage";
			this.txtMessage.TextChanged += new EventHandler(this.txtMessage_TextChanged);
			this.txtMessage.Click += new EventHandler(this.HandleQueuedNotification);
			this.txtMessage.GotFocus += new EventHandler(this.HandleQueuedNotification);
			this.txtMessage.KeyDown += new KeyEventHandler(this.txtMessage_KeyDown);
			this.txtMessage.KeyPress += new KeyPressEventHandler(this.txtMessage_KeyPress);
			// 
			// panelButton
			// 
			this.panelButton.Controls.Add(this.btnSend);
			resources.ApplyResources(this.panelButton, "panelButton");
			this.panelButton.Name = "panelButton";
			// 
			// btnSend
			// 
			resources.ApplyResources(this.btnSend, "btnSend");
			this.btnSend.MaximumSize = new Size(0, 45);
			this.btnSend.Name = "btnSend";
			this.btnSend.Click += new EventHandler(this.btnSend_Click);
			// 
			// pnlOutput
			// 
			resources.ApplyResources(this.pnlOutput, "pnlOutput");
			this.pnlOutput.Name = "pnlOutput";
			// 
			// pnlMifidDisclaimer
			// 
			this.pnlMifidDisclaimer.Controls.Add(this.textBoxSummaryPanel);
			this.pnlMifidDisclaimer.Controls.Add(this.lblHeadline);
			resources.ApplyResources(this.pnlMifidDisclaimer, "pnlMifidDisclaimer");
			this.pnlMifidDisclaimer.Name = "pnlMifidDisclaimer";
			// 
			// textBoxSummaryPanel
			// 
			resources.ApplyResources(this.textBoxSummaryPanel, "textBoxSummaryPanel");
			this.textBoxSummaryPanel.BackColor = Color.White;
			this.textBoxSummaryPanel.BorderStyle = BorderStyle.FixedSingle;
			this.textBoxSummaryPanel.Name = "textBoxSummaryPanel";
			this.textBoxSummaryPanel.ReadOnly = true;
			this.textBoxSummaryPanel.TabStop = false;
			// 
			// lblHeadline
			// 
			resources.ApplyResources(this.lblHeadline, "lblHeadline");
			this.lblHeadline.Name = "lblHeadline";
			// 
			// timerResetFocusHack
			// 
			this.timerResetFocusHack.Interval = 750;
			this.timerResetFocusHack.Tick += new EventHandler(this.timerResetFocusHack_Elapsed);
			// 
			// _timerDisplayBeep
			// 
			this._timerDisplayBeep.Interval = 150;
			this._timerDisplayBeep.Tick += new EventHandler(this.timerDisplayBeep_Elapsed);
			// 
			// splitContainer
			// 
			resources.ApplyResources(this.splitContainer, "splitContainer");
			this.splitContainer.FixedPanel = FixedPanel.Panel2;
			this.splitContainer.Name = "splitContainer";
			this.splitContainer.Panel1.Controls.Add(this.pnlOutput);
			this.splitContainer.Panel2.Controls.Add(this.pnlInput);
			// 
			// Chat
			// 
			this.Controls.Add(this.splitContainer);
			this.Controls.Add(this.pnlMifidDisclaimer);
			resources.ApplyResources(this, "$this");
			this.Name = "Chat";
			this.pnlInput.ResumeLayout(false);
			this.pnlInput.PerformLayout();
			this.panelButton.ResumeLayout(false);
			this.pnlMifidDisclaimer.ResumeLayout(false);
			this.pnlMifidDisclaimer.PerformLayout();
			this.splitContainer.Panel1.ResumeLayout(false);
			this.splitContainer.Panel2.ResumeLayout(false);
			this.splitContainer.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion

		/// <summary>
		/// Orders messages for the sorted set without ever reporting two different messages as
		/// equal, so messages with the same timestamp are all kept.
		/// </summary>
		private class ChatMessageComparer : IComparer<ChatMessage>
		{
			/// <summary>
			/// Stores each message's sequence number in a ConditionalWeakTable, which does not keep
			/// messages alive after they leave the set.
			/// </summary>
			private readonly ConditionalWeakTable<ChatMessage, object> _sequence = new ConditionalWeakTable<ChatMessage, object>();
			/// <summary>
			/// The last sequence number handed out; the first message numbered gets 1.
			/// </summary>
			private long _nextSequence;

			private long GetSequence(ChatMessage message)
			{
				// The factory runs only the first time a message is seen; later calls return the
				// same boxed number.
				return (long)_sequence.GetValue(message, m => Interlocked.Increment(ref _nextSequence));
			}

			public int Compare(ChatMessage x, ChatMessage y)
			{
				// When x == y holds, the set treats the two as equal, so adding the same message
				// again adds nothing.
				if (x == y)
					return 0;

				// Nulls sort after all messages.
				if (x == null)
					return 1;

				if (y == null)
					return -1;

				// Messages are ordered by time. Distinct messages with the same Time are ordered
				// by the order in which the comparer first saw them, so none is treated as a
				// duplicate. SortedSet passes the added message as x, so y is numbered first and
				// a message added later sorts after an earlier one of the same Time.
				int result = DateTime.Compare(x.Time, y.Time);
				if (result != 0)
					return result;

				long ySequence = GetSequence(y);
				// Example: A at 10:00 is in the set and B at 10:00 is added. Comparing B with A
				// numbers A 1 and B 2, so B sorts after A.
				return GetSequence(x).CompareTo(ySequence);
			}
		}
	}
}
