using System;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
    /// <summary>
    /// Special kind of status strip for the Client Station
    /// </summary>
    public class ClientStationStatusStrip : StatusStrip
    {
	    /// <summary>
	    /// Override to disable the item selection when the mouse pointer leaves this control.
	    /// </summary>
	    /// <param name="e"></param>
		protected override void OnMouseLeave(EventArgs e)
	    {
	    }
    }
}
