using Dalneza.FrontEnd.ClientStation.Controls.Grid.View;
using Dalneza.FrontEnd.ClientStation.Controls.Grid.View.Formatter;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    /// <summary>
    /// Forex Board user control settings
    /// </summary>
    public class ForexBoardModuleProperties : ModulePropertiesCommon, IPriceDisplayModuleSettings
    {
        private bool _showExposurePanel;
        private bool _showSquarePositions;

        private int _splitterDisplayX;
        private int _splitterNetPositionY;
        private string ShowExposurePanelPersistKey = "ShowExposurePanel";
        private string ShowSquarePositionsPersistKey = "ShowSquarePositions";
        private string SplitterDisplayXPersistKey = "SplitterDisplayX";

        private string SplitterNetPositionYPersistKey = "SplitterNetPositionY";

        /// <summary>
        /// Initializes a new instance of the ForexBoardModuleProperties class
        /// </summary>
        /// <param name="module">
        /// The module that owns this set of properties
        /// </param>
        public ForexBoardModuleProperties(ModulePlugIn module) : base(module)
        {
        }

        /// <summary>
        /// Gets or sets whether to show the Net Position Ladder panel
        /// </summary>
        public bool ShowExposurePanel
        {
            // The setters below notify on every assignment, even when the value is unchanged.
            get => _showExposurePanel;
            set
            {
                _showExposurePanel = value;
                NotifyChange();
            }
        }

        /// <summary>
        /// Gets or sets whether net position is displayed as net or long/short
        /// </summary>
        public bool ShowSquarePositions
        {
            get => _showSquarePositions;
            set
            {
                _showSquarePositions = value;
                NotifyChange();
            }
        }

        public int SplitterDisplayX
        {
            get => _splitterDisplayX;
            set
            {
                _splitterDisplayX = value;
                NotifyChange();
            }
        }

        public int SplitterNetPositionY
        {
            get => _splitterNetPositionY;
            set
            {
                _splitterNetPositionY = value;
                NotifyChange();
            }
        }

        /// <summary>
        /// This screen has no price highlighting or trade panel, so these interface members are
        /// fixed values and nothing for them is saved.
        /// </summary>
        public bool ShowPriceMovement => false;
        public bool ShowTradePanel => false;
        public ItemHighlightDuration HighlightDuration => default(ItemHighlightDuration);
        public bool HighlightFade => false;

        public FontConfiguration FontConfiguration
        {
            // Each read returns a new default configuration and writes are dropped, so font
            // changes made through the interface are not kept.
            get => new FontConfiguration(); 
            set { }
        }

        public GridViewState GridViewState { 
            // Always null, so callers of the interface must handle a board with no grid state.
            get => null;
            set { }
        }

        /// <summary>
        /// Saves the module persist state.
        /// </summary>
        /// <param name="data">
        /// Holds the data to export to the workspace.
        /// </param>
        protected override void DoExportModuleState(IPersistedDataSetter data)
        {
            try
            {
                base.DoExportModuleState(data);

                data.SetValue(ShowExposurePanelPersistKey, _showExposurePanel);
                data.SetValue(ShowSquarePositionsPersistKey, _showSquarePositions);

                data.SetValue(SplitterDisplayXPersistKey, _splitterDisplayX);
                data.SetValue(SplitterNetPositionYPersistKey, _splitterNetPositionY);
            }
            catch (System.Exception ex)
            {
                if (Util.IsCriticalException(ex)) throw;
                ClientStation.Log.Error("ForexBoard: Error persisting state to the workspace", ex);
            }            
        }

        /// <summary>
        /// Retrieves the module persist state.
        /// </summary>
        /// <param name="data">
        /// Holds the data retrieved from the workspace.
        /// </param>
        protected override void DoImportModuleState(IPersistedDataGetter data)
        {
            try
            {
                base.DoImportModuleState(data);
                // A missing key keeps the current value, which comes from the theme default set on
                // reset, rather than a fixed false.
                _showExposurePanel = data.GetValue(ShowExposurePanelPersistKey, _showExposurePanel);
                _showSquarePositions = data.GetValue(ShowSquarePositionsPersistKey, false);

                // Zero is the missing-key value and is also the reset value for both splitters.
                _splitterDisplayX = data.GetValue(SplitterDisplayXPersistKey, 0);
                _splitterNetPositionY = data.GetValue(SplitterNetPositionYPersistKey, 0);
            }
            catch (System.Exception ex)
            {
                if (Util.IsCriticalException(ex)) throw;                
                ClientStation.Log.Error("ForexBoard: Error retrieving the grid state from the workspace, using default settings", ex);
            }            
        }

        /// <summary>
        /// Restores default values to every stored parameter.
        /// </summary>
        protected override void DoResetParameters()
        {
            base.DoResetParameters();
        
            // Config.
            _splitterDisplayX = 0;
            _splitterNetPositionY = 0;
            // The exposure panel is shown by default on every theme except Blue.
            _showExposurePanel = ClientStation.Resources.ThemeStyle != ThemeStyle.Blue;
            _showSquarePositions = false;
        }
    }
}
