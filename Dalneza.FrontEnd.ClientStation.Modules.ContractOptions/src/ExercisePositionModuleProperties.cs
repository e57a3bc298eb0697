/*
 * Holds the inputs of an exercise-position module: account, client, position, one option-contract
 * instrument and whether partial exercise is allowed. The constructor resets every value to a
 * sentinel, and each value is replaced only when an imported parameter set carries a valid value
 * for it. The Is*Valid properties test the values against those sentinels. DoAreEqual compares all
 * five values.
 */
using Dalneza.FrontEnd.ClientStation.Properties;
using Dalneza.Mits2.Communication;
using Dalneza.Mits2.Communication.Clients;
using Dalneza.Mits2.Communication.Clients.Internal;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
    public class ExercisePositionModuleProperties : ModulePropertiesBase
    {
        readonly IProvideInstrumentLookUp _provideInstrumentLookUp;

        /// <summary>
        /// Three option-contract instrument types combined as flags; they are passed to the
        /// instrument lookup along with MODULE_INSTRUMENT_OPTIONS when parameters are imported.
        /// </summary>
        const InstrumentTypes MODULE_INSTRUMENT_TYPES = InstrumentTypes.OptionETOContractCash
                                                        | InstrumentTypes.OptionETOContractCommodityOption
                                                        | InstrumentTypes.OptionETOContractFutureOption;

        const InstrumentOptions MODULE_INSTRUMENT_OPTIONS = InstrumentOptions.DoNotModify;

        /// <summary>
        /// Uses DefaultInstrumentLookUp; the second constructor lets another lookup be passed in.
        /// </summary>
        public ExercisePositionModuleProperties(ModulePlugIn module)
            : this(module, new DefaultInstrumentLookUp())
        {
        }

        public ExercisePositionModuleProperties(ModulePlugIn module, IProvideInstrumentLookUp provideInstrumentLookUp) : base(module)
        {
            _provideInstrumentLookUp = provideInstrumentLookUp;
            // Resets the values so that a fresh object starts with all sentinels and every
            // Is*Valid property returns false.
            ResetParameters();
        }

        public string AccountId { get; private set; }
        public int ClientId { get; private set; }
        public int PositionId { get; private set; }
        public InstrumentData Instrument { get; private set; }
        public bool AllowPartialExercise { get; private set; }
        /// <summary>
        /// The -1 tested here is the sentinel written by DoResetParameters, as with ClientIdIsValid
        /// below.
        /// </summary>
        public bool PositionIdIsValid => PositionId != -1;
        public bool InstrumentIsValid => Instrument != null;
        public bool AccountIsValid => AccountId != string.Empty;
        public bool ClientIdIsValid => ClientId != -1;

        protected override bool DoAreEqual(ModulePropertiesBase properties)
        {
            if (properties is ExercisePositionModuleProperties exerciseProperties)
            {
                return StringHelper.AreEqual(exerciseProperties.AccountId, AccountId) &&
                       exerciseProperties.ClientId == ClientId &&
                       exerciseProperties.PositionId == PositionId &&
                       exerciseProperties.Instrument == Instrument &&
                       exerciseProperties.AllowPartialExercise == AllowPartialExercise;
            }

            return false;
        }

        protected override void DoExportModuleState(IPersistedDataSetter data)
        {
        }

        protected override void DoImportModuleState(IPersistedDataGetter data)
        {
        }

        /// <summary>
        /// Values whose parameter is absent or invalid are not cleared, so they keep whatever an
        /// earlier import or reset left.
        /// </summary>
        protected override void DoImportParameters(ModuleParameters parameters)
        {
            if (parameters.IsAccountValid)
            {
                AccountId = parameters.Account;
            }

            if (parameters.IsClientIdValid)
            {
                ClientId = parameters.ClientId;
            }

            if (parameters.IsPositionIdValid)
            {
                PositionId = parameters.PositionId;
            }

            // Instrument is replaced only when the lookup returns true, and then only the first
            // returned instrument is used.
            if (_provideInstrumentLookUp.GetInstrumentsFromModuleParameters(parameters, MODULE_INSTRUMENT_TYPES,
                MODULE_INSTRUMENT_OPTIONS, 1, out var instruments))
            {
                Instrument = instruments[0];
            }

            if (parameters.HasParameter("AllowPartialExercise"))
            {
                // The test is an exact, case-sensitive match with bool.TrueString ("True"), so a
                // value of "true" or "1" gives false.
                AllowPartialExercise = parameters["AllowPartialExercise"] == bool.TrueString;
            }
        }

        protected override void DoResetParameters()
        {
            AccountId = string.Empty;
            ClientId = -1;
            PositionId = -1;
            Instrument = null;
            AllowPartialExercise = false;
        }
    }
}
