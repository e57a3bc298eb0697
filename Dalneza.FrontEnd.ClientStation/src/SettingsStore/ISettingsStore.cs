namespace Dalneza.FrontEnd.ClientStation.SettingsStore
{
    /// <summary>
    /// SettingsStore interface
    /// </summary>
    public interface ISettingsStore
    {
        // add a new SettingsStoreNode to the tree
        void Register(ISettingsNode node, ISettingsStoreConsumer settingsStoreConsumer);

        // remove a ISettingsStoreNode from the tree
        void UnRegister(ISettingsNode node);

        /// <summary>
        /// Writes the settings of all registered nodes in one pass.
        /// </summary>
        void WriteAll();
    }
}
