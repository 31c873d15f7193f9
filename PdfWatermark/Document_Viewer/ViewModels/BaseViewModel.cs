/*
 * Gives derived view models change notification: calling OnPropertyChanged from a setter raises
 * PropertyChanged with that setter's property name.
 */
using System.ComponentModel;


namespace Document_Viewer.ViewModels
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler? PropertyChanged;

        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
