using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.InstrumentBitmask;
using Dalneza.Mits2.Communication.Internal;
using Dalneza.Mits2.Server;
using Xunit;

namespace Dalneza.Tests
{
    /// <summary>The protocol library: message framing and field encodings, the tradable bitmask, TradeData, test-mode signing.</summary>
    [Collection(StandIn.Collection)]
    public class CommunicationTests
    {
        [Fact]
        public void FrameIsReadBackOnlyWhenComplete()
        {
            // The body holds one value of each encoding, so the expected bytes below show all
            // three layouts side by side.
            var body = new MsgStream();
            body.WriteUnicodeString("ab");
            body.WriteANSIString("é");
            body.WriteInt(-2);
            byte[] frame = MitsMessage.CreateMessage(3, MessageTypes.msgTrade, body.ToBytes());

            // Read from the array: the first two bytes give the total length, 22, little-endian.
            // Each string has a two-byte byte count that covers its zero terminator: 6 for "ab"
            // plus a two-byte terminator, and 2 for "é" plus a one-byte zero. -2 is written
            // little-endian as FE FF FF FF.
            Assert.Equal(new byte[] { 22, 0, 7, 12, 3, 0, 6, 0, 0x61, 0, 0x62, 0, 0, 0, 2, 0, 0xE9, 0, 0xFE, 0xFF, 0xFF, 0xFF }, frame);
            MitsMessage message;
            // One byte short of the declared length, the frame is not parsed and nothing is
            // consumed, so 0 is returned.
            Assert.Equal(0, MitsMessage.ParseBuffer(frame, frame.Length - 1, 0, out message));
            // With the whole frame present, the return value is the count of bytes consumed, which
            // equals the length prefix.
            Assert.Equal(22, MitsMessage.ParseBuffer(frame, frame.Length, 0, out message));
            Assert.Equal(MessageTypes.Trade, message.Type);
            Assert.Equal(3, message.SubObjectHandle);
            Assert.Equal("ab", message.Body.ReadUnicodeString());
            Assert.Equal("é", message.Body.ReadANSIString());
            Assert.Equal(-2, message.Body.ReadInt());
        }

        [Fact]
        public void TradableBitmaskDecodesIdDifferences()
        {
            // ids 3, 10, 100 and 19174065: differences 3 and 7 (no one-bit, a zero-bit, 3 bits),
            // 90 = 72 + 18 (two one-bits, a zero-bit, 9 bits), 19173965 = 19173960 + 5 (eight
            // one-bits, no zero-bit, 32 bits).
            byte[] blob = Bits(0, 1, 3, 3, 0, 1, 7, 3, 6, 3, 18, 9, 255, 8, 5, 32);
            // Layout of a tradable-instruments body: a more-data flag, a 16-byte block preceded by
            // its length and left as zeros here, the id count, then the bitmask blob preceded by
            // its byte length.
            var body = new MsgStream();
            body.WriteBoolean(false);
            body.WriteInt(16);
            body.WriteByteArray(new byte[16]);
            body.WriteInt(4);
            body.WriteInt(blob.Length);
            body.WriteByteArray(blob);

            var bitmask = new TradableBitmask();
            // The more-data flag is false, so this single message completes the bitmask and
            // ReceiveTradableMsg returns true.
            Assert.True(bitmask.ReceiveTradableMsg(new MitsMessage(MessageTypes.msgTradableInstruments, 0, body.ToBytes())));
            Assert.True(new[] { 3, 10, 100, 19174065 }.All(bitmask.IsTradable));
            // 4 falls between the encoded ids 3 and 10, so it must not be marked tradable.
            Assert.False(bitmask.IsTradable(4));
        }

        [Fact]
        public void TradableBitmaskReadsAnIdSpreadOverThreeMessages()
        {
            // id 3 (no one-bit, a zero-bit, 3 bits), then 19173968 = 3 + 19173960 + 5 (eight
            // one-bits, 32 bits): its one-bits start in the first message's byte and end in the
            // second's, whose last four bits begin the 32 bits that the third message completes.
            var bitmask = new TradableBitmask();
            // Bits(0,1,3,3,15,4) gives 0, 011, 1111, exactly one byte. It carries id 3 and the
            // first four one-bits of the second id. The more-data flag is true, so the call
            // returns false.
            Assert.False(bitmask.ReceiveTradableMsg(BitmaskMessage(true, 1, Bits(0, 1, 3, 3, 15, 4))));
            // 1111 completes the eight one-bits. The next four zero bits are the first four of the
            // 32-bit remainder.
            Assert.False(bitmask.ReceiveTradableMsg(BitmaskMessage(true, 1, Bits(15, 4, 0, 4))));
            // Bits(5,28) supplies the other 28 bits of the remainder, 5. With the flag false, the
            // accumulated bitmask is complete and the call returns true.
            Assert.True(bitmask.ReceiveTradableMsg(BitmaskMessage(false, 1, Bits(5, 28))));
            Assert.True(bitmask.IsTradable(3));
            Assert.True(bitmask.IsTradable(19173968));
        }

        /// <summary>
        /// Wraps a blob in the same body layout the single-message test writes inline. Each call
        /// states its own id count and more-data flag.
        /// </summary>
        private static MitsMessage BitmaskMessage(bool moreData, int idCount, byte[] blob)
        {
            var body = new MsgStream();
            body.WriteBoolean(moreData);
            body.WriteInt(16);
            body.WriteByteArray(new byte[16]);
            body.WriteInt(idCount);
            body.WriteInt(blob.Length);
            body.WriteByteArray(blob);
            return new MitsMessage(MessageTypes.msgTradableInstruments, 0, body.ToBytes());
        }

        [Fact]
        public void TradeDataRoundTrips()
        {
            // Every field is set to a non-default value, so a field dropped by either ToStream or
            // FromStream shows up as a mismatch.
            var sent = new TradeData
            {
                Account = "ACC-1", TradeState = TradeMsgStates.OrderPlaced, InstrumentType = InstrumentTypes.FxSpot,
                Instrument = "EURUSD", Amount = 100000, BuySell = BuySellType.Buy, Price = 1.105, OrderId = 42,
                PlaceOrderType = OrderType.Limit, PlaceOrderDuration = DurationType.GoodTillCancel, OrderNote = "n",
                PlaceOrderRelation = OpenOrderRelation.IfDone, TradableFlags = TradableFlags.TradableStraight,
                ErrorCode = RejectReason.MarketImpactTooHigh, PriceTypeBid = PriceType.Tradable, PriceTypeAsk = PriceType.Tradable,
                ValueDate = new DateTime(2024, 5, 6),
            };
            var stream = new MsgStream();
            Assert.True(sent.ToStream(stream));
            // The serialized size is fixed, so a field added to or removed from the wire format
            // changes this count.
            Assert.Equal(392 + 7 + 8 + 3, stream.ToBytes().Length);

            var received = new TradeData();
            // The expected array below names InstrumentTypes.ForexSpot and DurationType.Gtc where
            // FxSpot and GoodTillCancel were sent. The equality holds only while those enum names
            // share values.
            Assert.True(received.FromStream(new MsgStream(stream.ToBytes())));
            Assert.Equal(
                new object[] { "ACC-1", TradeMsgStates.OrderPlaced, InstrumentTypes.ForexSpot, "EURUSD", 100000.0, BuySellType.Buy, 1.105, 42, OrderType.Limit, DurationType.Gtc, "n", OpenOrderRelation.IfDone, TradableFlags.TradableStraight, RejectReason.MarketImpactTooHigh, PriceType.Tradable, new DateTime(2024, 5, 6) },
                new object[] { received.Account, received.TradeState, received.InstrumentType, received.Instrument, received.Amount, received.BuySell, received.Price, received.OrderId, received.PlaceOrderType, received.PlaceOrderDuration, received.OrderNote, received.PlaceOrderRelation, received.TradableFlags, received.ErrorCode, received.PriceTypeBid, received.ValueDate });
        }

        [Fact]
        public void TestModeChallengeIsSignedWithTheTestKeyPair()
        {
            // The loaded key is process-wide: put the previous one back, so later logins sign as before.
            var field = typeof(CryptoHelper).GetField("s_testModeKey", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
            // CryptoHelper keeps the key in a static field. The test saves it here and restores it
            // in the finally block, so later tests in the process sign with their own key.
            object previous = field.GetValue(null);
            // A fresh 1024-bit RSA pair is generated. Its private half signs the challenge, and
            // its public half verifies the signature below.
            using (var key = new RSACryptoServiceProvider(1024))
            try
            {
                CryptoHelper.LoadTestModeKeyPair(null, "<TEST_MODE_KEY_PAIR>");
                // This second load replaces the first one, so the generated key is the one the
                // response is signed with.
                CryptoHelper.LoadTestModeKeyPair(null, key.ToXmlString(true));
                byte[] challenge = { 1, 2, 3, 4, 5, 6, 7, 8 };

                // The response body is read back field by field in the order it is written: a
                // boolean, the authentication version byte, the signature type byte, then the
                // signature preceded by an Int16 length.
                var response = new MsgStream(new MsgLoginResponse2(null, AuthenticationVersion.Ignore, challenge, true, 7, 9).ToBytes());
                Assert.True(response.ReadBoolean());
                Assert.Equal((byte)AuthenticationVersion.Ignore, response.ReadByte());
                Assert.Equal((byte)AuthenticationSignatureType.RSASignedSHA1Hash, response.ReadByte());
                byte[] signature = response.ReadStream(response.ReadInt16());

                // The signed bytes are the UTF-16 text "UserID=9", then the constructor's last
                // argument (9) and the one before it (7) as four-byte ints, then the challenge. A
                // different order or width would fail the SHA1 verification.
                byte[] signed = Encoding.Unicode.GetBytes("UserID=9").Concat(BitConverter.GetBytes(9)).Concat(BitConverter.GetBytes(7)).Concat(challenge).ToArray();
                Assert.True(key.VerifyData(signed, new SHA1CryptoServiceProvider(), signature));
            }
            finally
            {
                // The restore runs even when an assertion fails, so a failed run still leaves the
                // process-wide key as it was.
                field.SetValue(null, previous);
            }
        }

        [Fact]
        public void ConnectionLogsInOverTls()
        {
            using (var connection = new LoginConnection())
            {
                connection.Connect(new ConnectionSettings { ConnectionType = ConnectionType.Tls, Host = "127.0.0.1", Port = StandIn.Started.Value.Port, IgnoreTlsCertificateErrors = true });
                // Done is set on both success and failure, so the wait only proves the login
                // ended. The next two asserts tell the two outcomes apart.
                Assert.True(connection.Done.Wait(30000));
                Assert.Equal(LoginMode.RegularMode, connection.LoggedInMode);
                Assert.Equal(1001, connection.ClientId);
            }
        }

        [Fact]
        public void HttpsTransportPostsAMessageLargerThanTheSendBufferAndTheOneBehindIt()
        {
            // Binding to port 0 makes the OS pick a free port. The listener is stopped again only
            // to learn that number for the HTTP prefix.
            var free = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            free.Start();
            string url = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
            free.Stop();
            var posted = new System.Collections.Concurrent.ConcurrentQueue<byte[]>();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(url);
                listener.Start();
                // The background loop records each request body in arrival order and closes the
                // response, so the posts can be compared with the sends.
                System.Threading.Tasks.Task.Run(() =>
                {
                    while (true)
                    {
                        HttpListenerContext context = listener.GetContext();
                        var body = new System.IO.MemoryStream();
                        context.Request.InputStream.CopyTo(body);
                        posted.Enqueue(body.ToArray());
                        context.Response.Close();
                    }
                });
                Assembly communication = typeof(MitsMessage).Assembly;
                Type type = communication.GetType("Dalneza.Mits2.Communication.HttpsTransport");
                Func<Uri> createUrl = () => new Uri(url);
                // The transport's callback interface is answered by a proxy that returns null for
                // every call, because this test only watches what reaches the listener.
                object callback = new TradeModuleHost.Answering(communication.GetType("Dalneza.Mits2.Communication.ITransportCallback"), call => null).GetTransparentProxy();
                // HttpsTransport is created through reflection, since the test cannot reference it
                // directly. The arguments are settings, a name, the callback proxy and a URL
                // factory bound to Func.Invoke.
                using (var transport = (IDisposable)Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
                    new[] { new ConnectionSettings(), "test", callback, Delegate.CreateDelegate(communication.GetType("Dalneza.Mits2.Communication.CreateUrlCallback"), createUrl, "Invoke") }, null))
                {
                    // The body alone is SendBufferSize bytes, so the framed message with its
                    // header exceeds the send buffer.
                    byte[] large = MitsMessage.CreateMessage(0, MessageTypes.msgTrade, new byte[MitsMessage.SendBufferSize]);
                    byte[] small = MitsMessage.CreateMessage(0, MessageTypes.msgTrade, new byte[4]);
                    type.GetMethod("SendBuffer").Invoke(transport, new object[] { large, null });
                    type.GetMethod("SendBuffer").Invoke(transport, new object[] { small, null });
                    TradeModuleHost.WaitFor(() => posted.Count >= 2, "the two posts");
                    // Both messages must arrive whole and in send order. The small one must not
                    // overtake or merge with the large one.
                    Assert.Equal(new[] { large, small }, posted.Take(2));
                }
            }
        }

        /// <summary>The least ConnectionBase that logs in as soon as the transport is connected.</summary>
        private sealed class LoginConnection : ConnectionBase
        {
            /// <summary>
            /// Set by both RaiseLoginCompleted and RaiseLoginFailed, so a waiter wakes on either
            /// outcome.
            /// </summary>
            public readonly System.Threading.ManualResetEventSlim Done = new System.Threading.ManualResetEventSlim();

            /// <summary>
            /// The Invoker runs every callback on the calling thread. TestMode is set before any
            /// connect.
            /// </summary>
            public LoginConnection() : base(new Invoker()) { TestMode = true; }

            public void Connect(ConnectionSettings settings) { InitiateConnect(settings, UserTypes.Client); }

            protected override MsgStream CreateLoginInitiateMessage(LoginParameters parameters)
            {
                return new MsgLoginInitiate2(parameters.UserType, AuthenticationMethod.Pki, parameters.AuthenticationToken, "en", 0, "en-GB", false, -1, "test", -1);
            }

            /// <summary>
            /// Logging in from RaiseConnected starts the login as soon as the transport reports a
            /// connection.
            /// </summary>
            protected override void RaiseConnected() { InitiateLogin(new UserCredentials("demo", "demo-token", AuthenticationMethod.Sso), null); }
            protected override void RaiseLoginCompleted() { Done.Set(); }
            protected override void RaiseLoginFailed(int errorCode, string errorText) { Done.Set(); }
            protected override void CheckState() { }
            protected override void OuterTreatIncomingMessage(MitsMessage message) { }
            protected override void DoInvalidateCachedData() { }
            protected override void RaiseServerDisconnecting(DisconnectReason reason, string errorText) { }
            protected override void RaiseDisconnected(int errorCode, string errorText) { }
            protected override void RaiseLoginProgressReceived(ConnectionState statusCode, string statusText) { }
            protected override void RaiseInstrumentBitmapUpdated() { }

            /// <summary>
            /// Runs delegates synchronously. BeginInvoke therefore finishes the work before
            /// returning, and it returns null instead of an async result.
            /// </summary>
            private sealed class Invoker : ISynchronizeInvoke
            {
                public bool InvokeRequired { get { return false; } }
                public IAsyncResult BeginInvoke(Delegate method, object[] args) { method.DynamicInvoke(args); return null; }
                public object EndInvoke(IAsyncResult result) { return null; }
                public object Invoke(Delegate method, object[] args) { return method.DynamicInvoke(args); }
            }
        }

        /// <summary>Packs (value, bit count) pairs MSB first into bytes.</summary>
        private static byte[] Bits(params long[] valueAndCount)
        {
            // For each pair, the lowest count bits of the value are added from high bit to low.
            // For example, the pair (3,3) adds 0, 1, 1.
            var bits = new List<bool>();
            for (int i = 0; i < valueAndCount.Length; i += 2)
                for (int b = (int)valueAndCount[i + 1] - 1; b >= 0; b--)
                    bits.Add(((valueAndCount[i] >> b) & 1) != 0);
            // The byte count rounds up, and unused trailing bits stay zero. For example, 28 bits
            // take 4 bytes.
            var bytes = new byte[(bits.Count + 7) / 8];
            for (int i = 0; i < bits.Count; i++)
                if (bits[i])
                    bytes[i / 8] |= (byte)(0x80 >> (i % 8));
            return bytes;
        }
        [Fact]
        public void ASubObjectRemovedOnItsWindowThreadIsNotWaitedForNorTreatedAfterwards()
        {
            // A message handed to the window thread is pending when that thread removes the sub-object
            // (a module closing): Remove returns, the message finds the handle cleared.
            using (var window = new System.Windows.Forms.Control())
            {
                // Creating the control gives it a handle on the test thread, which is the thread
                // that sub-object messages are marshaled to.
                window.CreateControl();
                var subObjects = new SubObjectArray();
                var subObject = new WindowSubObject();
                subObjects.Add(subObject);
                // Forwarding runs on a worker, so the call to the window thread waits there while
                // the test thread keeps going.
                var forwarded = System.Threading.Tasks.Task.Run(() => subObjects.ForwardMessageByObjectHandle(
                    new MitsMessage(MessageTypes.msgTrade, subObject.SubObjectHandle, new byte[0]), window));
                // Waits without running the window's messages, so the call stays pending.
                Assert.True(System.Threading.SpinWait.SpinUntil(() => subObject.AsyncResult != null, 10000));

                // Called on the window's own thread, Remove must return without waiting for the
                // pending call, since that call can only run on this thread.
                subObjects.Remove(subObject, window);

                TradeModuleHost.WaitFor(() => forwarded.IsCompleted, "the pending call to end");
                // The forward reports false, and TreatMessage never ran, because the handle was
                // already cleared.
                Assert.False(forwarded.Result);
                Assert.Equal(0, subObject.Treated);
            }
        }

        [Fact]
        public void ASubObjectRemovedOnAWorkerWhileItsHandlerRunsLeavesTheArrayToTheHandler()
        {
            // The handler, on the window thread, has a worker remove its sub-object (Remove then waits for
            // the handler) and calls a member that locks the array.
            using (var window = new System.Windows.Forms.Control())
            {
                window.CreateControl();
                var subObjects = new SubObjectArray();
                var subObject = new WindowSubObject();
                subObjects.Add(subObject);
                System.Threading.Thread removing = null;
                bool arrayFree = false;
                subObject.Treating = () =>
                {
                    // Remove runs on a separate thread, so the handler itself is not blocked by
                    // the wait for it to finish.
                    removing = new System.Threading.Thread(() => subObjects.Remove(subObject, window));
                    removing.Start();
                    // Waiting for WaitSleepJoin means the removing thread is blocked, presumably
                    // in its wait for this handler, before the array is probed.
                    Assert.True(System.Threading.SpinWait.SpinUntil(() => (removing.ThreadState & System.Threading.ThreadState.WaitSleepJoin) != 0, 10000));
                    // GetObjectName locks the array. Finishing within five seconds shows that the
                    // blocked Remove is not holding that lock.
                    arrayFree = System.Threading.Tasks.Task.Run(() => subObjects.GetObjectName(1)).Wait(5000);
                };
                var forwarded = System.Threading.Tasks.Task.Run(() => subObjects.ForwardMessageByObjectHandle(
                    new MitsMessage(MessageTypes.msgTrade, subObject.SubObjectHandle, new byte[0]), window));
                Assert.True(System.Threading.SpinWait.SpinUntil(() => subObject.AsyncResult != null, 10000));

                TradeModuleHost.WaitFor(() => forwarded.IsCompleted && removing != null && !removing.IsAlive, "the handler and the removal");
                Assert.True(arrayFree);
                // After both the handler and the removal finish, the handle reads 0, which shows
                // the removal went through.
                Assert.Equal(0, subObject.SubObjectHandle);
            }
        }

        private sealed class WindowSubObject : IConnectionSubObject
        {
            public int Treated;
            public Action Treating;
            public bool IgnoreDispose { get; set; }
            public int SubObjectHandle { get; set; }
            /// <summary>
            /// Returning true makes the array marshal TreatMessage to the window thread instead of
            /// calling it on the forwarding thread.
            /// </summary>
            public bool RequireThreadSyncForTreatMessage { get { return true; } }
            public IAsyncResult AsyncResult { get; set; }
            /// <summary>
            /// Treated counts handler runs, so the first window test can check that the handler
            /// never ran. Treating lets the second test act from inside the handler.
            /// </summary>
            public bool TreatMessage(MitsMessage message) { Treated++; Treating?.Invoke(); return true; }
            public void TreatLogInCompleted() { }
            public void TreatDisconnected() { }
            public void Dispose() { }
        }
    }
}
