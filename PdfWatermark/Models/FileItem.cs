/*
 * Represents one input file in a selectable list. Only IsSelected goes through SetProperty; the
 * other setters are plain auto-properties.
 */
using DocumentOprations.ViewModels;
using System.IO;

namespace DocumentOprations.Models
{
    public class FileItem : ViewModelBase
    {
        private bool _isSelected;

        public string FilePath { get; set; }
        /// <summary>
        /// Derived from FilePath on each read; for example, "C:\in\a.pdf" gives "a.pdf".
        /// </summary>
        public string FileName => Path.GetFileName(FilePath);
        public string Password { get; set; }
        public bool IsPasswordProtected { get; set; }
        public string Size { get; set; }
        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }
    }
}
