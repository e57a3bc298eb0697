namespace Dalneza.FrontEnd.ClientStation.Helpers
{
	using System.Drawing;
	using System.Windows.Forms;

	using Dalneza.FrontEnd.ClientStation.Statistics;
	using Dalneza.Mits2.Communication.Clients;


	/// <summary>
	/// Helper class for launching orders modules.
	/// </summary>
	public static class ModuleLaunchHelper
	{
		/// <summary>
		/// Launches related orders module.
		/// </summary>
		/// <param name="e">The <see cref="TradeActionCompletedEventArgs"/> instance containing the event data.</param>
		/// <param name="shell">The shell.</param>
		/// <param name="moduleStatistics">The module statistics.</param>
		/// <param name="controlLocation">The control location.</param>
		public static void LaunchRelatedOrdersModule(TradeActionCompletedEventArgs e, IShell shell, IStatisticsContext moduleStatistics, ControlLocation controlLocation)
		{
			// Order ids of zero or below mean there is no order to show, so nothing is launched.
			if (e.OrderId <= 0)
			{
				return;
			}

			var clientInformation = ((IServiceProviderExt)shell.Services).GetService<IClientInformation>();
			var client = clientInformation.GetClient(e.Account);

			string moduleName;
			var parameters = ModuleParameterHelper.CreateParametersForLaunchRelatedOrdersModule(e, client, out moduleName);

			// Nothing is launched unless the parameter helper gave both a module name and
			// parameters.
			if (!string.IsNullOrEmpty(moduleName) && parameters != null)
			{
				shell.LaunchModule(moduleName, parameters, LaunchState.NewInstance, moduleStatistics, controlLocation);
			}
		}

        /// <summary>
        ///  Creates a ControlLocation instance from a Control 
        ///     to determine where a popup will be located
        /// </summary>
        /// <param name="control">The control</param>
        /// <returns>A ControlLocation instance used when popping up a popup module.</returns>
        public static ControlLocation LocationOf(Control control)
        {
            if (control == null)
            {
                return null;
            }

            var module = control as IModule;

            if (module == null)
            {
                // A plain control is placed by its own screen position and size; a module defers
                // to its host's location.
                return new ControlLocation(control.PointToScreen(Point.Empty), control.Size);
            }

            var host = module.Host;
            return host.GetScreenLocation();
        }
	}
}
