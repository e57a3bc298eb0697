using System;
using DravaRia.Control.Providers;

namespace Dalneza.FrontEnd.ClientStation.Modules.Chart2DefaultSettings
{
	/// <summary>
	/// The chart profile settings every chart shares, kept as data passed between the shell's
	/// modules; nothing is read or kept before the shell is set or after the session ends.
	/// </summary>
	public class DefaultSettingsService : IProfileSettingsProvider, IDisposable
	{
		private IShell _shell;

		public void Initialize(IShell shell)
		{
			_shell = shell;
		}

		public void Dispose()
		{
			_shell = null;
		}

		public string GetSetting(string key)
		{
			return _shell != null && _shell.ReadyToGetSetData ? _shell.GetData(key) as string : null;
		}

		public void SetSetting(string key, string value)
		{
			if (_shell != null && _shell.ReadyToGetSetData)
			{
				_shell.SetData(key, value);
			}
		}
	}
}
