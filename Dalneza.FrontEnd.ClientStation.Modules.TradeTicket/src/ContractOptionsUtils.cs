using System.Collections.Generic;
using System.Windows.Forms;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
	/// <summary>
	/// Contains methods to handle instruments for Contract Options functionality.
	/// </summary>
	public static class ContractOptionsUtils
	{
		/// <summary>
		/// For given module parameters returns Option Root and Option (in case of Option) or Option Root (in case of option Root) or
		/// Option Root and Underlying (in case of Underlying) instruments.
		/// </summary>
		/// <param name="parameters">Module parameter to retrieve instruments from</param>
		/// <param name="provideInstrumentLookUp">Instrument lookup to use when looking for instruments</param>
		/// <param name="optionRoot">Retrieved option root.</param>
		/// <param name="option">Retrieved option (valid only in case of static option!)</param>
		/// <param name="underlying">Retrieved underlying instrument </param>
		/// <returns>true if all instruments found, otherwise false</returns>
		public static bool GetInstrumentDetailsFromModuleParams(ModuleParameters parameters, IProvideInstrumentLookUp provideInstrumentLookUp, out InstrumentData optionRoot, out InstrumentData option, out InstrumentData underlying)
		{
			// All three outputs start as null so that every false return leaves them null, and a
			// true return sets only the ones that apply to the kind of instrument found.
			optionRoot = option = underlying = null;
			InstrumentDataList listInstruments;
			// The first lookup is limited to options and option roots and asks for at most one
			// instrument; underlyings are only tried when this finds nothing.
			bool useOptionsAndOptionRootsOnly = provideInstrumentLookUp.GetInstrumentsFromModuleParameters(parameters, InstrumentTypesGroups.OptionsAndOptionRoots, InstrumentOptions.None, 1, out listInstruments);
			if (useOptionsAndOptionRootsOnly)
			{
				// Only the first entry is looked at, since the lookup was asked for a single
				// instrument.
				InstrumentData instrument = listInstruments[0];
				// A null or invalid first entry, or one that is neither option nor root, falls
				// through to the false return without trying the underlying search.
				if (instrument != null)
					if (instrument.IsValid && instrument.IsOption)
					{
						// The root is looked up by the option's root id, with -1 passed as the
						// second id and the option's own type passed as the type; the returned
						// root is not checked for validity here.
						optionRoot = provideInstrumentLookUp.InstrumentHandler.GetInstrument(InstrumentPersistData.CreateFromIds(instrument.OptionRootId, -1, instrument.Type));
						option = instrument;
						return true;
					}
					else if (instrument.IsValid && instrument.IsOptionRoot)
					{
						optionRoot = instrument;
						return true;
					}
			}
			else
			{
				// Here any instrument type is accepted, and an instrument is used only if it lists
				// at least one option root id.
				if (provideInstrumentLookUp.GetInstrumentsFromModuleParameters(parameters, InstrumentTypesGroups.All, InstrumentOptions.None, 1, out listInstruments))
					foreach (InstrumentData instrument in listInstruments)
						if (instrument != null && instrument.IsValid && instrument.OptionRootIds.Count > 0)
						{
							// The first instrument whose root resolves and is valid wins; later
							// entries are not looked at.
							InstrumentData root = ContractOptionsHelper.GetOptionRootFromUnderlying(provideInstrumentLookUp.InstrumentHandler, instrument);
							if (root != null && root.IsValid)
							{
								optionRoot = root;
								underlying = instrument;
								return true;
							}
						}
			}
			// Reached when no option, root or underlying with a valid root was found; all outputs
			// are still null.
			return false;
		}

		/// <summary>
		/// Get List of Instruments from given data object for underlying, option root or option instruments.
		/// The list will be filtered out from non-tradable options as well as from those underlying,which are not tradable from any root inside the station.
		/// </summary>
		/// <param name="provideInstrumentLookUp">Instrument look up object</param>
		/// <param name="data">Data object to retrieve instruments from</param>
		public static IList<InstrumentData> GetFilteredDropOrPasteList(IProvideInstrumentLookUp provideInstrumentLookUp, IDataObject data)
		{
			// Accepted types are options, option roots and the underlying types that belong to
			// them, so a drop or paste of some other type is left out before the loop below.
			Mits2.Communication.InstrumentTypes acceptedInstruments = ContractOptionsHelper.GetUnderlyingInstrumentType(InstrumentTypesGroups.OptionsAndOptionRoots) | InstrumentTypesGroups.OptionsAndOptionRoots;
			InstrumentDataList instruments;
			// At most one instrument is taken from the data object.
			bool instrumentsRetrieved = UIHelper.GetInstrumentsFromDataObject(data, acceptedInstruments, InstrumentOptions.None, 1, out instruments);
			if (instrumentsRetrieved)
			{
				IList<InstrumentData> result = new List<InstrumentData>();
				// Option roots pass the type filter but match neither branch below, so they never
				// reach the result.
				foreach (InstrumentData instrument in instruments)
				{
					if (ContractOptionsHelper.IsOptionType(instrument.Type))
					{
						// Options are kept only when they can be traded themselves.
						if (instrument.IsTradable)
							result.Add(instrument);
					}
					else if (ContractOptionsHelper.IsOptionUnderlyingType(instrument.Type))
					{
						// An underlying is kept only when some root for it can be traded; the
						// returned root is used without a null check, so this depends on the
						// helper returning a non-null value.
						InstrumentData tradeableRoot = ContractOptionsHelper.GetTradableOptionRootFromUnderlying(provideInstrumentLookUp.InstrumentHandler, instrument);
						if (tradeableRoot.IsValid)
							result.Add(instrument);
					}
				}
				return result;
			}
			// An empty list rather than null is returned when nothing could be read, so callers
			// can enumerate the result without a null check.
			return new List<InstrumentData>(0);
		}

		/// <summary>
		/// Returns the given account when it can trade the instrument, else the first account of the client information that can.
		/// </summary>
		public static Account GetSuitableAccount(IClientInformation clientInformation, InstrumentData instrument, Account account)
		{
			if (account == null || !account.CanTrade(instrument.Type))
			{
				foreach (Account candidate in clientInformation.Accounts)
				{
					if (candidate.CanTrade(instrument.Type))
						return candidate;
				}
			}
			return account;
		}
	}
}
