/*
 * Credentials with a store-password flag, a read-only permission flag, and a PersistPassword call
 * returning bool.
 */
namespace Dalneza.FrontEnd.ClientStation.Scripts
{
    public interface ICredentialsStoreScriptObject
    {
        bool StorePassword { get; set; }
        bool AllowStorePassword { get; }
        string UserName { get; set; }
        string Password { get; set; }
        bool PersistPassword();
    }
}
