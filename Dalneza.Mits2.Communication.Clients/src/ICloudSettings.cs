/*
 * Reads and saves cloud settings as separate requests. Each request passes a list of
 * CloudSettingInfo entries, returns a bool and has an event of its own: CloudSettingsUpdated sits
 * beside the read request and RequestSaveCloudSettingEnded beside the save request.
 */
using System;
using System.Collections.Generic;

using Dalneza.FrontEnd.Utils;

namespace Dalneza.Mits2.Communication.Clients
{
    public interface ICloudSettings
    {
        event EventHandler<CloudSettingsEventArgs> CloudSettingsUpdated;

        /// <summary>
        /// Called from platform after <see cref="IClientInformation.ClientsUpdated" /> and 
        /// <see cref="IClientInformation.AccountsUpdated" />.
        /// </summary>
        bool RequestReadCloudSettings(IList<CloudSettingInfo> cloudSettings);

        event EventHandler<RequestSaveCloudSettingFailedEventArgs> RequestSaveCloudSettingEnded;

        bool RequestSaveCloudSettings(IList<CloudSettingInfo> cloudSettings);
    }
}
