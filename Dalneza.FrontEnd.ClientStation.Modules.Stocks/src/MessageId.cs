namespace Dalneza.FrontEnd.ClientStation.Modules
{
	/// <summary>
	/// Message bar icon ids for the errors the trade logic raises when it refuses a value.
	/// </summary>
	internal static class MessageId
	{
		public const int ErrorModuleLogic = (int)StationMessage.Error;
		public const int ErrorModuleLogicInstrument = (int)StationMessage.Error;
	}
}
