namespace Dalneza.Mits2.Communication.Clients
{
    /// <summary>
    /// One cloud setting: its type and key name it; the value is read from IntValue or StringValue
    /// according to DataType. A reply the server could not interpret carries ErrorMessage.
    /// </summary>
    public class CloudSettingInfo
    {
        public CloudSettingType SettingType { get; set; }

        public string Key { get; set; }

        public CloudSettingDataType DataType { get; set; }

        public int IntValue { get; set; }

        public string StringValue { get; set; }

        public string ErrorMessage { get; set; }

        /// <summary>
        /// The key, so a list of settings joins into a list of their names.
        /// </summary>
        public override string ToString()
        {
            return Key;
        }
    }
}
