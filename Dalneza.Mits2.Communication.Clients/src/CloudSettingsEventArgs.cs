/*
 * Event data pairing a cloud setting list with a short error code; both are fixed at construction
 * and exposed through getters with no setters.
 */
using System;

namespace Dalneza.Mits2.Communication.Clients
{
    [Serializable]
    public class CloudSettingsEventArgs : EventArgs
    {
        private readonly CloudSettingInfoList _cloudSettings;

        public CloudSettingsEventArgs(CloudSettingInfoList cloudSettings, short errorCode)
        {
            _cloudSettings = cloudSettings;
            ErrorCode = errorCode;
        }

        public short ErrorCode { get; }

        public CloudSettingInfoList CloudSettings
        {
            get { return _cloudSettings; }
        }
    }
}
