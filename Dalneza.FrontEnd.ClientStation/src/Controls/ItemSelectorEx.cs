/*
 * Adds a description label docked under the input box of the base item selector. The label starts
 * hidden and is shown or hidden together with ShowItemDescription. Its text is refreshed in the
 * same override the base uses to update the selected-item tooltips.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.UI;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
    /// <summary>
    /// Item selector that can show a line under the input box with the description of the
    /// selected item (GetSelectedItemDescription).
    /// </summary>
    public class ItemSelectorEx : ItemSelector
    {
        private readonly Label _labelDescription;
        private bool _showItemDescription;

        public ItemSelectorEx(IItemSelectorBehavior itemSelectorBehavior, IUIControlHelper uiControlHelper, bool showButtonsPermanently, IComparer<object> itemsComparer)
            : base(itemSelectorBehavior, uiControlHelper, showButtonsPermanently, itemsComparer)
        {
            _labelDescription = new Label();
            _labelDescription.AutoEllipsis = true;
            _labelDescription.Dock = DockStyle.Bottom;
            _labelDescription.Name = "labelDescription";
            _labelDescription.Visible = false;
            Controls.Add(_labelDescription);
        }

        [DefaultValue(false)]
        public bool ShowItemDescription
        {
            get { return _showItemDescription; }
            set
            {
                _showItemDescription = value;
                _labelDescription.Visible = value;
            }
        }

        /// <summary>
        /// Returns zero while descriptions are off, so a caller can add this to a height in both
        /// states; otherwise it returns the label's preferred height.
        /// </summary>
        protected int GetDescriptionLabelHeight()
        {
            return _showItemDescription ? _labelDescription.PreferredHeight : 0;
        }

        protected override void UpdateSelectedItemTooltips(IList<object> selectedItems)
        {
            base.UpdateSelectedItemTooltips(selectedItems);
            // Only the first selected item's description is shown. A null or empty selection
            // clears the label rather than indexing into the list.
            _labelDescription.Text = selectedItems == null || selectedItems.Count == 0
                ? string.Empty
                : GetSelectedItemDescription(selectedItems[0]);
        }
    }
}
