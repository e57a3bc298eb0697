using System.ComponentModel;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    public class BoardPanel : Panel
    {
        [Category("BoardPanel")]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public new event KeyEventHandler KeyDown;

        /* Added as OnKeyDown was not being raised when the KeyPreview property of the
         * form that contains this panel was set to true. The IShellController (there may be only one of these) sets
         * KeyPreview to true.
         * SMDC-715 Delete Rows does not work with arrow keys
         */
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Copied to a local so a handler removed between the null check and the call is not
            // invoked as null.
            KeyEventHandler handler = KeyDown;
            handler?.Invoke(this, e);
            // Subscribers are raised before the base handling runs.
            base.OnKeyDown(e);
        }
    }
}
