/*
 * Subclass of CloudSettingsEventArgs that adds no members, passing the setting list and error code
 * straight to the base constructor.
 */
using System;

namespace Dalneza.Mits2.Communication.Clients
{
    [Serializable]
    public class RequestSaveCloudSettingFailedEventArgs : CloudSettingsEventArgs
    {
        public RequestSaveCloudSettingFailedEventArgs(CloudSettingInfoList cloudSettings, short errorCode)
            : base(cloudSettings, errorCode)
        {
        }
    }
}
