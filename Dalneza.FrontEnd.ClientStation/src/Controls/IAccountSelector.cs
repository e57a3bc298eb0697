/*
 * Describes the public face of an account picker: read the chosen account, its id and client id,
 * set the selection, and choose which group kinds may be picked.
 */
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
	public interface IAccountSelector
	{
		Account SelectedAccount { get; }
		string SelectedAccountId { get; }
		int SelectedClientId { get; }

		void SetSelectedAccount( Account account );
		/// <summary>
		/// allowNoAccount defaults to false, and C# builds that default into each caller, so
		/// changing it needs those callers rebuilt.
		/// </summary>
		void SetSelectedAccountId(string accountId, bool allowNoAccount = false);
		bool Focus();
		bool EnableGroupSelection { get; set; }
		bool EnableTrialGroupSelection { get; set; }
		bool EnableIndividuallyMarginedGroupSelection { get; set; }
		bool Enabled { get; set; }
	}
}
