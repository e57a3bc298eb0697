using System.ComponentModel;
using Dalneza.Mits2.Communication;
using Dalneza.FrontEnd.ClientStation;
using Dalneza.Mits2.Communication.Clients;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
    partial class StrategySelector
    {

        #region Component Designer generated code

        private ToolTip _toolTip;

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            Name = "StrategySelector";
        }

        #endregion
    }
}
