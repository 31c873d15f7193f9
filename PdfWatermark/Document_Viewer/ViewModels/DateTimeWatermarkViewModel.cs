using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.ObjectModel;

namespace Document_Viewer.ViewModels
{
    /// <summary>
    /// A text watermark whose text is the date and time of the run, in the chosen format.
    /// </summary>
    public partial class DateTimeWatermarkViewModel : TextWatermarkViewModel
    {
        [ObservableProperty]
        private string dateFormat = "dd-MM-yyyy";

        /// <summary>
        /// Each entry is a .NET custom date format string. The default dateFormat matches the first
        /// entry, so the picker starts on it.
        /// </summary>
        public ObservableCollection<string> DateFormats { get; } = new() { "dd-MM-yyyy", "MM/dd/yyyy", "yyyy-MM-dd", "dd-MM-yyyy HH:mm", "dddd, dd MMMM yyyy" };
    }
}
