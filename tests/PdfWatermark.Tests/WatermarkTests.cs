/*
 * Runs end-to-end checks of the editor's text, image and date/time watermark generators. Each test
 * makes PDFs in a temporary folder, sets options on the editor's view models, runs a generator
 * into the Output folder, then reads the result with PdfPig. The tests cover page choice, layer,
 * font style, placement, scaling, mosaic, name clashes, passwords, failures, rotation and
 * cancellation.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using Document_Viewer.ViewModels;
using DocumentOprations.Models;
using Xunit;

namespace PdfWatermark.Tests
{
    public class WatermarkTests : IDisposable
    {
        /// <summary>
        /// Every output page is expected to carry this stamp text, whatever pages the watermark
        /// itself goes on.
        /// </summary>
        private const string DemoStamp = "Solrevo PDF Watermark";
        private readonly TestFiles _files = new TestFiles();
        /// <summary>
        /// Built with an empty file list. Each test passes its own items to the generator, and
        /// output goes to the temporary Output folder.
        /// </summary>
        private readonly WaterMarkEditorViewModel _editor;

        public WatermarkTests()
        {
            _editor = new WaterMarkEditorViewModel(new ObservableCollection<FileItem>(), _files.Output);
        }

        public void Dispose() => _files.Dispose();

        private static FileItem Item(string path, string password = null) => new FileItem { FilePath = path, Password = password, IsSelected = true };

        /// <summary>
        /// Only text, pages and mosaic are set here, so any option a test set earlier on the same
        /// view model, such as Layer, is carried into the GetSettings snapshot.
        /// </summary>
        private void GenerateText(string watermark, string pages, bool mosaic, params FileItem[] items)
        {
            _editor.TextWatermarkViewModel.WatermarkText = watermark;
            _editor.TextWatermarkViewModel.AddWatermarkOn = pages;
            _editor.TextWatermarkViewModel.Mosaic = mosaic;
            _editor.GenerateWatermarkFiles(items, _editor.TextWatermarkViewModel.GetSettings(), _files.Output, CancellationToken.None);
        }

        [Fact]
        public void TextWatermarkIsWrittenOnEveryPageWithTheDemoStamp()
        {
            GenerateText("CONFIDENTIAL", "All Pages", false, Item(_files.MakePdf("report.pdf", 2)));

            var pages = TestFiles.ReadPages(Path.Combine(_files.Output, "report.pdf"));
            Assert.Equal(2, pages.Count);
            Assert.All(pages, p => Assert.Contains("CONFIDENTIAL", p.Text));
            // The text generator is expected to put the stamp three times on each page.
            Assert.All(pages, p => Assert.Equal(3, TestFiles.Count(p.Text, DemoStamp)));
        }

        [Fact]
        public void ImageWatermarkIsWrittenOnTheChosenPagesWithTheDemoStamp()
        {
            var image = _editor.ImageWaterMarkViewModel;
            image.ImagePath = _files.MakePng("logo.png");
            image.AddWatermarkOn = "First Page";

            _editor.GenerateImageWatermarkFiles(new[] { Item(_files.MakePdf("report.pdf", 2)) }, image, _files.Output, CancellationToken.None);

            var pages = TestFiles.ReadPages(Path.Combine(_files.Output, "report.pdf"));
            // For a two-page file with "First Page", the expected image counts are 1 then 0, while
            // the stamp still appears on both pages.
            Assert.Equal(new[] { 1, 0 }, pages.Select(p => p.Images));
            Assert.All(pages, p => Assert.Contains(DemoStamp, p.Text));
        }

        [Fact]
        public void DateTimeWatermarkStampsTodayInTheChosenFormat()
        {
            var date = _editor.DateTimeWatermarkViewModel;
            date.DateFormat = "yyyy.MM.dd";

            _editor.GenerateDateTimeWatermarkFiles(new[] { Item(_files.MakePdf("report.pdf", 1)) }, date, _files.Output, CancellationToken.None);

            string text = TestFiles.ReadPages(Path.Combine(_files.Output, "report.pdf")).Single().Text;
            Assert.Contains(DateTime.Now.ToString("yyyy.MM.dd"), text);
            Assert.Contains(DemoStamp, text);
        }

        [Fact]
        public void AnUnusableDateFormatFallsBackToDayMonthYear()
        {
            var date = _editor.DateTimeWatermarkViewModel;
            // "%" alone is not a valid custom format in .NET and throws when formatting. The
            // generator is expected to fall back to "dd-MM-yyyy".
            date.DateFormat = "%";

            _editor.GenerateDateTimeWatermarkFiles(new[] { Item(_files.MakePdf("report.pdf", 1)) }, date, _files.Output, CancellationToken.None);

            Assert.Contains(DateTime.Now.ToString("dd-MM-yyyy"), TestFiles.ReadPages(Path.Combine(_files.Output, "report.pdf")).Single().Text);
        }

        /// <summary>
        /// With four pages, "Odd Pages" means pages 1 and 3, which are indexes 0 and 2 in the
        /// expected array.
        /// </summary>
        [Theory]
        [InlineData("First Page", new[] { true, false, false, false })]
        [InlineData("Last Page", new[] { false, false, false, true })]
        [InlineData("Odd Pages", new[] { true, false, true, false })]
        [InlineData("Even Pages", new[] { false, true, false, true })]
        public void TheWatermarkGoesOnTheChosenPages(string pages, bool[] expected)
        {
            GenerateText("CONFIDENTIAL", pages, false, Item(_files.MakePdf("report.pdf", 4)));

            var read = TestFiles.ReadPages(Path.Combine(_files.Output, "report.pdf"));
            Assert.Equal(expected, read.Select(p => p.Text.Contains("CONFIDENTIAL")));
        }

        [Theory]
        [InlineData("Over The PDF Text", false)]
        [InlineData("Under The PDF Text", true)]
        public void TheLayerPutsTheWatermarkOverOrUnderThePageText(string layer, bool under)
        {
            _editor.TextWatermarkViewModel.Layer = layer;
            GenerateText("CONFIDENTIAL", "All Pages", false, Item(_files.MakePdf("report.pdf", 1, pageText: "BODY")));

            string text = TestFiles.ReadPages(Path.Combine(_files.Output, "report.pdf")).Single().Text;
            // The test relies on text extraction following drawing order. A watermark under the
            // page text is drawn first, so "CONFIDENTIAL" comes before "BODY".
            Assert.Equal(under, text.IndexOf("CONFIDENTIAL") < text.IndexOf("BODY"));
        }

        [Fact]
        public void BoldItalicMakesTheTextBothBoldAndItalic()
        {
            // "Bold Italic" is not among the FontStyles options, but the property takes any
            // string. The font name must show both styles, with the italic style named either
            // Italic or Oblique.
            _editor.TextWatermarkViewModel.FontStyle = "Bold Italic";
            GenerateText("XYZ", "All Pages", false, Item(_files.MakePdf("report.pdf", 1)));

            using var document = UglyToad.PdfPig.PdfDocument.Open(Path.Combine(_files.Output, "report.pdf"));
            Assert.Matches("Bold(Italic|Oblique)", document.GetPage(1).Letters.First(l => l.Value == "X").FontName);
        }

        [Fact]
        public void TheWatermarkSitsAtTheChosenDistanceFromTheChosenEdges()
        {
            var text = _editor.TextWatermarkViewModel;
            text.Rotation = "None";
            text.HorizontalFrom = "Right";
            text.VerticalFrom = "Bottom";
            text.HorizontalDistance = 40;
            text.VerticalDistance = 60;
            GenerateText("XYZ", "All Pages", false, Item(_files.MakePdf("report.pdf", 1)));

            using var document = UglyToad.PdfPig.PdfDocument.Open(Path.Combine(_files.Output, "report.pdf"));
            var letters = document.GetPage(1).Letters.Where(l => "XYZ".Contains(l.Value)).ToList();
            Assert.Equal(3, letters.Count);
            // An A4 page is 595 points wide, so 40 points from the right puts the text's right
            // edge between 552 and 555.
            Assert.InRange(letters.Max(l => l.GlyphRectangle.Right), 595 - 40 - 3, 595 - 40);
            // PDF coordinates start at the bottom-left corner, so the lowest glyph must sit 60 to
            // 70 points above the bottom edge.
            Assert.InRange(letters.Min(l => l.GlyphRectangle.Bottom), 60, 60 + 10);
        }

        [Theory]
        [InlineData(true, 595 - 2 * 20)]
        [InlineData(false, 595 * 0.3)]
        public void AnImageIsScaledToThePageOrToAtMostAThirdOfIt(bool scaleToPage, double width)
        {
            var image = _editor.ImageWaterMarkViewModel;
            image.ImagePath = _files.MakePng("logo.png", 800, 400);
            image.ImageScale = scaleToPage;

            _editor.GenerateImageWatermarkFiles(new[] { Item(_files.MakePdf("report.pdf", 1)) }, image, _files.Output, CancellationToken.None);

            using var document = UglyToad.PdfPig.PdfDocument.Open(Path.Combine(_files.Output, "report.pdf"));
            var bounds = document.GetPage(1).GetImages().Single().Bounds;
            Assert.Equal(width, bounds.Width, 1);
            Assert.Equal(width / 2, bounds.Height, 1);
        }

        [Fact]
        public void MosaicRepeatsTheTextAcrossThePage()
        {
            GenerateText("SECRET", "All Pages", true, Item(_files.MakePdf("report.pdf", 1)));

            // More than ten copies of the word on one page shows the text repeats.
            Assert.True(TestFiles.Count(TestFiles.ReadPages(Path.Combine(_files.Output, "report.pdf")).Single().Text, "SECRET") > 10);
        }

        [Fact]
        public void AnExistingOutputNameGetsANumber()
        {
            // A file already in Output must be kept, and the new output goes to "report (1).pdf".
            File.WriteAllText(Path.Combine(_files.Output, "report.pdf"), "earlier output");

            GenerateText("CONFIDENTIAL", "All Pages", false, Item(_files.MakePdf("report.pdf", 1)));

            Assert.Equal("earlier output", File.ReadAllText(Path.Combine(_files.Output, "report.pdf")));
            Assert.Contains("CONFIDENTIAL", TestFiles.ReadPages(Path.Combine(_files.Output, "report (1).pdf")).Single().Text);
        }

        [Fact]
        public void AProtectedFileOpensWithItsPasswordAndAWrongPasswordSkipsOnlyThatFile()
        {
            string locked = _files.MakePdf("locked.pdf", 1, "secret");
            string wrong = _files.MakePdf("wrong.pdf", 1, "secret");
            string plain = _files.MakePdf("plain.pdf", 1);

            // The wrong-password file sits between two good ones. The run throws one error naming
            // it, yet the file after it is still written.
            var error = Assert.ThrowsAny<Exception>(() => GenerateText("CONFIDENTIAL", "All Pages", false, Item(locked, "secret"), Item(wrong, "guess"), Item(plain)));
            Assert.Contains("wrong.pdf", error.Message);
            Assert.Contains("CONFIDENTIAL", TestFiles.ReadPages(Path.Combine(_files.Output, "locked.pdf"), "secret").Single().Text);
            Assert.False(File.Exists(Path.Combine(_files.Output, "wrong.pdf")));
            Assert.Contains("CONFIDENTIAL", TestFiles.ReadPages(Path.Combine(_files.Output, "plain.pdf")).Single().Text);
        }

        [Fact]
        public void AFileThatCannotBeWatermarkedIsReportedAndNotSaved()
        {
            var image = _editor.ImageWaterMarkViewModel;
            image.ImagePath = _files.MakePng("logo.png");
            byte[] damaged = File.ReadAllBytes(image.ImagePath);
            // Overwrites four bytes inside the compressed data after the IDAT chunk type, so the
            // PNG can no longer be decoded.
            Array.Fill(damaged, (byte)0xFF, System.Text.Encoding.ASCII.GetString(damaged).IndexOf("IDAT") + 6, 4);
            File.WriteAllBytes(image.ImagePath, damaged);

            Assert.Contains("report.pdf", Assert.ThrowsAny<Exception>(() =>
                _editor.GenerateImageWatermarkFiles(new[] { Item(_files.MakePdf("report.pdf", 1)) }, image, _files.Output, CancellationToken.None)).Message);
            Assert.Contains("locked.pdf", Assert.ThrowsAny<Exception>(() =>
                _editor.GenerateDateTimeWatermarkFiles(new[] { Item(_files.MakePdf("locked.pdf", 1, "secret"), "guess") }, _editor.DateTimeWatermarkViewModel, _files.Output, CancellationToken.None)).Message);
            // Neither failed run may leave any file in Output.
            Assert.Empty(Directory.GetFiles(_files.Output));
        }

        [Fact]
        public void RotationNoneLeavesTheWatermarkUprightWhateverAngleIsLeftTyped()
        {
            var text = _editor.TextWatermarkViewModel;
            var image = _editor.ImageWaterMarkViewModel;
            var date = _editor.DateTimeWatermarkViewModel;
            text.Rotation = image.Rotation = date.Rotation = "None";
            // The angle is set after choosing "None", which zeroed it only at that moment. The
            // generators must ignore the 45 degrees left here.
            text.RotationValue = image.RotationValue = date.RotationValue = 45;
            image.ImagePath = _files.MakePng("logo.png");
            date.DateFormat = "yyyy";

            GenerateText("XYZ", "All Pages", false, Item(_files.MakePdf("text.pdf", 1)));
            _editor.GenerateImageWatermarkFiles(new[] { Item(_files.MakePdf("image.pdf", 1)) }, image, _files.Output, CancellationToken.None);
            _editor.GenerateDateTimeWatermarkFiles(new[] { Item(_files.MakePdf("date.pdf", 1)) }, date, _files.Output, CancellationToken.None);

            using var textPdf = UglyToad.PdfPig.PdfDocument.Open(Path.Combine(_files.Output, "text.pdf"));
            using var imagePdf = UglyToad.PdfPig.PdfDocument.Open(Path.Combine(_files.Output, "image.pdf"));
            using var datePdf = UglyToad.PdfPig.PdfDocument.Open(Path.Combine(_files.Output, "date.pdf"));
            Assert.All(textPdf.GetPage(1).Letters.Where(l => "XYZ".Contains(l.Value)), l => Assert.Equal(0, l.GlyphRectangle.Rotation, 1));
            Assert.Equal(0, imagePdf.GetPage(1).GetImages().Single().Bounds.Rotation, 1);
            // The date format "yyyy" gives only digits, so digit glyphs are the date watermark.
            Assert.All(datePdf.GetPage(1).Letters.Where(l => char.IsDigit(l.Value[0])), l => Assert.Equal(0, l.GlyphRectangle.Rotation, 1));
        }

        [Fact]
        public void ACancelledRunStopsBeforeWritingAnything()
        {
            _editor.TextWatermarkViewModel.WatermarkText = "CONFIDENTIAL";
            var items = new[] { Item(_files.MakePdf("report.pdf", 1)) };

            // The token is already cancelled, so the generator must throw
            // OperationCanceledException itself (Assert.Throws accepts no subclass) before writing
            // any output.
            Assert.Throws<OperationCanceledException>(() =>
                _editor.GenerateWatermarkFiles(items, _editor.TextWatermarkViewModel.GetSettings(), _files.Output, new CancellationToken(true)));
            Assert.Empty(Directory.GetFiles(_files.Output));
        }
    }
}
