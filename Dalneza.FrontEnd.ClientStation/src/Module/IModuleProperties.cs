namespace Dalneza.FrontEnd.ClientStation.Module
{
    public interface IModuleProperties
    {
        /// <summary>
        /// Turns change notification on or off.
        /// </summary>
        bool EnableNotify
        {
            get;
            set;
        }
        /// <summary>
        /// Export and import must use the same ids and value types.
        /// </summary>
        void ExportModuleState(IPersistedDataSetter data);
        void ImportModuleState(IPersistedDataGetter data);
        void ImportParameters(ModuleParameters parameters);
        void ResetParameters();
    }

    /// <summary>
    /// Interface for implementaion of Equality of objects
    /// </summary>
    /// <typeparam name="T">the type you make equality for</typeparam>
    public interface IModuleProperties<T> : IModuleProperties
        where T : IModuleProperties
    {
        /// <summary>
        /// Equality against a properties object of the same type.
        /// </summary>
        bool AreEqual(T properties);
    }
}
