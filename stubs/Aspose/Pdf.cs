// Replacement for Aspose.Pdf (paid licence, not used here): only the members this program calls.
// It hands on to PDFsharp 6.2.4 to open, stamp and save PDF files.
using System;
using System.Collections.Generic;
using System.IO;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;

namespace Aspose.Pdf
{
    public enum SaveFormat
    {
        Pdf
    }

    public enum HorizontalAlignment
    {
        Left,
        Center,
        Right
    }

    public enum VerticalAlignment
    {
        Top,
        Center,
        Bottom
    }

    public class LoadOptions
    {
    }

    public class EpubLoadOptions : LoadOptions
    {
    }

    /// <summary>
    /// The stream is never read, whereas Aspose.Pdf reads the licence in it and applies it.
    /// </summary>
    public class License
    {
        /// <summary>The replacement has no evaluation limits to lift.</summary>
        public void SetLicense(Stream stream)
        {
        }
    }

    public class Document : IDisposable
    {
        internal PdfDocument PdfDocument { get; }
        internal string Password { get; }

        /// <summary>The file's bytes as they were opened (PDFsharp saves a document only once).</summary>
        internal byte[] Source { get; }
        private readonly Dictionary<string, XImage> _images = new Dictionary<string, XImage>();

        public PageCollection Pages { get; }

        public Document(string filename) : this(filename, (string)null)
        {
        }

        /// <summary>
        /// Opens the PDF for changes. An encrypted file opened without its password, or with a wrong
        /// one, throws an exception whose message names the password; a file that is no PDF throws.
        /// </summary>
        public Document(string filename, string password)
        {
            Password = password;
            Source = File.ReadAllBytes(filename);
            try
            {
                PdfDocument = Open(Source, password, PdfDocumentOpenMode.Modify);
            }
            catch (PdfReaderException)
            {
                // Opened with the user password only: copy the pages into a new document that may be changed.
                PdfDocument source = Open(Source, password, PdfDocumentOpenMode.Import);
                PdfDocument = new PdfDocument();
                foreach (PdfPage page in source.Pages)
                {
                    PdfDocument.AddPage(page);
                }
            }
            Pages = new PageCollection(this);
        }

        public Document(string filename, LoadOptions options)
        {
            // Any LoadOptions, an EpubLoadOptions included, ends here and throws, whereas
            // Aspose.Pdf converts an EPUB file into a PDF document when given EpubLoadOptions.
            throw new NotSupportedException("Loading EPUB files is not supported by this replacement of Aspose.Pdf.");
        }

        private static PdfDocument Open(byte[] data, string password, PdfDocumentOpenMode mode)
        {
            var stream = new MemoryStream(data);
            return string.IsNullOrEmpty(password) ? PdfReader.Open(stream, mode) : PdfReader.Open(stream, password, mode);
        }

        /// <summary>One image object for each file and opacity, however often it is stamped.</summary>
        internal XImage GetImage(string fileName, double opacity)
        {
            string key = Path.GetFullPath(fileName) + "|" + opacity;
            if (!_images.TryGetValue(key, out XImage image))
            {
                image = ImageLoader.Load(fileName, opacity);
                _images[key] = image;
            }
            return image;
        }

        public void Save(string outputFileName)
        {
            PdfDocument.Save(outputFileName);
        }

        public void Save(string outputFileName, SaveFormat format)
        {
            // The format argument is ignored and the file is always written as PDF, whereas in
            // Aspose.Pdf the SaveFormat argument chooses the output format.
            Save(outputFileName);
        }

        public void Dispose()
        {
            foreach (XImage image in _images.Values)
            {
                image.Dispose();
            }
            PdfDocument.Dispose();
        }
    }

    public class PageCollection
    {
        private readonly Document _document;

        internal PageCollection(Document document)
        {
            _document = document;
        }

        public int Count => _document.PdfDocument.PageCount;

        /// <summary>Pages are numbered from 1.</summary>
        public Page this[int index] => new Page(_document, index);
    }

    /// <summary>
    /// Aspose.Pdf's Rectangle is built from four corner coordinates (lower-left and upper-right),
    /// whereas this one holds only a width and a height, which is all Page.Rect fills in.
    /// </summary>
    public class Rectangle
    {
        public Rectangle(double width, double height)
        {
            Width = width;
            Height = height;
        }

        public double Width { get; }
        public double Height { get; }
    }

    public class Page
    {
        internal Document Document { get; }
        internal int Number { get; }
        internal PdfPage PdfPage => Document.PdfDocument.Pages[Number - 1];

        internal Page(Document document, int number)
        {
            Document = document;
            Number = number;
        }

        /// <summary>The page size in points.</summary>
        public Rectangle Rect => new Rectangle(PdfPage.Width.Point, PdfPage.Height.Point);

        public void AddStamp(Stamp stamp)
        {
            stamp.Put(this);
        }
    }

    public abstract class Stamp
    {
        public HorizontalAlignment HorizontalAlignment { get; set; } = HorizontalAlignment.Center;
        public VerticalAlignment VerticalAlignment { get; set; } = VerticalAlignment.Center;

        /// <summary>Distances from the page edge that the alignment names, in points.</summary>
        public double LeftMargin { get; set; }
        public double RightMargin { get; set; }
        public double TopMargin { get; set; }
        public double BottomMargin { get; set; }

        /// <summary>Degrees, counter-clockwise as in PDF, about the stamp's centre.</summary>
        public double RotateAngle { get; set; }

        public double Opacity { get; set; } = 1;

        /// <summary>True draws the stamp beneath the page's own content, false over it.</summary>
        public bool Background { get; set; }

        public abstract double Width { get; set; }
        public abstract double Height { get; set; }

        protected abstract void Draw(XGraphics graphics, XRect box, Page page);

        internal void Put(Page page)
        {
            Rectangle rect = page.Rect;
            double width = Width;
            double height = Height;
            double x = HorizontalAlignment switch
            {
                HorizontalAlignment.Left => LeftMargin,
                HorizontalAlignment.Right => rect.Width - RightMargin - width,
                _ => (rect.Width - width) / 2
            };
            double y = VerticalAlignment switch
            {
                VerticalAlignment.Top => TopMargin,
                VerticalAlignment.Bottom => rect.Height - BottomMargin - height,
                _ => (rect.Height - height) / 2
            };

            using XGraphics graphics = XGraphics.FromPdfPage(page.PdfPage,
                Background ? XGraphicsPdfPageOptions.Prepend : XGraphicsPdfPageOptions.Append);
            graphics.RotateAtTransform(-RotateAngle, new XPoint(x + width / 2, y + height / 2));
            Draw(graphics, new XRect(x, y, width, height), page);
        }
    }

    public class TextStamp : Stamp
    {
        private double? _width;
        private double? _height;

        public TextStamp(string value, Text.TextState textState)
        {
            Value = value;
            TextState = textState;
        }

        public string Value { get; set; }
        public Text.TextState TextState { get; set; }

        public override double Width
        {
            get => _width ?? Measure().Width;
            set => _width = value;
        }

        public override double Height
        {
            get => _height ?? Measure().Height;
            set => _height = value;
        }

        private XSize Measure()
        {
            using XGraphics context = XGraphics.CreateMeasureContext(new XSize(14400, 14400), XGraphicsUnit.Point, XPageDirection.Downwards);
            return context.MeasureString(Value ?? string.Empty, TextState.CreateFont());
        }

        protected override void Draw(XGraphics graphics, XRect box, Page page)
        {
            var brush = new XSolidBrush((TextState.ForegroundColor ?? Color.Black).ToXColor(Opacity));
            graphics.DrawString(Value ?? string.Empty, TextState.CreateFont(), brush, box, XStringFormats.Center);
        }
    }

    public class ImageStamp : Stamp
    {
        private readonly string _fileName;

        /// <summary>Width and Height start as the image's size in points (a pixel a point); setting them scales it.</summary>
        public ImageStamp(string fileName)
        {
            _fileName = fileName;
            (Width, Height) = ImageLoader.Size(fileName);
        }

        public override double Width { get; set; }
        public override double Height { get; set; }

        protected override void Draw(XGraphics graphics, XRect box, Page page)
        {
            graphics.DrawImage(page.Document.GetImage(_fileName, Opacity), box);
        }
    }

    public class Color
    {
        private Color(double r, double g, double b)
        {
            R = r;
            G = g;
            B = b;
        }

        /// <summary>Colour parts from 0 to 1.</summary>
        internal double R { get; }
        internal double G { get; }
        internal double B { get; }

        public static Color Black => new Color(0, 0, 0);
        public static Color DarkRed => new Color(139 / 255.0, 0, 0);

        public static Color FromRgb(double r, double g, double b)
        {
            return new Color(r, g, b);
        }

        internal XColor ToXColor(double opacity)
        {
            return XColor.FromArgb(ToByte(opacity), ToByte(R), ToByte(G), ToByte(B));
        }

        private static int ToByte(double part)
        {
            return (int)Math.Round(Math.Clamp(part, 0, 1) * 255);
        }
    }
}
