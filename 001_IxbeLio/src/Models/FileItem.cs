using System.ComponentModel;
using System.IO;

namespace DocumentOprations.Models
{
    public class FileItem : INotifyPropertyChanged
    {
        private bool _isSelected;

        public string FilePath { get; set; }
        public string FileName => Path.GetFileName(FilePath);
        public string Password { get; set; }
        public bool IsPasswordProtected { get; set; }
        public string Size { get; set; }
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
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
