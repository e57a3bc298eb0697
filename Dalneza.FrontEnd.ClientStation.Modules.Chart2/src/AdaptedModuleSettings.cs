using DravaRia.Control.ViewModel.Configuration.ChartOptions;

namespace Dalneza.FrontEnd.ClientStation.Modules
{
	/// <summary>
	/// Adapter for Chart Control API to CLientStation module API for accessing and setting default values for startup preferences
	/// </summary>
	class AdaptedModuleSettings : ICs2WorkspaceDefaults
	{
		/// <summary>
		/// All reads and writes go straight to the wrapped module settings; nothing is cached here.
		/// </summary>
		readonly ModuleSettings _adapted;
		public AdaptedModuleSettings(ModuleSettings adapted)
		{
			_adapted = adapted;
		}

		public void SetDefault<T>(string key, T value)
			where T : struct
		{
			_adapted.SetData(key, value);
		}

		public void SetDefault(string key, string value)
		{
			_adapted.SetData(key, value);
		}

		/// <summary>
		/// Returns null when the key is missing or its stored value is not a string.
		/// </summary>
		public string GetDefault(string key)
		{
			return _adapted.GetData(key) as string;
		}
	}
}
