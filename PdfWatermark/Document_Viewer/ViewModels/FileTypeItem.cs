/*
 * A bindable list item for a file extension with a description and an optional icon. Changing
 * IsSelected raises PropertyChanged and then the parameterless SelectionChanged event, which lets
 * an owner recompute its state without needing to know which item changed.
 */
using System;
using System.ComponentModel;

namespace Document_Viewer.ViewModels
{
    public class FileTypeItem : INotifyPropertyChanged
    {
        private bool _isSelected;

        public string Extension { get; set; }
        public string Description { get; set; }
        public string Icon { get; set; }
        public bool HasIcon => !string.IsNullOrWhiteSpace(Icon);

        public event PropertyChangedEventHandler PropertyChanged;
        public event Action SelectionChanged;

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                // Both events fire only on an actual change, so assigning the current value again
                // notifies no one.
                if (_isSelected != value)
                {
                    _isSelected = value;
                    OnPropertyChanged(nameof(IsSelected));
                    SelectionChanged?.Invoke();
                }
            }
        }
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
