namespace Dalneza.FrontEnd.ClientStation
{
	/// <summary>
	/// Icon ids of the message levels (the status icons) and of further icons.
	/// </summary>
	public enum IconId
	{
		Error = StatusIcon.Error,
		Warning = StatusIcon.Warning,
		Information = StatusIcon.Information,
		DealingActivityViewGroupIcon = 290,
	}
}
