/*
 * Professional toolstrip color table subclass that keeps every base palette color unchanged.
 */
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation
{
    public class ClientStationColorTable : ProfessionalColorTable
    {
        public ClientStationColorTable()
            : base()
        {
        }
    }
}
