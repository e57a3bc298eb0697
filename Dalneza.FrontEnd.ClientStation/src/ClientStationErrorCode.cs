namespace Dalneza.FrontEnd.ClientStation
{
	/// <summary>
	/// 
	/// All ErrorCodes should be between 8192 and 9999
	/// 
	/// </summary>
	public enum ClientStationErrorCode
	{
		/// <summary>
		/// Zero means no error and lies outside the 8192 to 9999 band used by real codes.
		/// </summary>
		None = 0,

		/// <summary>
		/// Retrieving Instrument List Failed for some instruments
		/// </summary>
		InstrumentListBuildFailedALittleBit = 8192,

		/// <summary>
		/// Retrieving Instrument List Failed
		/// </summary>
		InstrumentListBuildFailed = 8193,

		/// <summary>
		/// Client response module wasn't found.
		/// </summary>
		ClientResponseModuleWasntFound = 8194,

		/// <summary>
		/// Client response webpage failed to load.
		/// </summary>
		ClientResponseWebPageFailedToLoad = 8195,
	}
}
