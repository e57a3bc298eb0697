/*
 * Declares a menu tree. ISimpleFamily holds an item and its children, and IMenuItem adds an icon
 * id and a title.
 */
using System.Collections.Generic;

namespace Dalneza.FrontEnd.ClientStation.Menu
{
    /// <summary>
    /// Summary description for IMenu.
    /// </summary>
    public interface IMenuItem<T> : ISimpleFamily<T>
        where T : class
    {
        /// <summary>
        /// The new keyword hides the base Children, so code that holds an ISimpleFamily reference
        /// sees the base list instead.
        /// </summary>
        new System.Collections.Generic.IList<IMenuItem<T>> Children { get; }
        int IconId { get; }
        string Title { get; }
    }

    public interface ISimpleFamily<T>
        where T : class
    {
        IList<ISimpleFamily<T>> Children { get; }
        bool HasChildren { get; }
        T Item { get; }
    }
}
