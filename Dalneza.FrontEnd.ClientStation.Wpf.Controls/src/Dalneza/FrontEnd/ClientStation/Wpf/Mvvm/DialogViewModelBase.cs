using System;
using System.Windows.Input;
using Dalneza.FrontEnd.ClientStation.Mvvm;

namespace Dalneza.FrontEnd.ClientStation.Wpf.Mvvm
{
	/// <summary>
	/// Base of the view models shown as dialogs: OK and Cancel commands, the dialog result and the
	/// title. OK is enabled while the view model is not busy and <see cref="DoValidation"/> passes;
	/// <see cref="UpdateButtons"/> asks the bound buttons to check again.
	/// </summary>
	public abstract class DialogViewModelBase : ViewModelBase, IDialogViewModel
	{
		public const string DialogResultPropertyName = "DialogResult";
		public const string TitlePropertyName = "Title";

		private bool? _dialogResult;
		private string _title;

		protected DialogViewModelBase()
		{
			OkCommand = new DelegateCommand(OkCommand_Execute, o => !IsBusy && DoValidation());
			CancelCommand = new DelegateCommand(CancelCommand_Execute);
		}

		public bool? DialogResult
		{
			get { return _dialogResult; }
			set { SetField(ref _dialogResult, value, DialogResultPropertyName); }
		}

		public ICommand OkCommand { get; set; }

		public ICommand CancelCommand { get; set; }

		public string Title
		{
			get { return _title; }
			set { SetField(ref _title, value, TitlePropertyName); }
		}

		protected virtual void OkCommand_Execute(object parameter)
		{
			DialogResult = true;
		}

		protected virtual void CancelCommand_Execute(object parameter)
		{
			DialogResult = false;
		}

		/// <summary>
		/// Whether the dialog's content may be accepted.
		/// </summary>
		protected virtual bool DoValidation()
		{
			return true;
		}

		/// <summary>
		/// The derived view model's own commands re-check whether they can run.
		/// </summary>
		protected virtual void DoUpdateButtons()
		{
		}

		protected void UpdateButtons()
		{
			OkCommand.RaiseCanExecute();
			CancelCommand.RaiseCanExecute();
			DoUpdateButtons();
		}
	}
}
