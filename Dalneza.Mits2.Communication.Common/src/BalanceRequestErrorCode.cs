/*
 * Result codes for a balance request; OK is zero, and NoError is an alias for it.
 */
namespace Dalneza.Mits2.Communication
{
	public enum BalanceRequestErrorCode
	{
		OK,
		InputError,
		CalculationEntityNotFound,
		ConnectionIssues,
		ServerError,
		OtherError,
		ClientNotFound,
		AccountNotFond,
		AccountGroupNotFound,
		NoError = OK,
	}
}
