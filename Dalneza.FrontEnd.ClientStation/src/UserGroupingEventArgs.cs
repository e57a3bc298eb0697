/*
 * Event data naming a group plus a Remove flag, which the constructor sets to false unless a value
 * is passed.
 */
using System;

namespace Dalneza.FrontEnd.ClientStation
{
    public class UserGroupingEventArgs : EventArgs
    {
        public UserGroupingEventArgs(string groupName, bool remove = false)
        {
            Remove = remove;
            GroupName = groupName;
        }

        public string GroupName { get; set; }

        public bool Remove { get; set; }
    }
}
