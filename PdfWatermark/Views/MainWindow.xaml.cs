/*
 * Shows a preview of whichever file is selected in the list. Each selection change cancels the
 * previous preview, disposes the previous PDF state and swaps in a new WebBrowser control, then
 * detects the file type; only "pdf" is in the supported set, so other types get a "not supported"
 * page. A PDF is opened off the UI thread, its first pages are rendered to PNG files in a temp
 * folder, and an HTML shell showing them is written beside them and navigated to. As the user
 * scrolls, the shell's script calls window.external.RequestNextPage, and
 * RenderNextPdfPageBatchAsync advances a page cursor under a one-slot semaphore so batches never
 * overlap.
 */
using CommunityToolkit.Mvvm.Input;
using Document_Viewer.Models;
using DocumentOprations.Models;
using DocumentOprations.ViewModels;
using LicenseApi;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using DataGrid = System.Windows.Controls.DataGrid;
using DataGridCell = System.Windows.Controls.DataGridCell;
using DataGridCellInfo = System.Windows.Controls.DataGridCellInfo;
using DataGridColumnHeader = System.Windows.Controls.Primitives.DataGridColumnHeader;
using MessageBox = System.Windows.MessageBox;
using RichTextBox = System.Windows.Controls.RichTextBox;

namespace DocumentOprations.Views
{
    /// <summary>
    /// Set as each browser's ObjectForScripting, so page script reaches it as window.external; the
    /// WebBrowser control accepts only a ComVisible object there.
    /// </summary>
    [ComVisible(true)]
    public class PreviewScriptBridge
    {
        private readonly MainWindow _owner;

        public PreviewScriptBridge(MainWindow owner) => _owner = owner;
    }

    public partial class MainWindow : System.Windows.Window
    {
        /// <summary>
        /// Read through LicenseHelper.GetCurrentToolVersion and handed to the view model.
        /// </summary>
        LicenseApi.ToolVersion m_ToolVersion;
        private DocumentOprations.ViewModels.MainViewModel _mainViewModel;

        public ObservableCollection<FileItem> Files { get; set; }

        private readonly LogGenerator _logger;
        LicenseController m_licenseController = null;
        private ApplicationConfig.ITool m_ToolConfiguration = ApplicationConfig.GetObject.GetToolObject();
        /// <summary>
        /// Pages rendered before the shell is first shown; a 30-page PDF opens showing pages 1 to
        /// 12.
        /// </summary>
        private const int PdfInitialBatchSize = 12;
        /// <summary>
        /// Page count for the batches after the first.
        /// </summary>
        private const int PdfNextBatchSize = 9;

        /// <summary>
        /// PNG resolution; at 110 dpi a US Letter page (8.5 x 11 in) renders at about 935 x 1210
        /// pixels.
        /// </summary>
        private const int PdfPreviewDpi = 110;
        /// <summary>
        /// Document the batch renderer reads from; replaced on each PDF load and disposed under
        /// _lazyPageLock.
        /// </summary>
        private Aspose.Pdf.Document _activePdfDoc;

        /// <summary>
        /// Number of pages already rendered, which is also the last 1-based page done; 0 means none
        /// yet.
        /// </summary>
        private int _lazyPageCursor = 0;

        private int _lazyTotalPages = 0;

        /// <summary>
        /// Folder holding the current PDF's page PNGs and shell.html.
        /// </summary>
        private string _lazyTempDir;

        /// <summary>
        /// Zoom factor read by InjectZoomIntoHtml; 1.0 gives zoom:100%.
        /// </summary>
        private double _previewScale = 1.0;

        /// <summary>
        /// "pdf" while a PDF preview is active; reset to empty by DisposeLazyDocState.
        /// </summary>
        private string _lazyDocKind = "";

        /// <summary>
        /// One slot, so page rendering and disposal of the document it reads can never run at the
        /// same time.
        /// </summary>
        private readonly SemaphoreSlim _lazyPageLock = new SemaphoreSlim(1, 1);

        private readonly HashSet<int> _renderedSheets = new HashSet<int>();
        private bool _skipWarning = false;
        private volatile bool _isLoadingNextBatch = false;
        private string _excelTempDir;
        /// <summary>
        /// Compared against the extension without its leading dot, ignoring case.
        /// </summary>
        private readonly HashSet<string> _supportedExtensions = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "pdf"
        };

        /// <summary>
        /// Each PDF preview's temp folder is recorded here.
        /// </summary>
        private readonly List<string> _tempFiles = new List<string>();
        private readonly string _outputFolder;
        /// <summary>
        /// Cancelled and replaced on every selection change, so work started for an earlier file
        /// sees its token cancelled.
        /// </summary>
        private CancellationTokenSource _previewCts = new CancellationTokenSource();
        /// <summary>
        /// Completed with true by PreviewBrowser_LoadCompleted whenever it is set.
        /// </summary>
        private TaskCompletionSource<bool> _navTcs;
        public MainWindow(ObservableCollection<FileItem> files, string outputFolder)
        {
            try
            {

                InitializeComponent();

                
                this._outputFolder = outputFolder;

                m_licenseController = new LicenseController(ApplicationConfig.GetObject.GetToolObject().GetToolIndex(), ApplicationConfig.GetObject.GetToolObject().GetToolName());
                _logger =new LogGenerator("mainwindow");
                _logger.WriteLog("[INFO]:Application Started");
                // Falls back to the session's saved selection, then to an empty list, and stores
                // the result back so the session and window share one collection.
                Files = files ?? AppSessionState.SelectedFiles ?? new ObservableCollection<FileItem>();
                AppSessionState.SelectedFiles = Files;

                m_ToolVersion = LicenseHelper.GetCurrentToolVersion(15);

                DataContext = new DocumentOprations.ViewModels.MainViewModel(
                 files, m_ToolVersion, outputFolder);

                // The same three setup steps are repeated in RecreatePreviewBrowser, since each
                // new control needs its own handler, scripting object and silenced script errors.
                PreviewBrowser.LoadCompleted += PreviewBrowser_LoadCompleted;

                PreviewBrowser.ObjectForScripting =
                    new PreviewScriptBridge(this);

                SuppressScriptErrors(PreviewBrowser);

                Loaded += MainWindow_Loaded;
            }
            catch
            {
                throw;
            }
        }

        private async void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Waits 50 ms before selecting; setting SelectedItem raises
                // FilesListView_SelectionChanged, which starts the first file's preview.
                await Task.Delay(50);

                if (Files.Count > 0)
                {
                    FilesListView.SelectedItem = Files[0];
                }      
            }
            catch (Exception ex)
            {
                _logger.WriteLog($"MainWindow_Loaded Exception: {ex}");
            }

        }

        /// <summary>
        /// Builds a centred error card. The message is HTML-encoded so characters such as &lt; or
        /// &amp; in an exception text show as text; doubled braces are literal CSS braces inside
        /// the interpolated string.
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

        private void RenderHtmlInBrowser(string html)
        {
            try
            {
                // An empty result is turned into an exception that the catch below only logs, so
                // nothing is shown and the placeholder keeps its state.
                if (string.IsNullOrWhiteSpace(html))
                    throw new InvalidOperationException(
                        "Document produced no preview content.");

                PreviewBrowser.NavigateToString(html);

                PreviewPlaceholder.Visibility =
                    System.Windows.Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                _logger.WriteLog($"RenderHtmlInBrowser Error: {ex}");
            }
        }

        /// <summary>
        /// Replaces the browser with a new one at the same index in its parent panel, so every
        /// preview starts in a fresh control. Does nothing when the browser's parent is not a
        /// Panel.
        /// </summary>
        private void RecreatePreviewBrowser()
        {
            try
            {
                WebBrowser oldBrowser = PreviewBrowser;
                Panel parent = oldBrowser.Parent as Panel;
                if (parent == null) return;

                int index = parent.Children.IndexOf(oldBrowser);

                // Unhooked so load events from the discarded control no longer reach this window.
                oldBrowser.LoadCompleted -= PreviewBrowser_LoadCompleted;

                parent.Children.Remove(oldBrowser);

                WebBrowser newBrowser = new WebBrowser();
                parent.Children.Insert(index, newBrowser);
                // Later code goes through the PreviewBrowser field, so it must point at the new
                // control before it is wired up.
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
        /// Uses reflection to read the control's private ActiveX browser object and sets its Silent
        /// property to true, which stops script error dialogs. Returns quietly when the field or
        /// object is missing, for example before the control has created its ActiveX instance, and
        /// swallows any failure; this is why PreviewBrowser_LoadCompleted calls it again.
        /// </summary>
        private static void SuppressScriptErrors(WebBrowser browser)
        {
            try
            {
                System.Reflection.FieldInfo fi = typeof(System.Windows.Controls.WebBrowser).GetField("_axIWebBrowser2", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                if (fi == null) return;
                object axObj = fi.GetValue(browser);
                if (axObj == null) return;

                object[] pars = new object[] { true };
                axObj.GetType().InvokeMember("Silent", System.Reflection.BindingFlags.SetProperty, null, axObj, pars);
            }
            catch (Exception) { }
        }

        private string InjectZoomIntoHtml(string html)
        {
            try
            {
                // The cast truncates: a scale of 1.333 gives 133, and 1.25 gives
                // "zoom:125%;-ms-zoom:125%;...".
                int percent = (int)(_previewScale * 100);
                string zoomStyle = $"zoom:{percent}%;-ms-zoom:{percent}%;transform-origin:0 0;";
                string lower = html.ToLowerInvariant();

                // A document with a body tag gets a style attribute added to that tag, keeping its
                // other attributes; one with only a head gets a style block after the head tag; a
                // bare fragment is wrapped in a full document.
                if (lower.Contains("<body"))
                {
                    return System.Text.RegularExpressions.Regex.Replace(
                        html,
                        @"(?i)<body([^>]*)>",
                        m => { return $"<body{m.Groups[1].Value} style=\"{zoomStyle}\">"; },
                        System.Text.RegularExpressions.RegexOptions.Singleline);
                }

                if (lower.Contains("<head"))
                {
                    return System.Text.RegularExpressions.Regex.Replace(
                        html,
                        @"(?i)<head[^>]*>",
                        m => { return m.Value + "<style>html,body{height:100%;margin:0;padding:0;}body{" + zoomStyle + "}</style>"; },
                        System.Text.RegularExpressions.RegexOptions.Singleline);
                }

                return $"<html><head><meta charset='utf-8'/><style>html,body{{height:100%;margin:0;padding:0;}}body{{{zoomStyle}}}</style></head><body>{html}</body></html>";
            }
            catch
            {
                // If the rewrite fails, the HTML is returned unchanged without zoom.
                return html;
            }
        }

        /// <summary>
        /// The document is captured locally and disposed only after the lock is free, so a batch
        /// still rendering from it finishes or stops first.
        /// </summary>
        private void DisposeLazyDocState()
        {
            Aspose.Pdf.Document? pdfDoc = _activePdfDoc;
            _lazyPageLock.WaitAsync().ContinueWith(t =>
            {
                try { pdfDoc?.Dispose(); }
                catch
                {
                    _logger.WriteLog("DisposeLazyDocState Error: Failed to dispose active PDF document.");
                }
                _lazyPageLock.Release();
            });
            // Fields are cleared right away without waiting for disposal, so the next load starts
            // from an empty state.
            _activePdfDoc = null;

            _lazyPageCursor = 0;
            _lazyTotalPages = 0;
            _lazyDocKind = "";
        }

        private async void FilesListView_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // The old source is cancelled before it is disposed, so tasks still holding its token
            // see the cancellation.
            _previewCts.Cancel();
            _previewCts.Dispose();
            _previewCts = new CancellationTokenSource();
            var token = _previewCts.Token;

            // Old state is cleared and the browser replaced before the selection is read, so even
            // an empty selection leaves a blank preview.
            DisposeLazyDocState();

            RecreatePreviewBrowser();

            var selectedItem = FilesListView.SelectedItem;

            if (!(selectedItem is FileItem fileItem)) return;

            string path = fileItem.FilePath;
            string password = fileItem.Password;
            System.IO.FileInfo fi = new System.IO.FileInfo(path);
            // Content-based detection runs on the thread pool and wins over the file name; a
            // detected ".PDF" becomes "pdf", and only an empty result falls back to the name's
            // extension.
            string detectedExt = await Task.Run(() => Services.MimeDetectionService.DetectFileExtension(path));
            // A newer selection during detection means this one is stale, so it stops here.
            if (token.IsCancellationRequested) return;
            string ext = !string.IsNullOrEmpty(detectedExt) ? detectedExt.TrimStart('.').ToLowerInvariant() : Path.GetExtension(path)?.TrimStart('.').ToLowerInvariant() ?? string.Empty;
            if (!_supportedExtensions.Contains(ext))
            {
                PreviewBrowser.NavigateToString($@"
                <html><body style='background:#1e1e1e;color:white;font-family:Segoe UI;
                    display:flex;justify-content:center;align-items:center;height:100vh;margin:0;'>
                    <div style='text-align:center;'>
                        <h2>Preview Not Supported</h2>
                        <p>.{ext} files are currently not supported.</p>
                    </div>
                </body></html>");
                PreviewPlaceholder.Visibility = System.Windows.Visibility.Collapsed;
                return;
            }

            PreviewPlaceholder.Visibility = System.Windows.Visibility.Collapsed;

            try
            {
                // With only "pdf" in the set, the text fallback is reached only if more extensions
                // are added.
                if (ext == "pdf")
                {
                    await LoadPdfPreviewLazyAsync(path, token);
                }
                else
                {
                    await LoadPlainFallbackPreviewAsync(path, token);
                }
            }
            catch (OperationCanceledException)
            {
                _logger.WriteLog("Preview operation was canceled.");
            }
            catch (Exception ex)
            {
                // Errors other than cancellation are shown in a message box titled with the tool
                // name.
                System.Windows.MessageBox.Show("Preview failed: " + ex.Message, ApplicationConfig.GetObject.GetToolObject().GetToolName(), MessageBoxButton.OK, MessageBoxImage.Error);
                _logger.WriteLog($"FilesListView_SelectionChanged Error: {ex}");
            }
            finally
            {
            }
        }

        private async Task LoadPdfPreviewLazyAsync(string path, CancellationToken token)
        {
            try
            {

                // 1) Open PDF on background thread (NOT UI)
                var pdfDoc = await Task.Run(() =>
                {
                    token.ThrowIfCancellationRequested();
                    // Opening the PDF runs on the thread pool; a token already cancelled stops it
                    // before the file is opened.
                    return new Aspose.Pdf.Document(path);
                }, token);

                // A document opened after cancellation is disposed instead of stored, so it can't
                // overwrite the state of a newer selection.
                if (token.IsCancellationRequested) { pdfDoc.Dispose(); return; }
                _activePdfDoc = pdfDoc;

                _lazyDocKind = "pdf";
                _lazyTotalPages = _activePdfDoc.Pages.Count;
                _lazyPageCursor = 0;

                // temp folder
                _lazyTempDir = Path.Combine(Path.GetTempPath(),
                    "PdfPreview_" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(_lazyTempDir);
                _tempFiles.Add(_lazyTempDir);

                // 2) Render first batch in background
                string firstBatchHtml = await RenderNextPdfPageBatchAsync(PdfInitialBatchSize, token);

                if (token.IsCancellationRequested) return;

                // 3) Build stable shell (with style + pages)
                string shell = BuildLazyPageShell(firstBatchHtml, _lazyTotalPages);

                // 4) Write to file instead of NavigateToString
                string shellFile = Path.Combine(_lazyTempDir, "shell.html");

                await File.WriteAllTextAsync(shellFile, shell, Encoding.UTF8, token);

                // 5) Navigate (UI only quick call)
                PreviewBrowser.Navigate(new Uri(shellFile));

                PreviewPlaceholder.Visibility = System.Windows.Visibility.Collapsed;
            }
            catch (OperationCanceledException)
            {
                _logger.WriteLog("PDF preview operation was canceled.");
            }
            catch (Exception ex)
            {
                // Any other failure replaces the preview with the error card.
                RenderHtmlInBrowser(CreateErrorHtml("PDF Error: " + ex.Message));
                _logger.WriteLog($"LoadPdfPreviewLazyAsync Error: {ex}");
            }
        }

        /// <summary>
        /// Renders the next run of pages after the cursor to PNG files and returns their HTML. With
        /// 30 pages, cursor 0 and size 12, it renders pages 1 to 12 and sets the cursor to 12; a
        /// later call with 9 renders 13 to 21. Once the cursor reaches the total, start exceeds end
        /// and it returns an empty string, as it does when no document or temp folder is set.
        /// </summary>
        private async Task<string> RenderNextPdfPageBatchAsync(int batchSize, CancellationToken token)
        {
            // Prevent concurrent PDF rendering
            await _lazyPageLock.WaitAsync(token);

            try
            {
                if (_activePdfDoc == null || _lazyTempDir == null) return "";

                int start = _lazyPageCursor + 1; // 1-based for Aspose
                int end = Math.Min(_lazyTotalPages, _lazyPageCursor + batchSize);

                if (start > end) return ""; // no more pages to render

                StringBuilder sb = new StringBuilder();

                // The PNG device is built once and reused for every page in the batch; HTML
                // collects in the StringBuilder, which is read only after this await.
                await Task.Run(() =>
                {
                    // create device once for this batch (re-use is fine)
                    Aspose.Pdf.Devices.Resolution resolution = new Aspose.Pdf.Devices.Resolution(PdfPreviewDpi);
                    Aspose.Pdf.Devices.PngDevice pngDevice = new Aspose.Pdf.Devices.PngDevice(resolution);

                    for (int i = start; i <= end; i++)
                    {
                        // Checked per page, so a selection change stops rendering at the next
                        // page; the exception skips the cursor update and is rethrown to the
                        // caller.
                        token.ThrowIfCancellationRequested();

                        // Render page
                        string page = Path.Combine(_lazyTempDir, $"page_{i}.png");

                        // Scoped handle — FileStream is disposed at scope exit.
                        using (System.IO.FileStream fos = new System.IO.FileStream(page, FileMode.Create, FileAccess.Write))
                        {
                            // Pages are indexed from 1, matching start and end.
                            pngDevice.Process(_activePdfDoc.Pages[i], fos);
                        }                      

                        // Direct file URI
                        string imgUrl = new Uri(page).AbsoluteUri;                    

                        sb.Append(AddPage($"<div class='image-page'><img loading='lazy' src='{imgUrl}' /></div>", i, _lazyTotalPages));
                    }

                }, token);

                // The cursor advances only after the whole batch is written, so a failed batch is
                // rendered again on the next call.
                _lazyPageCursor = end;
                return sb.ToString();
            }
            catch (Exception ex)
            {
                _logger.WriteLog($"RenderNextPdfPageBatchAsync Error: {ex}");
                throw;
            }
            finally
            {
                _lazyPageLock.Release();
            }
        }

        /// <summary>
        /// Wraps the first batch in the viewer div and adds a script that checks on scroll and
        /// resize whether the view is within 900 px of the bottom, then calls
        /// window.external.RequestNextPage. The script exposes __onBatchAppended and
        /// __onAllPagesLoaded for the host to call; the second stops further requests and shows the
        /// "End of document" line. X-UA-Compatible asks the control for its newest document mode.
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
        /// Scrolling is left to the html root: viewer, page and image containers keep overflow
        /// visible and drop width limits, so a page image wider than the window scrolls the whole
        /// view sideways instead of giving each page its own scrollbar.
        /// </summary>
        private static string PageViewerCss() => @"
html {
    margin: 0;
    padding: 0;

    width: 100%;

    /* ROOT SCROLL */
    overflow-x: auto !important;
    overflow-y: auto !important;

    background: #eef1f6;
}

body {
    margin: 0;
    padding: 0;

    background: #eef1f6;
    font-family: 'Segoe UI', Arial, sans-serif;
    color: #222;

    /*
       IMPORTANT:
       Body khud horizontal scrollbar nahi banayega.
       Scroll root/html handle karega.
    */
    overflow-x: visible !important;
    overflow-y: visible !important;
}

.viewer {
    display: flex;
    flex-direction: column;
    align-items: center;

    padding: 40px 20px;
    gap: 18px;

    /*
       Don't restrict viewer width.
    */
    width: auto;
    min-width: 0;

    box-sizing: border-box;

    overflow: visible !important;
}

.page {
    /*
       VERY IMPORTANT
       Individual page par scrollbar bilkul nahi.
    */
    overflow: visible !important;
    overflow-x: visible !important;
    overflow-y: visible !important;

    /*
       Don't restrict wide PDF pages.
    */
    max-width: none !important;

    background: #fff;
    border-radius: 12px;
    border: 1px solid #e6eaf0;

    box-shadow: 0 6px 20px rgba(0,0,0,0.10);

    position: relative;
    box-sizing: border-box;

    margin: 0 auto;

    /*
       Important for root overflow
    */
    flex-shrink: 0;
}

.page:hover {
    transform: translateY(-2px);
    box-shadow: 0 10px 28px rgba(0,0,0,0.12);
}

.page-number {
    position: absolute;

    top: 10px;
    right: 12px;

    background: rgba(0,0,0,0.7);
    color: #fff;

    font-size: 11px;

    padding: 4px 10px;

    border-radius: 20px;

    z-index: 10;
}

.splitter {
    width: 900px;
    max-width: none;

    height: 18px;

    display: flex;

    justify-content: center;
    align-items: center;

    flex-shrink: 0;
}

.splitter::before {
    content: '';

    width: 80%;
    height: 2px;

    background: linear-gradient(
        to right,
        transparent,
        #9aa4b2,
        transparent
    );
}

.image-page {
    display: flex;

    justify-content: flex-start;
    align-items: flex-start;

    padding: 20px;

    /*
       Don't create a scrollbar here.
       Let the root handle it.
    */
    width: auto;

    overflow: visible !important;

    flex-shrink: 0;

    box-sizing: border-box;
}

.image-page img {
    /*
       Image can be wider than viewport.
       Root will scroll horizontally.
    */
    max-width: none !important;

    width: auto;
    height: auto;

    display: block;

    border-radius: 10px;

    box-shadow: 0 8px 20px rgba(0,0,0,0.12);

    background: white;
}

/*
   ROOT SCROLLBAR
*/
html::-webkit-scrollbar {
    width: 10px;
    height: 10px;
}

html::-webkit-scrollbar-track {
    background: #eef1f6;
}

html::-webkit-scrollbar-thumb {
    background: #c1c7d0;
    border-radius: 10px;
}

html::-webkit-scrollbar-thumb:hover {
    background: #9aa4b2;
}

/*
   Remove scrollbar from every page/container
*/
.page::-webkit-scrollbar,
.image-page::-webkit-scrollbar,
.viewer::-webkit-scrollbar {
    width: 0;
    height: 0;
}
";

        /// <summary>
        /// Wraps content in a page card with a number badge, followed by a splitter line.
        /// AddPage(x, 3, 30) labels it "Page 3 / 30"; a total of 0 or less gives just "Page 3".
        /// </summary>
        private string AddPage(string content, int pageNo, int totalPages = 0)
        {
            try
            {
                string label = totalPages > 0
           ? $"Page {pageNo} / {totalPages}"
           : $"Page {pageNo}";

                return $@"
<div class='page'>
    <div class='page-number'>{label}</div>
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

        private void PreviewBrowser_LoadCompleted(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            // Applied again here because the control's ActiveX object may not exist until a page
            // has loaded.
            SuppressScriptErrors(PreviewBrowser);
            try
            {
                PreviewBrowser.InvalidateVisual();
                PreviewBrowser.UpdateLayout();
            }
            catch (Exception ex)
            {
                _logger.WriteLog($"PreviewBrowser_LoadCompleted InvalidateVisual/UpdateLayout Error: {ex}");
            }

            // TrySetResult lets repeated loads call this without throwing once the task is already
            // complete.
            _navTcs?.TrySetResult(true);
        }

        /// <summary>
        /// Reads the file line by line, HTML-encoding each line inside a pre block so the text
        /// shows as typed, then adds zoom through InjectZoomIntoHtml's body-tag branch.
        /// </summary>
        private async Task LoadPlainFallbackPreviewAsync(string path, CancellationToken token)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("<html><body><pre>");

                using (StreamReader reader = new StreamReader(System.IO.File.OpenRead(path)))
                {
                    string line;
                    // Cancellation stops reading between lines; the partial text is then dropped
                    // by the check below.
                    while (!token.IsCancellationRequested && (line = await reader.ReadLineAsync()) != null)
                    {
                        sb.Append(System.Net.WebUtility.HtmlEncode(line));
                        sb.Append('\n');
                    }
                }

                sb.Append("</pre></body></html>");

                if (!token.IsCancellationRequested)
                {
                    PreviewBrowser.NavigateToString(InjectZoomIntoHtml(sb.ToString()));
                    PreviewPlaceholder.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                // On a read error the placeholder is shown again instead of a preview.
                PreviewPlaceholder.Visibility = System.Windows.Visibility.Visible;
                _logger.WriteLog($"LoadPlainFallbackPreviewAsync Error: {ex}");
            }
        }
    }
}
