/*
 * Contract for a dialog's view model: a nullable DialogResult, OK and Cancel commands, and a
 * window title, on top of IViewModel and property-change notification.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Dalneza.FrontEnd.ClientStation.Mvvm;

namespace Dalneza.FrontEnd.ClientStation.Wpf.Mvvm
{
	public interface IDialogViewModel : IViewModel, INotifyPropertyChanged
	{
		Nullable<bool> DialogResult { get; set; }

		ICommand OkCommand { get; set; }

		ICommand CancelCommand { get; set; }

		string Title { get; set; }
	}

}
