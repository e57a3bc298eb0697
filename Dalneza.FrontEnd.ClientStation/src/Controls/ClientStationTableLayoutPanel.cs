using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
    /// <summary>
    /// Класс-наследник TableLayoutPanel.
    /// </summary>
    public class ClientStationTableLayoutPanel : TableLayoutPanel
    {
        /// <summary>
        /// Конструктор.
        /// </summary>
        public ClientStationTableLayoutPanel()
        {
        }
    }
}
