/*
 * Builds throwaway PDFs with PDFsharp and PNGs with SkiaSharp in a per-instance temporary folder.
 * It reads results back with PdfPig, so tests check what an independent reader sees, and Dispose
 * deletes the whole folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PdfSharp.Drawing;
using SkiaSharp;
using UglyToad.PdfPig;

namespace PdfWatermark.Tests
{
    /// <summary>A temporary folder with the PDFs and images a test makes at run time.</summary>
    public sealed class TestFiles : IDisposable
    {
        /// <summary>
        /// CreateTempSubdirectory makes a new, uniquely named folder each time an instance is
        /// built.
        /// </summary>
        public string Folder { get; } = Directory.CreateTempSubdirectory("pdfwatermark-").FullName;

        /// <summary>
        /// Each read calls CreateDirectory, which leaves an existing folder alone, so every read
        /// returns the same path.
        /// </summary>
        public string Output => Directory.CreateDirectory(Path.Combine(Folder, "out")).FullName;

        /// <summary>A PDF of blank A4 pages, or of pages that carry their own text.</summary>
        public string MakePdf(string name, int pages, string password = null, string pageText = null)
        {
            var document = new PdfSharp.Pdf.PdfDocument();
            for (int i = 0; i < pages; i++)
            {
                var page = document.AddPage();
                if (pageText != null)
                {
                    using var graphics = XGraphics.FromPdfPage(page);
                    // XFont needs an installed family name, so "Helvetica" is first resolved to
                    // the family the machine has.
                    string family = Aspose.Pdf.Text.FontRepository.FindFont("Helvetica").FontName;
                    // XGraphics measures from the top-left corner, so the text sits 100 points in
                    // and 400 points down.
                    graphics.DrawString(pageText, new XFont(family, 20), XBrushes.Black, 100, 400);
                }
            }
            if (password != null)
            {
                // Setting a user password makes PDFsharp encrypt the file on save, so it opens
                // only with this password.
                document.SecuritySettings.UserPassword = password;
            }
            string path = Path.Combine(Folder, name);
            document.Save(path);
            return path;
        }

        public string MakePng(string name, int width = 80, int height = 40)
        {
            using var bitmap = new SKBitmap(width, height);
            bitmap.Erase(SKColors.Red);
            string path = Path.Combine(Folder, name);
            File.WriteAllBytes(path, bitmap.Encode(SKEncodedImageFormat.Png, 100).ToArray());
            return path;
        }

        /// <summary>Each page's text and number of images, as a PDF reader sees them.</summary>
        public static List<(string Text, int Images)> ReadPages(string path, string password = null)
        {
            // A null password opens an unencrypted file.
            using var document = PdfDocument.Open(path, new ParsingOptions { Password = password });
            return document.GetPages().Select(p => (p.Text, p.GetImages().Count())).ToList();
        }

        public static int Count(string text, string value)
        {
            // Counts non-overlapping occurrences by the length removed. For example, "aXbX" with
            // "X" gives (4 - 2) / 1 = 2. The value must not be empty, because String.Replace
            // throws on an empty old value.
            return (text.Length - text.Replace(value, "").Length) / value.Length;
        }

        public void Dispose()
        {
            Directory.Delete(Folder, true);
        }
    }
}
