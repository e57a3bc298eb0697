using System;
using System.ComponentModel;
using Dalneza.FrontEnd.Utils;

namespace Dalneza.FrontEnd.ClientStation.Module {
	/// <summary>
	/// Base class for ModuleModel including handling for INotifyPropertyChanged.
	/// Derived classes can optionally derive more from interfare IModuleModelMethods.
	/// </summary>
	public class ModuleModelBase : NotifyPropertyChangedBase, IModuleModel {
		public const string ModuleIsSuspendedPropertyName = "ModuleIsSuspended";

		private bool _moduleIsSuspended;

		public ModuleModelBase(ISynchronizeInvoke synchronizeObject) {
			ModuleSynchronizeObject = synchronizeObject;
		}

		/// <summary>
		/// Dispose does not suppress finalization. The finalizer can therefore call
		/// ModuleDispose(false) even after Dispose, and overrides must cope with both calls.
		/// </summary>
		~ModuleModelBase() {
			ModuleSynchronizeObject = null;
			ModuleDispose(false);
		}

		public void Dispose() {
			// The sync object is cleared before ModuleDispose runs, so overrides see it as null.
			ModuleSynchronizeObject = null;		// must be before ModuleDispose(true)
			ModuleDispose(true);
		}

		protected virtual void ModuleDispose(bool disposing) {
		}

		// Online properties /////////////////////////////////////////////////////////////

		public bool ModuleIsSuspended {
			get {
				return _moduleIsSuspended;
			}
			set {
				// PropertyChanged is raised only when the value actually changes.
				if (_moduleIsSuspended != value) {
					_moduleIsSuspended = value;
					OnPropertyChanged(ModuleIsSuspendedPropertyName);
				}
			}
		}


		/// <summary>
		/// This class does not implement this property. Derived classes should define it.
		/// </summary>
		public IModuleProperties ModuleProperties {
			get {
				throw new NotImplementedException();
			}
			set {
				throw new NotImplementedException();
			}
		}

		protected ISynchronizeInvoke ModuleSynchronizeObject {
			get;
			set;
		}

		public virtual void ModuleResume() {
		}

		public virtual void ModuleSuspend() {
		}

		public virtual void ModuleNotify(object sender, EventArgs<ClientStationEvent> e) {
		}

	}

}
