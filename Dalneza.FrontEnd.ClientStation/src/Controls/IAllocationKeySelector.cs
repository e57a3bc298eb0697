/*
 * Describes an allocation key picker bound to a settable Account, with checkbox states and a
 * preview button whose visibility is a property but whose enabled state is set by a method.
 */
using Dalneza.Mits2.Communication.Clients;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
	public interface IAllocationKeySelector
	{
		Account Account { get;set; }
		bool AutoChecked { get; set; }
		bool PositionBuildUpChecked { get; set; }
		bool CheckboxPositionBuildupEnabled { get; set; }
		bool PreviewButtonVisible { get; set; }
		void SetPreviewButtonEnableState( bool enabled );
	}
}
