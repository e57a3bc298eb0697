/*
 * Copies a dictionary of notification settings. Each value is rebuilt with the NotificationSetting
 * copy constructor, so the copy shares no setting instances with the original. The original's key
 * comparer is not carried over.
 */
using System.Collections.Generic;

namespace Dalneza.FrontEnd.ClientStation.SettingsStore
{
    public static class NotificationSettingsExtensionMethods
    {
        public static Dictionary<string, NotificationSetting> Clone(this Dictionary<string, NotificationSetting> original)
        {
            var cloned = new Dictionary<string, NotificationSetting>();
            foreach (KeyValuePair<string, NotificationSetting> kvp in original)
            {
                cloned.Add(kvp.Key, new NotificationSetting(kvp.Value));
            }
            return cloned;
        }
    }
}
