/*
 * Handles cloud-setting messages for a connection. RequestReadCloudSettings and
 * RequestSaveCloudSettings encode a list of settings and send it as a CloudSettings message, and
 * TreatMessage decodes the server's replies. Each reply starts with an operation byte and a 16-bit
 * value. Read replies are parsed into full entries and raised through CloudSettingsUpdated. Write
 * replies are parsed into key-only entries and raised through RequestSaveCloudSettingEnded.
 * _numberOfSettingAsked holds the size of the last read request so the read reply can be checked
 * against it; it is cleared afterwards.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Dalneza.Mits2.Communication.Clients.Internal;

namespace Dalneza.Mits2.Communication.Clients
{
    internal class CloudSettings : ConnectionSubObject, ICloudSettings
    {
        #region Construction

        /// <summary>
        /// Set by RequestReadCloudSettings and reset to 0 after each read reply. It is used only to
        /// log a count mismatch. A second read request sent before the first reply overwrites it.
        /// </summary>
        private short _numberOfSettingAsked = 0;

        public CloudSettings(IConnectionInternal connection)
            : base(connection)
        { }

        #endregion Construction

        #region ISubObject Members

        public override bool IsMessageTypeSupported(MessageTypes type)
        {
            return type == MessageTypes.CloudSettings;
        }

        /// <summary>
        /// Returns true only when the message is a CloudSettings message and TreatCloudSetting
        /// accepted its operation. Parse errors are logged and give false. Exceptions that
        /// ExceptionHelper judges critical are rethrown instead.
        /// </summary>
        public override bool TreatMessage(MitsMessage message)
        {
            if (!IsMessageTypeSupported(message.Type))
                return false;

            Log.DebugFormat("CloudSettings msg: Type={0} Length={1}", message.Type, message.Length);
            bool success = false;
            try
            {
                switch (message.Type)
                {
                    case MessageTypes.CloudSettings:
                        success = TreatCloudSetting(message);
                        break;

                    default:
                        LogWarn("CloudSettings.TreatMessage() - unexpected message type: " + message.Type);
                        break;
                }
            }
            catch (ProtocolViolationException ex)
            {
                // TreatCloudSetting throws ProtocolViolationException when the body is shorter
                // than its header.
                LogError("CloudSettings.TreatMessage() - error processing incoming message.", ex);
            }
            catch (Exception ex)
            {
                if (ExceptionHelper.IsCriticalException(ex))
                {
                    throw;
                }
                LogError("CloudSettings.TreatMessage() - error handling incoming message.", ex);
            }

            return success;
        }

        private bool TreatCloudSetting(MitsMessage message)
        {
            // A short body is treated as malformed, so TreatMessage logs it and returns false.
            if (!message.Body.CanReadBytes(3))
            {
                // len = (byte) + (short)
                throw new ProtocolViolationException(string.Format(Strings.InvalidMessage1, message.Type));
            }

            var readWriteOp = (CloudReadWriteOperation) message.Body.ReadByte();
            // This 16-bit value is forwarded to both events as their error code. On a read reply a
            // nonzero value is logged, but the list is still parsed and raised.
            var msgsRemaining = (short) message.Body.ReadShort();

            switch (readWriteOp)
            {
                case CloudReadWriteOperation.Read:
                {
                    if (msgsRemaining !=0)
                    {
                        Log.Warn("Connection - Failed to read cloud setting info");
                    }
                    var cloudSettingInfoList = GetCloudSettingList(message);
                    // An empty list is still raised, and a count mismatch only logs. For example,
                    // asking for 3 settings and getting 2 back logs both numbers and still raises
                    // the 2.
                    if (cloudSettingInfoList.Count == 0)
                    {
                        Log.Info("Connection - No cloudsetting information received from the server");
                    }
                    else if(!IsEqual(_numberOfSettingAsked, cloudSettingInfoList.Count))
                    {
                        Log.InfoFormat("Connection - Number of cloudsettings received from the server: {0} does not match with request count {1}", cloudSettingInfoList.Count, _numberOfSettingAsked);
                    }
                   
                    RaiseCloudSettingsUpdated(cloudSettingInfoList, msgsRemaining);
                    // Reset after raising, so a later read reply with no matching request is
                    // compared against 0.
                    ResetRequestSettingCount();
                }
                    break;

                case CloudReadWriteOperation.Write:
                {
                    // Write replies carry only a type and a key per entry.
                    // GetOneCloudSettingResult turns each into an entry with DataType Error.
                    var resultList = GetCloudSettingResultList(message);
                    RaiseRequestSaveCloudSettingEnded(resultList, msgsRemaining);
                    // RequestSaveCloudSettingEnded is raised for every write reply. When the
                    // reply's 16-bit value is nonzero, the same key-only list is also raised
                    // through CloudSettingsUpdated.
                    if (msgsRemaining != 0)
                    {
                        RaiseCloudSettingsUpdated(resultList, msgsRemaining);
                    }
                }
                    break;

                default:
                    Log.Warn("Connection - Unknown cloud read/write type");
                    // An unrecognised operation byte makes TreatMessage return false, after the
                    // header has already been consumed.
                    return false;
            }
            return true;
        }

        private static bool IsEqual(int requestSettingCount, int responseSettingCount)
        {
            return requestSettingCount == responseSettingCount;
        }

        private void ResetRequestSettingCount()
        {
            _numberOfSettingAsked = 0;
        }

        /// <summary>
        /// Reads a 16-bit count, then for each entry a record followed by a separator string.
        /// Parsing continues only while that string is exactly "|". Char.TryParse fails on "" or
        /// "||", which stops the loop and returns what was collected. Records that
        /// GetOneCloudSettingInfo rejects are left out.
        /// </summary>
        private CloudSettingInfoList GetCloudSettingList(MitsMessage recvMsg)
        {
            CloudSettingInfoList list = new CloudSettingInfoList();
            // Without room for the 2-byte count the reply yields an empty list.
            if (!recvMsg.Body.CanReadBytes(2))
                return list.AsReadOnly();

            short count = recvMsg.Body.ReadShort();
            var parseSuccess = true;

            // The post-decrement tests before decrementing, so a count of 3 runs at most three
            // times. A zero or negative count yields no entries.
            while (parseSuccess && count-- > 0)
            {
                CloudSettingInfo cloudSettingInfo = GetOneCloudSettingInfo(recvMsg);
                if (cloudSettingInfo != null)
                    list.Add(cloudSettingInfo);

                if (recvMsg.Body.CanReadString())
                {
                    var nextMessageFlag = recvMsg.Body.ReadUnicodeString();
                    parseSuccess = Char.TryParse(nextMessageFlag, out char flag) && flag == '|';
                }
                else
                    parseSuccess = false;
            }

            return list.AsReadOnly();
        }

        /// <summary>
        /// Reads a type byte, a key string, a 16-bit data type, then a value whose form depends on
        /// the data type. Returns null when any part is missing, the type is not a defined
        /// CloudSettingType, the key is null or empty, or the data type is unknown. Fields read
        /// before the rejection stay consumed.
        /// </summary>
        private CloudSettingInfo GetOneCloudSettingInfo(MitsMessage recvMsg)
        {
            if (!recvMsg.Body.CanReadBytes(1))
            {
                return null;
            }

            CloudSettingType cloudSettingType = (CloudSettingType)recvMsg.Body.ReadByte();

            if (!recvMsg.Body.CanReadString())
            {
                return null;
            }

            // This check comes after the string-availability check, so an undefined type with no
            // string left is dropped without logging.
            if (!Enum.IsDefined(typeof(CloudSettingType), cloudSettingType))
            {
                Log.ErrorFormat("GetOneCloudSettingInfo - Unknown cloud setting type received {0}", (byte)cloudSettingType);
                return null;
            }

            string cloudSettingKey = recvMsg.Body.ReadUnicodeString();
            if (string.IsNullOrEmpty(cloudSettingKey))
            {
                Log.Error("GetOneCloudSettingInfo - Blank cloud setting key");
                return null;
            }

            if (!recvMsg.Body.CanReadShort())
            {
                return null;
            }

            var dataType = (CloudSettingDataType) recvMsg.Body.ReadShort();
            CloudSettingInfo cloudSettingInfo = null;

            // IntegerValue carries an Int32, while StringValue and Error each carry a string. An
            // Error record is both logged and kept in the list with its message. A missing value
            // leaves the result null.
            switch (dataType)
            {
                case CloudSettingDataType.IntegerValue:
                    if (recvMsg.Body.CanReadInt32())
                    {
                        int cloudSettingIntValue = recvMsg.Body.ReadInt32();
                        cloudSettingInfo = new CloudSettingInfo { Key = cloudSettingKey, SettingType = cloudSettingType, DataType = dataType, IntValue = cloudSettingIntValue };
                    }
                    break;

                case CloudSettingDataType.StringValue:
                    if (recvMsg.Body.CanReadString())
                    {
                        string cloudSettingStringValue = recvMsg.Body.ReadUnicodeString();
                        cloudSettingInfo = new CloudSettingInfo { Key = cloudSettingKey, SettingType = cloudSettingType, DataType = dataType, StringValue = cloudSettingStringValue };
                    }
                    break;

                case CloudSettingDataType.Error:
                    if (recvMsg.Body.CanReadString())
                    {
                        var errorMessage = recvMsg.Body.ReadUnicodeString();
                        cloudSettingInfo = new CloudSettingInfo { Key = cloudSettingKey, SettingType = cloudSettingType, DataType = dataType, ErrorMessage = errorMessage };
                        Log.ErrorFormat("{0} {1}, {2}", "GetOneCloudSettingInfo - Incorrect value (unable to recognize data-type) in DB for the cloud setting key:", cloudSettingKey, "Error : " + errorMessage);
                    }
                    break;

                default:
                    Log.ErrorFormat("GetOneCloudSettingInfo - Unknown cloud setting data type received {0}", (short)dataType);
                    return null;
            }

            return cloudSettingInfo;
        }

        private CloudSettingInfoList GetCloudSettingResultList(MitsMessage recvMsg)
        {
            CloudSettingInfoList list = new CloudSettingInfoList();
            if (!recvMsg.Body.CanReadBytes(2))
                return list.AsReadOnly();

            short count = recvMsg.Body.ReadShort();
            var parseSuccess = true;

            while (parseSuccess && count-- > 0)
            {
                CloudSettingInfo cloudSettingInfo = GetOneCloudSettingResult(recvMsg);
                if (cloudSettingInfo != null)
                    list.Add(cloudSettingInfo);

                if (recvMsg.Body.CanReadString())
                {
                    var nextMessageFlag = recvMsg.Body.ReadUnicodeString();
                    parseSuccess = Char.TryParse(nextMessageFlag, out char flag) && flag == '|';
                }
                else
                    parseSuccess = false;
            }

            return list.AsReadOnly();
        }

        /// <summary>
        /// A write-reply record has only a type byte and a key. The entry returned always has
        /// DataType Error and no value. The log texts reuse the read-side method's name.
        /// </summary>
        private CloudSettingInfo GetOneCloudSettingResult(MitsMessage recvMsg)
        {
            if (!recvMsg.Body.CanReadBytes(1))
            {
                return null;
            }

            CloudSettingType cloudSettingType = (CloudSettingType)recvMsg.Body.ReadByte();

            if (!recvMsg.Body.CanReadString())
            {
                return null;
            }

            if (!Enum.IsDefined(typeof(CloudSettingType), cloudSettingType))
            {
                Log.ErrorFormat("GetOneCloudSettingInfo - Unknown cloud setting type received {0}", (byte)cloudSettingType);
                return null;
            }

            string cloudSettingKey = recvMsg.Body.ReadUnicodeString();
            if (string.IsNullOrEmpty(cloudSettingKey))
            {
                Log.Error("GetOneCloudSettingInfo - Blank cloud setting key");
                return null;
            }

            CloudSettingInfo cloudSettingInfo = new CloudSettingInfo { Key = cloudSettingKey, SettingType = cloudSettingType, DataType = CloudSettingDataType.Error };

            return cloudSettingInfo;
        }

        /// <summary>
        /// Sends the Read byte, a 16-bit count, and each setting's type byte and key; only
        /// SettingType and Key are used. The count cast wraps above 32767, so 32768 entries are
        /// announced as -32768. Returns whatever Send returns.
        /// </summary>
        public bool RequestReadCloudSettings(IList<CloudSettingInfo> cloudSettings)
        {
            _numberOfSettingAsked = (short)cloudSettings.Count;

            MsgStream outStream = new MsgStream();
            outStream.WriteByte((byte) CloudReadWriteOperation.Read);
            outStream.WriteShort(_numberOfSettingAsked);

            foreach (CloudSettingInfo setting in cloudSettings)
            {
                outStream.WriteByte((byte) setting.SettingType);
                outStream.WriteUnicodeString(setting.Key);
            }

            return Send(MessageTypes.CloudSettings, outStream.ToBytes());
        }

        /// <summary>
        /// Per setting, sends the type byte, the key and the 16-bit data type. A value follows only
        /// for IntegerValue (an Int32) or StringValue (a string); other data types are sent without
        /// one.
        /// </summary>
        public bool RequestSaveCloudSettings(IList<CloudSettingInfo> cloudSettings)
        {
            MsgStream outStream = new MsgStream();
            outStream.WriteByte((byte) CloudReadWriteOperation.Write);
            outStream.WriteShort((short)cloudSettings.Count);

            foreach (CloudSettingInfo setting in cloudSettings)
            {
                outStream.WriteByte((byte) setting.SettingType);
                outStream.WriteUnicodeString(setting.Key);
                outStream.WriteShort((short) setting.DataType);

                switch (setting.DataType)
                {
                    case CloudSettingDataType.IntegerValue:
                        outStream.WriteInt32(setting.IntValue);
                        break;
                    case CloudSettingDataType.StringValue:
                        outStream.WriteUnicodeString(setting.StringValue);
                        break;
                }
            }

            return Send(MessageTypes.CloudSettings, outStream.ToBytes());
        }

        #endregion ISubObject Members

        private static void LogWarn(string message)
        {
            Logger.Log.Warn(message);
        }

        private static void LogError(string message, Exception ex)
        {
            Logger.Log.Error(message, ex);
        }

        #region ICloudSettings Members

        public event EventHandler<CloudSettingsEventArgs> CloudSettingsUpdated;

        public event EventHandler<RequestSaveCloudSettingFailedEventArgs> RequestSaveCloudSettingEnded;

        /// <summary>
        /// Raises only when a handler is attached, through RaiseConnectionEvent with normal
        /// synchronisation. The reply's 16-bit value becomes the event's error code.
        /// </summary>
        private void RaiseCloudSettingsUpdated(CloudSettingInfoList cloudSettingInfoList, short errorCode)
        {
            EventHandler<CloudSettingsEventArgs> handler = CloudSettingsUpdated;
            if (handler != null)
            {
                RaiseConnectionEvent(EventSynchronization.Normal, CloudSettingsUpdated, new CloudSettingsEventArgs(cloudSettingInfoList, errorCode), "CloudSettingsUpdated");
            }
        }

        private void RaiseRequestSaveCloudSettingEnded(CloudSettingInfoList cloudSettingInfoList, short errorCode)
        {
            EventHandler<RequestSaveCloudSettingFailedEventArgs> handler = RequestSaveCloudSettingEnded;
            if (handler != null)
            {
                RaiseConnectionEvent(EventSynchronization.Normal, RequestSaveCloudSettingEnded, new RequestSaveCloudSettingFailedEventArgs(cloudSettingInfoList, errorCode), "RequestSaveCloudSettingFailed");
            }
        }

        #endregion ICloudSettings Members
    }
}
