/*
 * Pairs a selector and a selectee control, both ISelectable; Initialize takes one item list for
 * each, and selection is set and read as item lists.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Controls.MultiSelection.Interfaces.Items;

namespace Dalneza.FrontEnd.ClientStation.Controls.MultiSelection.Interfaces
{
    public interface IMultiSelection
    {
        /// <summary>
        /// Both type arguments must be Control subclasses implementing ISelectable with a public
        /// parameterless constructor.
        /// </summary>
        void Create<TSelector, TSelectee>() where TSelector : Control, ISelectable, new() where TSelectee : Control, ISelectable, new();
        void Initialize(List<IMultiSelectionItem> selectorItems, List<IMultiSelectionItem> selecteeItems);
        void SetSelectedItems(List<IMultiSelectionItem> items);
        List<IMultiSelectionItem> GetSelectedItems();
        ISelectable Selector { get; }
        ISelectable Selectee { get; }
    }
}
