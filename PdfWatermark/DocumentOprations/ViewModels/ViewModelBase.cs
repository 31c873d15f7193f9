/*
 * Base for the view models: SetProperty stores a value and raises PropertyChanged only when it
 * differs according to object.Equals, returning true in that case. CallerMemberName fills in the
 * calling property's name. For example, setting CurrentStep from 1 to 1 returns false and raises
 * nothing.
 */
using System.ComponentModel;
using System.Windows;
using LicenseApi;
namespace DocumentOprations.ViewModels
{
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        protected bool SetProperty<T>(ref T storage, T value, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            // Object.Equals handles nulls, so a null stored value compared with a null new value
            // counts as unchanged.
            if (Equals(storage, value)) return false;
            storage = value;
            OnPropertyChanged(propertyName);
            return true;
        }
    }
}
