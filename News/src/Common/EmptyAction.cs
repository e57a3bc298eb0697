/*
 * Declares a delegate type for a callback that takes no arguments and returns nothing.
 */
namespace News.Common
{
    public delegate void EmptyAction();
}
