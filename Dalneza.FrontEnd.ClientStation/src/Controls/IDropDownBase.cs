namespace Dalneza.FrontEnd.ClientStation.Controls
{
	/// <summary>
	/// A pop-up that a DropDownHandler shows under its input control. The creator delegate returns
	/// it; the handler works with the DropDownBase behind it.
	/// </summary>
	public interface IDropDownBase
	{
	}
}
