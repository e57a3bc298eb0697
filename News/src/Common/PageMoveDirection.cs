/*
 * Lists the page moves that GoToPage can request, with None as the first value.
 */
namespace News.Common
{
    public enum PageMoveDirection
    {
        None, FirstPage, PreviousPage, NextPage
    }
}
