/*
 * Optional login values, with PreferredPartnerId defaulting to -1 and VersionInfo defaulting to an
 * empty string.
 */
namespace Dalneza.Mits2.Communication
{
	public sealed class LoginExtraParameters
	{
		public LoginExtraParameters()
		{
			PreferredPartnerId = -1;
			VersionInfo = "";
		}

		public int PreferredPartnerId { get; set; }
		public string VersionInfo { get; set; }
	}
}
