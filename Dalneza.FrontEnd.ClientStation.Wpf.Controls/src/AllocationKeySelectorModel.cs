/*
 * Holds the client information that AllocationKeySelector.Initialize reads, plus an optional
 * tooltip passed to the base model; the constructor rejects null client information with
 * ArgumentNullException.
 */
using System;
using System.Windows.Forms;

using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Wpf.Controls
{
	public class AllocationKeySelectorModel : LegacyControlModel, IAllocationKeySelectorModel
	{
		public AllocationKeySelectorModel(IClientInformation clientInformation, ToolTip tooltipProvider = null)
			: base(tooltipProvider)
		{
			if (clientInformation == null)
				throw new ArgumentNullException(nameof(clientInformation));
			ClientInformation = clientInformation;
		}
		public IClientInformation ClientInformation { get; private set;}
	}
}
