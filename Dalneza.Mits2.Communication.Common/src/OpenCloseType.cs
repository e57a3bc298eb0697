/*
 * There are three values, None 0, ToOpen 1 and ToClose 2, and every other name is an alias of one
 * of them, so the default is None.
 */
namespace Dalneza.Mits2.Communication
{
    public enum OpenCloseType
    {
        None,
        ToOpen,
        ToClose,
        Open = ToOpen,
        Close = ToClose,
        ClosePositionOnly = ToClose,
        NotSet = None,
        Undefined = None,
        Unspecified = None,
        InvalidOpenClose = None,
        OpenCloseAuto = None,
        Freeway = None,
    }
}
