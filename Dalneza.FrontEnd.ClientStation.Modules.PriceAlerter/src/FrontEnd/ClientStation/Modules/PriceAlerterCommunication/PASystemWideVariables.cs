/*
 * Holds the most recently selected account as a plain string property, with no checks on
 * assignment.
 */
namespace Dalneza.FrontEnd.ClientStation.Modules.PriceAlerterCommunication {
	/// <summary>
	/// System wide variables
	/// </summary>
	public sealed class PASystemWideVariables {
		private string _lastSelectedAccount;

		public string LastSelectedAccount { get { return _lastSelectedAccount; } set { _lastSelectedAccount = value; } }
	}
}
