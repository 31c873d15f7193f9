/*
 * Hosts a WPF document preview pane. Selecting a file releases the previous preview, works out the
 * file type and shows the pages in an embedded WebBrowser as HTML. PDF, XPS and OXPS pages are
 * rendered to PNG files in a per-preview temp folder a few at a time. A generated HTML shell page
 * runs a scroll script that asks the host for more pages through window.external as the user nears
 * the bottom, and the public batch loaders answer by rendering the next range under a semaphore,
 * advancing a page cursor and pushing Base64-encoded HTML back into appendPages. Cursors, totals,
 * open documents and the temp folder are shared instance state, so ReleasePreviewResources runs
 * before each new preview, and EPUB is converted to a temporary PDF and shown through the PDF
 * path.
 */
using Aspose.Page.XPS.Presentation;
using Aspose.Page.XPS.Presentation.Image;
using Aspose.Pdf;
using Aspose.Pdf.Devices;
using Aspose.Slides;
using DocumentOprations.Models;
using DocumentOprations.Services;
using LicenseApi;
using SaveFormat = Aspose.Pdf.SaveFormat;
using System;
using System.Buffers;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Windows.Xps.Packaging;
using Application = System.Windows.Application;
using FontStyles = System.Windows.FontStyles;
using FontWeights = System.Windows.FontWeights;
using Path = System.IO.Path;
using TextRange = System.Windows.Documents.TextRange;
using UniformGrid = System.Windows.Controls.Primitives.UniformGrid;
using WebBrowser = System.Windows.Controls.WebBrowser;

namespace Document_Viewer.Views
{
    public partial class ViewerPage : UserControl
    {
        /// <summary>
        /// The list shown in FilesListView. The constructor falls back to the session's selected
        /// files, or to an empty collection, when null is passed, and it writes the chosen
        /// collection back into the session.
        /// </summary>
        public ObservableCollection<FileItem> Files { get; set; }
        private LicenseApi.ToolVersion m_ToolVersion;
        readonly LogGenerator _logger;
        /// <summary>
        /// Number of pages rendered into the PDF shell before it is first shown.
        /// </summary>
        private const int PdfInitialBatchSize = 7;
        /// <summary>
        /// Number of pages added by each later scroll request in the PDF viewer.
        /// </summary>
        private const int PdfNextBatchSize = 2;
        /// <summary>
        /// Resolution handed to the Aspose PngDevice for every PDF page image.
        /// </summary>
        private const int PdfPreviewDpi = 110;

        /// <summary>
        /// The open PDF used by the lazy PDF path. RenderNextPdfPageBatchAsync reads its pages
        /// while holding _lazyPageLock, and ReleasePreviewResources disposes it only after taking
        /// that same lock.
        /// </summary>
        private Aspose.Pdf.Document? _activePdfDoc;
        /// <summary>
        /// Per-preview temp folder that holds shell.html and the rendered page PNGs. Each loader
        /// creates a new GUID-named folder. Release and cleanup delete it recursively and set this
        /// field to null, which makes the batch renderers return an empty string.
        /// </summary>
        private string? _previewTempFolder;
        /// <summary>
        /// Count of PDF pages already rendered. Aspose page indices are 1-based, so the next page
        /// to render is cursor + 1.
        /// </summary>
        private int _lazyPageCursor = 0;
        private int _lazyTotalPages = 0;
        private string? _lazyTempDir;
        private volatile bool _isLoadingNextBatch = false;
        private readonly string _outputFolder;
        private LoadingWindow? _loadingWindow;
        private volatile bool _isClosing = false;
        /// <summary>
        /// WPF XPS package and its page sequence. Both are created on the dispatcher thread, and
        /// the paginator's pages are only used inside dispatcher callbacks.
        /// </summary>
        private XpsDocument? _activeXpsDoc;
        private FixedDocumentSequence? _xpsSequence;
        /// <summary>
        /// Shared by the XPS and OXPS paths: the number of pages already rendered, and the page
        /// total. An XPS batch starts at the zero-based index equal to this cursor, while an OXPS
        /// batch starts at the one-based page cursor + 1.
        /// </summary>
        private int _xpsPageCursor;
        private int _xpsTotalPages;
        private Aspose.Pdf.Document? _oxpsPdfDocument;
        private string? _oxpsPreviewPdfPath;
        /// <summary>
        /// Path that the OXPS batch loader reopens on every request. An empty value makes
        /// LoadNextLazyOxpsPageBatchAsync log and stop.
        /// </summary>
        private string? _currentOxpsPath;
        private readonly HashSet<int> _renderedSheets = new HashSet<int>();
        private readonly LicenseController m_licenseController = null;
        private ApplicationConfig.ITool m_ToolConfiguration = ApplicationConfig.GetObject.GetToolObject();
        /// <summary>
        /// Extensions accepted by the selection handler. They are stored without a leading dot and
        /// compared case-insensitively, to match the trimmed, lower-cased extension the handler
        /// computes.
        /// </summary>
        private readonly HashSet<string> _supportedExtensions = new(StringComparer.OrdinalIgnoreCase)
{
    "pdf",

    "doc",
    "docx",
    "docm",
    "dot",
    "dotx",
    "dotm",

    "xls",
    "xlsx",
    "xlsm",
    "xlt",
    "xltx",
    "xltm",
    "xlsb",

    "ppt",
    "pptx",

    "rtf",

    "txt",
    "csv",
    "tsv",
    "log",

    "odt",
    "ods",

    "epub",

    "xps",
    "oxps",

    "jpg",
    "jpeg",
    "png",
    "bmp",
    "gif",
    "tif",
    "tiff",
    "ico",
    "svg",
    "webp",

    "html",
    "css",
    "js",
    "ts",
    "jsx",
    "tsx",
    "json",
    "xml",
    "csproj",
    "sln",
    "config",
    "razor",

    "c",
    "cpp",
    "h",
    "hpp",
    "cs",
    "vb",
    "java",
    "php",
    "py",

    "zip"
};

        /// <summary>
        /// Holds directories, not single files, that CleanupWordPreviewTempFiles deletes
        /// recursively. The PDF loader adds each preview folder it creates.
        /// </summary>
        private readonly List<string> _tempFiles = new();
        /// <summary>
        /// Cancelled, disposed and replaced on every selection change. LoadNextLazyPageBatchAsync
        /// reads its token, so scroll requests for a replaced PDF stop.
        /// </summary>
        private CancellationTokenSource _previewCts = new CancellationTokenSource();
        /// <summary>
        /// Serialises XPS and OXPS batch renders, so two scroll requests cannot render the same
        /// cursor range or advance the cursor twice.
        /// </summary>
        private readonly SemaphoreSlim _xpsPageLock = new SemaphoreSlim(1, 1);
        private CancellationTokenSource? _lazyLoadCts;
        private int _lazyLoadVersion = 0;
        /// <summary>
        /// Serialises PDF batch renders and the deferred disposal of the PDF document in
        /// ReleasePreviewResources.
        /// </summary>
        private readonly SemaphoreSlim _lazyPageLock = new(1, 1);
        /// <summary>
        /// Scale factor used by InjectZoomIntoHtml; 1.0 gives 100% zoom.
        /// </summary>
        private double _previewScale = 1.0;
        private readonly SemaphoreSlim _navLock = new(1, 1);
        /// <summary>
        /// Set to "pdf" once a PDF has been opened for lazy loading. LoadNextLazyPageBatchAsync
        /// does nothing while this is empty.
        /// </summary>
        private string _lazyDocKind = "";
        private bool _skipWarning = false;

        /// <summary>
        /// Sets up logging and the XAML tree before anything touches PreviewBrowser. It then builds
        /// the view model over the same Files collection the list binds to, and wires up the
        /// browser's load handler, script bridge and script-error suppression. Any exception is
        /// logged and rethrown, so construction fails as a whole.
        /// </summary>
        public ViewerPage(ObservableCollection<FileItem> files, string outputFolder)
        {
            try
            {
                _logger = new LogGenerator("mainwindow");
                _outputFolder = outputFolder;
                // Must come before the PreviewBrowser wiring below, because the named controls are
                // created here.
                InitializeComponent();
                m_licenseController = new LicenseController(
                    ApplicationConfig.GetObject.GetToolObject().GetToolIndex(),
                    ApplicationConfig.GetObject.GetToolObject().GetToolName());

                _logger.WriteLog("[INFO]:Application Started");

                // Fallback order is the argument, then the session state, then an empty
                // collection. The chosen instance is stored back into the session.
                Files = files ?? Models.AppSessionState.SelectedFiles ?? new ObservableCollection<FileItem>();
                Models.AppSessionState.SelectedFiles = Files;
                m_ToolVersion = LicenseHelper.GetCurrentToolVersion(15);
                DataContext = new DocumentOprations.ViewModels.MainViewModel(Files, m_ToolVersion, outputFolder);

                PreviewBrowser.LoadCompleted += PreviewBrowser_LoadCompleted;
                // The bridge is what window.external resolves to inside the shell pages. Their
                // scripts call RequestNextPage, RequestNextXpsPage or RequestNextOxpsPage on it.
                PreviewBrowser.ObjectForScripting = new PreviewScriptBridge(this);
                SuppressScriptErrors(PreviewBrowser);

                // The first selection is deferred to Loaded, when the control is inside a window
                // that ShowLoader can use as owner.
                Loaded += ViewerPage_Loaded;
            }
            catch
            {
                _logger.WriteLog("[ERROR]:ViewerPage Initialization Failed");
                throw;
            }
        }

        /// <summary>
        /// Shows at most one loading window at a time: a call while one is open does nothing. If
        /// the control is not yet inside a Window, the call only logs. Errors are logged rather
        /// than thrown, so a failed loader does not stop the preview.
        /// </summary>
        private void ShowLoader(string message)
        {
            try
            {
                if (_loadingWindow != null)
                    return;

                var owner = Window.GetWindow(this);
                if (owner == null)
                {
                    _logger.WriteLog("LoadingWindow owner is null.");
                    return;
                }

                _loadingWindow = new LoadingWindow
                {
                    Owner = owner
                };

                _loadingWindow.SetMessage(message);
                _loadingWindow.Show();
            }
            catch (Exception ex)
            {
                _logger.WriteLog($"ShowLoader Exception: {ex}");
            }
        }

        /// <summary>
        /// Closes the loading window and clears the field so the next ShowLoader can create a new
        /// one. Calling this again with no window open does nothing.
        /// </summary>
        private void HideLoader()
        {
            try
            {
                if (_loadingWindow == null)
                    return;

                _loadingWindow.Close();
                _loadingWindow = null;
            }
            catch (Exception ex)
            {
                _logger.WriteLog($"HideLoader Exception: {ex}");
            }
        }

        /// <summary>
        /// Yields briefly, then selects the first file. Setting SelectedItem raises
        /// SelectionChanged, which starts the preview; with an empty list nothing is selected.
        /// Because this is async void, exceptions must be caught here.
        /// </summary>
        private async void ViewerPage_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                await Task.Delay(50);

                if (Files.Count > 0)
                {
                    FilesListView.SelectedItem = Files[0];
                }
            }
            catch (Exception ex)
            {
                _logger.WriteLog($"ViewerPage_Loaded Exception: {ex}");
            }
        }

        /// <summary>
        /// Builds a centred error card. The message is HTML-encoded, so text such as "&lt;b&gt;" is
        /// shown literally rather than read as markup.
        /// </summary>
        private static string CreateErrorHtml(string message)
        {
            return $@"
<!DOCTYPE html>
<html>
<head>
<meta charset='utf-8'/>
<style>
body{{
    font-family:Segoe UI;
    display:flex;
    justify-content:center;
    align-items:center;
    height:100vh;
    background:#f7f7f7;
    margin:0;
}}
.box{{
    background:white;
    padding:30px;
    border-radius:10px;
    box-shadow:0 2px 10px rgba(0,0,0,.15);
    max-width:500px;
    text-align:center;
}}
h2{{color:#c62828;}}
p{{color:#555;}}
</style>
</head>
<body>
<div class='box'>
<h2>Preview Not Available</h2>
<p>{WebUtility.HtmlEncode(message)}</p>
</div>
</body>
</html>";
        }
        /// <summary>
        /// Reads the file line by line, detecting the encoding from a byte order mark. Each line
        /// becomes one flex row with its 1-based number and its HTML-encoded text, so "a&lt;b"
        /// shows as typed. The token is checked before each line. Cancellation and any other
        /// failure return an empty string, which RenderHtmlInBrowser treats as no content.
        /// </summary>
        private async Task<string> ConvertPlainTextToHtmlAsync(string filePath, CancellationToken token = default)
        {
            try
            {
                var contentBuilder = new StringBuilder();
                using (var sr = new StreamReader(filePath, detectEncodingFromByteOrderMarks: true))
                {
                    int lineNumber = 1;
                    while (!sr.EndOfStream)
                    {
                        token.ThrowIfCancellationRequested();
                        string? line = await sr.ReadLineAsync();
                        contentBuilder.Append($@"
                            <div class='line'>
                                <span class='line-no'>{lineNumber}</span>
                                <span class='line-text'>{System.Net.WebUtility.HtmlEncode(line ?? string.Empty)}</span>
                            </div>");
                        lineNumber++;
                    }
                }

                // Doubled braces are literal CSS braces inside the interpolated string. pre-wrap
                // keeps each line's spaces and tabs, and the number column cannot be selected as
                // text.
                string htmlContent = $@"
<!DOCTYPE html>
<html>
<head>
<meta charset='utf-8'/>
<title>Text Preview</title>

<style>
* {{ margin:0; padding:0; box-sizing:border-box; }}

html, body {{
    width:100%;
    height:100%;
    background:#ffffff;
    font-family:'Segoe UI',sans-serif;
}}

.topbar {{
    position:sticky;
    top:0;
    z-index:100;
    height:42px;
    display:flex;
    align-items:center;
    padding:0 16px;
    background:#f8fafc;
    border-bottom:1px solid #e5e7eb;
    font-size:12px;
    color:#64748b;
}}

.topbar span {{
    color:#0f172a;
    font-weight:600;
}}

.editor {{
    width:100%;
}}

.line {{
    display:flex;
    min-height:24px;
    font-family:Consolas,'Courier New',monospace;
    font-size:13px;
    line-height:24px;
}}

.line:hover {{
    background:#f8fafc;
}}

.line-no {{
    width:70px;
    flex-shrink:0;
    text-align:right;
    padding-right:12px;
    background:#fafafa;
    color:#94a3b8;
    user-select:none;
    border-right:1px solid #e5e7eb;
}}

.line-text {{
    flex:1;
    padding-left:12px;
    padding-right:20px;
    color:#1e293b;
    white-space:pre-wrap;
    overflow-wrap:anywhere;
    word-break:break-word;
}}

</style>

</head>

<body>

<div class='editor'>
{contentBuilder}
</div>

</body>

</html>";

                return htmlContent;
            }
            catch (OperationCanceledException)
            {
                return "";
            }
            catch (Exception ex)
            {
                _logger.WriteLog($"ConvertPlainTextToHtmlAsync Error: {ex}");
                return "";
            }
        }

        /// <summary>
        /// Navigates the browser to an in-memory HTML string and hides the placeholder. Blank or
        /// empty input is turned into an exception that is only logged, leaving the current page
        /// unchanged.
        /// </summary>
        private void RenderHtmlInBrowser(string html)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(html))
                    throw new InvalidOperationException("Document produced no preview content.");

                PreviewBrowser.NavigateToString(html);
                PreviewPlaceholder.Visibility = Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                _logger.WriteLog($"RenderHtmlInBrowser Error: {ex}");
            }
        }
        /// <summary>
        /// Replaces the WebBrowser with a new instance at the same index in its parent Panel, so
        /// the layout stays the same, then repeats the wiring the constructor does. If the
        /// browser's parent is not a Panel, nothing happens.
        /// </summary>
        private void RecreatePreviewBrowser()
        {
            try
            {
                if (PreviewBrowser.Parent is not Panel parent)
                    return;

                int index = parent.Children.IndexOf(PreviewBrowser);

                // Unhooked from the old instance before it is removed, so its load events no
                // longer reach this page.
                PreviewBrowser.LoadCompleted -= PreviewBrowser_LoadCompleted;

                parent.Children.Remove(PreviewBrowser);

                var newBrowser = new WebBrowser();

                parent.Children.Insert(index, newBrowser);

                // Reassigning PreviewBrowser makes every later call in this class use the new
                // control.
                PreviewBrowser = newBrowser;

                PreviewBrowser.LoadCompleted += PreviewBrowser_LoadCompleted;
                PreviewBrowser.ObjectForScripting = new PreviewScriptBridge(this);

                SuppressScriptErrors(PreviewBrowser);
            }
            catch (Exception ex)
            {
                _logger.WriteLog($"RecreatePreviewBrowser Error: {ex}");
            }
        }
        /// <summary>
        /// Uses reflection to reach the WPF WebBrowser's private ActiveX field and sets its Silent
        /// property to true, which stops script error dialogs. The field is null until the
        /// underlying control exists, which is why PreviewBrowser_LoadCompleted calls this again
        /// after every load. All failures are ignored.
        /// </summary>
        private static void SuppressScriptErrors(System.Windows.Controls.WebBrowser browser)
        {
            try
            {
                var fld = typeof(WebBrowser).GetField("_axIWebBrowser2",
                    System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                if (fld == null) return;
                var axWebBrowser = fld.GetValue(browser);
                if (axWebBrowser == null) return;
                axWebBrowser.GetType().InvokeMember("Silent",
                    System.Reflection.BindingFlags.SetProperty, null, axWebBrowser, new object[] { true });
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Applies _previewScale as CSS zoom; for example, 1.25 becomes "zoom:125%;". If there is a
        /// body tag, a style attribute is added to it. Otherwise a style block goes after the head
        /// tag, and with neither tag the fragment is wrapped in a full document. Any failure
        /// returns the input unchanged.
        /// </summary>
        private string InjectZoomIntoHtml(string html)
        {
            try
            {
                int zoomPercent = (int)(_previewScale * 100);
                string zoomStyle = $"zoom:{zoomPercent}%;-ms-zoom:{zoomPercent}%;transform-origin:0 0;";
                string lower = html.ToLowerInvariant();
                string result;
                // The check uses a lower-cased copy, but the replacements run case-insensitive
                // patterns on the original text, so the markup's case is kept.
                if (lower.Contains("<body"))
                    result = Regex.Replace(html, @"(?i)<body([^>]*)>",
                        m => $"<body{m.Groups[1].Value} style=\"{zoomStyle}\">", RegexOptions.Singleline);
                else if (lower.Contains("<head"))
                    result = Regex.Replace(html, @"(?i)<head[^>]*>",
                        m => m.Value + $"<style>html,body{{height:100%;margin:0;padding:0;}}body{{{zoomStyle}}}</style>", RegexOptions.Singleline);
                else
                    result = $"<html><head><meta charset='utf-8'/><style>html,body{{height:100%;margin:0;padding:0;}}body{{{zoomStyle}}}</style></head><body>{html}</body></html>";
                return result;
            }
            catch { return html; }
        }
        /// <summary>
        /// Empty handler; navigation goes ahead unchanged.
        /// </summary>
        private void PreviewBrowser_Navigating(object sender, NavigatingCancelEventArgs e) { }
        /// <summary>
        /// Converts the EPUB to a PDF in a new temp folder on a worker thread, then passes that PDF
        /// to LoadPdfPreviewLazyAsync on the dispatcher, so EPUB reuses the lazy PDF viewer.
        /// Cancellation is only logged. Other failures are logged and shown as a dark error page
        /// with the encoded exception message.
        /// </summary>
        private async Task LoadEpubPreview(string path, CancellationToken token, string? password = null)
        {
            try
            {
                _previewTempFolder = Path.Combine(Path.GetTempPath(), "EpubPreview_" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(_previewTempFolder);

                string pdfPath = Path.Combine(_previewTempFolder, "epub_preview.pdf");

                if (token.IsCancellationRequested) return;

                // Aspose loading and saving run off the UI thread. The using statement disposes
                // the source document once the PDF has been written.
                await Task.Run(() =>
                {
                    var options = new EpubLoadOptions();

                    using var doc = new Aspose.Pdf.Document(path, options);

                    doc.Save(pdfPath, Aspose.Pdf.SaveFormat.Pdf);
                }, token);

                if (!File.Exists(pdfPath))
                {
                    throw new Exception("EPUB PDF generation failed.");
                }

                // Logs every file the conversion left in the folder, including files in
                // subfolders.
                foreach (var file in Directory.GetFiles(_previewTempFolder, "*", System.IO.SearchOption.AllDirectories))
                {
                    _logger.WriteLog("Generated file: " + file);
                }

                if (token.IsCancellationRequested) return;

                // InvokeAsync with an async lambda returns a task that wraps another task. Unwrap
                // makes this await wait for the PDF loader to finish, not just to start.
                await Dispatcher.InvokeAsync(async () =>
                {
                    await LoadPdfPreviewLazyAsync(pdfPath, token, password);
                }).Task.Unwrap();

                PreviewPlaceholder.Visibility = Visibility.Collapsed;
            }
            catch (OperationCanceledException)
            {
                _logger.WriteLog("EPUB preview cancelled.");
            }
            catch (Exception ex)
            {
                _logger.WriteLog($"LoadEpubPreview Error: {ex}");

                PreviewBrowser.NavigateToString($@"
<html>
<body style='background:#1e1e1e;
color:white;
font-family:Segoe UI;
display:flex;
justify-content:center;
align-items:center;
height:100vh;
margin:0;'>

<div style='text-align:center;'>
<h2>EPUB Preview Failed</h2>
<p>{WebUtility.HtmlEncode(ex.Message)}</p>
</div>

</body>
</html>");

                PreviewPlaceholder.Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Opens the XPS package with WPF on the dispatcher, reads the page count and renders the
        /// first five pages to PNGs. It then writes a shell page into the temp folder and navigates
        /// to it as a file; the shell asks for further batches as the user scrolls. A package with
        /// no pages leaves the preview untouched, and cancellation and errors are only logged.
        /// </summary>
        private async Task LoadXpsPreviewLazyAsync(string path, CancellationToken token)
        {
            try
            {
                token.ThrowIfCancellationRequested();
                // Reset before opening, so the first batch starts at zero-based page index 0.
                _xpsPageCursor = 0;

                _previewTempFolder = Path.Combine(Path.GetTempPath(), "XpsPreview_" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(_previewTempFolder);

                // ------------------------------------------------------------
                // OPEN XPS ON UI THREAD
                // WPF PAGE OBJECTS MUST STAY INSIDE UI THREAD
                // ------------------------------------------------------------
                await Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    token.ThrowIfCancellationRequested();

                    _activeXpsDoc = new XpsDocument(path, FileAccess.Read);
                    _xpsSequence = _activeXpsDoc.GetFixedDocumentSequence();
                    _xpsTotalPages = _xpsSequence.DocumentPaginator.PageCount;
                });

                _logger.WriteLog($"[XPS] Total Pages = {_xpsTotalPages}");

                if (_xpsTotalPages <= 0)
                    return;

                // ------------------------------------------------------------
                // RENDER FIRST BATCH
                // ------------------------------------------------------------
                string firstBatch = await RenderNextXpsPageBatchAsync(5, token);

                // The shell contains the first batch of up to five pages rendered just above,
                // which moved _xpsPageCursor to 5 or to the page total if that is smaller.
                string shell = BuildLazyXpsPageShell(firstBatch, _xpsTotalPages);

                string shellFile = Path.Combine(_previewTempFolder, "shell.html");

                await File.WriteAllTextAsync(shellFile, shell, Encoding.UTF8, token);

                await Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    // The bridge is set again before navigating, so window.external is available
                    // to the new shell's script.
                    PreviewBrowser.ObjectForScripting = new PreviewScriptBridge(this);
                    PreviewBrowser.Navigate(new Uri(shellFile));
                    PreviewPlaceholder.Visibility = Visibility.Collapsed;
                });
            }
            catch (OperationCanceledException)
            {
                _logger.WriteLog("[XPS] Cancelled");
            }
            catch (Exception ex)
            {
                _logger.WriteLog("[XPS] ERROR : " + ex?.ToString());
            }
        }

        /// <summary>
        /// Starts a new OXPS session. It resets the cursor and total, disposes any leftover PDF,
        /// deletes the previous temp folder and checks the file signature. It then reads the page
        /// count with Aspose.Page, renders pages 1 to min(5, total) and navigates to a generated
        /// shell. Zero pages counts as an error. Unlike the XPS loader, cancellation and errors run
        /// CleanupOxpsPreview and are rethrown to the caller.
        /// </summary>
        private async Task LoadOxpsPreviewLazyAsync(string path, CancellationToken token)
        {
            try
            {
                token.ThrowIfCancellationRequested();

                if (!File.Exists(path))
                {
                    throw new FileNotFoundException("OXPS file not found.", path);
                }

                // Session state
                _currentOxpsPath = path;
                // Later batches reopen the file from _currentOxpsPath, so the path is stored
                // before any rendering begins.
                _xpsPageCursor = 0;
                _xpsTotalPages = 0;

                _oxpsPdfDocument?.Dispose();
                _oxpsPdfDocument = null;

                // Remove previous preview cache.
                if (!string.IsNullOrWhiteSpace(_previewTempFolder) &&
                    Directory.Exists(_previewTempFolder))
                {
                    // A failed delete is logged and ignored. A new GUID-named folder is used
                    // regardless, so a locked old folder does not block the new preview.
                    try
                    {
                        Directory.Delete(_previewTempFolder, true);
                    }
                    catch (Exception cleanupEx)
                    {
                        _logger.WriteLog(
                            "[OXPS] Previous temp cleanup failed: " + cleanupEx?.ToString());
                    }
                }

                _previewTempFolder = Path.Combine(
                    Path.GetTempPath(),
                    "OxpsPreview_" + Guid.NewGuid().ToString("N"));

                Directory.CreateDirectory(_previewTempFolder);

                token.ThrowIfCancellationRequested();

                // ------------------------------------------------------------
                // LIGHTWEIGHT OXPS SIGNATURE CHECK
                // ------------------------------------------------------------
                await Task.Run(() =>
                {
                    token.ThrowIfCancellationRequested();

                    // Only the first two bytes are read. An OXPS package is a ZIP container, and
                    // ZIP files begin with the letters P and K. A file shorter than two bytes also
                    // fails the check.
                    using var fs = new FileStream(
                        path,
                        FileMode.Open,
                        FileAccess.Read,
                        FileShare.Read);

                    byte[] signature = new byte[2];
                    int read = fs.Read(signature, 0, 2);

                    if (read != 2 || signature[0] != (byte)'P' || signature[1] != (byte)'K')
                    {
                        throw new InvalidDataException(
                            "File is not a valid OXPS document. The file signature is invalid.");
                    }
                }, token);

                token.ThrowIfCancellationRequested();

                // ------------------------------------------------------------
                // READ PAGE COUNT
                // ------------------------------------------------------------
                int totalPages = await Task.Run(() =>
                {
                    token.ThrowIfCancellationRequested();

                    // The document is opened only to read TotalPageCount and is disposed straight
                    // away; rendering opens it again for each batch.
                    using var doc = new Aspose.Page.XPS.XpsDocument(path);

                    token.ThrowIfCancellationRequested();

                    return doc.TotalPageCount;
                }, token);

                _xpsTotalPages = totalPages;

                _logger.WriteLog(
                    $"[OXPS] Total Pages = {_xpsTotalPages}");

                if (_xpsTotalPages <= 0)
                {
                    throw new InvalidOperationException("OXPS contains no pages.");
                }

                token.ThrowIfCancellationRequested();

                // ------------------------------------------------------------
                // RENDER FIRST BATCH
                // ------------------------------------------------------------
                int firstBatchCount = Math.Min(5, _xpsTotalPages);

                // With 3 pages the first batch holds 3; with 12 pages it holds 5, leaving pages 6
                // to 12 for scroll requests.
                string firstBatch =
                    await RenderOxpsPagesDirectAsync(
                        path,
                        1,
                        firstBatchCount,
                        token);

                token.ThrowIfCancellationRequested();

                // The first batch does not go through RenderNextOxpsPageBatchAsync, so the cursor
                // is advanced here. The next batch then starts at page firstBatchCount + 1.
                _xpsPageCursor = firstBatchCount;

                string shell =
                    BuildLazyOxpsPageShell(
                        firstBatch,
                        _xpsTotalPages);

                token.ThrowIfCancellationRequested();

                string shellFile =
                    Path.Combine(
                        _previewTempFolder,
                        "shell.html");

                await File.WriteAllTextAsync(
                    shellFile,
                    shell,
                    Encoding.UTF8,
                    token);

                token.ThrowIfCancellationRequested();

                // The token is checked again on the dispatcher, so a selection change between
                // writing the shell and this callback does not navigate to an outdated preview.
                await Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    token.ThrowIfCancellationRequested();

                    PreviewBrowser.ObjectForScripting =
                        new PreviewScriptBridge(this);

                    PreviewBrowser.Navigate(
                        new Uri(shellFile)
                    );

                    PreviewPlaceholder.Visibility =
                        Visibility.Collapsed;
                });

                _logger.WriteLog(
                    "[OXPS] Direct OXPS preview loaded successfully.");
            }
            catch (OperationCanceledException)
            {
                _logger.WriteLog(
                    "[OXPS] Preview cancelled.");

                // Cleanup deletes the new temp folder and zeroes the cursor and total before the
                // exception reaches the caller.
                CleanupOxpsPreview();

                throw;
            }
            catch (Exception ex)
            {
                _logger.WriteLog(
                    "[OXPS] Preview ERROR: " + ex?.ToString());

                CleanupOxpsPreview();

                throw;
            }
        }

        /// <summary>
        /// On a worker thread, renders one-based pages from startPage onward with Aspose.Page at
        /// 180 dpi, taking at most count pages and never going past _xpsTotalPages. Each PNG is
        /// saved as page_NNNNNN.png in _previewTempFolder, and one div is returned per image. Image
        /// sources are bare file names, so they resolve against shell.html in the same folder. For
        /// example, startPage 6, count 5 and 8 total pages renders pages 6, 7 and 8.
        /// </summary>
        private async Task<string> RenderOxpsPagesDirectAsync(
            string path,
            int startPage,
            int count,
            CancellationToken token)
        {
            return await Task.Run(() =>
            {
                token.ThrowIfCancellationRequested();

                if (count <= 0)
                    return string.Empty;

                // Clamped to the total: startPage 11, count 5 and a total of 12 give an endPage of
                // 12.
                int endPage = Math.Min(
                    startPage + count - 1,
                    _xpsTotalPages);

                if (startPage > endPage)
                    return string.Empty;

                int[] pages = Enumerable
                    .Range(startPage, endPage - startPage + 1)
                    .ToArray();
                // The document is opened again for each batch and disposed when the lambda ends.
                using var doc = new Aspose.Page.XPS.XpsDocument(path);

                token.ThrowIfCancellationRequested();
                var pngOptions =
                    new Aspose.Page.XPS.Presentation.Image.PngSaveOptions()
                    {
                        Resolution = 180,
                        PageNumbers = pages
                    };
                token.ThrowIfCancellationRequested();
                byte[][][] renderedPages =
                    doc.SaveAsImageBytes(pngOptions);
                token.ThrowIfCancellationRequested();
                var html = new StringBuilder();

                int index = 0;

                // Images are flattened across both levels of the result. Each page number is
                // startPage plus the number of images written so far, and empty entries are
                // skipped without advancing that count. With startPage 6, the third image written
                // becomes page_000008.png.
                foreach (var pageImages in renderedPages)
                {
                    foreach (var pngBytes in pageImages)
                    {
                        token.ThrowIfCancellationRequested();

                        if (pngBytes == null || pngBytes.Length == 0)
                        {
                            continue;
                        }

                        int currentPage = startPage + index;

                        string fileName =
                            $"page_{currentPage:D6}.png";

                        string filePath =
                            Path.Combine(_previewTempFolder, fileName);

                        // Written synchronously inside the worker task; an existing file with the
                        // same name is overwritten.
                        File.WriteAllBytes(filePath, pngBytes);

                        // Each div stores its page number in data-page, and the img src is just
                        // the file name written above.
                        html.AppendLine(
                            $@"<div class=""xps-page"" " +
                            $@"data-page=""{currentPage}"">" +

                            $@"<img " +
                            $@"src=""{fileName}"" " +
                            $@"alt=""Page {currentPage}"" " +
                            $@"loading=""lazy"" />" +

                            $@"</div>");

                        index++;
                    }
                }
                _logger.WriteLog(
                    $"[OXPS] Direct rendered pages {startPage}-{endPage}. " +
                    $"Requested = {pages.Length}, " +
                    $"Rendered = {index}");
                return html.ToString();
            }, token);
        }
        /// <summary>
        /// Builds the OXPS viewer page. The initial batch sits inside #viewer, and an inline script
        /// calls window.external.RequestNextOxpsPage once the scroll position is within 1600 px of
        /// the bottom. A loading flag keeps one request in flight at a time; __onBatchAppended
        /// clears it and checks again, and __onAllPagesLoaded stops requests for good and shows the
        /// end marker. The raw string literal lets the CSS and script braces stand unescaped.
        /// </summary>
        private string BuildLazyOxpsPageShell(
    string initialBatchHtml,
    int totalPages)
        {
            string html =
"""

<!DOCTYPE html>
<html>

<head>

<meta charset='utf-8'/>

<meta http-equiv='X-UA-Compatible'
      content='IE=edge'/>

<style>

html,
body {
    margin: 0;
    padding: 0;

    width: 100%;
    min-height: 100%;

    overflow-x: auto;
    overflow-y: auto;

    background: #f5f5f5;
}

.viewer {
    min-width: max-content;
    width: max-content;

    margin: 0 auto;
    padding: 0;
}

.image-page {
    margin: 0 auto;
    padding: 10px;

    display: flex;
    justify-content: center;
    align-items: flex-start;

    width: max-content;
    box-sizing: border-box;
}

.image-page img {
    display: block;

    max-width: none;
    width: auto;
    height: auto;

    margin: 0;
    padding: 0;

    vertical-align: top;

    image-rendering: auto;

    user-select: none;
    -webkit-user-select: none;
    -webkit-user-drag: none;

    border: 0;
    outline: none;
}

</style>

</head>

<body>

<div class='viewer' id='viewer'>

__INITIAL_BATCH__

</div>


<div id='endOfDoc'
     style='
        display:none;
        text-align:center;
        color:#94a3b8;
        font-family:Segoe UI;
        padding:20px;
     '>

    End of document

</div>


<script>

(function() {

    var loading = false;
    var done = false;

   


    // ------------------------------------------------------------
    // Check whether user is near bottom
    // ------------------------------------------------------------
    var THRESHOLD_PX = 1600;

function nearBottom() {

    var scrollTop =
        window.pageYOffset ||
        document.documentElement.scrollTop ||
        0;

    var scrollBottom =
        scrollTop +
        window.innerHeight;

    var docHeight =
        Math.max(
            document.body.scrollHeight,
            document.documentElement.scrollHeight,
            document.body.offsetHeight,
            document.documentElement.offsetHeight
        );

    return scrollBottom >=
           (docHeight - THRESHOLD_PX);
}


    // ------------------------------------------------------------
    // Request next batch from C#
    // ------------------------------------------------------------
    function requestMore() {

        if (loading || done)
            return;

        if (!nearBottom())
            return;

        loading = true;

        try {

            window.external.RequestNextOxpsPage();

        }
        catch (e) {

            loading = false;

            console.error(
                'RequestNextOxpsPage error:',
                e
            );

        }
    }


    // ------------------------------------------------------------
    // Called by C# after batch is appended
    // ------------------------------------------------------------
    window.__onBatchAppended = function() {

        loading = false;

        requestMore();
    };


    // ------------------------------------------------------------
    // Called by C# when all pages are loaded
    // ------------------------------------------------------------
    window.__onAllPagesLoaded = function() {

        loading = false;

        done = true;

        var el =
            document.getElementById(
                'endOfDoc'
            );

        if (el) {

            el.style.display = 'block';

        }
    };


    // ------------------------------------------------------------
    // Append pages received from C#
    // ------------------------------------------------------------
    window.appendPages = function(base64Html) {

        try {

            var html =
                decodeURIComponent(
                    escape(
                        window.atob(base64Html)
                    )
                );

            var viewer =
                document.getElementById(
                    'viewer'
                );

            if (!viewer)
                return;

            var tempDiv =
                document.createElement(
                    'div'
                );

            tempDiv.innerHTML = html;

            while (tempDiv.firstChild) {

                viewer.appendChild(
                    tempDiv.firstChild
                );
            }

        }
        catch (e) {

            console.error(
                'appendPages error:',
                e
            );

        }
    };


    // ------------------------------------------------------------
    // Scroll listener
    // ------------------------------------------------------------
    window.addEventListener(
        'scroll',
        requestMore,
        { passive: true }
    );


    // ------------------------------------------------------------
    // Resize listener
    // ------------------------------------------------------------
    window.addEventListener(
        'resize',
        requestMore
    );


    // ------------------------------------------------------------
    // Initial check
    // If first 5 pages don't fill viewport,
    // automatically request another batch.
    // ------------------------------------------------------------
    setTimeout(
        requestMore,
        300
    );

})();

</script>

</body>

</html>
""";

            html = html.Replace(
                "__PAGE_VIEWER_CSS__",
                PageViewerCss());

            // The initial batch is inserted by plain text replacement. A null batch leaves the
            // viewer empty, and the script's timed first check then asks for pages.
            html = html.Replace(
                "__INITIAL_BATCH__",
                initialBatchHtml ?? string.Empty);

            return html;
        }

        /// <summary>
        /// Disposes the OXPS PDF, if there is one, and deletes the temp folder. Failures are logged
        /// separately, so a dispose error does not stop the folder delete. The finally block always
        /// clears the folder path and resets the shared XPS cursor and total, which makes later
        /// batch requests return empty.
        /// </summary>
        private void CleanupOxpsPreview()
        {
            try
            {
                if (_oxpsPdfDocument != null)
                {
                    _oxpsPdfDocument.Dispose();
                    _oxpsPdfDocument = null;
                }
            }
            catch (Exception ex)
            {
                _logger.WriteLog(
                    "[OXPS] PDF dispose failed: " + ex?.ToString());
            }

            try
            {
                if (!string.IsNullOrWhiteSpace(_previewTempFolder) &&
                    Directory.Exists(_previewTempFolder))
                {
                    Directory.Delete(_previewTempFolder, true);
                }
            }
            catch (Exception ex)
            {
                _logger.WriteLog(
                    "[OXPS] Temp folder cleanup failed: " + ex?.ToString());
            }
            finally
            {
                _previewTempFolder = null;
                _oxpsPreviewPdfPath = null;
                _xpsPageCursor = 0;
                _xpsTotalPages = 0;
            }
        }

        /// <summary>
        /// Public entry point for the next five OXPS pages. An empty result, either because the
        /// cursor reached the total or because a guard stopped the render, tells the shell that
        /// everything is loaded. Otherwise the HTML goes to appendPages, and __onBatchAppended lets
        /// the shell check again and ask for more. The end is therefore reached in two steps: the
        /// last non-empty batch, then one empty request. It passes CancellationToken.None, so
        /// selecting another file does not stop a render already running.
        /// </summary>
        public async Task LoadNextLazyOxpsPageBatchAsync()
        {
            try
            {
                if (string.IsNullOrWhiteSpace(_currentOxpsPath))
                {
                    _logger.WriteLog(
                        "[OXPS] Cannot load next batch. Current OXPS path is empty.");

                    return;
                }

                string html =
                    await RenderNextOxpsPageBatchAsync(
                        _currentOxpsPath,
                        5,
                        CancellationToken.None);

                if (string.IsNullOrEmpty(html))
                {
                    PreviewBrowser.InvokeScript(
                        "eval",
                        "window.__onAllPagesLoaded();");

                    return;
                }

                // Base64 keeps quotes, newlines and non-ASCII text intact across InvokeScript. The
                // shell decodes it with atob followed by decodeURIComponent(escape(...)), which
                // turns the UTF-8 bytes back into a JavaScript string.
                string base64 =
                    Convert.ToBase64String(
                        Encoding.UTF8.GetBytes(html));

                PreviewBrowser.InvokeScript(
                    "appendPages",
                    base64);

                PreviewBrowser.InvokeScript(
                    "eval",
                    "window.__onBatchAppended();");
            }
            catch (Exception ex)
            {
                _logger.WriteLog(
                    "LoadNextLazyOxpsPageBatchAsync Error "+ex?.ToString());
            }
        }

        /// <summary>
        /// While holding _xpsPageLock, renders the next min(batchSize, remaining) pages starting at
        /// one-based page cursor + 1, then advances the cursor by that count. Returns empty when
        /// the file is gone, the temp folder was cleared, or all pages are done. For example, 12
        /// pages, cursor 10 and batch 5 render pages 11 and 12 and leave the cursor at 12.
        /// </summary>
        private async Task<string> RenderNextOxpsPageBatchAsync(
            string path,
            int batchSize,
            CancellationToken token)
        {
            await _xpsPageLock.WaitAsync(token);
            try
            {
                if (string.IsNullOrWhiteSpace(path) || !File.Exists(path))
                {
                    return string.Empty;
                }

                if (string.IsNullOrWhiteSpace(_previewTempFolder))
                {
                    return string.Empty;
                }

                if (_xpsPageCursor >= _xpsTotalPages)
                {
                    return string.Empty;
                }

                int startPage = _xpsPageCursor + 1;
                int remaining = _xpsTotalPages - _xpsPageCursor;
                int count = Math.Min(batchSize, remaining);

                token.ThrowIfCancellationRequested();

                // IMPORTANT:
                // This must write to _previewTempFolder
                // using lowercase "page_*.png".
                string html =
                    await RenderOxpsPagesDirectAsync(
                        path,
                        startPage,
                        count,
                        token);

                token.ThrowIfCancellationRequested();

                // Advanced only after rendering succeeds. An exception leaves the cursor where it
                // was, and the finally block still releases the lock.
                _xpsPageCursor += count;



                return html;
            }
            finally
            {
                _xpsPageLock.Release();
            }
        }

        /// <summary>
        /// While holding _xpsPageLock, renders zero-based pages from the cursor up to min(total,
        /// cursor + batchSize) - 1 through WPF, using one Background-priority dispatcher call per
        /// page. Each page is saved as page_n.png with n one-based and wrapped by AddPage with an
        /// absolute file URI. For example, cursor 5, batch 5 and total 8 render indices 5 to 7 as
        /// page_6 to page_8 and set the cursor to 8. Returns empty when there is no sequence, no
        /// folder or no pages left.
        /// </summary>
        private async Task<string> RenderNextXpsPageBatchAsync(
    int batchSize,
    CancellationToken token)
        {
            await _xpsPageLock.WaitAsync(token);
            try
            {
                if (_xpsSequence == null)
                    return string.Empty;

                if (string.IsNullOrWhiteSpace(_previewTempFolder))
                    return string.Empty;

                int start = _xpsPageCursor;
                int end = Math.Min(_xpsTotalPages, start + batchSize);

                if (start >= end)
                    return string.Empty;

                var html = new StringBuilder();

                for (int i = start; i < end; i++)
                {
                    token.ThrowIfCancellationRequested();

                    // DocumentPage objects belong to the dispatcher thread, so each page is
                    // fetched, drawn and disposed inside this callback. Background priority lets
                    // input and layout run between pages.
                    await Application.Current.Dispatcher.InvokeAsync(() =>
                    {
                        var page = _xpsSequence.DocumentPaginator.GetPage(i);

                        // Page size is measured in device-independent units of 1/96 inch and the
                        // bitmap is created at 96 dpi, so the pixel size equals the page size
                        // rounded up. Sizes of zero or less become 1, so the bitmap constructor
                        // gets valid dimensions.
                        int width =
                            (int)Math.Ceiling(page.Size.Width);

                        int height =
                            (int)Math.Ceiling(page.Size.Height);

                        if (width <= 0) width = 1;
                        if (height <= 0) height = 1;

                        string fileName =
                            Path.Combine(
                                _previewTempFolder,
                                $"page_{i + 1}.png"
                            );

                        var bmp =
                            new RenderTargetBitmap(
                                width,
                                height,
                                96,
                                96,
                                System.Windows.Media.PixelFormats.Pbgra32
                            );

                        bmp.Render(page.Visual);

                        using (var fs =
                            new FileStream(
                                fileName,
                                FileMode.Create,
                                FileAccess.Write))
                        {
                            var encoder =
                                new PngBitmapEncoder();

                            encoder.Frames.Add(
                                BitmapFrame.Create(bmp)
                            );

                            encoder.Save(fs);
                        }

                        // An absolute file URI, unlike the OXPS path, so the image does not depend
                        // on where the shell is.
                        string uri = new Uri(fileName).AbsoluteUri;

                        html.Append(
                            AddPage(
                                $@"<div class='image-page'>
<img loading='lazy'
     src='{uri}'/>
</div>",
                                i + 1,
                                _xpsTotalPages
                            )
                        );

                        page.Dispose();

                    }, System.Windows.Threading.DispatcherPriority.Background);
                }

                // The cursor is set only after every page in the range has been rendered.
                _xpsPageCursor = end;

                return html.ToString();
            }
            finally
            {
                _xpsPageLock.Release();
            }
        }
        /// <summary>
        /// Public entry point for the next five XPS pages. It follows the same protocol as the OXPS
        /// loader: empty HTML triggers __onAllPagesLoaded; otherwise Base64 HTML goes to
        /// appendPages, followed by __onBatchAppended. It runs with CancellationToken.None, and
        /// errors are logged.
        /// </summary>
        public async Task LoadNextLazyXpsPageBatchAsync()
        {
            try
            {
                string html =
                    await RenderNextXpsPageBatchAsync(
                        5,
                        CancellationToken.None);

                if (string.IsNullOrEmpty(html))
                {
                    PreviewBrowser.InvokeScript(
                        "eval",
                        "window.__onAllPagesLoaded();");

                    return;
                }

                string base64 =
                    Convert.ToBase64String(
                        Encoding.UTF8.GetBytes(html));

                PreviewBrowser.InvokeScript(
                    "appendPages",
                    base64);

                PreviewBrowser.InvokeScript(
                    "eval",
                    "window.__onBatchAppended();");
            }
            catch (Exception ex)
            {
                _logger.WriteLog(
                    "LoadNextLazyXpsPageBatchAsync Error "+ex?.ToString()
                );
            }
        }
        /// <summary>
        /// Builds the XPS shell from the shared PageViewerCss, with overrides that allow scrolling
        /// in both directions and let the viewer grow to its widest page. Its script matches the
        /// OXPS shell but calls RequestNextXpsPage and uses a 900 px threshold. Braces are doubled
        /// because this is an interpolated verbatim string.
        /// </summary>
        private string BuildLazyXpsPageShell(string initialBatchHtml, int totalPages)
        {
            return $@"
<!DOCTYPE html>
<html>
<head>

<meta charset='utf-8'/>
<meta http-equiv='X-UA-Compatible' content='IE=edge'/>

<style>

{PageViewerCss()}

html, body {{margin: 0;
    padding: 0;
    overflow-x: auto;
    overflow-y: auto;
}}

.viewer {{min-width: max-content;}}


</style>

</head>

<body>


<div class='viewer' id='viewer'>

{initialBatchHtml}

</div>



<div id='endOfDoc'
style='display:none;
text-align:center;
color:#94a3b8;
font-family:Segoe UI;
padding:20px;'>

End of document

</div>



<script>

(function(){{


var loading = false;

var done = false;


var THRESHOLD_PX = 900;



function nearBottom()
{{

    var scrollBottom =
        (window.pageYOffset ||
         document.documentElement.scrollTop ||
         0)
         +
         window.innerHeight;



    var docHeight =
        Math.max(
            document.body.scrollHeight,
            document.documentElement.scrollHeight,
            document.body.offsetHeight,
            document.documentElement.offsetHeight
        );


    return scrollBottom >=
           (docHeight - THRESHOLD_PX);

}}



function requestMore()
{{

    if(loading || done)
        return;


    if(!nearBottom())
        return;


    loading = true;


    try
    {{

        window.external.RequestNextXpsPage();

    }}
    catch(e)
    {{

        loading = false;

    }}

}}




window.__onBatchAppended = function()
{{

    loading = false;

    requestMore();

}};



window.__onAllPagesLoaded = function()
{{

    loading = false;

    done = true;


    var el =
        document.getElementById(
            'endOfDoc');


    if(el)
        el.style.display='block';

}};





window.appendPages = function(base64Html)
{{

    try
    {{

        var html =
            decodeURIComponent(
                escape(
                    window.atob(base64Html)
                )
            );



        var viewer =
            document.getElementById(
                'viewer');



        if(viewer)
        {{

            var tempDiv =
                document.createElement(
                    'div');


            tempDiv.innerHTML = html;



            while(tempDiv.firstChild)
            {{

                viewer.appendChild(
                    tempDiv.firstChild);

            }}

        }}

    }}
    catch(e)
    {{

        console.error(
            'appendPages error:',
            e);

    }}

}};





window.addEventListener(
    'scroll',
    requestMore,
    {{passive:true}}
);



window.addEventListener(
    'resize',
    requestMore);



//
// Initial check
// If first 5 pages don't fill screen,
// automatically request more
//
setTimeout(
    requestMore,
    300);



}})();

</script>


</body>

</html>";
        }

        /// <summary>
        /// Blanks the browser, then forces a blocking, compacting collection of all generations and
        /// waits for finalizers, so memory held by the previous page can be reclaimed. The
        /// collection runs synchronously on the calling thread.
        /// </summary>
        private void ClearPreviewMemory()
        {
            try
            {
                PreviewBrowser.NavigateToString("<html><body></body></html>");

                GC.Collect(GC.MaxGeneration,
                    GCCollectionMode.Forced,
                    blocking: true,
                    compacting: true);

                GC.WaitForPendingFinalizers();

                _logger.WriteLog("Preview memory cleanup completed.");
            }
            catch (Exception ex)
            {
                _logger.WriteLog($"Memory cleanup error: {ex}");
            }
        }

        /// <summary>
        /// Builds one self-contained HTML page on a worker thread, embedding every PNG stream as a
        /// Base64 data URI, then navigates to it on the dispatcher. This method takes ownership of
        /// the streams: it disposes them and empties the caller's list even if navigation fails. A
        /// null or empty list returns at once.
        /// </summary>
        private async Task UpdatePreviewContainerUi(List<MemoryStream> pageImages)
        {
            if (pageImages == null || pageImages.Count == 0)
                return;

            string htmlContent = await Task.Run(() =>
            {
                var sb = new StringBuilder();

                sb.Append(@"
<html>
<head>
<style>
html,body
{
    margin:0;
    padding:0;
    background:#dfe3e8;
    font-family:'Segoe UI', Arial, sans-serif;
}
.viewer
{
    display:flex;
    flex-direction:column;
    align-items:center;
    justify-content:flex-start;
    width:100%;
    padding:25px 0;
}
.page
{
    background:white;
    width:88%;
    max-width:1100px;
    margin:0 auto 30px auto;
    padding:20px;
    box-shadow: 0 5px 20px rgba(0,0,0,0.25);
    border-radius:6px;
    display:flex;
    justify-content:center;
}
.page img
{
    width:100%;
    height:auto;
    display:block;
    margin:auto;
}
</style>
</head>
<body>
<div class='viewer'>
");

                foreach (var stream in pageImages)
                {
                    // ToArray copies the whole buffer regardless of the stream's position, so the
                    // streams do not need to be rewound.
                    byte[] imgData = stream.ToArray();
                    string? base64Img = Convert.ToBase64String(imgData);

                    sb.Append($@"
<div class='page'>
<img src='data:image/png;base64,{base64Img}'/>
</div>
");
                }

                sb.Append(@"
</div>
</body>
</html>
");

                return sb.ToString();
            });

            try
            {
                await Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    PreviewBrowser.NavigateToString(htmlContent);
                    PreviewPlaceholder.Visibility = Visibility.Collapsed;
                });
            }
            finally
            {
                foreach (var stream in pageImages)
                {
                    try { stream.Dispose(); } catch { }
                }

                pageImages.Clear();
            }

            // A forced full collection, run after the large Base64 strings and image buffers have
            // been released.
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced, blocking: true, compacting: true);
            GC.WaitForPendingFinalizers();
        }

        /// <summary>
        /// Runs on every selection change. It shows the loader, disables the main grid and footer,
        /// releases the previous preview and creates a new cancellation source before doing
        /// anything else. The file type comes from content detection, falling back to the file
        /// name's extension, and unsupported types get a message page. Of the supported types, only
        /// pdf is passed to a loader in this method. The finally block hides the loader and
        /// re-enables the controls in every case.
        /// </summary>
        private async void FilesListView_SelectionChanged(
    object sender,
    SelectionChangedEventArgs e)
        {
            ShowLoader("Loading Preview...");

            RootGrid.IsEnabled = false;
            footer.IsEnabled = false;

            try
            {
                // Must run before the new source is created: it cancels and disposes the current
                // _previewCts and sets it to null.
                ReleasePreviewResources();
                _previewCts = new CancellationTokenSource();

                var token = _previewCts.Token;

                var fileItem = FilesListView.SelectedItem as FileItem;
                // A cleared selection returns here; the finally block still hides the loader and
                // re-enables the controls.
                if (fileItem == null)
                    return;

                string path = fileItem.FilePath;
                string password = fileItem.Password;

                FileInfo fi = new FileInfo(path);

                // Detection reads the file, so it runs off the UI thread.
                string detectedExt =
                    await Task.Run(() => MimeDetectionService.DetectFileExtension(path));

                string ext;

                // If detection gives ".PDF", this yields "pdf". With no detection, "report.Docx"
                // yields "docx", and a name with no extension yields an empty string, which is not
                // in the set.
                if (!string.IsNullOrEmpty(detectedExt))
                    ext = detectedExt.TrimStart('.').ToLowerInvariant();
                else
                    ext = Path.GetExtension(path)?.TrimStart('.').ToLowerInvariant()
                          ?? string.Empty;

                if (!_supportedExtensions.Contains(ext))
                {
                    // The extension appears in the message as text; the page is a static message
                    // with no script.
                    PreviewBrowser.NavigateToString($@"
                <html><body style='background:#1e1e1e;color:white;font-family:Segoe UI;
                    display:flex;justify-content:center;align-items:center;height:100vh;margin:0;'>
                    <div style='text-align:center;'>
                        <h2>Preview Not Supported</h2>
                        <p>.{ext} files are currently not supported.</p>
                    </div>
                </body></html>");

                    PreviewPlaceholder.Visibility = Visibility.Collapsed;
                    return;
                }

                PreviewPlaceholder.Visibility = Visibility.Collapsed;

                if (ext == "pdf")
                {
                    await LoadPdfPreviewLazyAsync(path, token, password);
                }
            }
            catch (OperationCanceledException)
            {
                // Run on UI thread
                Application.Current.Dispatcher.Invoke(() =>
                {
                    HideLoader();
                });

                _logger.WriteLog("Preview operation was canceled.");
            }
            catch (Exception ex)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    HideLoader();
                });

                _logger.WriteLog($"FilesListView_SelectionChanged Error: {ex}");
            }
            finally
            {
                // HideLoader is also called from the catch blocks and from the browser's
                // LoadCompleted handler. Once the window is gone, further calls do nothing.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    HideLoader();
                });

                RootGrid.IsEnabled = true;
                footer.IsEnabled = true;
            }
        }
        /// <summary>
        /// Opens the PDF on a worker thread, passing the password when one is set. It then creates
        /// a new temp folder and adds it to _tempFiles, renders the first seven pages, writes the
        /// shell and navigates to it. Cancellation is only logged; any other error shows
        /// CreateErrorHtml with the exception message. Later pages are added by
        /// LoadNextLazyPageBatchAsync.
        /// </summary>
        private async Task LoadPdfPreviewLazyAsync(string path, CancellationToken token, string? password)
        {
            try
            {
                await Task.Run(() =>
                {
                    token.ThrowIfCancellationRequested();
                    if (!string.IsNullOrWhiteSpace(password))
                    {
                        _activePdfDoc = new Aspose.Pdf.Document(path, password);
                    }
                    else
                    {
                        _activePdfDoc = new Aspose.Pdf.Document(path);
                    }
                }, token);

                // If this returns early, the document may already be assigned, so
                // ReleasePreviewResources still disposes it.
                if (token.IsCancellationRequested) return;

                // Set before the first batch, which reads the total and cursor, and before any
                // scroll request, which checks _lazyDocKind.
                _lazyDocKind = "pdf";
                _lazyTotalPages = _activePdfDoc.Pages.Count;
                _lazyPageCursor = 0;

                _previewTempFolder = Path.Combine(Path.GetTempPath(), "PdfPreview_" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(_previewTempFolder);
                _tempFiles.Add(_previewTempFolder);

                string firstBatchHtml = await RenderNextPdfPageBatchAsync(PdfInitialBatchSize, token);

                if (token.IsCancellationRequested) return;

                string shell = BuildLazyPageShell(firstBatchHtml, _lazyTotalPages);

                string shellFile = Path.Combine(_previewTempFolder, "shell.html");
                await File.WriteAllTextAsync(shellFile, shell, Encoding.UTF8, token);

                // The shell is loaded from the temp folder as a file; its images point by absolute
                // file URI to the PNGs beside it.
                PreviewBrowser.Navigate(new Uri(shellFile));

                PreviewPlaceholder.Visibility = Visibility.Collapsed;
            }
            catch (OperationCanceledException)
            {
                _logger.WriteLog("PDF preview operation was canceled.");
            }
            catch (Exception ex)
            {
                RenderHtmlInBrowser(CreateErrorHtml("PDF Error: " + ex.Message));
                _logger.WriteLog($"LoadPdfPreviewLazyAsync Error: {ex}");
            }
        }
        /// <summary>
        /// Deletes every directory listed in _tempFiles recursively, ignoring failures on
        /// individual folders, then empties the list. It loops over a snapshot of the list and runs
        /// synchronously despite its async signature.
        /// </summary>
        private async Task CleanupWordPreviewTempFiles()
        {
            try
            {
                foreach (var dir in _tempFiles.ToList())
                {
                    try
                    {
                        if (Directory.Exists(dir))
                        {
                            Directory.Delete(dir, true);
                        }
                    }
                    catch (Exception ex)
                    {
                    }
                }
                _tempFiles.Clear();
            }
            catch (Exception ex)
            {
                _logger.WriteLog($"CleanupWordPreviewTempFiles Error: {ex}");
            }
        }

        /// <summary>
        /// While holding _lazyPageLock, renders one-based pages cursor + 1 through min(total,
        /// cursor + batchSize) to PNGs at PdfPreviewDpi on a worker thread. Each is returned
        /// wrapped by AddPage with its absolute file URI. For example, with 20 pages, cursor 0 and
        /// batch 7, pages 1 to 7 are rendered, and a following batch of 2 renders pages 8 and 9.
        /// Returns empty when there is no document or folder, no pages left, or on cancellation.
        /// </summary>
        private async Task<string> RenderNextPdfPageBatchAsync(int batchSize, CancellationToken token)
        {
            await _lazyPageLock.WaitAsync(token);
            try
            {
                // ReleasePreviewResources sets these to null before disposing, so a request
                // arriving after a selection change stops here.
                if (_activePdfDoc == null || _previewTempFolder == null) return "";
                int start = _lazyPageCursor + 1; // 1 based
                int end = Math.Min(_lazyTotalPages, _lazyPageCursor + batchSize);
                if (start > end) return "";

                var sb = new StringBuilder();

                await Task.Run(() =>
                {
                    var resolution = new Aspose.Pdf.Devices.Resolution(PdfPreviewDpi);
                    var pngDevice = new Aspose.Pdf.Devices.PngDevice(resolution);

                    for (int p = start; p <= end; p++)
                    {
                        token.ThrowIfCancellationRequested();

                        string pagePath = Path.Combine(_previewTempFolder, $"page_{p}.png");

                        using (var fs = new FileStream(pagePath, FileMode.Create, FileAccess.Write))
                        {
                            pngDevice.Process(_activePdfDoc.Pages[p], fs);
                        }

                        string uri = new Uri(pagePath).AbsoluteUri;
                        sb.Append(AddPage($"<div class='image-page'><img loading='lazy' src='{uri}' /></div>", p, _lazyTotalPages));
                    }
                }, token);

                _lazyPageCursor = end;
                return sb.ToString();
            }
            catch (OperationCanceledException)
            {
                return "";
            }
            catch (Exception ex)
            {
                _logger.WriteLog($"RenderNextPdfPageBatchAsync Error: {ex}");
                // On failure the cursor still moves past the attempted range, so the next request
                // continues with later pages instead of repeating the same ones.
                _lazyPageCursor = Math.Min(_lazyTotalPages, _lazyPageCursor + batchSize);
                return "";
            }
            finally
            {
                _lazyPageLock.Release();
            }
        }

        /// <summary>
        /// Public entry point for the next PDF batch. It returns without doing anything when
        /// closing, when there is no document, before a lazy PDF is set up, when all pages are
        /// done, or after the preview was cancelled. After appending, it calls __onAllPagesLoaded
        /// if the cursor has reached the total. Otherwise it calls __onBatchAppended, so the shell
        /// checks again and may ask for more at once. Script errors from the browser are ignored.
        /// </summary>
        public async Task LoadNextLazyPageBatchAsync()
        {
            if (_isClosing || _activePdfDoc == null || string.IsNullOrEmpty(_lazyDocKind))
                return;

            if (_lazyPageCursor >= _lazyTotalPages)
                return;

            // Uses the token of the current preview. A selection change cancels it, which stops a
            // batch meant for the old document.
            var token = _previewCts.Token;
            if (token.IsCancellationRequested)
                return;

            try
            {
                string nextBatchHtml = await RenderNextPdfPageBatchAsync(PdfNextBatchSize, token);

                if (token.IsCancellationRequested) return;

                if (!string.IsNullOrEmpty(nextBatchHtml))
                {
                    // Despite its name, this returns Base64 of the UTF-8 HTML, which the shell's
                    // appendPages decodes.
                    string escapedHtml = HttpUtilityJsEscape(nextBatchHtml);
                    try
                    {
                        PreviewBrowser.InvokeScript("appendPages", escapedHtml);
                    }
                    catch (Exception)
                    {
                    }
                }

                if (_lazyPageCursor >= _lazyTotalPages)
                {
                    try { PreviewBrowser.InvokeScript("__onAllPagesLoaded"); } catch { }
                }
                else
                {
                    try { PreviewBrowser.InvokeScript("__onBatchAppended"); } catch { }
                }
            }
            catch (OperationCanceledException)
            {
                _logger.WriteLog("LoadNextLazyPageBatchAsync operation was canceled.");
            }
            catch (Exception ex)
            {
                _logger.WriteLog($"LoadNextLazyPageBatchAsync Error: {ex}");
            }
        }

        /// <summary>
        /// Builds the PDF shell: the shared CSS, the first batch inside #viewer, a hidden end
        /// marker, and a script that calls window.external.RequestNextPage when within 900 px of
        /// the bottom. The script first checks after 250 ms.
        /// </summary>
        private string BuildLazyPageShell(string initialBatchHtml, int totalPages)
        {
            return $@"
<html>
<head>
<meta charset='utf-8'/>
<meta http-equiv='X-UA-Compatible' content='IE=edge'/>
<style>
{PageViewerCss()}
</style>
</head>
<body>
<div class='viewer' id='viewer'>
{initialBatchHtml}
</div>
<div id='endOfDoc' style='display:none;text-align:center;color:#94a3b8;font-family:Segoe UI;padding:20px;'>End of document</div>
<script>
(function() {{
    // Plain scroll/resize polling instead of IntersectionObserver - the WebBrowser
    // control can run in an older IE document mode where that API doesn't exist,
    // which used to silently break lazy loading (and could pop a script error).
    var loading = false;
    var done = false;
    var THRESHOLD_PX = 900;

    function nearBottom() {{
        var scrollBottom = (window.pageYOffset || document.documentElement.scrollTop || 0) + window.innerHeight;
        var docHeight = Math.max(
            document.body.scrollHeight, document.documentElement.scrollHeight,
            document.body.offsetHeight, document.documentElement.offsetHeight);
        return scrollBottom >= (docHeight - THRESHOLD_PX);
    }}

    function requestMore() {{
        if (loading || done) return;
        if (!nearBottom()) return;
        loading = true;
        try {{ window.external.RequestNextPage(); }} catch (e) {{ loading = false; }}
    }}

    // Called from C# after a batch is appended: clears the in-flight flag and
    // immediately re-checks, so if the newly added pages still don't fill the
    // viewport (e.g. a very short page, or a tall monitor) we keep loading
    // automatically instead of waiting for the user to nudge the scrollbar.
    window.__onBatchAppended = function() {{
        loading = false;
        requestMore();
    }};

    window.__onAllPagesLoaded = function() {{
        loading = false;
        done = true;
        var el = document.getElementById('endOfDoc');
        if (el) el.style.display = 'block';
    }};

    // Appends new pages to the viewer (called from C# LoadNextLazyPageBatchAsync)
    window.appendPages = function(base64Html) {{
        try {{
            var html = decodeURIComponent(escape(window.atob(base64Html)));
            var viewer = document.getElementById('viewer');
            if (viewer) {{
                var tempDiv = document.createElement('div');
                tempDiv.innerHTML = html;
                while (tempDiv.firstChild) {{
                    viewer.appendChild(tempDiv.firstChild);
                }}
            }}
        }} catch (e) {{
            console.error('appendPages error:', e);
        }}
    }};

    window.addEventListener('scroll', requestMore, {{ passive: true }});
    window.addEventListener('resize', requestMore);

    // Kick things off in case the initial batch doesn't fill the viewport at all.
    setTimeout(requestMore, 250);
}})();
</script>
</body>
</html>";
        }

        /// <summary>
        /// Shared styles for the PDF and XPS shells and for WrapPages. Pages form a centred column,
        /// and each .page scrolls horizontally within itself. On .image-page images, max-width:none
        /// keeps rendered images at their pixel size instead of shrinking them.
        /// </summary>
        private static string PageViewerCss() => @"
html,body { margin:0; padding:0; background:#eef1f6; font-family:'Segoe UI', Arial, sans-serif; overflow-x:hidden; overflow-y:auto; scroll-behavior:smooth; color:#222; }
.viewer { display:flex; flex-direction:column; align-items:center; padding:40px 0; gap:18px; max-width:100vw; }
.page { max-width:calc(100vw - 40px); overflow-x:auto; overflow-y:hidden; background:#fff; border-radius:12px; border:1px solid #e6eaf0; box-shadow:0 6px 20px rgba(0,0,0,0.10); position:relative; box-sizing:border-box; margin:0 auto; }
.page:hover { transform: translateY(-2px); box-shadow: 0 10px 28px rgba(0,0,0,0.12); }
.page-number { position:absolute; top:10px; right:12px; background:rgba(0,0,0,0.7); color:#fff; font-size:11px; padding:4px 10px; border-radius:20px; z-index:10; }
.splitter { width: 900px; max-width: 100%; height: 18px; display: flex; justify-content: center; align-items: center; }
.splitter::before { content: ''; width: 80%; height: 2px; background: linear-gradient(to right, transparent, #9aa4b2, transparent); }
.image-page { display:flex; justify-content:flex-start; align-items:flex-start; padding:20px; width:max-content; }
.image-page img { max-width:none; height:auto; display:block; border-radius:10px; box-shadow:0 8px 20px rgba(0,0,0,0.12); background:white; }
::-webkit-scrollbar { width:10px; height:10px; }
::-webkit-scrollbar-thumb { background:#c1c7d0; border-radius:10px; }";
        /// <summary>
        /// Wraps page content in a card with a page label in the corner, followed by a splitter
        /// line. With totalPages 10 and pageNo 3 the label is "Page 3 / 10"; with totalPages 0 or
        /// less it is "Page 3". Content is inserted as is, so callers pass finished HTML.
        /// </summary>
        private string AddPage(string content, int pageNo, int totalPages = 0)
        {
            try
            {
                string pageLabel = totalPages > 0 ? $"Page {pageNo} / {totalPages}" : $"Page {pageNo}";
                return $@"
<div class='page'>
    <div class='page-number'>{pageLabel}</div>
    {content}
</div>
<div class='splitter'></div>";
            }
            catch (Exception ex)
            {
                _logger.WriteLog($"AddPage Error: {ex}");
                return "";
            }
        }

        /// <summary>
        /// Wraps finished page HTML in a full document with the shared CSS and no lazy-loading
        /// script.
        /// </summary>
        private string WrapPages(string bodyHtml)
        {
            return $@"
<html>
<head>
<style>
{PageViewerCss()}
</style>
</head>
<body>
<div class='viewer'>
{bodyHtml}
</div>
</body>
</html>";
        }

        /// <summary>
        /// Runs after every navigation, including NavigateToString. It reapplies the silent
        /// setting, which needs the ActiveX object that only exists once the browser is live, then
        /// refreshes layout and hides the loader opened by the selection handler.
        /// </summary>
        private void PreviewBrowser_LoadCompleted(object sender, NavigationEventArgs e)
        {
            SuppressScriptErrors(PreviewBrowser);
            try
            {
                PreviewBrowser.InvalidateVisual();
                PreviewBrowser.UpdateLayout();
                _logger.WriteLog($"Browser loaded: {e.Uri}");
            }
            catch (Exception ex)
            {
                _logger.WriteLog(ex.ToString());
                _logger.WriteLog($"Browser loaded: {e.Uri}");
            }

            HideLoader();
        }

        /// <summary>
        /// Returns Base64 of the UTF-8 bytes, which is the format appendPages expects.
        /// </summary>
        private static string HttpUtilityJsEscape(string html)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(html));
        }
        /// <summary>
        /// Tears down the current preview before a new one starts. It cancels and disposes the
        /// preview token source, schedules PDF disposal behind _lazyPageLock, closes the WPF XPS
        /// package, deletes the temp folder, zeroes every cursor and total, and then forces a
        /// collection. Most steps catch their own errors, so a failure there does not skip the
        /// rest.
        /// </summary>
        private void ReleasePreviewResources()
        {
            try
            {
                _logger.WriteLog("[Preview] Cleanup Started");

                try
                {
                    _previewCts?.Cancel();
                    _previewCts?.Dispose();
                    _previewCts = null;
                }
                catch { }

                // The document is captured and the field cleared at once, so new renders see null.
                // The actual Dispose waits until any batch holding the lock has finished with the
                // pages, and the lock is released again afterwards.
                Aspose.Pdf.Document? pdfDoc = _activePdfDoc;
                _lazyPageLock.WaitAsync().ContinueWith(t =>
                {
                    try
                    {
                        pdfDoc?.Dispose();
                    }
                    catch { }
                    _lazyPageLock.Release();
                });
                _activePdfDoc = null;

                try
                {
                    _activeXpsDoc?.Close();
                }
                catch { }
                _activeXpsDoc = null;
                _xpsSequence = null;

                // Deleting the folder removes shell.html and the page images. If a file is still
                // in use the delete fails, and the failure is logged.
                if (!string.IsNullOrWhiteSpace(_previewTempFolder) && Directory.Exists(_previewTempFolder))
                {
                    try
                    {
                        Directory.Delete(_previewTempFolder, true);
                    }
                    catch (Exception ex)
                    {
                        _logger.WriteLog("Temp delete failed : " + ex.Message);
                    }
                }

                _previewTempFolder = null;
                _lazyPageCursor = 0;
                _lazyTotalPages = 0;
                _xpsPageCursor = 0;
                _xpsTotalPages = 0;

                // Collects, waits for finalizers, then collects again, so objects released by
                // finalizers are reclaimed in the second pass.
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();

                _logger.WriteLog("[Preview] Cleanup Completed");
            }
            catch (Exception ex)
            {
                _logger.WriteLog("ReleasePreviewResources Error : " + ex?.ToString());
            }
        }
    }
}
