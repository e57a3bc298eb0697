namespace Dalneza.Mits2.Communication.Clients
{
    /// <summary>
    /// Defines cloud setting types.
    /// </summary>
    public enum CloudSettingType : byte
    {
        /// <summary>
        /// Zero marks an unresolved setting type.
        /// </summary>
        Unknown = 0,
        User = 1,
        Client = 2,
        Platform = 3,
        ClientsTable = 4,
        /// <summary>
        /// Display settings are stored per user (see CloudUserSettingKeys).
        /// </summary>
        Display = User,
    }
}
