/*
 * Checks the home page's intake rules on files made at run time. The tests cover detecting an
 * encrypted PDF and validating its password, accepting a plain PDF, rejecting a corrupt file
 * without taking it for protected, and filtering by the toggled extensions.
 */
using System.IO;
using Document_Viewer.ViewModels;
using Xunit;

namespace PdfWatermark.Tests
{
    /// <summary>
    /// xUnit builds a new instance for every test, so each test gets its own temporary folder and
    /// view model. Dispose then deletes that folder.
    /// </summary>
    public class IntakeTests : System.IDisposable
    {
        private readonly TestFiles _files = new TestFiles();

        // On Linux the constructor stops where it first names a WPF type (loading the categories),
        // after the file checks below have all they need.
        private readonly HomePageViewModel _home = new HomePageViewModel();

        public void Dispose() => _files.Dispose();

        [Fact]
        public void APasswordProtectedPdfIsRecognisedAndOnlyItsPasswordOpensIt()
        {
            string locked = _files.MakePdf("locked.pdf", 1, "secret");

            Assert.True(_home.IsPasswordProtected(locked));
            Assert.True(_home.ValidatePassword(locked, "secret"));
            Assert.False(_home.ValidatePassword(locked, "guess"));
            // IsValidFile takes the password as an optional second argument, and the right
            // password makes an encrypted file valid.
            Assert.True(_home.IsValidFile(locked, "secret"));
        }

        [Fact]
        public void APlainPdfIsValidAndNotProtected()
        {
            string plain = _files.MakePdf("plain.pdf", 2);

            Assert.False(_home.IsPasswordProtected(plain));
            Assert.True(_home.IsValidFile(plain));
        }

        [Fact]
        public void ACorruptPdfIsInvalidAndNotTakenForProtected()
        {
            string corrupt = Path.Combine(_files.Folder, "corrupt.pdf");
            File.WriteAllText(corrupt, "this is no PDF");

            Assert.False(_home.IsPasswordProtected(corrupt));
            Assert.False(_home.IsValidFile(corrupt));
        }

        [Fact]
        public void OnlyFilesOfASelectedExtensionAreSupported()
        {
            _home.ToggleExtension("PDF", true);
            // "report.PDF" passes with "PDF" toggled on, so the upper-case extension here still
            // matches.
            Assert.True(_home.IsSupportedFile("a/report.PDF"));
            Assert.False(_home.IsSupportedFile("a/report.docx"));

            _home.ToggleExtension("PDF", false);
            // With its extension toggled off, even a lower-case .pdf is rejected.
            Assert.False(_home.IsSupportedFile("a/report.pdf"));
        }
    }
}
