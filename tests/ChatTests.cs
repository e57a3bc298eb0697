using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Xml;
using Dalneza.FrontEnd.ClientStation.Modules;
using Xunit;

namespace Dalneza.Tests
{
    /// <summary>The chat (part 011): received messages rendered through Chat.xsl; the history file's XML.</summary>
    [Collection("WinForms")]
    public class ChatTests
    {
        [Fact]
        public void AReceivedMessageIsRenderedThroughChatXsl()
        {
            using (var chat = new ElveTix())
            {
                var messages = (SortedSet<ChatMessage>)typeof(ElveTix).GetField("_chatMessages", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(chat);
                messages.Add(ChatMessage.FromServer("Dealing desk: EURUSD 1.08499 / 1.08501"));
                string html = (string)typeof(ElveTix).GetMethod("GetMessageHistoryHtml", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(chat, null);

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
            ChatMessage.FromServer("10:15 Dealing desk: #fx EUR strengthens").Serialize(element);

            ChatMessage loaded;
            Assert.True(ChatMessage.Deserialize(element, out loaded));
            Assert.True(loaded.IsBroadcast);
            Assert.Equal("Dealing desk", loaded.Sender);
            Assert.Equal("#fx EUR strengthens", loaded.Message);
            Assert.Equal("fx", loaded.InstrumentTag);
            Assert.Equal(new TimeSpan(10, 15, 0), loaded.Time.TimeOfDay);

            element.SetAttribute("time", DateTime.UtcNow.AddDays(-8).Ticks.ToString(CultureInfo.InvariantCulture));
            Assert.False(ChatMessage.Deserialize(element, out loaded));
        }
    }
}
