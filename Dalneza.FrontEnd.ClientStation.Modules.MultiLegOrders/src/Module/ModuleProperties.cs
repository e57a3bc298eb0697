/*
 * Gives module properties a template: each public method forwards to an abstract Do hook that a
 * derived class supplies. AreEqual and ImportParameters screen out null input before the hook
 * runs.
 */
using Dalneza.FrontEnd.ClientStation;

namespace Dalneza.FrontEnd.ClientStation.Module {
	public abstract class ModuleProperties<TProperty> : IModuleProperties<TProperty> where TProperty : IModuleProperties<TProperty> {

		protected abstract bool DoAreEqual(TProperty properties);
		protected abstract void DoExportModuleState(IPersistedDataSetter data);
		protected abstract void DoImportModuleState(IPersistedDataGetter data);
		protected abstract void DoImportParameters(ModuleParameters parameters);
		protected abstract void DoResetParameters();

		public bool AreEqual(TProperty properties) {
			// A null comparand is never equal, so DoAreEqual never receives null.
			if (properties == null) {
				return false;
			}
			return DoAreEqual(properties);
		}

		public bool EnableNotify {
			get;
			set;
		}

		public void ExportModuleState(IPersistedDataSetter data) {
			DoExportModuleState(data);
		}

		public void ImportModuleState(IPersistedDataGetter data) {
			DoImportModuleState(data);
		}

		public void ImportParameters(ModuleParameters parameters) {
			// Null parameters leave the properties unchanged and never reach DoImportParameters.
			if (parameters != null) {
				DoImportParameters(parameters);
			}
		}

		public void ResetParameters() {
			DoResetParameters();
		}

		protected ModuleProperties() {
		}

	}

}
