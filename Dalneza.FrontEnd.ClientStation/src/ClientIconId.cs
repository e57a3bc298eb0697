namespace Dalneza.FrontEnd.ClientStation
{
	/// <summary>
	/// Icon ids of the shell's own dialogs.
	/// </summary>
	public enum ClientIconId
	{
		Help = SystemIcon.Help,
		InfoTrading = 291,
		dalneza_icon_money = SystemIcon.CashPosition,
	}
}
