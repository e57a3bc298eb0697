/*
 * Constructor that stores the injected client information, cache, options-board feed, UI helper
 * and strategy validator in fields, then creates a new Validator. These are all set before
 * InitializeComponent runs. The module properties come from Properties through an as cast, which
 * leaves the field null when Properties does not implement IModuleProperties.
 */
namespace Dalneza.FrontEnd.ClientStation.Modules
{
    using Dalneza.Mits2.Communication.Clients;
    using Dalneza.Mits2.Communication.Clients.ForexOptionsBoard;
    using Dalneza.FrontEnd.ClientStation.Modules.Forex.OptionsBoard;
    using Dalneza.FrontEnd.ClientStation.UI;

    public partial class ForexOptionsBoard
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ForexOptionsBoard"/> class with the services it uses.
        /// </summary>
        public ForexOptionsBoard(IClientInformation clientInformation, IPositionsAndOrdersCache positionsAndOrdersCache,
            IForexOptionsBoardFeed forexOptionsBoardFeed, IUIHelper uiHelper,
            IForexStrategyAndInstrumentTypeValidator forexStrategyAndInstrumentTypeValidator)
        {
            this._clientInformation = clientInformation;
            this._positionsAndOrdersCache = positionsAndOrdersCache;
            this._forexOptionsBoardFeed = forexOptionsBoardFeed;
            this._uiHelper = uiHelper;
            this._forexStrategyAndInstrumentTypeValidator = forexStrategyAndInstrumentTypeValidator;
            this._moduleProperties = this.Properties as IModuleProperties;
            this._validator = new Validator();
            this.InitializeComponent();
        }
    }
}
