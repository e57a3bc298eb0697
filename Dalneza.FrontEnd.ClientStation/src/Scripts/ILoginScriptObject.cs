/*
 * Adds a settings dialog, an environment name and switch, and hiding a panel.
 */
namespace Dalneza.FrontEnd.ClientStation.Scripts
{
    public interface ILoginScriptObject: IChangePasswordScriptObject
	{
		bool ShowSettingsDialog();

        string Environment { get; }

        bool SwitchEnvironment();

		bool HideChangeConnectionSettingsPanel();
	}
}
