/*
 * Result codes for cloud setting operations. OK is 0, with None and Success as aliases. Negative
 * values mark unknown or unspecified failures, and both KeyDoesNotExist spellings equal 1.
 */
namespace Dalneza.Mits2.Communication.Clients
{
    public enum CloudSettingErrorCode
    {
        Unknown = -2,
        Unspecified = -1,
        OK = 0,
        CloudSettingKeyDoesNotExist = 1,
        SameValueAlreadyPersistInDb = 2,
        NettingModeRemoveOrdersFirst = 10,
        None = OK,
        Success = OK,
        UnspecifiedError = Unspecified,
        KeyDoesNotExist = CloudSettingKeyDoesNotExist,
        KeyDoesNotExists = CloudSettingKeyDoesNotExist,
        SameValueAlreadyPersists = SameValueAlreadyPersistInDb,
    }
}
