using System.ComponentModel;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
    public class PriceControl : Control
    {
    }
}
