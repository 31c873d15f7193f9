// Replacement for Aspose.Pdf.Devices (paid licence, not used here): renders a page to PNG by
// handing the file as it was opened to PDFtoImage (PDFium); its only caller previews unchanged files.
using System.IO;
using PDFtoImage;

namespace Aspose.Pdf.Devices
{
    public class Resolution
    {
        public Resolution(int value)
        {
            X = value;
        }

        /// <summary>Dots per inch, the same across and down.</summary>
        public int X { get; }
    }

    public class PngDevice
    {
        private readonly Resolution _resolution;

        public PngDevice(Resolution resolution)
        {
            _resolution = resolution;
        }

        /// <summary>Writes that page as PNG at this device's resolution.</summary>
        public void Process(Page page, Stream output)
        {
            using var pdf = new MemoryStream(page.Document.Source);
            Conversion.SavePng(output, pdf, page.Number - 1, false, page.Document.Password, new RenderOptions(Dpi: _resolution.X));
        }
    }
}
