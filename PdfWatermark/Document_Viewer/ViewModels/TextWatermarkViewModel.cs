/*
 * Holds the text-watermark options a view binds to. Each [ObservableProperty] field becomes a
 * notifying property through the MVVM Toolkit source generator, and the collections below feed the
 * pickers. GetSettings copies the current values into a WatermarkSettings for the watermark
 * generator. Choosing the Rotation "None" zeroes RotationValue.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Document_Viewer.Models;
using System.Collections.ObjectModel;

namespace Document_Viewer.ViewModels
{
    public partial class TextWatermarkViewModel : ObservableObject
    {
        /// <summary>
        /// The generator makes a public WatermarkText property from this field, with the first
        /// letter upper-cased. The other fields follow the same pattern.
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
        private double verticalDistance = 15;

        [ObservableProperty]
        private string verticalFrom = "Top";

        [ObservableProperty]
        private double horizontalDistance = 15;

        [ObservableProperty]
        private string horizontalFrom = "Left";

        [ObservableProperty]
        private bool mosaic = false;

        [ObservableProperty]
        private string rotation = "Custom";

        /// <summary>
        /// The sign is kept apart from RotationValue, which holds only the size of the angle.
        /// </summary>
        [ObservableProperty]
        private string rotationSign = "-";

        [ObservableProperty]
        private double rotationValue = 50;

        [ObservableProperty]
        private double opacity = 1.0;

        [ObservableProperty]
        private string layer = "Over The PDF Text";

        [ObservableProperty]
        private string addWatermarkOn = "All Pages";

        /// <summary>
        /// These strings are the exact values the option properties hold, so code comparing against
        /// them must match spelling and case, as in "Over The PDF Text". The properties themselves
        /// accept any string, not only these.
        /// </summary>
        public ObservableCollection<string> VerticalFromOptions { get; } = new() { "Top", "Bottom", "Center" };
        public ObservableCollection<string> HorizontalFromOptions { get; } = new() { "Left", "Right", "Center" };
        public ObservableCollection<string> RotationOptions { get; } = new() { "Custom", "None" };
        public ObservableCollection<string> RotationSigns { get; } = new() { "-", "+" };
        public ObservableCollection<string> Layers { get; } = new() { "Over The PDF Text", "Under The PDF Text" };
        public ObservableCollection<string> WatermarkPages { get; } = new() { "All Pages", "First Page", "Last Page", "Odd Pages", "Even Pages" };
        public ObservableCollection<string> FontFamilies { get; } = new() { "Helvetica", "Arial", "Times New Roman", "Courier New" };
        public ObservableCollection<string> FontStyles { get; } = new() { "Regular", "Bold", "Italic", "Underline" };
        public ObservableCollection<string> FontColors { get; } = new() { "BlanchedAlmond", "Black", "Gray", "Red", "DarkRed", "Blue", "Green", "Orange" };
        public ObservableCollection<int> FontSizes { get; } = new() { 12, 16, 20, 24, 28, 32, 40, 48, 60, 72 };

        /// <summary>
        /// The generated Rotation setter calls this hook after the value changes. Choosing "None"
        /// sets the angle to 0, and switching back to "Custom" does not restore it. For example,
        /// 50, then "None", gives 0, and "Custom" then leaves 0. An angle typed after choosing
        /// "None" is kept.
        /// </summary>
        partial void OnRotationChanged(string value)
        {
            if (value == "None") RotationValue = 0;
        }

        /// <summary>
        /// Returns a new object holding copies of the current values, so later edits in the view
        /// model do not change settings already taken.
        /// </summary>
        public WatermarkSettings GetSettings() => new WatermarkSettings
        {
            WatermarkText = WatermarkText,
            FontFamily = FontFamily,
            FontStyle = FontStyle,
            FontColor = FontColor,
            FontSize = FontSize,
            VerticalDistance = VerticalDistance,
            VerticalFrom = VerticalFrom,
            HorizontalDistance = HorizontalDistance,
            HorizontalFrom = HorizontalFrom,
            Mosaic = Mosaic,
            Rotation = Rotation,
            RotationSign = RotationSign,
            RotationValue = RotationValue,
            Opacity = Opacity,
            Layer = Layer,
            AddWatermarkOn = AddWatermarkOn
        };
    }
}
