/*
 * Mutable pair of a string id and an arbitrary data object, with plain get and set access to both.
 */
using System;

namespace Dalneza.FrontEnd.ClientStation
{
    /// <summary>
    /// Marked serializable so runtime serializers can write it; its Data value must also be
    /// serializable for that to succeed.
    /// </summary>
    [Serializable]
    internal class SettingItem
    {
        private string _id;
        private object _data;

        public SettingItem(string id, object data)
        {
            this._id = id;
            this._data = data;
        }

        public string Id
        {
            get
            {
                return this._id;
            }
            set
            {
                this._id = value;
            }
        }

        public object Data
        {
            get
            {
                return this._data;
            }
            set
            {
                this._data = value;
            }
        }
    }
}
