/*
 * A bindable UI group of extension names with a chosen extension and a selection flag.
 * FileFormatProvider.GetCategoriesForUI fills in Name and a sorted Extensions list.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Document_Viewer.Models
{
    public class FormatCategory : INotifyPropertyChanged
    {
        private bool _isSelected;
        public string Name { get; set; }
        /// <summary>
        /// Starts empty, so a bound list sees a collection from the start; replacing it raises no
        /// event.
        /// </summary>
        public ObservableCollection<string> Extensions { get; set; } = new();

        private string _selectedExtension;
        public string SelectedExtension
        {
            get => _selectedExtension;
            set
            {
                // Raises PropertyChanged on every set, even when the value is the same.
                _selectedExtension = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(SelectedExtension)));
            }
        }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                // Like SelectedExtension, this notifies on every assignment, with no equality
                // check.
                _isSelected = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsSelected)));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        
    }
}
