/*
 * Gives view models a shared change-notification base: SetProperty stores a new value and raises
 * PropertyChanged, but does neither when the value is equal.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
namespace FENLEVIA.App.ViewModels
{
	public class BaseViewModel : INotifyPropertyChanged
	{
        protected bool SetProperty<T>(ref T backingStore, T value,
            [CallerMemberName]string propertyName = "",
            System.Action onChanged = null)
        {
            // Equal values return false and skip the callback and event; otherwise onChanged runs
            // before PropertyChanged is raised.
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
                return false;

            backingStore = value;

            onChanged?.Invoke();

            OnPropertyChanged(propertyName);

            return true;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName]string propertyName = "")
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
