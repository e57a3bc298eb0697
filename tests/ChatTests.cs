using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Drawing;
using System.Media;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Dalneza.FrontEnd.ClientStation;
using Dalneza.FrontEnd.ClientStation.Modules;
using Dalneza.FrontEnd.ClientStation.SettingsStore;
using Xunit;

namespace Dalneza.Tests
{
    /// <summary>The chat (Chat): received messages rendered through Chat.xsl; the history file's XML;
    /// the desk's answers from the server stand-in; the Shell's chat notification.</summary>
    [Collection("WinForms")]
    public class ChatTests : IClassFixture<TradeModuleHost>
    {
        /// <summary>
        /// The shared host whose connection and shell the chat talks to.
        /// </summary>
        private readonly TradeModuleHost _host;
        /// <summary>
        /// Every NotifyEventArgs the proxy shell receives, in arrival order.
        /// </summary>
        private readonly List<NotifyEventArgs> _notified = new List<NotifyEventArgs>();
        /// <summary>
        /// A GUID in "N" form makes the folder unique to each test instance, so one test's history
        /// file never reaches another.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "ChatTests" + Guid.NewGuid().ToString("N"));

        public ChatTests(TradeModuleHost host)
        {
            _host = host;
            // The folder must exist before a chat reads or writes its history there.
            Directory.CreateDirectory(_folder);
        }

        /// <summary>Opens the chat on the host's connection; its settings keep the history in the test's folder and the Shell's notifications are recorded.</summary>
        private Chat OpenChat()
        {
            object settings = new TradeModuleHost.Answering(typeof(ISettings), call => call.MethodName == "GetApplicationDataFolder" ? _folder : call.MethodName == "get_Host" ? "127.0.0.1" : null).GetTransparentProxy();
            var shell = (IShellMethods)new TradeModuleHost.Answering(typeof(IShellMethods), call =>
            {
                // The second argument of Notify is its NotifyEventArgs.
                if (call.MethodName == "Notify")
                    _notified.Add((NotifyEventArgs)call.Args[1]);
                // Notify is answered here with null and is not passed on to the host's shell.
                return call.MethodName == "get_Settings" ? settings : call.MethodName == "Notify" ? null : call.MethodBase.Invoke(_host.Shell, call.Args);
            }).GetTransparentProxy();
            var chat = new Chat { Shell = shell };
            // Initialize runs after the shell is set.
            chat.Initialize();
            return chat;
        }

        /// <summary>Types the text and sends it, then waits for the desk's answer.</summary>
        private static SortedSet<ChatMessage> Send(Chat chat, string text)
        {
            // The count is taken before sending, so the wait ends once both the sent message and
            // the answer are in the set.
            var messages = (SortedSet<ChatMessage>)TradeModuleHost.Field(chat, "_chatMessages");
            int count = messages.Count;
            ((TextBox)TradeModuleHost.Field(chat, "txtMessage")).Text = text;
            // The click handler is invoked directly by name.
            TradeModuleHost.Call(chat, "btnSend_Click");
            TradeModuleHost.WaitFor(() => messages.Count == count + 2, "the desk's answer");
            return messages;
        }

        [Fact]
        public void TheDesksAnswerIsReceivedIntoTheHistoryAndAsksTheShellForTheChatNotification()
        {
            using (Chat chat = OpenChat())
            {
                // Max is the last message in the set's order, which is the desk's answer to the
                // text just sent.
                ChatMessage answer = Send(chat, "EURUSD price?").Max;

                Assert.Equal("Dealing desk", answer.Sender);
                Assert.StartsWith("EURUSD ", answer.Message);
                // The notification must carry the received message object itself.
                Assert.Same(answer, _notified.Single(n => n.EventType == ClientStationEvent.ChatDisplayed).Data);
            }
        }

        [Fact]
        public void TheHistoryIsExportedAsXmlToTheUsersFileAndTheNextChatReadsItBack()
        {
            using (Chat chat = OpenChat())
            {
                // The history file is read only after this chat has been disposed.
                Send(chat, "hello desk");
            }
            var xml = new XmlDocument();
            // The file name is "Chat", then the user id, then the host from the settings proxy,
            // then ".log".
            xml.Load(Path.Combine(_folder, "Chat" + _host.Connection.UserId + ".127.0.0.1.log"));
            List<XmlElement> rows = xml.DocumentElement.GetElementsByTagName("message").Cast<XmlElement>().ToList();

            // The file holds the sent text and the answer in order. Only the answer is marked as
            // from the server.
            Assert.Equal(new[] { "hello desk", "Dealing desk: Received \"hello desk\"" }, rows.Select(r => r.InnerText));
            Assert.Equal(new[] { "False", "True" }, rows.Select(r => r.GetAttribute("server")));
            using (Chat next = OpenChat())
            {
                // A new chat on the same folder loads both messages back.
                Assert.Equal(2, ((SortedSet<ChatMessage>)TradeModuleHost.Field(next, "_chatMessages")).Count);
            }
        }

        [Fact]
        public void TwoMessagesOfTheSameTimeAreBothReadBackFromTheHistoryInTheirOrder()
        {
            // Both messages get the same tick count, written in invariant digits.
            string time = DateTime.UtcNow.Ticks.ToString(CultureInfo.InvariantCulture);
            File.WriteAllText(Path.Combine(_folder, "Chat" + _host.Connection.UserId + ".127.0.0.1.log"),
                "<chathistory><message time=\"" + time + "\" server=\"False\">EURUSD price?</message>" +
                "<message time=\"" + time + "\" server=\"True\">Dealing desk: EURUSD 1.08499 / 1.08501</message></chathistory>");
            using (Chat chat = OpenChat())
            {
                var messages = (SortedSet<ChatMessage>)TradeModuleHost.Field(chat, "_chatMessages");
                // Although both times are equal, the set keeps both messages, the client's before
                // the server's, as in the file.
                Assert.Equal(new[] { true, false }, messages.Select(m => m.IsFromClient));
            }
        }

        [Fact]
        public void TheContextMenuWithThePopupAndSoundSwitchesOpensWhileTheBrowserHasNoDocument()
        {
            using (Chat chat = OpenChat())
            using (var menu = new ContextMenuStrip())
            {
                // The browser is created, but no document is loaded into it before the menu is
                // built.
                typeof(Chat).GetMethod("CreateBrowser", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(chat, null);
                typeof(Chat).GetMethod("ModuleBuildContextMenu", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(chat, new object[] { null, menu });

                // With no document loaded, the first menu item is disabled.
                Assert.False(menu.Items[0].Enabled);
                var notifications = (ToolStripMenuItem)menu.Items.Cast<ToolStripItem>().Single(i => i.Text == "Notifications");
                Assert.Equal(new[] { "Pop up chat on message", "Play sound on message" }, notifications.DropDownItems.Cast<ToolStripItem>().Select(i => i.Text));
            }
        }

        [Fact]
        public void TheShellShowsTheChatNotificationForADisplayedMessageWithTheChatSoundAndClearsItOnceSeen()
        {
            // The global shell is saved here and put back in finally, so the Shell built below is
            // not left in place for other tests.
            IShell previous = ClientStation.Shell;
            try
            {
                using (var shell = new Shell(new Settings()))
                {
                    // The Shell's private state is read by reflection to see its chat notify flag.
                    var state = (ShellState)typeof(Shell).GetField("_state", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(shell);

                    // A ChatDisplayed event switches the chat notify flag on.
                    shell.HandleNotify(null, new NotifyEventArgs(ClientStationEvent.ChatDisplayed, null));
                    Assert.True(state.StatusChatNotify);
                    // ChatDisplayed uses the same built-in notification as ChatReceived.
                    Assert.Equal(ClientStationConstants.BuiltInNotifications[ClientStationEvent.ChatReceived], ClientStationConstants.BuiltInNotifications[ClientStationEvent.ChatDisplayed]);

                    // A ChatDisplayedUnread event switches the flag off again.
                    shell.HandleNotify(null, new NotifyEventArgs(ClientStationEvent.ChatDisplayedUnread, null));
                    Assert.False(state.StatusChatNotify);
                }
            }
            finally
            {
                ClientStation.Shell = previous;
            }
        }
        [Fact]
        public void TheStatusBarShowsTheChatIconForAnUnseenMessageAndADoubleClickOnItClearsIt()
        {
            // The global shell is saved and put back in finally, as in the test above.
            IShell previous = ClientStation.Shell;
            try
            {
                using (var shell = new Shell(new Settings()))
                {
                    // The status bar's chat item is a private field, read by reflection.
                    var icon = (ToolStripItem)TradeModuleHost.Field(shell, "statusPanelChat");

                    shell.HandleNotify(null, new NotifyEventArgs(ClientStationEvent.ChatDisplayed, null));
                    // A displayed message gives the item a 16 by 16 icon.
                    Assert.Equal(new Size(16, 16), icon.Image.Size);

                    // OnDoubleClick is protected, so the double click is raised through
                    // reflection.
                    typeof(ToolStripItem).GetMethod("OnDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(icon, new object[] { EventArgs.Empty });
                    // After the double click the item has no image.
                    Assert.Null(icon.Image);
                }
            }
            finally
            {
                ClientStation.Shell = previous;
            }
        }

        [Fact]
        public void TheChatSoundIsABuiltInWaveTheShellPlaysFromItsFile()
        {
            // The global shell is saved and put back in finally, as in the tests above.
            IShell previous = ClientStation.Shell;
            try
            {
                // The sound provider is used while a Shell exists, and that Shell is disposed
                // afterwards.
                using (new Shell(new Settings()))
                {
                    var sounds = new NotificationSettingsProvider();
                    string chat = ClientStationConstants.BuiltInNotifications[ClientStationEvent.ChatDisplayed];

                    // The chat's notification resolves to the built-in ChatReceived sound.
                    Assert.Equal(BuiltInOrSystemSound.ChatReceived, sounds.GetBuiltInOrSystemSound(chat));
                    Assert.True(File.Exists(sounds.GetSoundPath(chat)));
                    using (var player = new SoundPlayer(sounds.GetSoundPath(chat)))
                    {
                        // Load reads the file as a wave, so it must be a playable sound and not
                        // only an existing file.
                        player.Load();
                    }
                }
            }
            finally
            {
                ClientStation.Shell = previous;
            }
        }

        [Fact]
        public void AReceivedMessageIsRenderedThroughChatXsl()
        {
            // A bare Chat with no shell and no Initialize is enough for rendering its history.
            using (var chat = new Chat())
            {
                // The message set is private and is filled by reflection.
                var messages = (SortedSet<ChatMessage>)typeof(Chat).GetField("_chatMessages", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(chat);
                // The server text has the form "sender: message".
                messages.Add(ChatMessage.FromServer("Dealing desk: EURUSD 1.08499 / 1.08501"));
                string html = (string)typeof(Chat).GetMethod("GetMessageHistoryHtml", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(chat, null);

                // The sender ends with its closing span. The bottomobj element must be present as
                // well.
                Assert.Contains("Dealing desk:</span>", html);
                Assert.Contains("EURUSD 1.08499 / 1.08501", html);
                Assert.Contains("id=\"bottomobj\"", html);
            }
        }

        [Fact]
        public void TheHistoryIsKeptAsXmlAndMessagesOlderThanAWeekAreDroppedOnLoad()
        {
            var document = new XmlDocument();
            document.LoadXml("<chathistory />");
            XmlElement element = document.CreateElement("message");
            // The message text carries a time, a sender, and a message beginning with a "#" tag.
            ChatMessage.FromServer("10:15 Dealing desk: #fx EUR strengthens").Serialize(element);

            ChatMessage loaded;
            // Deserialize returns true when the element is kept.
            Assert.True(ChatMessage.Deserialize(element, out loaded));
            // The parsed message is marked as a broadcast, and each field below must come back
            // from the text.
            Assert.True(loaded.IsBroadcast);
            Assert.Equal("Dealing desk", loaded.Sender);
            Assert.Equal("#fx EUR strengthens", loaded.Message);
            // The "#fx" at the start of the message gives the tag "fx".
            Assert.Equal("fx", loaded.InstrumentTag);
            // Only the time of day 10:15 from the text is checked.
            Assert.Equal(new TimeSpan(10, 15, 0), loaded.Time.TimeOfDay);

            // A time eight days in the past is older than a week, so Deserialize returns false and
            // the message is dropped.
            element.SetAttribute("time", DateTime.UtcNow.AddDays(-8).Ticks.ToString(CultureInfo.InvariantCulture));
            Assert.False(ChatMessage.Deserialize(element, out loaded));
        }
    }
}
