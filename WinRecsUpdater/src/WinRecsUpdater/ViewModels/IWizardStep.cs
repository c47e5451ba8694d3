/*
 * One page of a wizard. It supplies its view, the back, next and cancel commands with matching
 * check and action methods, the Next button's state and whether it is the last step. It raises
 * events for loading, moving, cancelling and closing.
 */
namespace WinRecsUpdater.ViewModels
{
	using System;
	using System.ComponentModel;
	using System.Windows.Input;

	public interface IWizardStep : INotifyPropertyChanged
	{
		event EventHandler<System.EventArgs> Loaded;

		event EventHandler<CancelEventArgs> Cancelled;

		event EventHandler<MovingEventArgs> Moving;

		event EventHandler<MovedEventArgs> Moved;

		event EventHandler<System.EventArgs> Closed;

		IWizardView GetView();

		NextButtonState NextButtonState { get; }

		ICommand MoveBackCommand { get; }

		ICommand MoveNextCommand { get; }

		ICommand CancelCommand { get; }

		bool IsLastStep { get; }

		bool CanMoveBack();

		void MoveBack();

		bool CanMoveNext();

		void MoveNext();

		bool CanCancel();

		void Cancel();

		void Load();
	}
}
