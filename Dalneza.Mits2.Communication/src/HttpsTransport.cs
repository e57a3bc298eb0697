using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using Dalneza.Mits2.Communication.Internal;

namespace Dalneza.Mits2.Communication
{
    /// <summary>
    /// HTTP transport with no permanent connection. Outgoing messages are queued and batched into
    /// POST bodies, incoming data comes from timed GET polls, and the session survives between
    /// requests only through the authentication cookie.
    /// </summary>
    internal sealed class HttpsTransport : TransportBase
    {
        #region Internal types

        /// <summary>
        /// Defines a set of extra data attached to a pending send request.
        /// </summary>
        private class SendRequestData
        {
            public readonly byte[] Buffer;
            public readonly Action Callback;

            public SendRequestData(byte[] buffer, Action callback)
            {
                Buffer = buffer;
                Callback = callback;
            }
        }

        /// <summary>
        /// Defines a set of extra data attached to an asynchronous HTTP transport request.
        /// </summary>
        private class AsyncRequestState : AsyncCompletionState<HttpWebRequest>
        {
            public readonly byte[] Buffer;

            public AsyncRequestState(HttpWebRequest request, byte[] buffer, Action callback) : base(request, callback)
            {
                Buffer = buffer;
            }
        }

        #endregion

        #region Constants

        /// <summary>
        /// Constant. Get request timeout (ms).
        /// </summary>
        private const int HttpGetTimeout = 500;

        /// <summary>
        /// Constant. The maximum number of parallel HTTP requests at a time.
        /// </summary>
        private const int MaxPendingHttpRequests = 4; // MITS-9211 - modified from 2

        /// <summary>
        /// Constant. The text of the custom HTTP Content-Type header for plain text contents.
        /// </summary>
        /// <remarks>
        /// MITS server driver does not send plain text contents. Unit test messages do.
        /// </remarks>
        private const string ContentTypeText = "text/html";

        /// <summary>
        /// Constant. The text of the custom HTTP Content-Type header for binary contents.
        /// </summary>
        private const string ContentTypeBinary = "application/octet-stream";

        /// <summary>
        /// Constant. Name of the cookie authenticating the user for a certain session.
        /// </summary>
        private const string AuthenticationCookieName = ".MITSAUTH";

        #endregion
        
        #region Public constants

        /// <summary>
        /// Constant. The default TCP port of HTTPS protocol
        /// </summary>
        public const int DefaultHttpsPort = 443;

        #endregion

        #region Private fields

        /// <summary>
        /// Queue holding the waiting HTTP send requests.
        /// </summary>
        private readonly Queue<SendRequestData> _waitingHttpMsgs = new Queue<SendRequestData>();

        /// <summary>
        /// The helper interface for creating HTTP requests.
        /// </summary>
        private readonly CreateUrlCallback _createUrlCallback;

        /// <summary>
        /// The polling timer.
        /// </summary>
        private readonly PollTimer _pollTimer;

        /// <summary>
        /// The send and receive queue synchronizer.
        /// </summary>
        private readonly object _queueSyncRoot = new object();

        /// <summary>
        /// The number of pending HTTP requests (interlocked modified).
        /// </summary>
        private volatile int _pendingHttpRequests;

        /// <summary>
        /// Logout reported flag.
        /// </summary>
        private volatile bool _logoutReported;

        /// <summary>
        /// Was connected (successfully) flag.
        /// </summary>
        private volatile bool _wasConnected;

        /// <summary>
        /// Value of HTTP ".MITSAUTH" cookie. It's returned by server when sessioned is successfully opened and 
        /// makes it possible to keep the session state without a permanently opened TCP connection.
        /// </summary>
        /// <remarks>
        /// To try preserving the user session (even during reconnects), the authentication cookie is included into 
        /// all consecutive HTTP requests.
        /// </remarks>
        private volatile Cookie _authenticationCookie;

        /// <summary>
        /// HTTP connection group suffix.
        /// </summary>
        private readonly string _connectionGroupSuffix;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="settings">Driver connection settings.</param>
        /// <param name="uniqueName">Unique name of the driver instance. [MITS-17420] Used to isolate HTTP connection group.</param>
        /// <param name="callback">Client's callback interface.</param>
        /// <param name="createUrlCallback">A helper interface for creating MITS HTTP server-side url.</param>
        public HttpsTransport(ConnectionSettings settings, string uniqueName, ITransportCallback callback, CreateUrlCallback createUrlCallback)
            : base(settings, callback)
        {
            _createUrlCallback = createUrlCallback;
            _connectionGroupSuffix = uniqueName;
            // The poll cycle starts at the GET timeout value, 500 ms.
            _pollTimer = new PollTimer(OnPollTimer, HttpGetTimeout);
        }

        #endregion

        #region Public methods

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            // Dispose the timer.
            if (disposing) { _pollTimer.Dispose(); }
        }

        /// <inheritdoc/>
        public override bool Connect()
        {
            DebugPrint("Connect()");

            // Report the connecting state.
            OnConnectionStateChanged(ConnectionState.Connecting);

            // Hook up for server certificate validation filter.
            ServicePointManager.ServerCertificateValidationCallback = CertificateValidationCallback;

            // Reset queue state
            lock (_queueSyncRoot)
            {
                // Messages left from an earlier session are dropped so they are never posted into
                // the new one.
                _waitingHttpMsgs.Clear();
            }

            _logoutReported = false;
            _wasConnected = false;

            // Start polling timer.
            _pollTimer.Start();

            // Notify client driver about successfull connection.
            OnConnectionStateChanged(ConnectionState.Connected);

            return true;
        }

        /// <inheritdoc/>
        public override bool Close()
        {
            DebugPrint("Close()");

            // Finish all polling.
            _pollTimer.Stop();

            // Reset messages stream.
            bool ret = base.Close();

            // Send disconnect message (no callbacks).
            if (!_logoutReported && _wasConnected)
            {
                try
                {
                    byte[] message = MitsMessage.CreateMessage(0, MessageTypes.msgDisconnect, new byte[0]);
                    ret = InternalSend(message, null, false);
                }
                catch (Exception ex)
                {
                    // A failing disconnect must not stop Close from unhooking the certificate
                    // callback and clearing state. Only critical exceptions get through.
                    if (IsCriticalException(ex)) { throw; }
                }

                _logoutReported = true;
            }

            // Unhook from server certificate validation filter.
            if (ServicePointManager.ServerCertificateValidationCallback == CertificateValidationCallback)
            {
                ServicePointManager.ServerCertificateValidationCallback = null;
            }

            Cleanup();

            return ret;
        }

        /// <inheritdoc/>
        public override bool SendBuffer(byte[] buffer, Action callback)
        {
            if (IsTerminated) { return false; }

            // An empty or null buffer is a poll request rather than a message.
            if (buffer == null || buffer.Length == 0)
            {
                DebugPrint("SendBuffer()/ Polling...");

                return RequestMoreData();
            }

            // Put buffer into waiting list (not processed yet).
            lock (_queueSyncRoot)
            {
                SendRequestData entry = new SendRequestData(buffer, callback);
                _waitingHttpMsgs.Enqueue(entry);
            }

            // HTTP standard doesn't support concurrency, so we serialize all comm. in a POST request.
            return SendPostRequest(false);
        }

        #endregion

        #region Implementation details

        /// <summary>
        /// Issue the server data read.
        /// </summary>
        private bool RequestMoreData()
        {
            // Only the caller that raises the count from 0 to 1 issues a request, so polls never
            // overlap. Every other path gives its increment back below.
            int requestNo = Interlocked.Increment(ref _pendingHttpRequests);
            if (requestNo == 1)
            {
                int waitingRequests;
                lock (_queueSyncRoot) { waitingRequests = _waitingHttpMsgs.Count; }
                if (waitingRequests > 0)
                {
                    // Queued data is posted only in these session states. In any other state
                    // nothing is sent and the increment is undone below.
                    switch (ConnectionState)
                    {
                        case ConnectionState.Authenticating:
                        case ConnectionState.Authenticated:
                        case ConnectionState.Ready:
                        case ConnectionState.Running:
                        case ConnectionState.Synchronizing:
                            // The count was already raised above, so skipIncrement is true.
                            return SendPostRequest(true);
                    }
                }
                else
                {
                    return SendGetRequest(true);
                }
            }

            // Reached when a request is already pending, or when data waits but the state allows
            // no post. Returning true reports "nothing to do", not a failure.
            Interlocked.Decrement(ref _pendingHttpRequests);
            return true;
        }

        /// <summary>
        /// Called when polling timer expired.
        /// </summary>
        /// <param name="state">Async state. Application specific.</param>
        private void OnPollTimer(object state)
        {
            if (IsTerminated)
            {
                return;
            }

            // Polling starts only once authentication is under way, so the timer does no GETs
            // while the session is only Connecting or Connected.
            switch (ConnectionState)
            {
                case ConnectionState.Authenticating:
                case ConnectionState.Authenticated:
                case ConnectionState.Ready:
                case ConnectionState.Running:
                case ConnectionState.Synchronizing:
                    RequestMoreData();
                    break;
            }
        }

        /// <summary>
        /// Send a buffer to the server.
        /// </summary>
        /// <param name="buffer">Buffer being sent to the server. If null, a "GET" HTTP request is done instead.</param>
        /// <param name="callback">The send confirmation callback, if required.</param>
        /// <param name="skipIncrement">Suppress increment of pending request, since it has been already incremented by caller.</param>
        private bool InternalSend(byte[] buffer, Action callback, bool skipIncrement)
        {
            bool ret = false;
            bool counted = skipIncrement;
            try
            {
                // Prepare HTTP/POST request
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(_createUrlCallback());

                // [MITS-17420] Connection group name
                string connectionGroupName = "MITS";

                // A per-instance group name keeps instances from sharing pooled connections, so
                // one instance's responses cannot reach another.
                if (!String.IsNullOrEmpty(_connectionGroupSuffix))
                {
                    // [MITS-17420] Isolation of HTTP connection group - to prevent the disposed Mits instances
                    //    from responding to HTTP requests issued by another parallel Mits instance.
                    connectionGroupName = connectionGroupName + "_" + _connectionGroupSuffix;
                }

                request.ConnectionGroupName = connectionGroupName;
                request.Pipelined = true;
                request.KeepAlive = true;
                request.UserAgent = "CLMITS";
                // A fresh container for each request means the only cookie sent is the stored
                // authentication cookie.
                request.CookieContainer = new CookieContainer();
                request.Headers.Add(HttpRequestHeader.CacheControl, "no-cache");
                request.Headers.Add(HttpRequestHeader.Pragma, "no-cache");
                request.ServicePoint.Expect100Continue = false;
                request.ServicePoint.UseNagleAlgorithm = false;
                // One connection per service point keeps the pipelined requests of this group on a
                // single connection, in order.
                request.ServicePoint.ConnectionLimit = 1;

                // Add session cookie if any.
                Cookie authCookie = _authenticationCookie;
                if (authCookie != null)
                {
                    request.CookieContainer.Add(authCookie);
                }

                // Check proxy.
                request.Proxy = ProxyHelper.DetectWebProxy(Settings.HttpProxyDetectionMethod, Settings.HttpProxy);

                // Callers that reserved a slot in RequestMoreData pass skipIncrement, so the
                // request is counted exactly once.
                if (!skipIncrement)
                {
                    Interlocked.Increment(ref _pendingHttpRequests);
                    counted = true;
                }

                if (buffer != null && buffer.Length > 0)
                {
                    DebugPrint("SendBuffer()/ POST");

                    // Client to server means a POST request.
                    // .NET gets a number of times very nervious if it receives closed connection throwing everything 
                    // as the exception from asynchronous callback context, however, it's safe to suppress it.
                    request.Method = "POST";
                    request.ContentType = ContentTypeBinary;
                    byte[] localBuffer = buffer;
                    request.ContentLength = localBuffer.Length;
                    request.BeginGetRequestStream(OnGetRequestStreamCompleted, new AsyncRequestState(request, localBuffer, callback));
                }
                else
                {
                    DebugPrint("SendBuffer()/ GET");

                    // Server to client means a GET request (and waiting for a multipart response).
                    request.Method = "GET";
                    request.BeginGetResponse(OnGetResponseCompleted, request);
                }

                // True only means the asynchronous request was started. Its outcome is reported
                // later by the completion callbacks.
                ret = true;
            }
            catch (Exception ex)
            {
                // Non-critical failures are reported as connection errors and give false. The
                // pending count taken for this request is given back here.
                if (IsCriticalException(ex)) { throw; }
                if (counted) { ReleasePendingRequest(); }

                int errorCode = GetErrorCode(ex);
                string errorText = ex.Message;
                OnConnectionError(errorCode, errorText, ex);
            }

            return ret;
        }

        /// <summary>
        /// Closes & clears all the state and/or queues.
        /// </summary>
        private void Cleanup()
        {
            DebugPrint("Cleanup()");

            lock (_queueSyncRoot)
            {
                _waitingHttpMsgs.Clear();
            }

            // Resets the count no matter which responses are still outstanding, so completions
            // arriving later are clamped at zero in OnGetResponseCompleted.
            Interlocked.Exchange(ref _pendingHttpRequests, 0);
        }

        /// <summary>
        /// Sends an HTTP POST message to MITS server.
        /// </summary>
        /// <param name="skipIncrement">Suppress increment of pending request, since it has been already incremented by caller.</param>
        private bool SendPostRequest(bool skipIncrement)
        {
            DebugPrint("SendPostRequest()");

            // Peek out messages fitting into the buffer and remove them from waiting messages queue.
            List<Action> callbacks = null; // Peeks confirmations callbacks.
            byte[] buffer;
            lock (_queueSyncRoot)
            {
                // Nothing is posted when the limit of 4 parallel requests is reached. The messages
                // stay queued for a later poll or send.
                if (_pendingHttpRequests >= MaxPendingHttpRequests || _waitingHttpMsgs.Count == 0)
                {
                    if (skipIncrement) { ReleasePendingRequest(); }
                    return true;
                }

                buffer = new byte[0];
                while (_waitingHttpMsgs.Count > 0)
                {
                    // Trim peeked buffer up to a maximum size.
                    SendRequestData entry = _waitingHttpMsgs.Peek();
                    byte[] nextBuffer = entry.Buffer;
                    // Messages are never split. A batch stops before the first message that would
                    // exceed SendBufferSize. A single message larger than that limit is posted
                    // alone, as the first of its batch.
                    if (buffer.Length > 0 && buffer.Length + nextBuffer.Length > MitsMessage.SendBufferSize)
                    {
                        // Send max data.
                        break;
                    }

                    // Dequeue it and add it to peeked list.
                    entry = _waitingHttpMsgs.Dequeue();
                    nextBuffer = entry.Buffer;

                    // Concatenate buffers.
                    int oldLength = buffer.Length;
                    int totalLength = buffer.Length + nextBuffer.Length;
                    // The buffer is resized for each message, so each batch copies the data
                    // already gathered again. Sizes are bounded by SendBufferSize, or by the one
                    // larger message posted alone.
                    Array.Resize(ref buffer, totalLength);

                    // Peeked message.
                    Array.Copy(nextBuffer, 0, buffer, oldLength, nextBuffer.Length);

                    // Add callbacks to list (if any specified).
                    Action callback = entry.Callback;
                    if (callback != null)
                    {
                        if (callbacks == null) { callbacks = new List<Action>(); }
                        callbacks.Add(callback);
                    }
                }
            }

            // Actually do transport (outside the synchronized region).
            bool ret = true;

            if (buffer != null && buffer.Length > 0)
            {
                // The gathered callbacks run in queue order once the request body has been
                // written, without waiting for the response.
                ret = InternalSend(buffer, delegate()
                    {
                        // The client callback called after receiving an HTTP-ACK.
                        if (callbacks != null)
                        {
                            // Call all callbacks.
                            foreach (Action callback in callbacks)
                            {
                                if (callback != null)
                                {
                                    callback();
                                }
                            }
                        }
                    }, skipIncrement);
            }
            else if (skipIncrement)
            {
                ReleasePendingRequest();
            }

            return ret;
        }

        /// <summary>
        /// Sends an HTTP GET message to MITS server.
        /// </summary>
        /// <param name="skipIncrement">Suppress increment of pending request, since it has been already incremented by caller.</param>
        private bool SendGetRequest(bool skipIncrement)
        {
            return InternalSend(null, null, skipIncrement);
        }

        /// <summary>
        /// Gives back one pending request slot, never going below zero.
        /// </summary>
        private void ReleasePendingRequest()
        {
            if (Interlocked.Decrement(ref _pendingHttpRequests) < 0)
            {
                Interlocked.Exchange(ref _pendingHttpRequests, 0);
            }
        }

        #endregion

        #region Callback methods

        /// <summary>
        /// Custom callback for the server certificate validation.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="certificate">The server certificate to validate.</param>
        /// <param name="chain">The certificate chain.</param>
        /// <param name="sslPolicyErrors">The certificate policy validation result.</param>
        /// <returns>Certificate validation result.</returns>
        private bool CertificateValidationCallback(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            if (IsDisposed)
            {
                // MITS-17420 - remove this callback in case of a disposed instance
                ServicePointManager.ServerCertificateValidationCallback = null;
                // A disposed instance unhooks itself and falls back to plain validation, so its
                // settings are not used for later handshakes.
                return (sslPolicyErrors == SslPolicyErrors.None);
            }

            // Requests to the configured server host are validated against the connection settings.
            bool strictValidation = true;
            var request = sender as HttpWebRequest;
            if (request != null)
            {
                // Only the configured host gets the settings-based validation. Any other host, or
                // a sender that is not an HttpWebRequest, must have no policy errors at all.
                if (String.Compare(request.RequestUri.Host, Settings.Host, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    strictValidation = false;
                }
            }

            bool validationResult;
            if (strictValidation)
            {
                validationResult = (sslPolicyErrors == SslPolicyErrors.None);
            }
            else
            {
                validationResult = TlsHelper.ValidateTlsCertificate(Settings, certificate, chain, sslPolicyErrors, true);
            }
            return validationResult;
        }

        /// <summary>
        /// Called when request stream is retrieved.
        /// </summary>
        /// <remarks>
        /// This method just posts data and closes.
        /// </remarks>
        /// <param name="result">The async operation state.</param>
        private void OnGetRequestStreamCompleted(IAsyncResult result)
        {
            // Called when this client sends data to a server.
            bool responsePending = false;
            try
            {
                AsyncRequestState requestState = (AsyncRequestState)result.AsyncState;
                HttpWebRequest request = requestState.Value;

                // Write the request.
                using (Stream stream = request.EndGetRequestStream(result))
                {
                    stream.Write(requestState.Buffer, 0, requestState.Buffer.Length);
                }

                DebugPrint("OnGetRequestStreamCompleted()");

                // Get the response, but don't close before we read the data.
                request.BeginGetResponse(OnGetResponseCompleted, request);
                responsePending = true;

                // Get transaction confirmation callback.
                Action callback = requestState.Callback;
                if (callback != null)
                {
                    // Call transaction completed (without waiting for the real thing).
                    callback();
                }
            }
            catch (Exception ex)
            {
                if (IsCriticalException(ex)) { throw; }
                if (!responsePending) { ReleasePendingRequest(); }

                int errorCode = GetErrorCode(ex);
                string errorText = ex.Message;
                OnConnectionError(errorCode, errorText, ex);
            }
        }

        /// <summary>
        /// Called when response is ready.
        /// </summary>
        /// <param name="result">The async operation state.</param>
        private void OnGetResponseCompleted(IAsyncResult result)
        {
            // Called when this client receives data from a server.
            HttpWebResponse resp = null;
            bool released = false;
            try
            {
                HttpWebRequest req = (HttpWebRequest)result.AsyncState;
                resp = (HttpWebResponse)req.EndGetResponse(result);

                DebugPrint("OnGetResponseCompleted()");

                bool success = false;
                int errorCode;
                string errorText;
                int pendingResponses = 0;

                // Only OK and Continue are parsed as data. Other statuses that do not throw become
                // error codes here.
                if (resp.StatusCode != HttpStatusCode.OK && resp.StatusCode != HttpStatusCode.Continue)
                {
                    // Analyze the error.
                    ParseHttpError(resp, out errorCode, out errorText);
                }
                else
                {
                    // Get the returned values.
                    pendingResponses = ParseHttpHeaders(resp);

                    // Parse the returned response.
                    success = ParseHttpContent(resp, out errorCode, out errorText);
                    if (success)
                    {
                        // Marks the session as established, which is what makes Close send a
                        // disconnect message.
                        _wasConnected = true;
                    }
                }

                // Decrement the number of pending HTTP requests (unless it's a continue response).
                if (resp.StatusCode != HttpStatusCode.Continue && Interlocked.Decrement(ref _pendingHttpRequests) < 0)
                {
                    Interlocked.Exchange(ref _pendingHttpRequests, 0);
                }
                released = true;

                // If more responses are pending, issue a new request.
                if (pendingResponses > 0)
                {
                    // Runs after the decrement so this request's slot is free, letting
                    // RequestMoreData get the 0-to-1 slot and fetch the backlog at once.
                    RequestMoreData();
                }

                // Inform client driver if decoding wasn't successful.
                if (!success)
                {
                    OnConnectionError(errorCode, errorText, null);
                }
            }
            catch (Exception ex)
            {
                if (IsCriticalException(ex)) { throw; }
                if (!released) { ReleasePendingRequest(); }

                int errorCode = GetErrorCode(ex);
                string errorText = ex.Message;
                OnConnectionError(errorCode, errorText, ex);
            }
            finally
            {
                if (resp != null)
                {
                    // The response is closed on every path so its pooled connection returns to the
                    // single-connection group.
                    resp.Close();
                }
            }
        }

        #endregion

        #region Helper methods

        /// <summary>
        /// A one-way magic to parse out HTTP headers.
        /// </summary>
        /// <param name="resp">The HTTP response.</param>
        /// <param name="errorCode">Error code if failed.</param>
        /// <param name="errorText">Message if failed.</param>
        /// <returns>Success status.</returns>
        private bool ParseHttpContent(WebResponse resp, out int errorCode, out string errorText)
        {
            // A missing length is -1, and zero means no body. Neither is read, and both count as
            // success with no data.
            int length = (int)resp.ContentLength;
            errorCode = 0;
            errorText = "";
            bool success = true;

            byte[] receivedBytes = null;
            if (length > 0)
            {
                // Read the incoming packet.
                byte[] buffer;
                // ReadBytes may return fewer than length bytes if the stream ends early. The
                // shorter array is then used as is.
                using (BinaryReader read = new BinaryReader(resp.GetResponseStream(), System.Text.Encoding.UTF8))
                {
                    buffer = read.ReadBytes(length);
                }

                if (String.Compare(resp.ContentType, ContentTypeText, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // Base-64 encoded for text/html.
                    try
                    {
                        string base64String = EncodingHelper.GetString(buffer, StringEncoding.Ascii);
                        // Text bodies carry base64. Malformed input fails this response but does
                        // not throw.
                        receivedBytes = Convert.FromBase64String(base64String);
                    }
                    catch (FormatException ex)
                    {
                        success = false;
                        Log.Error("Error parsing incoming HTTP base64 transport content.", ex);

                        errorCode = -2147221496;
                        errorText = Strings.HttpErrorInvalidBase64Data;
                    }
                }
                else if (String.Compare(resp.ContentType, ContentTypeBinary, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // Direct binary for application/octet
                    receivedBytes = buffer;
                }
                else
                {
                    success = false;
                    errorCode = -2147221496;
                    errorText = ErrorHelper.Format(Strings.HttpErrorUnsupportedContentType1, resp.ContentType);
                }
            }

            // Stays null on every failure path, so a rejected body never reaches message decoding.
            if (receivedBytes != null)
            {
                // Vaild received data.
                TreatIncomingBuffer(receivedBytes, receivedBytes.Length);
            }

            return success;
        }

        /// <summary>
        /// Parse out the MITS server headers.
        /// </summary>
        /// <param name="resp">The HTTP response.</param>
        /// <returns>Number of pending server responses.</returns>
        private int ParseHttpHeaders(HttpWebResponse resp)
        {
            int pendingResponses = 0;
            // A missing header counts as zero. A value that does not parse also leaves zero,
            // because TryParse sets it on failure.
            if (int.TryParse(resp.Headers["PendingMessages"] ?? "0", System.Globalization.NumberStyles.Integer
                    , System.Globalization.CultureInfo.InvariantCulture, out pendingResponses))
            {
                DebugPrint(String.Format("Server reports {0} pending message{1}", pendingResponses, pendingResponses == 1 ? "" : "s"));
            }

            // The ".MITSAUTH" is only present when the MITS session is actually opened.
            Cookie authCookie = resp.Cookies[AuthenticationCookieName];
            if (authCookie != null)
            {
                // Only replaced when the server sends it, so responses without the cookie keep the
                // earlier session.
                _authenticationCookie = authCookie;
                DebugPrint("Authentication cookie present - opened session");
            }

            return pendingResponses;
        }

        /// <summary>
        /// A one-way magic to parse out HTTP protocol errors.
        /// </summary>
        /// <param name="resp">The HTTP response.</param>
        /// <param name="errorCode">Analyzed by-product - the error code.</param>
        /// <param name="errorText">Analyzed by-product - the error description text.</param>
        private void ParseHttpError(HttpWebResponse resp, out int errorCode, out string errorText)
        {
            HttpStatusCode status = resp.StatusCode;
            // Statuses not given their own code below share this general HTTP error code.
            errorCode = -2147221470;
            switch (status)
            {
                case HttpStatusCode.Unauthorized:
                    errorText = Strings.HttpErrorAuthenticationFailed;
                    break;
                case HttpStatusCode.Forbidden:
                    errorText = Strings.HttpErrorAccessForbidden;
                    break;
                case HttpStatusCode.NotFound:
                    errorText = Strings.HttpErrorNotFound;
                    break;
                case HttpStatusCode.MethodNotAllowed:
                    errorText = Strings.HttpErrorMethodNotAllowed;
                    break;
                case HttpStatusCode.BadGateway:
                    errorCode = -2147221440;
                    errorText = Strings.HttpErrorBadGateway;
                    break;
                case HttpStatusCode.ProxyAuthenticationRequired:
                    errorCode = -2147221438;
                    errorText = Strings.HttpErrorProxyAuthenticationRequired;
                    break;
                case HttpStatusCode.ServiceUnavailable:
                    errorText = Strings.HttpErrorServiceUnavailable;
                    break;
                case HttpStatusCode.GatewayTimeout:
                    errorText = Strings.HttpErrorGatewayTimeout;
                    break;
                default:
                    errorText = ErrorHelper.Format(Strings.HttpErrorGeneralError1, resp.StatusDescription);
                    break;
            }

            Log.DebugFormat("Transport HTTP Response: {0} - {1}", (int)status, errorText);
        }

        /// <inheritdoc />
        protected override void TreatIncomingBuffer(byte[] buffer, int bufferSize)
        {
            // Parsing runs under the queue lock because responses can complete at the same time on
            // different threads.
            lock (_queueSyncRoot) { base.TreatIncomingBuffer(buffer, bufferSize); }
        }

        /// <summary>
        /// Translate exception code to error code.
        /// </summary>
        /// <param name="ex">Internal .NET exception.</param>
        /// <returns>Error code.</returns>
        private static int GetErrorCode(Exception ex)
        {
            int errorCode;
            ConnectionException connectionException;
            if ((connectionException = ex as ConnectionException) != null)
            {
                errorCode = connectionException.ErrorCode;
            }
            else
            {
                WebException webException;
                if ((webException = ex as WebException) != null)
                {
                    switch (webException.Status)
                    {
                        case WebExceptionStatus.NameResolutionFailure:
                            errorCode = ErrorCode.WSAHOST_NOT_FOUND;
                            break;

                        case WebExceptionStatus.ProtocolError:
                            errorCode = -2147221496;
                            break;

                        case WebExceptionStatus.ConnectionClosed:
                            errorCode = ErrorCode.WSAECONNRESET;
                            break;

                        case WebExceptionStatus.SecureChannelFailure:
                            errorCode = -2147221455;
                            break;

                        case WebExceptionStatus.TrustFailure:
                            errorCode = -2147221454;
                            break;

                        case WebExceptionStatus.ServerProtocolViolation:
                            errorCode = -2147221496;
                            break;

                        case WebExceptionStatus.Timeout:
                            errorCode = ErrorCode.WSAETIMEDOUT;
                            break;

                        case WebExceptionStatus.ProxyNameResolutionFailure:
                            errorCode = -2147221440;
                            break;

                        default:
                            // Any other web failure is reported as host unreachable.
                            errorCode = 10065; // WSAEHOSTUNREACH
                            break;
                    }
                }
                else
                {
                    errorCode = GetSocketErrorCode(ex);
                }
            }

            return errorCode;
        }

        [System.Diagnostics.Conditional("DEBUG")]
        private static void DebugPrint(object value)
        {
        }

        [System.Diagnostics.Conditional("DEBUG")]
        private static void DebugPrint(string message, params object[] args)
        {
        }

        #endregion
    }
}
