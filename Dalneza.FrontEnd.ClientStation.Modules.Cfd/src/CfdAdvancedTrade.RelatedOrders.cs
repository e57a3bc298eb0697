/*
 * Records whether to show related-order entry in the module properties, flipping it from the
 * context menu or copying the checkbox state, and marks the choice as set by the user.
 */
using System.Windows.Forms.VisualStyles;
using System;
using System.Windows.Forms;
using System.Xml.Serialization;
using Dalneza.FrontEnd.ClientStation.Module;
using Dalneza.FrontEnd.Utils;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    public partial class CfdAdvancedTrade : ModulePlugIn
    {
        private void ContextMenuAddRelatedOrder_OnClick(object sender, EventArgs e)
        {
            _moduleProperties.ShowAddRelatedOrders = !_moduleProperties.ShowAddRelatedOrders;
            _moduleProperties.ShowAddRelatedOrdersSetByUser = true;
            UpdateAddRelatedOrder();
        }

        private void checkBoxAddRelatedOrders_CheckedChanged(object sender, EventArgs e)
        {
            // The checkbox writes through only while EnableAddRelatedOrders is true; otherwise its
            // change leaves both properties untouched.
            if (EnableAddRelatedOrders)
            {
                _moduleProperties.ShowAddRelatedOrders = checkBoxAddRelatedOrders.Checked;
                _moduleProperties.ShowAddRelatedOrdersSetByUser = true;
            }
        }
    }
}
