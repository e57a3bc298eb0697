/*
 * Three states of a position cache, numbered 0 to 2.
 */
namespace Dalneza.FrontEnd.ClientStation  
{
    public enum PositionCacheState
    {
        None,
        WaitingForPosition,
        RetryLimitReached
    };
}
