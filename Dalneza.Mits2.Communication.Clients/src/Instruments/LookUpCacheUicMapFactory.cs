namespace Dalneza.Mits2.Communication.Clients.Instruments
{
	/// <summary>
	/// Makes the keys of the instrument cache's uic map: an instrument is found by option root,
	/// uic and instrument type.
	/// </summary>
	internal static class LookUpCacheUicMapFactory
	{
		public static ILookUpCacheUicMap Create(int uic, int optionRootId, InstrumentTypes instrumentTypes)
		{
			return new LookUpCacheUicMap(uic, optionRootId, instrumentTypes);
		}

		private class LookUpCacheUicMap : ILookUpCacheUicMap
		{
			private readonly int _uic;
			private readonly int _optionRootId;
			private readonly InstrumentTypes _instrumentTypes;

			public LookUpCacheUicMap(int uic, int optionRootId, InstrumentTypes instrumentTypes)
			{
				_uic = uic;
				_optionRootId = optionRootId;
				_instrumentTypes = instrumentTypes;
			}

			public InstrumentPersistData CreateKey()
			{
				return InstrumentPersistData.CreateFromIds(_optionRootId, _uic, _instrumentTypes);
			}
		}
	}
}
