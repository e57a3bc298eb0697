/*
 * Base for a module's property container, with subclasses supplying the Do* hooks. The public
 * methods forward to those hooks, adding null guards for parameters and for comparison. Subclass
 * setters that go through SetAndNotify raise a ModulePropertiesChanged notification through the
 * module's shell when a value actually changes. That happens only once EnableNotify has been set.
 * Compatibility checks test the module item's flags against the requested ones.
 */
using Dalneza.FrontEnd.ClientStation.Module;

namespace Dalneza.FrontEnd.ClientStation
{
    public abstract class ModulePropertiesBase : IModulePropertiesBase
    {
        protected ModulePropertiesBase(IModule modulePlugIn)
        {
            ModulePlugIn = modulePlugIn;
            // This runs before any derived constructor body, so an override sees only the derived
            // class's field initializers at this point.
            DoResetParameters();
        }

        protected IModule ModulePlugIn { get; private set; }

        public bool EnableNotify { get; set; }

        protected void NotifyChange()
        {
            // Notifications are dropped silently while EnableNotify is false, which is its
            // default, or when no module or shell is attached.
            if (EnableNotify && ModulePlugIn != null && ModulePlugIn.Shell != null)
            {
                ModulePlugIn.Shell.Notify(
                    ModulePlugIn,
                    new NotifyEventArgs(ClientStationEvent.ModulePropertiesChanged, null));
            }
        }

        /// <summary>
        /// Store this container's current properties to the passed in data
        /// </summary>
        /// <param name="data">Properties.</param>
        public void ExportModuleState(IPersistedDataSetter data)
        {
            DoExportModuleState(data);
        }

        /// <summary>
        /// init this container's properties with the ones from the passed in data
        /// </summary>
        /// <param name="data">Properties.</param>
        public void ImportModuleState(IPersistedDataGetter data)
        {
            DoImportModuleState(data);
        }

        public void ImportParameters(ModuleParameters parameters)
        {
            if (parameters != null)
            {
                DoImportParameters(parameters);
            }
        }

        public void ResetParameters()
        {
            DoResetParameters();
        }

        public bool AreEqual(ModulePropertiesBase properties)
        {
            return properties != null && DoAreEqual(properties);
        }

        protected void SetAndNotify<TFieldType>(ref TFieldType field, TFieldType value)
        {
            // Comparison uses object.Equals, so reference types without an override compare by
            // identity; an equal value is neither written nor notified.
            if (!Equals(field, value))
            {
                field = value;
                NotifyChange();
            }
        }

        protected bool IsCompatibleParameter(CompatibleParameters compatibleParameters)
        {
            if (ModulePlugIn == null || ModulePlugIn.ModuleItem == null)
            {
                // Without a module or module item, every requested combination counts as
                // compatible.
                return true;
            }

            // All requested bits must be present: flags 0110 pass a request of 0010, but fail a
            // request of 1010 because 0110 & 1010 gives 0010.
            return (ModulePlugIn.ModuleItem.CompatibleParameters & compatibleParameters) == compatibleParameters;
        }

        protected abstract void DoExportModuleState(IPersistedDataSetter data);
        protected abstract void DoImportModuleState(IPersistedDataGetter data);
        protected abstract void DoImportParameters(ModuleParameters parameters);
        protected abstract void DoResetParameters();
        protected abstract bool DoAreEqual(ModulePropertiesBase properties);
    }
}
