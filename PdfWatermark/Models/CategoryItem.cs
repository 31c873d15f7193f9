/*
 * A bindable list entry with a name, a description and an optional icon. Only IsSelected raises
 * PropertyChanged, so a view won't refresh if Name, Description or Icon change after binding.
 */
using System.ComponentModel;

namespace Document_Viewer.Models
{
    public class CategoryItem : INotifyPropertyChanged
    {
        private bool _isSelected;

        public string Name { get; set; }
        public string Description { get; set; }
        public string Icon { get; set; } 
        /// <summary>
        /// An icon string that is null, empty or only whitespace counts as no icon.
        /// </summary>
        public bool HasIcon => !string.IsNullOrWhiteSpace(Icon);
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                // No event is raised when the value is unchanged.
                if (_isSelected != value)
                {
                    _isSelected = value;
                    OnPropertyChanged(nameof(IsSelected));
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
