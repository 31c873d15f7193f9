/*
 * A plain data holder for a watermark's text or image, font, position, rotation, opacity, layer
 * and page scope, with defaults set by initializers. WatermarkState keeps one shared instance.
 */
namespace Document_Viewer.Models
{
    public class WatermarkSettings
    {
        public string WatermarkText { get; set; } = string.Empty;
        public string ImagePath { get; set; } = string.Empty;
        public double ImageWidth { get; set; } = 150;
        public double ImageHeight { get; set; } = 150;
        public bool MaintainAspectRatio { get; set; } = true;
        public string FontFamily { get; set; } = "Helvetica";
        public string FontStyle { get; set; } = "Bold";
        public string FontColor { get; set; } = "BlanchedAlmond";
        public int FontSize { get; set; } = 24;
        /// <summary>
        /// Each distance pairs with a reference side; by default the watermark sits 15 from the Top
        /// and 15 from the Left.
        /// </summary>
        public double VerticalDistance { get; set; } = 15;
        public string VerticalFrom { get; set; } = "Top";
        public double HorizontalDistance { get; set; } = 15;
        public string HorizontalFrom { get; set; } = "Left";
        public bool Mosaic { get; set; } = false;
        public string Rotation { get; set; } = "Custom";
        public string RotationSign { get; set; } = "-";
        public double RotationValue { get; set; } = 50;
        public double Opacity { get; set; } = 1;
        public string Layer { get; set; } = "Over The PDF Text";
        public string AddWatermarkOn { get; set; } = "All Pages";
        /// <summary>
        /// These two have no initializer, so a new instance starts with dateFormat null and
        /// ImageScale false.
        /// </summary>
        public string dateFormat { get; set; }
        public bool ImageScale { get; set; }
    }
}
