/*
 * Exposes one position to the chart through IPositionInfo. The constructor keeps only the given
 * PositionInfo, and AccountId reads that position's Account on every call.
 */
using DravaRia.Control.Providers;
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Modules.Chart2Components
{
	/// <summary>
	/// Wraps a position for the chart.
	/// </summary>
	internal class CSPositionInfo : IPositionInfo
	{
		public CSPositionInfo(IClientInformation clientInformation, PositionInfo positionInfo, IShellMethods shell,
			PositionInfoList positions, OrderInfoList orders, bool isIntradayNettingMode)
		{
			PositionInfo = positionInfo;
		}

		public PositionInfo PositionInfo { get; private set; }

		public string AccountId
		{
			get { return PositionInfo.Account; }
		}
	}
}
