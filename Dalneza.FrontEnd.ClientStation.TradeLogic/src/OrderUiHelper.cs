/*
 * Shows the modal order approval form for single-order or multi-leg approval requests. Each
 * overload copies the request's fields onto the form and returns the user's choice. An Abort
 * result sets Cancel on the event args so the caller can stop the order. The form is disposed
 * before returning.
 */
using System.Windows.Forms;
using Dalneza.FrontEnd.ClientStation.Dialogs;

namespace Dalneza.FrontEnd.ClientStation
{
    public static class OrderUIHelper
    {
        public static DialogResult ShowOrderApprovalDialog(IWin32Window owner, ApproveOrdersEventArgs e)
        {
            DialogResult result;
            using (OrderApprovalForm form = new OrderApprovalForm())
            {
                form.OrderApproval = e.OrderApproval;
                form.AccountId = e.AccountId;
                form.Instrument = e.Instrument;
                form.ContractParameters = e.ContractParameters;
                // Three order slots are copied from the args. This overload also passes contract
                // parameters and the related position, which the multi-leg overload does not set.
                form.Order1 = e.Order1;
                form.Order2 = e.Order2;
                form.Order3 = e.Order3;
                form.PositionInfo = e.RelatedPosition;
                form.AllocationKey = e.AllocationKey;
                form.PositionBuildUp = e.PositionBuildUp;

                result = form.ShowDialog(owner);
                // Only Abort cancels. Any other result, including Cancel, leaves e.Cancel
                // unchanged and is just returned.
                if (result == DialogResult.Abort)
                    e.Cancel = true;
            }
            return result;
        }

        public static DialogResult ShowOrderApprovalDialog(IWin32Window owner, ApproveMultiLegOrderEventArgs e)
        {
            DialogResult result;
            using (OrderApprovalForm form = new OrderApprovalForm())
            {
                form.OrderApproval = e.OrderApproval;
                form.AccountId = e.AccountId;
                form.Instrument = e.Instrument;
                form.MultiLegOrder = e.Order;
                form.AllocationKey = e.AllocationKey;
                form.PositionBuildUp = e.PositionBuildUp;

                result = form.ShowDialog(owner);
                if (result == DialogResult.Abort)
                    e.Cancel = true;
            }
            return result;
        }
    }
}
