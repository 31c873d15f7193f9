/*
 * Holds the choices of an image watermark form as observable properties, along with the fixed
 * lists its pickers offer. The CommunityToolkit source generators turn each annotated field into a
 * public property that raises change notifications, and they create BrowseCommand from Browse. The
 * Browse command stores the path of the chosen image. Choosing "None" for rotation clears the
 * rotation value through the generated change hook. GetSettings copies the current values into a
 * new WatermarkSettings when it is called.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Document_Viewer.Models;
using Microsoft.Win32;
using System.Collections.ObjectModel;

namespace Document_Viewer.ViewModels
{
    public partial class ImageWaterMarkViewModel : ObservableObject
    {
        /// <summary>
        /// Each field becomes a capitalised property, so watermarkText becomes WatermarkText; code
        /// should set the property and not the field, or no change notification is raised.
        /// </summary>
        [ObservableProperty]
        private string watermarkText = string.Empty;

        [ObservableProperty]
        private string fontFamily = "Helvetica";

        [ObservableProperty]
        private string fontStyle = "Bold";

        [ObservableProperty]
        private string fontColor = "BlanchedAlmond";

        [ObservableProperty]
        private int fontSize = 24;

        [ObservableProperty]
        private string imagePath = string.Empty;

        [ObservableProperty]
        private double imageWidth = 150;

        [ObservableProperty]
        private double imageHeight = 150;

        [ObservableProperty]
        private bool maintainAspectRatio = true;

        [ObservableProperty]
        private bool imageScale = false;

        [ObservableProperty]
        private double verticalDistance = 15;

        [ObservableProperty]
        private string verticalFrom = "Top";

        [ObservableProperty]
        private double horizontalDistance = 15;

        [ObservableProperty]
        private string horizontalFrom = "Left";

        [ObservableProperty]
        private bool mosaic = false;

        /// <summary>
        /// Setting the generated Rotation property runs OnRotationChanged below.
        /// </summary>
        [ObservableProperty]
        private string rotation = "Custom";

        [ObservableProperty]
        private string rotationSign = "-";

        [ObservableProperty]
        private double rotationValue = 0;

        [ObservableProperty]
        private double opacity = 1.0;

        [ObservableProperty]
        private string layer = "Over The PDF Text";

        [ObservableProperty]
        private string addWatermarkOn = "All Pages";

        /// <summary>
        /// These lists are created once per instance. Each field default above that has a list
        /// appears in it, so "Top" is listed for VerticalFrom.
        /// </summary>
        public ObservableCollection<string> VerticalFromOptions { get; } = new() { "Top", "Bottom", "Center" };
        public ObservableCollection<string> HorizontalFromOptions { get; } = new() { "Left", "Right", "Center" };
        public ObservableCollection<string> RotationOptions { get; } = new() { "Custom", "None" };
        public ObservableCollection<string> RotationSigns { get; } = new() { "-", "+" };
        public ObservableCollection<string> Layers { get; } = new() { "Over The PDF Text", "Under The PDF Text" };
        public ObservableCollection<string> WatermarkPages { get; } = new() { "All Pages", "First Page", "Last Page", "Odd Pages", "Even Pages" };
        public ObservableCollection<int> ImageSizes { get; } = new() { 50, 75, 100, 125, 150, 200, 250, 300, 400, 500 };
        public ObservableCollection<string> FontFamilies { get; } = new() { "Helvetica", "Arial", "Times New Roman", "Courier New" };
        public ObservableCollection<string> FontStyles { get; } = new() { "Regular", "Bold", "Italic", "BoldItalic" };
        public ObservableCollection<int> FontSizes { get; } = new() { 12, 16, 20, 24, 28, 32, 40, 48, 60, 72 };

        [RelayCommand]
        private void Browse()
        {
            // The filter gives a label and its patterns separated by "|". Because Multiselect is
            // false, FileName holds one path.
            var d = new OpenFileDialog
            {
                Filter = "Image Files (*.png;*.jpeg;*.jpg;*.bmp;*.gif)|*.png;*.jpeg;*.jpg;*.bmp;*.gif",
                Title = "Select Watermark Image",
                Multiselect = false
            };
            // ShowDialog returns a nullable bool, so both cancel (false) and null leave ImagePath
            // unchanged.
            if (d.ShowDialog() == true) ImagePath = d.FileName;
        }

        /// <summary>
        /// The toolkit calls this after Rotation has changed. Only "None" forces RotationValue to
        /// 0, which raises its own notification; "Custom" keeps whatever value was entered.
        /// </summary>
        partial void OnRotationChanged(string value)
        {
            if (value == "None") RotationValue = 0;
        }

        /// <summary>
        /// Each call builds a new object from the current values, so later edits to the form do not
        /// reach a settings object that was already returned.
        /// </summary>
        public WatermarkSettings GetSettings() => new WatermarkSettings
        {
            ImagePath = ImagePath,
            ImageWidth = ImageWidth,
            ImageHeight = ImageHeight,
            MaintainAspectRatio = MaintainAspectRatio,
            VerticalDistance = VerticalDistance,
            VerticalFrom = VerticalFrom,
            HorizontalDistance = HorizontalDistance,
            HorizontalFrom = HorizontalFrom,
            Mosaic = Mosaic,
            ImageScale = ImageScale,
            Rotation = Rotation,
            RotationSign = RotationSign,
            RotationValue = RotationValue,
            Opacity = Opacity,
            Layer = Layer,
            AddWatermarkOn = AddWatermarkOn
        };
    }
}
