/*
 * Carries the options dialog's caption, owner window and tab to preselect by caption, plus a
 * callback called once per changed control.
 */
namespace Dalneza.FrontEnd.ClientStation.Dialogs
{
    using System;
    using System.Windows.Forms;

	public class ModuleOptionsFormSetup<TActionParameter> where TActionParameter : class
	{
		public string TheTabToMakeActive { get; set; }

		public string FormHeaderText { get; set; }
		public IWin32Window Owner { get; set; }

		public Action<TActionParameter> SaveChangesCallback { get; set; }
	}
}
