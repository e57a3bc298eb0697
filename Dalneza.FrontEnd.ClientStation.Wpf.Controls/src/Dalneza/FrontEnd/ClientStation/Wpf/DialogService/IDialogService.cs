/*
 * Declares the dialog and message-box service that view models call, with generic Show and
 * ShowDialog methods that take the window type as T and a view model to pair with it. Only
 * ShowDialog requires an IDialogViewModel and returns a nullable bool; Show accepts any
 * INotifyPropertyChanged model and returns nothing. The message helpers have defaults, such as a
 * Yes/No question whose default answer is No.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Dalneza.FrontEnd.ClientStation.Wpf.Mvvm;

namespace Dalneza.FrontEnd.ClientStation.Wpf.DialogService
{
	public interface IDialogService
	{
		Action<Window> SetDialogOwner { get; set; }

		void Show<T>(INotifyPropertyChanged viewModel) where T : Window;

		Nullable<bool> ShowDialog<T>(IDialogViewModel viewModel) where T : Window;

		MessageBoxResult AskQuestion(string message, string title = null, MessageBoxButton button = MessageBoxButton.YesNo, MessageBoxResult defaultResult = MessageBoxResult.No);

		MessageBoxResult ShowMessage(string messageBoxText, string title = null, MessageBoxButton button = MessageBoxButton.OK, MessageBoxImage icon = MessageBoxImage.None, MessageBoxResult defaultResult = MessageBoxResult.None);

		void ShowError(string message, string title = null, Exception ex = null);

		void ShowInformation(string message, string title = null);

		void ShowWarning(string message, string title = null);

		string DefaultTitle { get; set; }

		/// <summary>
		/// The delegate takes the same arguments as ShowMessage (text, title, button, icon, default
		/// result) and returns a MessageBoxResult, so a ShowMessage call's arguments can be passed
		/// straight on to it.
		/// </summary>
		Func<string, string, MessageBoxButton, MessageBoxImage, MessageBoxResult, MessageBoxResult> NonWpfOwnerMessageBoxHandling { get; set; }
	}
}
