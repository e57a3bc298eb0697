/*
 * Holds a user name and password pair that is equal to another only when both strings match; the
 * hash uses UserName alone, which stays consistent with Equals.
 */
namespace News.Feed.Common
{
	public class AMCredential
	{
		public string UserName { get; set; }
		public string Password { get; set; }

		public override bool Equals(object obj)
		{
			var other = obj as AMCredential;
			return other != null && other.UserName == UserName && other.Password == Password;
		}

		public override int GetHashCode()
		{
			return UserName.GetHashCode();
		}
	}
}
