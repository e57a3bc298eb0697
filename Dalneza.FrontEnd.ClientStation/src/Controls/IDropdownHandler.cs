/*
 * Pairs an input control with a drop-down: MakePals links them, and its second overload places the
 * drop-down against a separate control. The flags govern keyboard activation, alignment, focus
 * tracking and which keys are passed on.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Dalneza.FrontEnd.ClientStation.Controls
{
	public interface IDropDownHandler
	{
		bool CaptureAcceptButton { get; set; }
		bool ActivateOnKeyboard { get; set; }
		ContentAlignment DropDownAlignment { get; set; }
		bool InputControlHasFocus { get; set; }
		/// <summary>
		/// PassOnKeys has no setter, so callers change the list's contents rather than replace it.
		/// </summary>
		IList<Keys> PassOnKeys { get; }
		bool IsShowingDropDown { get; }

		void Activate();

		void MakePals( Control inputControl, DropDownCreatorDelegate dropDownCreator );
		void MakePals( Control inputControl, Control positionControl, DropDownCreatorDelegate dropDownCreator );
	}
}
