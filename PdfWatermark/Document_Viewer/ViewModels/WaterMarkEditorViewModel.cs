/*
 * Drives a batch job that stamps a text, date/time or image watermark onto copies of the selected
 * PDF files using Aspose.Pdf stamps. On the UI thread, Genrate validates the input, filters and
 * de-duplicates the file list, disables the parent window and opens a progress window. It then
 * hands the work to one of three Generate…Files methods on a thread-pool task. Each of those opens
 * each existing PDF, adds the demo stamps when the licence state is not FULL, builds a stamp from
 * its settings, places it on the chosen pages or tiles it as a mosaic, and saves the result under
 * a unique name in the output folder. Per-file failures are collected and reported in one
 * exception at the end, while cancellation through the progress window's token ends the whole
 * batch.
 */
using Aspose.Pdf;
using Aspose.Pdf.Text;
using ApplicationConfig;
using Document_Viewer.Commands;
using Document_Viewer.Services;
using Document_Viewer.ViewModels;
using Document_Viewer.Models;
using Document_Viewer.Views;
using DocumentOprations;
using DocumentOprations.Models;
using LicenseApi;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using HorizontalAlignment = Aspose.Pdf.HorizontalAlignment;
using VerticalAlignment = Aspose.Pdf.VerticalAlignment;
using FontStyles = Aspose.Pdf.Text.FontStyles;

namespace Document_Viewer.ViewModels
{
    /// <summary>
    /// View model for the watermark editor. It owns the three settings view models, the selection
    /// flags and the two commands. It reads the licence state once when constructed and again
    /// whenever LicenseChanged fires.
    /// </summary>
    public class WaterMarkEditorViewModel : INotifyPropertyChanged
    {

        #region ----- Member Variables ------

        /// <summary>
        /// Created in the constructor from the tool index and name. It is queried for the licence
        /// state at construction and on each licence change.
        /// </summary>
        private LicenseController m_licenseController = null!;
        /// <summary>
        /// Licence state read by every generation path. Any value other than FULL shows the demo
        /// notice before a run and adds the demo stamps to each page. It is written on the UI
        /// thread by RefreshLicenseStatus and read per file on the worker task, so a licence change
        /// during a batch affects the files that follow it.
        /// </summary>
        private ToolVersion m_ToolVersion;
        /// <summary>
        /// The collection passed in is held, not copied, so later changes to it are seen by the
        /// next Genrate call. A null argument is replaced with an empty collection.
        /// </summary>
        private readonly ObservableCollection<FileItem> _selectedFiles;
        /// <summary>
        /// Destination folder for every output file. It is passed unchanged to the progress window
        /// and to GetUniqueOutputPath.
        /// </summary>
        private readonly string _outputFolder;
        private readonly LogGenerator logger;
        /// <summary>
        /// Selection flags for the three watermark kinds, with text selected at start. Genrate
        /// tests them in the order text, image, date/time and acts only on the first one that is
        /// true.
        /// </summary>
        private bool _isTextWatermarkSelected = true;
        private bool _isDateTimeWatermarkSelected = false;
        private bool _isImageWatermarkSelected = false;
        private bool IsDemoVersion = false;
        private string _toolversion;
        #endregion

        #region ---- Commands ------

        /// <summary>
        /// Returns to the home page after a confirmation prompt.
        /// </summary>
        public ICommand HomeCommand { get; }
        /// <summary>
        /// Starts a watermark run through Genrate. The command parameter is ignored.
        /// </summary>
        public ICommand GenrateCommand { get; }
        #endregion

        #region ----- Properties ------
        public bool IsProcessingWindow => true;
        public TextWatermarkViewModel TextWatermarkViewModel { get; }
        public DateTimeWatermarkViewModel DateTimeWatermarkViewModel { get; }
        public ImageWaterMarkViewModel ImageWaterMarkViewModel { get; set; }
        /// <summary>
        /// Raises PropertyChanged only when the value actually changes, so assigning the same value
        /// again raises no event. The other two flags follow the same rule.
        /// </summary>
        public bool IsTextWatermarkSelected
        {
            get => _isTextWatermarkSelected;
            set
            {
                if (_isTextWatermarkSelected == value) return;
                _isTextWatermarkSelected = value;
                OnPropertyChanged(nameof(IsTextWatermarkSelected));
            }
        }

        public bool IsDateTimeWatermarkSelected
        {
            get => _isDateTimeWatermarkSelected;
            set
            {
                if (_isDateTimeWatermarkSelected == value) return;
                _isDateTimeWatermarkSelected = value;
                OnPropertyChanged(nameof(IsDateTimeWatermarkSelected));
            }
        }
        public bool IsImageWatermarkSelected
        {
            get => _isImageWatermarkSelected;
            set
            {
                if (_isImageWatermarkSelected == value) return;
                _isImageWatermarkSelected = value;
                OnPropertyChanged(nameof(IsImageWatermarkSelected));
            }
        }
        /// <summary>
        /// Unlike the selection flags, this setter raises PropertyChanged on every assignment, even
        /// when the value is unchanged.
        /// </summary>
        public string toolversion
        {
            get { return _toolversion; }
            set { _toolversion = value; OnPropertyChanged(nameof(toolversion)); }
        }
        #endregion

        #region ----- Events ---------
        public event PropertyChangedEventHandler? PropertyChanged;
        #endregion

        #region ---------- Methods ------
        /// <summary>
        /// Raises PropertyChanged for the named property. Nothing happens when no handler is
        /// attached.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Creates the logger first, so the catch block can write to it. It then creates the
        /// licence controller and subscribes to licence changes. Next come the file list and the
        /// three child view models, and the commands are created last.
        /// </summary>
        public WaterMarkEditorViewModel(ObservableCollection<FileItem> selectedFiles, string outputFolder)
        {
            try
            {
                logger = new LogGenerator("WaterMarkEditor");
                // Both constructor arguments come from the application's tool object. That object
                // also supplies the tool name used as the caption of every message box in this
                // class.
                m_licenseController = new LicenseController(ApplicationConfig.GetObject.GetToolObject().GetToolIndex(), ApplicationConfig.GetObject.GetToolObject().GetToolName());
                // A static event keeps a reference to this view model for as long as the handler
                // stays attached. RefreshLicenseStatus then runs on every licence change.
                LicenseStateNotifier.LicenseChanged += RefreshLicenseStatus;
                // Initial licence state. RefreshLicenseStatus repeats the same call with the same
                // argument.
                m_ToolVersion = m_licenseController.GetLicenceStatus(15);
                // A null collection becomes an empty one, so Genrate can enumerate it without a
                // null check and then report that no valid files were found.
                _selectedFiles = selectedFiles ?? new ObservableCollection<FileItem>();
                _outputFolder = outputFolder;
                TextWatermarkViewModel = new TextWatermarkViewModel();
                ImageWaterMarkViewModel = new ImageWaterMarkViewModel();
                DateTimeWatermarkViewModel = new DateTimeWatermarkViewModel();
                HomeCommand = new RelayCommand(o => BackToHome());
                GenrateCommand = new RelayCommand(o => Genrate());
            }
            catch (Exception ex)
            {
                // A failure in any step is only logged. Assignments after the failing step are
                // skipped, so members set later, such as the commands, stay null.
                logger.WriteLog(ex.ToString());
            }
        }
        /// <summary>
        /// Handler for LicenseChanged. The work is marshalled to the UI thread with a blocking
        /// Invoke, so the property notification reaches bindings on the thread that owns them,
        /// whichever thread raised the event.
        /// </summary>
        public void RefreshLicenseStatus()
        {
            try
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    m_ToolVersion = m_licenseController.GetLicenceStatus(15);
                    toolversion = ApplicationConfig.GetObject.GetToolObject().GetToolVersion().ToString();
                    // The toolversion setter has already raised this notification, so bound views
                    // receive it twice.
                    OnPropertyChanged(nameof(toolversion));
                });
            }
            catch (Exception ex)
            {
                logger.WriteLog("Error in RefreshLicenseStatus: " + ex.Message);
            }
        }
        /// <summary>
        /// Asks for confirmation, then brings the main window forward and shows the home page in
        /// it. It creates the main window if none is open. Errors are logged only.
        /// </summary>
        private void BackToHome()
        {
            try
            {
                var result = MessageBox.Show("Are you sure you want to go back to the Home page?",
                   ApplicationConfig.GetObject.GetToolObject().GetToolName(),
                   MessageBoxButton.YesNo,
                   MessageBoxImage.Question);

                if (result != MessageBoxResult.Yes)
                    return;
                // Invoke keeps the window work on the UI thread. When the command already runs
                // there, the delegate runs synchronously.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // Only the first open ProgramMainWindow is reused. Any other open windows are
                    // left as they are.
                    var homeWindow = Application.Current.Windows.OfType<ProgramMainWindow>().FirstOrDefault();

                    if (homeWindow == null)
                    {
                        homeWindow = new ProgramMainWindow();
                        // The closing handler is attached only to a newly created window. A reused
                        // window keeps whatever handlers it already had.
                        homeWindow.Closing += WindowCloseHelper.Window_Closing;
                        homeWindow.Show();
                    }
                    else
                    {
                        if (homeWindow.WindowState == WindowState.Minimized)
                        {
                            homeWindow.WindowState = WindowState.Normal;
                        }

                        if (!homeWindow.IsVisible)
                        {
                            homeWindow.Show();
                        }
                    }

                    // The home page is opened in both cases, whether the window was reused or
                    // newly created.
                    homeWindow.OpenPage(GetHomeObject.HomeViewObject);
                    homeWindow.Activate();
                    // Setting Topmost to true and straight back to false lifts the window above
                    // the others without leaving it pinned on top.
                    homeWindow.Topmost = true;
                    homeWindow.Topmost = false;
                    homeWindow.Focus();
                });
            }
            catch (Exception ex)
            {
                logger.WriteLog(ex.Message);
            }
        }
        /// <summary>
        /// Runs on the UI thread as an async void command handler, so its catch blocks are the last
        /// place exceptions are handled. The steps run in this order: licence notice, file
        /// filtering, per-kind validation, window setup, background processing and the success
        /// message. Every early return happens before the progress window exists, so none of them
        /// has to undo any window state.
        /// </summary>
        private async void Genrate()
        {
            ProgressWindow? progressWindow = null;
            // The parent is the first open ProgramMainWindow, otherwise the application's main
            // window. It may still be null, and the code below checks for that before touching it.
            var parentWindow = Application.Current.Windows.OfType<ProgramMainWindow>().FirstOrDefault() ?? Application.Current.MainWindow;
            try
            {
                // For any licence other than FULL, this notice appears before every run. The run
                // goes on only when the box returns OK.
                if (m_ToolVersion != LicenseApi.ToolVersion.FULL)
                {
                    IsDemoVersion = true;
                    var result = MessageBox.Show("Demo version: Up to 20 files per bulk conversion with a watermark. Upgrade to Professional for more features.",
                                    ApplicationConfig.GetObject.GetToolObject().GetToolName(),
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Information);
                    if (result != MessageBoxResult.OK)
                        return;
                }
                string outputFolder = _outputFolder;
                // Keeps items with a non-blank path to an existing file. It then keeps only the
                // first item for each path, comparing paths case-insensitively. For example, a.pdf
                // listed twice and A.PDF in the same folder collapse to one entry, and that
                // entry's password is the one used.
                var filesToProcess = _selectedFiles
                    .Where(x => x != null && !string.IsNullOrWhiteSpace(x.FilePath) && File.Exists(x.FilePath))
                    .GroupBy(x => x.FilePath, StringComparer.OrdinalIgnoreCase)
                    .Select(g => g.First())
                    .ToList();

                // Nothing has been opened or disabled yet, so returning here leaves the UI as it
                // was.
                if (filesToProcess.Count == 0)
                {
                    MessageBox.Show("No valid PDF files were found.",
                        ApplicationConfig.GetObject.GetToolObject().GetToolName(),
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning);
                    return;
                }
                // Validation follows the same order as processing further down: text first, then
                // image. The date/time settings are not validated here.
                if (IsTextWatermarkSelected)
                {
                    var settings = TextWatermarkViewModel.GetSettings();

                    // Text made only of whitespace counts as empty.
                    if (string.IsNullOrWhiteSpace(settings.WatermarkText))
                    {
                        MessageBox.Show("Please enter watermark text.",
                            ApplicationConfig.GetObject.GetToolObject().GetToolName(),
                            MessageBoxButton.OK,
                            MessageBoxImage.Warning);
                        return;
                    }
                }
                else if (IsImageWatermarkSelected)
                {
                    // The image path is checked only here, once, before the run starts.
                    if (string.IsNullOrWhiteSpace(ImageWaterMarkViewModel.ImagePath)
                   || !File.Exists(ImageWaterMarkViewModel.ImagePath))
                    {
                        MessageBox.Show("Please select a valid watermark image path.",
                            ApplicationConfig.GetObject.GetToolObject().GetToolName(),
                            MessageBoxButton.OK,
                            MessageBoxImage.Warning);
                        return;
                    }
                }
                // Created only after validation passes. Its cancellation token is checked
                // throughout the worker methods, and on success ShowOutputFolder is called on it.
                progressWindow = new ProgressWindow(outputFolder)
                {
                    Owner = parentWindow,
                    ShowInTaskbar = false,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
                // Disabling the parent and graying its system-menu buttons keep the user from
                // using or closing it during the run. The Closed handler below undoes both.
                if (parentWindow != null)
                {
                    parentWindow.IsEnabled = false;
                    DisableWindowButtons(parentWindow);
                }
                // Re-enables the parent whenever the progress window closes: when the user closes
                // it after success, or when a catch block closes it after cancellation or failure.
                progressWindow.Closed += (s, e) =>
                {
                    if (parentWindow != null)
                    {
                        EnableWindowButtons(parentWindow);
                        parentWindow.IsEnabled = true;
                        parentWindow.Activate();
                    }
                };
                progressWindow.Show();
                progressWindow.Activate();
                // Only the first selected kind runs, on a thread-pool thread through Task.Run. The
                // token is also passed to Task.Run, so a token cancelled before the task starts
                // produces a cancelled task, which await turns into OperationCanceledException.
                if (IsTextWatermarkSelected)
                {
                    // The value returned by GetSettings is handed to the worker. The image and
                    // date/time paths pass their view models themselves.
                    var settings = TextWatermarkViewModel.GetSettings();
                    await Task.Run(() => GenerateWatermarkFiles(filesToProcess, settings, outputFolder, progressWindow.CancellationToken), progressWindow.CancellationToken);
                }
                else if (IsImageWatermarkSelected)
                {
                    await Task.Run(() => GenerateImageWatermarkFiles(filesToProcess, ImageWaterMarkViewModel, outputFolder, progressWindow.CancellationToken), progressWindow.CancellationToken);
                }
                else if (IsDateTimeWatermarkSelected)
                {
                    await Task.Run(() => GenerateDateTimeWatermarkFiles(filesToProcess, DateTimeWatermarkViewModel, outputFolder, progressWindow.CancellationToken), progressWindow.CancellationToken);
                }
                // Reached only when the worker finished without throwing. The progress window
                // stays open, and its Closed handler re-enables the parent later.
                progressWindow.ShowOutputFolder();
                MessageBox.Show("Watermark added successfully.",
                    ApplicationConfig.GetObject.GetToolObject().GetToolName(),
                    MessageBoxButton.OK,
                    MessageBoxImage.Information);
            }
            catch (OperationCanceledException ex)
            {
                // Cancellation closes the progress window, which re-enables the parent, and is
                // only logged. No message box is shown.
                progressWindow?.Close();
                logger.WriteLog(ex.ToString());
            }
            catch (Exception ex)
            {
                // Any other failure closes the progress window and shows the exception message.
                // This includes the worker's summary of failed file names. Files already saved
                // before the failure stay in the output folder.
                progressWindow?.Close();
                logger.WriteLog(ex.ToString());
                MessageBox.Show(ex.Message,
                    ApplicationConfig.GetObject.GetToolObject().GetToolName(),
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Worker for image watermarks, run off the UI thread. Files are processed in order. Each
        /// is opened with its password when one is given, demo-stamped when unlicensed, stamped
        /// with a fresh ImageStamp built from the settings, and saved under a unique name. A
        /// failure in one file is logged and its name recorded while the loop goes on; cancellation
        /// is rethrown at once and ends the batch.
        /// </summary>
        internal void GenerateImageWatermarkFiles(IEnumerable<FileItem> filePaths, ImageWaterMarkViewModel settings, string outputPath, CancellationToken cancellationToken)
        {
            var failedFiles = new List<string>();
            foreach (var file in filePaths)
            {
                // Checked before each file, so a cancel between files stops before the next one is
                // opened.
                cancellationToken.ThrowIfCancellationRequested();
                // Repeats the caller's filter because this method accepts any sequence. A file
                // removed since filtering is skipped silently rather than listed as failed.
                if (file == null || string.IsNullOrWhiteSpace(file.FilePath) || !File.Exists(file.FilePath))
                    continue;
                string filePath = file.FilePath;
                string password = file.Password;

                try
                {
                    // An empty password opens the file without one. A password made only of
                    // whitespace is passed to the constructor as it is.
                    Document pdfDocument = !string.IsNullOrEmpty(password)
                        ? new Document(filePath, password)
                        : new Document(filePath);

                    // The using block disposes the document after saving, or when an exception
                    // leaves the block.
                    using (pdfDocument)
                    {
                        cancellationToken.ThrowIfCancellationRequested();

                        // The demo stamps go on first, on every page regardless of the page
                        // choice. The user's watermark is added after them.
                        if (m_ToolVersion != LicenseApi.ToolVersion.FULL)
                        {
                            ApplyDemoWatermark(pdfDocument, cancellationToken);
                        }

                        // A new stamp is built for each document because ApplyImageWatermark
                        // resizes it to fit this document's first page.
                        ImageStamp stamp = CreateImageWatermark(settings);
                        cancellationToken.ThrowIfCancellationRequested();

                        ApplyImageWatermark(pdfDocument, stamp, settings, cancellationToken);
                        cancellationToken.ThrowIfCancellationRequested();

                        string fileName = Path.GetFileNameWithoutExtension(filePath);
                        // The output keeps the input's base name, and a clash with an existing
                        // file adds a counter. Two inputs with the same name from different
                        // folders therefore do not overwrite each other.
                        string outputFilePath = GetUniqueOutputPath(outputPath, fileName, "pdf");
                        pdfDocument.Save(outputFilePath);
                    }

                    cancellationToken.ThrowIfCancellationRequested();
                }
                catch (OperationCanceledException ex)
                {
                    logger.WriteLog("Operation cancelled: " + ex.Message);
                    // Rethrown so the cancellation leaves the loop and reaches Genrate, instead of
                    // being counted as a failed file.
                    throw;
                }
                catch (Exception ex)
                {
                    logger.WriteLog(ex.ToString());
                    // Only the file name, not the full path, goes into the summary.
                    failedFiles.Add(Path.GetFileName(filePath));
                }
            }
            // A single exception at the end lists every failed file, for example "Watermark could
            // not be added to: a.pdf, b.pdf". Genrate shows its message.
            if (failedFiles.Count > 0)
                throw new Exception("Watermark could not be added to: " + string.Join(", ", failedFiles));
        }

        /// <summary>
        /// Builds an ImageStamp from the image path, with opacity clamped to 0..1 and the rotation
        /// sign applied. The magnitude is taken first, so RotationValue -30 gives 30 with sign "+"
        /// and -30 with sign "-". Background is true only for the exact layer text "Under The PDF
        /// Text"; any other value draws the image over the page content. Size and position are set
        /// later.
        /// </summary>
        private ImageStamp CreateImageWatermark(ImageWaterMarkViewModel settings)
        {
            try
            {
                string imagePath = settings.ImagePath;
                var imageStamp = new ImageStamp(imagePath)
                {
                    Opacity = Math.Clamp(settings.Opacity, 0, 1)
                };
                double angle = Math.Abs(settings.RotationValue);
                if (settings.RotationSign == "-")
                {
                    angle = -angle;
                }

                imageStamp.RotateAngle = angle;
                imageStamp.Background = settings.Layer == "Under The PDF Text";

                return imageStamp;
            }
            catch (Exception ex)
            {
                logger.WriteLog(ex.ToString());
                // Wraps the error with the image path so the log shows which image failed. The
                // inner exception keeps the original cause.
                throw new Exception($"Error creating image watermark from '{settings?.ImagePath}'.", ex);
            }
        }

        /// <summary>
        /// Places the image stamp in a fixed order. A document with no pages is left unchanged and
        /// a "None" rotation zeroes the angle. The size is then fitted to page one and the position
        /// set, and finally either the mosaic path runs or one stamp is added per selected page.
        /// The same ImageStamp object is added to each selected page, so all of them get identical
        /// size and placement.
        /// </summary>
        private void ApplyImageWatermark(Document document, ImageStamp stamp, ImageWaterMarkViewModel settings, CancellationToken cancellationToken)
        {
            try
            {
                int pagesCount = document.Pages.Count;
                if (pagesCount == 0)
                    return;
                // Zero is written into the view model itself, so the rotation value shown in the
                // editor also becomes zero after a run with rotation "None".
                if (settings.Rotation == "None")
                {
                    settings.RotationValue = 0;
                    stamp.RotateAngle = 0;
                }
                // Sizing uses only the first page. In a document with mixed page sizes, every page
                // gets the stamp fitted to page one.
                ConfigureImageSize(stamp, document.Pages[1], settings);
                ConfigureImagePosition(stamp, settings);
                // The mosaic path ignores the position set above, because each tile sets its own
                // alignment and margins.
                if (settings.Mosaic)
                {
                    ApplyMosaicImageWatermark(document, stamp, settings, cancellationToken);
                    return;
                }
                // Page numbers here start at 1, so page 1 is the first page and pagesCount is the
                // last. Any unrecognised choice falls through to all pages.
                switch (settings.AddWatermarkOn)
                {
                    case "First Page":
                        cancellationToken.ThrowIfCancellationRequested();
                        document.Pages[1].AddStamp(stamp);
                        break;
                    case "Last Page":
                        cancellationToken.ThrowIfCancellationRequested();
                        document.Pages[pagesCount].AddStamp(stamp);
                        break;
                    // Stepping by two from 1 and from 2 gives pages 1, 3, 5 and 2, 4, 6. A
                    // one-page document has no even pages, so the even choice adds nothing.
                    case "Odd Pages":
                        for (int i = 1; i <= pagesCount; i += 2)
                        {
                            cancellationToken.ThrowIfCancellationRequested();
                            document.Pages[i].AddStamp(stamp);
                        }
                        break;
                    case "Even Pages":
                        for (int i = 2; i <= pagesCount; i += 2)
                        {
                            cancellationToken.ThrowIfCancellationRequested();
                            document.Pages[i].AddStamp(stamp);
                        }
                        break;
                    case "All Pages":
                    default:
                        for (int i = 1; i <= pagesCount; i++)
                        {
                            cancellationToken.ThrowIfCancellationRequested();
                            document.Pages[i].AddStamp(stamp);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                logger.WriteLog(ex.ToString());
                throw;
            }
        }

        /// <summary>
        /// Uses the same page selection as ApplyImageWatermark, but each chosen page gets a full
        /// grid of tiles from ApplyMosaicToPage instead of a single stamp.
        /// </summary>
        private void ApplyMosaicImageWatermark(Document document, ImageStamp stamp, ImageWaterMarkViewModel settings, CancellationToken cancellationToken)
        {
            try
            {
                int pagesCount = document.Pages.Count;
                if (pagesCount == 0)
                    return;
                switch (settings.AddWatermarkOn)
                {
                    case "First Page":
                        cancellationToken.ThrowIfCancellationRequested();
                        ApplyMosaicToPage(document.Pages[1], stamp, settings, cancellationToken);
                        break;
                    case "Last Page":
                        cancellationToken.ThrowIfCancellationRequested();
                        ApplyMosaicToPage(document.Pages[pagesCount], stamp, settings, cancellationToken);
                        break;
                    case "Odd Pages":
                        for (int i = 1; i <= pagesCount; i += 2)
                        {
                            cancellationToken.ThrowIfCancellationRequested();
                            ApplyMosaicToPage(document.Pages[i], stamp, settings, cancellationToken);
                        }
                        break;
                    case "Even Pages":
                        for (int i = 2; i <= pagesCount; i += 2)
                        {
                            cancellationToken.ThrowIfCancellationRequested();
                            ApplyMosaicToPage(document.Pages[i], stamp, settings, cancellationToken);
                        }
                        break;
                    case "All Pages":
                    default:
                        for (int i = 1; i <= pagesCount; i++)
                        {
                            cancellationToken.ThrowIfCancellationRequested();
                            ApplyMosaicToPage(document.Pages[i], stamp, settings, cancellationToken);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                logger.WriteLog(ex.ToString());
                throw;
            }
        }
        /// <summary>
        /// Tiles the page with new image stamps the size of the already fitted original. Tiling
        /// starts at the bottom-left corner and steps right and up. Each tile takes its opacity,
        /// rotation and layer from the view model, so other properties of the original stamp do not
        /// carry over.
        /// </summary>
        private void ApplyMosaicToPage(Page page, ImageStamp originalStamp, ImageWaterMarkViewModel settings, CancellationToken cancellationToken)
        {
            try
            {
                cancellationToken.ThrowIfCancellationRequested();

                double pageWidth = page.Rect.Width;
                double pageHeight = page.Rect.Height;

                // These are the sizes set by ConfigureImageSize. If either one is not positive,
                // the page gets no tiles.
                double stampWidth = originalStamp.Width;
                double stampHeight = originalStamp.Height;
                if (stampWidth <= 0 || stampHeight <= 0) return;
                // The gap between tiles is 0.8 times the tile size, so each step is 1.8 times the
                // size. For example, a 100 by 50 tile on a 612 by 792 page gives stepX 180 and
                // stepY 90. Columns fall at x 0, 180, 360 and 540 and rows at y 0, 90 up to 720, a
                // 4 by 9 grid of 36 tiles.
                double horizontalGap = stampWidth * 0.8;
                double verticalGap = stampHeight * 0.8;
                double stepX = stampWidth + horizontalGap;
                double stepY = stampHeight + verticalGap;
                if (stepX <= 0 || stepY <= 0) return;

                // A tile starts at every coordinate below the page size, so the last row and
                // column may reach past the page edge.
                for (double y = 0; y < pageHeight; y += stepY)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    for (double x = 0; x < pageWidth; x += stepX)
                    {
                        cancellationToken.ThrowIfCancellationRequested();
                        // Each tile gets a separate stamp because each one needs its own margins.
                        var mosaicStamp = new ImageStamp(settings.ImagePath)
                        {
                            Width = stampWidth,
                            Height = stampHeight,
                            Opacity = Math.Clamp(settings.Opacity, 0, 1),
                        };
                        double angle = Math.Abs(settings.RotationValue);
                        if (settings.RotationSign == "-") angle = -angle;
                        mosaicStamp.RotateAngle = angle;
                        mosaicStamp.Background = settings.Layer == "Under The PDF Text";
                        // Left and bottom alignment make the margins act as x and y offsets from
                        // the bottom-left corner.
                        mosaicStamp.HorizontalAlignment = HorizontalAlignment.Left;
                        mosaicStamp.VerticalAlignment = VerticalAlignment.Bottom;
                        mosaicStamp.LeftMargin = x;
                        mosaicStamp.BottomMargin = y;
                        page.AddStamp(mosaicStamp);
                    }
                }
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                logger.WriteLog($"Error applying mosaic image watermark: {ex}");
                throw;
            }
        }
        /// <summary>
        /// Fits the stamp to the page in one of two ways and writes the new width and height back
        /// to the stamp. Errors are logged and swallowed, leaving the size as it was.
        /// </summary>
        private void ConfigureImageSize(ImageStamp stamp, Page page, ImageWaterMarkViewModel settings)
        {
            try
            {
                double watermarkWidth = stamp.Width;
                double watermarkHeight = stamp.Height;
                // A stamp that reports no positive size is left unchanged, which also prevents a
                // division by zero below.
                if (watermarkWidth <= 0 || watermarkHeight <= 0)
                    return;
                // Without ImageScale, the image must fit within 30 percent of the page in each
                // direction and is never enlarged. For example, a 612 by 792 page and a 1000 by
                // 500 image give limits of 183.6 by 237.6 and scales of 0.1836 and 0.4752; the
                // smaller scale gives 183.6 by 91.8. A 100 by 50 image gets a scale above 1, which
                // is capped to 1, so it stays 100 by 50.
                if (!settings.ImageScale)
                {
                    double maxWidth = page.Rect.Width * 0.3;
                    double maxHeight = page.Rect.Height * 0.3;

                    double scaleX = maxWidth / watermarkWidth;
                    double scaleY = maxHeight / watermarkHeight;
                    double scale = Math.Min(scaleX, scaleY);
                    scale = Math.Min(scale, 1);

                    stamp.Width = watermarkWidth * scale;
                    stamp.Height = watermarkHeight * scale;
                }
                else
                {
                    // With ImageScale, the image fills the page less 20 on each side, keeping its
                    // aspect ratio, and may be enlarged. For a 612 by 792 page the target is 572
                    // by 752. A 200 by 100 image then gets scales of 2.86 and 7.52 and becomes 572
                    // by 286.
                    double availableWidth = page.Rect.Width;
                    double availableHeight = page.Rect.Height;

                    double margin = 20;
                    double targetWidth = availableWidth - margin * 2;
                    double targetHeight = availableHeight - margin * 2;

                    // A page no wider or taller than 40 leaves the size unchanged.
                    if (targetWidth <= 0 || targetHeight <= 0)
                        return;

                    double scaleX = targetWidth / watermarkWidth;
                    double scaleY = targetHeight / watermarkHeight;
                    double scale = Math.Min(scaleX, scaleY);

                    stamp.Width = watermarkWidth * scale;
                    stamp.Height = watermarkHeight * scale;
                }
            }
            catch (Exception ex)
            {
                logger.WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// Sets alignment and margins from the horizontal and vertical settings. Distances below
        /// zero become zero. Center, or any unrecognised value, centres the stamp and leaves that
        /// axis's margin unset. Errors are logged and swallowed.
        /// </summary>
        private void ConfigureImagePosition(ImageStamp stamp, ImageWaterMarkViewModel settings)
        {
            try
            {
                // Horizontal Position
                switch (settings.HorizontalFrom)
                {
                    case "Left":
                        stamp.HorizontalAlignment = Aspose.Pdf.HorizontalAlignment.Left;
                        stamp.LeftMargin = Math.Max(0, settings.HorizontalDistance);
                        break;
                    case "Right":
                        stamp.HorizontalAlignment = Aspose.Pdf.HorizontalAlignment.Right;
                        stamp.RightMargin = Math.Max(0, settings.HorizontalDistance);
                        break;
                    case "Center":
                    default:
                        stamp.HorizontalAlignment = Aspose.Pdf.HorizontalAlignment.Center;
                        break;
                }
                switch (settings.VerticalFrom)
                {
                    case "Top":
                        stamp.VerticalAlignment = Aspose.Pdf.VerticalAlignment.Top;
                        stamp.TopMargin = Math.Max(0, settings.VerticalDistance);
                        break;
                    case "Bottom":
                        stamp.VerticalAlignment = Aspose.Pdf.VerticalAlignment.Bottom;
                        stamp.BottomMargin = Math.Max(0, settings.VerticalDistance);
                        break;
                    case "Center":
                    default:
                        stamp.VerticalAlignment = Aspose.Pdf.VerticalAlignment.Center;
                        break;
                }
            }
            catch (Exception ex)
            {
                logger.WriteLog(ex.ToString());
            }
        }
        #endregion
        #region ---- Window Buttons -------
        /// <summary>
        /// Grays the minimise, maximise and close items in the window's system menu through user32,
        /// alongside the IsEnabled = false that Genrate sets. Errors are only logged, so a failure
        /// here does not stop the run.
        /// </summary>
        private void DisableWindowButtons(Window window)
        {
            try
            {
                var windowHandle = new WindowInteropHelper(window).Handle;
                IntPtr hMenu = GetSystemMenu(windowHandle, false);
                EnableMenuItem(hMenu, SC_MINIMIZE, MF_GRAYED);
                EnableMenuItem(hMenu, SC_MAXIMIZE, MF_GRAYED);
                EnableMenuItem(hMenu, SC_CLOSE, MF_GRAYED);
            }
            catch(Exception ex)
            {
                logger.WriteLog(ex.ToString());
            }
        }
        /// <summary>
        /// Reverses DisableWindowButtons. It is called from the progress window's Closed handler
        /// before the parent is re-enabled.
        /// </summary>
        private void EnableWindowButtons(Window window)
        {
            try
            {
                var windowHandle = new WindowInteropHelper(window).Handle;
                IntPtr hMenu = GetSystemMenu(windowHandle, false);
                EnableMenuItem(hMenu, SC_MINIMIZE, MF_ENABLED);
                EnableMenuItem(hMenu, SC_MAXIMIZE, MF_ENABLED);
                EnableMenuItem(hMenu, SC_CLOSE, MF_ENABLED);
            }
            catch(Exception ex)
            {
                logger.WriteLog(ex.ToString());
            }
        }
        /// <summary>
        /// Win32 imports that reach the system menu of a window handle obtained through
        /// WindowInteropHelper.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);

        [DllImport("user32.dll")]
        private static extern bool EnableMenuItem(IntPtr hMenu, uint uIDEnableItem, uint uEnable);
        /// <summary>
        /// Identifiers of the system-menu items, and the enable states passed to EnableMenuItem.
        /// </summary>
        private const uint SC_MINIMIZE = 0xF020;
        private const uint SC_MAXIMIZE = 0xF030;
        private const uint SC_CLOSE = 0xF060;
        private const uint MF_BYCOMMAND = 0x00000000;
        private const uint MF_GRAYED = 0x00000002;
        private const uint MF_ENABLED = 0x00000000;

        #endregion
        #region ------ Watermark Generation For Text ------
        /// <summary>
        /// Worker for text watermarks. It uses the same per-file loop as the image worker: open
        /// with the password if one is given, add demo stamps when unlicensed, build one TextStamp,
        /// place it, save under a unique name, collect failures and rethrow cancellation.
        /// </summary>
        internal void GenerateWatermarkFiles(IEnumerable<FileItem> files, WatermarkSettings settings, string outputPath, CancellationToken cancellationToken)
        {
            var failedFiles = new List<string>();
            foreach (var file in files)
            {
                cancellationToken.ThrowIfCancellationRequested();
                if (file == null || string.IsNullOrWhiteSpace(file.FilePath) || !File.Exists(file.FilePath))
                    continue;
                string filePath = file.FilePath;
                string password = file.Password;

                try
                {
                    // A password made only of whitespace counts as none here, so the file is
                    // opened without a password.
                    Document pdfDocument = !string.IsNullOrWhiteSpace(password)
                        ? new Document(filePath, password)
                        : new Document(filePath);

                    using (pdfDocument)
                    {
                        cancellationToken.ThrowIfCancellationRequested();

                        if (m_ToolVersion != LicenseApi.ToolVersion.FULL)
                        {
                            ApplyDemoWatermark(pdfDocument, cancellationToken);
                        }

                        // Built once per document from the same settings. ApplyWatermark then sets
                        // its position.
                        TextStamp stamp = CreateTextWatermark(settings);
                        cancellationToken.ThrowIfCancellationRequested();

                        ApplyWatermark(pdfDocument, stamp, settings, cancellationToken);
                        cancellationToken.ThrowIfCancellationRequested();

                        string fileName = Path.GetFileNameWithoutExtension(filePath);
                        string outputFilePath = GetUniqueOutputPath(outputPath, fileName, "pdf");
                        pdfDocument.Save(outputFilePath);
                    }
                    cancellationToken.ThrowIfCancellationRequested();
                }
                catch (OperationCanceledException ex)
                {
                    logger.WriteLog("Operation cancelled: " + ex.Message);
                    throw;
                }
                catch (Exception ex)
                {
                    logger.WriteLog(ex.ToString());
                    failedFiles.Add(Path.GetFileName(filePath));
                }
            }
            if (failedFiles.Count > 0)
                throw new Exception("Watermark could not be added to: " + string.Join(", ", failedFiles));
        }

        /// <summary>
        /// Builds a TextStamp from the text settings: the font by name with Helvetica as fallback,
        /// a size of at least 1, the style and colour, opacity clamped to 0..1 and a signed
        /// rotation. Errors are logged and rethrown, so the caller records the file as failed.
        /// </summary>
        private TextStamp CreateTextWatermark(WatermarkSettings settings)
        {
            try
            {
                Font repositoryFont;
                try
                {
                    // If FindFont throws for the named font, Helvetica is used instead. If that
                    // also throws, the outer catch logs and rethrows.
                    repositoryFont = FontRepository.FindFont(settings.FontFamily);
                }
                catch
                {
                    repositoryFont = FontRepository.FindFont("Helvetica");
                }

                // A font size below 1, including zero or a negative value, becomes 1. For example,
                // 0.5 becomes 1 and 24 stays 24.
                var textState = new TextState
                {
                    Font = repositoryFont,
                    FontSize = (float)Math.Max(1, settings.FontSize),
                };
                // Style names must match exactly. Any other value, including null, gives regular
                // text.
                switch (settings.FontStyle)
                {
                    case "Bold":
                        textState.FontStyle = FontStyles.Bold;
                        break;
                    case "Italic":
                        textState.FontStyle = FontStyles.Italic;
                        break;
                    case "Bold Italic":
                        textState.FontStyle = FontStyles.Bold | FontStyles.Italic;
                        break;
                    // Underline is a flag separate from FontStyle, so the underline option gives
                    // regular weight with the underline set.
                    case "Underline":
                        textState.FontStyle = FontStyles.Regular;
                        textState.Underline = true;
                        break;
                    default:
                        textState.FontStyle = FontStyles.Regular;
                        break;
                }

                // The colour name is looked up among the known System.Drawing colour names by
                // ConvertToAsposeColor.
                textState.ForegroundColor = ConvertToAsposeColor(settings.FontColor);
                var stamp = new TextStamp(settings.WatermarkText, textState)
                {
                    Opacity = Math.Clamp(settings.Opacity, 0, 1),
                };

                double angle = Math.Abs(settings.RotationValue);
                if (settings.RotationSign == "-")
                {
                    angle = -angle;
                }

                stamp.RotateAngle = angle;
                // Only the exact layer text puts the stamp behind the page content.
                stamp.Background = settings.Layer == "Under The PDF Text";

                return stamp;
            }
            catch (Exception ex)
            {
                logger.WriteLog($"Error creating text watermark: {ex}");
                throw;
            }
        }

        /// <summary>
        /// Places the text stamp. It returns at once on a document with no pages, zeroes the
        /// rotation for "None" and sets the position. It then either tiles the stamp through
        /// ApplyMosaicWatermark or adds the same stamp to each selected page. Errors are logged and
        /// rethrown.
        /// </summary>
        private void ApplyWatermark(Document document, TextStamp stamp, WatermarkSettings settings, CancellationToken cancellationToken)
        {
            try
            {
                int pagesCount = document.Pages.Count;
                if (pagesCount == 0) return;
                // Zero is written into the settings object as well as the stamp.
                if (settings.Rotation == "None")
                {
                    settings.RotationValue = 0;
                    stamp.RotateAngle = 0;
                }
                // The position is set before the mosaic branch, but the mosaic copies replace
                // alignment and margins with their own.
                ConfigurePosition(stamp, settings);

                if (settings.Mosaic)
                {
                    ApplyMosaicWatermark(document, stamp, settings, cancellationToken);
                    return;
                }
                switch (settings.AddWatermarkOn)
                {
                    case "First Page":
                        cancellationToken.ThrowIfCancellationRequested();
                        document.Pages[1].AddStamp(stamp);
                        break;
                    case "Last Page":
                        cancellationToken.ThrowIfCancellationRequested();
                        document.Pages[pagesCount].AddStamp(stamp);
                        break;
                    // All Pages and the default branch do the same thing, so an unrecognised
                    // choice stamps every page.
                    case "All Pages":
                        cancellationToken.ThrowIfCancellationRequested();
                        for (int i = 1; i <= pagesCount; i++)
                        {
                            cancellationToken.ThrowIfCancellationRequested();
                            document.Pages[i].AddStamp(stamp);
                        };
                        break;
                    case "Odd Pages":
                        cancellationToken.ThrowIfCancellationRequested();
                        for (int i = 1; i <= pagesCount; i += 2)
                        {
                            cancellationToken.ThrowIfCancellationRequested();
                            document.Pages[i].AddStamp(stamp);
                        };
                        break;
                    case "Even Pages":
                        cancellationToken.ThrowIfCancellationRequested();
                        for (int i = 2; i <= pagesCount; i += 2)
                        {
                            cancellationToken.ThrowIfCancellationRequested();
                            document.Pages[i].AddStamp(stamp);
                        };
                        break;
                    default:
                        for (int i = 1; i <= pagesCount; i++)
                        {
                            cancellationToken.ThrowIfCancellationRequested();
                            document.Pages[i].AddStamp(stamp);
                        };
                        break;
                }
            }
            catch (Exception ex)
            {
                logger.WriteLog($"Error creating watermark: {ex}");
                throw;
            }
        }

        /// <summary>
        /// Tiles text stamps on a fixed grid that does not depend on the text's size. The target
        /// pages are picked as a sequence first. Each page is then filled starting 60 in on both
        /// axes, in steps of 180 across and 120 down.
        /// </summary>
        private void ApplyMosaicWatermark(Document document, TextStamp originalStamp, WatermarkSettings settings, CancellationToken cancellationToken)
        {
            try
            {
                int pagesCount = document.Pages.Count;
                if (pagesCount == 0) return;
                // The spacing is fixed in page units and does not depend on font size, so large
                // text can overlap between tiles.
                double horizontalSpacing = 180;
                double verticalSpacing = 120;

                IEnumerable<int> targetPages;
                switch (settings.AddWatermarkOn)
                {
                    case "First Page":
                        targetPages = new[] { 1 };
                        break;
                    case "Last Page":
                        targetPages = new[] { pagesCount };
                        break;
                    case "Odd Pages":
                        // Odd pages are those with an odd 1-based number, and the range starts at
                        // 1 to match the page numbering. A one-page document has no even pages, so
                        // the even choice tiles nothing.
                        targetPages = Enumerable.Range(1, pagesCount).Where(p => p % 2 != 0);
                        break;
                    case "Even Pages":
                        targetPages = Enumerable.Range(1, pagesCount).Where(p => p % 2 == 0);
                        break;
                    case "All Pages":
                    default:
                        targetPages = Enumerable.Range(1, pagesCount);
                        break;
                }

                foreach (int pageIndex in targetPages)
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    Page page = document.Pages[pageIndex];
                    double pageWidth = page.Rect.Width;
                    double pageHeight = page.Rect.Height;
                    // The copies align to the top, so y counts down from the top edge. On a 612 by
                    // 792 page, x takes 60, 240, 420 and 600 and y takes 60, 180 up to 780, a 4 by
                    // 7 grid of 28 stamps.
                    double startX = 60;
                    double startY = 60;

                    for (double y = startY; y < pageHeight; y += verticalSpacing)
                    {
                        cancellationToken.ThrowIfCancellationRequested();
                        for (double x = startX; x < pageWidth; x += horizontalSpacing)
                        {
                            cancellationToken.ThrowIfCancellationRequested();
                            // Each tile is a new stamp that carries its own margins.
                            TextStamp mosaicStamp = CreateMosaicStamp(originalStamp, x, y);
                            page.AddStamp(mosaicStamp);
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                logger.WriteLog($"Error applying mosaic watermark: {ex}");
                throw;
            }
        }

        /// <summary>
        /// Copies the text, text state, opacity, rotation and layer from the original stamp. It
        /// places the copy by its left and top margins, measured from the top-left corner. Errors
        /// are logged and rethrown.
        /// </summary>
        private TextStamp CreateMosaicStamp(TextStamp originalStamp, double x, double y)
        {
            try
            {
                var stamp = new TextStamp(originalStamp.Value, originalStamp.TextState)
                {
                    Opacity = originalStamp.Opacity,
                    RotateAngle = originalStamp.RotateAngle,
                    Background = originalStamp.Background,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Top,
                    LeftMargin = x,
                    TopMargin = y
                };
                return stamp;
            }
            catch (Exception ex)
            {
                logger.WriteLog($"Error creating mosaic stamp: {ex}");
                throw;
            }
        }

        /// <summary>
        /// Position setup for the text stamp. Unlike the image and date/time versions, an
        /// unrecognised value falls back to left and top with no margin instead of the centre.
        /// Errors are also rethrown here rather than swallowed.
        /// </summary>
        private void ConfigurePosition(TextStamp stamp, WatermarkSettings settings)
        {
            try
            {
                switch (settings.HorizontalFrom)
                {
                    case "Left":
                        stamp.HorizontalAlignment = HorizontalAlignment.Left;
                        stamp.LeftMargin = Math.Max(0, settings.HorizontalDistance);
                        break;
                    case "Right":
                        stamp.HorizontalAlignment = HorizontalAlignment.Right;
                        stamp.RightMargin = Math.Max(0, settings.HorizontalDistance);
                        break;
                    case "Center":
                        stamp.HorizontalAlignment = HorizontalAlignment.Center;
                        break;
                    default:
                        stamp.HorizontalAlignment = HorizontalAlignment.Left;
                        break;
                }
                switch (settings.VerticalFrom)
                {
                    case "Top":
                        stamp.VerticalAlignment = VerticalAlignment.Top;
                        stamp.TopMargin = Math.Max(0, settings.VerticalDistance);
                        break;
                    case "Bottom":
                        stamp.VerticalAlignment = VerticalAlignment.Bottom;
                        stamp.BottomMargin = Math.Max(0, settings.VerticalDistance);
                        break;
                    case "Center":
                        stamp.VerticalAlignment = VerticalAlignment.Center;
                        break;
                    default:
                        stamp.VerticalAlignment = VerticalAlignment.Top;
                        break;
                }
            }
            catch (Exception ex)
            {
                logger.WriteLog($"{ex}");
                throw;
            }
        }
        /// <summary>
        /// Turns a colour name into an Aspose colour. A blank name gives black, as does a name that
        /// is not a known colour, such as a hex string like #FF0000, or any exception. Known names
        /// are scaled from 0..255 to 0..1; for example "Red" is 255, 0, 0 and becomes 1, 0, 0.
        /// </summary>
        private Color ConvertToAsposeColor(string colorName)
        {
            if (string.IsNullOrWhiteSpace(colorName))
            {
                return Color.Black;
            }

            try
            {
                var systemColor = System.Drawing.Color.FromName(colorName);
                // FromName does not throw on an unknown name. It returns a colour whose
                // IsKnownColor is false, which this check catches.
                if (!systemColor.IsKnownColor)
                {
                    return Color.Black;
                }

                // Alpha is dropped. Only red, green and blue are converted.
                return Color.FromRgb(
                    systemColor.R / 255.0,
                    systemColor.G / 255.0,
                    systemColor.B / 255.0);
            }
            catch
            {
                return Color.Black;
            }
        }

        #endregion
        #region ------ Watermark Generation For DateTime ------- 
        /// <summary>
        /// Worker for date/time watermarks, with the same per-file loop, failure list and
        /// cancellation handling as the other two workers. The stamp text is the time at which
        /// CreateDateTimeWatermark runs for each document.
        /// </summary>
        internal void GenerateDateTimeWatermarkFiles(IEnumerable<FileItem> filePaths, DateTimeWatermarkViewModel settings, string outputPath, CancellationToken cancellationToken)
        {
            var failedFiles = new List<string>();
            foreach (var file in filePaths)
            {
                cancellationToken.ThrowIfCancellationRequested();
                if (file == null || string.IsNullOrWhiteSpace(file.FilePath) || !File.Exists(file.FilePath))
                    continue;
                string filePath = file.FilePath;
                string password = file.Password;

                try
                {
                    // An empty password opens the file without one. A password made only of
                    // whitespace is passed on as it is.
                    Document pdfDocument = !string.IsNullOrEmpty(password)
                        ? new Document(filePath, password)
                        : new Document(filePath);

                    using (pdfDocument)
                    {

                        cancellationToken.ThrowIfCancellationRequested();

                        if (m_ToolVersion != LicenseApi.ToolVersion.FULL)
                        {
                            ApplyDemoWatermark(pdfDocument, cancellationToken);
                        }

                        // Called once per document, so each output file carries the time at which
                        // its own stamp was built.
                        TextStamp stamp = CreateDateTimeWatermark(settings);

                        cancellationToken.ThrowIfCancellationRequested();

                        ApplyDateTimeWatermark(pdfDocument, stamp, settings, cancellationToken);

                        cancellationToken.ThrowIfCancellationRequested();

                        string fileName = Path.GetFileNameWithoutExtension(filePath);
                        string outputFilePath = GetUniqueOutputPath(outputPath, fileName, "pdf");

                        pdfDocument.Save(outputFilePath);

                    }
                }

                catch (OperationCanceledException ex)
                {
                    logger.WriteLog(ex.ToString());
                    throw;
                }

                catch (Exception ex)
                {
                    logger.WriteLog(ex.ToString());
                    failedFiles.Add(Path.GetFileName(filePath));
                }
            }
            if (failedFiles.Count > 0)
                throw new Exception("Watermark could not be added to: " + string.Join(", ", failedFiles));
        }

        /// <summary>
        /// Builds a TextStamp whose text is the current local time in the configured format. It
        /// then applies font, size, colour, style, opacity, rotation and layer as the text path
        /// does. The mosaic path calls it once per tile. Errors are logged and rethrown.
        /// </summary>
        private TextStamp CreateDateTimeWatermark(DateTimeWatermarkViewModel settings)
        {
            try
            {
                string dateTimeText;
                try
                {
                    // A null or empty format gives the current culture's general pattern. A format
                    // that ToString rejects throws and sends control to the fallback below.
                    dateTimeText = System.DateTime.Now.ToString(settings.DateFormat);
                }
                catch
                {
                    // The fallback pattern is day, month and four-digit year separated by hyphens.
                    dateTimeText = System.DateTime.Now.ToString("dd-MM-yyyy");
                }

                Font repositoryFont;
                try
                {
                    repositoryFont = FontRepository.FindFont(settings.FontFamily);
                }
                catch
                {
                    repositoryFont = FontRepository.FindFont("Helvetica");
                }

                var textState = new TextState
                {
                    Font = repositoryFont,
                    FontSize = (float)Math.Max(1, settings.FontSize),
                    ForegroundColor = ConvertToAsposeColor(settings.FontColor),
                };

                // Style names are trimmed first. "Bold Italic" is not one of these cases, so on
                // this path it gives regular text.
                textState.Underline = false;
                switch (settings.FontStyle?.Trim())
                {
                    case "Bold":
                        textState.FontStyle = FontStyles.Bold;
                        break;
                    case "Italic":
                        textState.FontStyle = FontStyles.Italic;
                        break;
                    case "Underline":
                        textState.FontStyle = FontStyles.Regular;
                        textState.Underline = true;
                        break;
                    case "Normal":
                    case "Regular":
                    default:
                        textState.FontStyle = FontStyles.Regular;
                        textState.Underline = false;
                        break;
                }

                // Opacity is clamped to 0..1, so values outside that range become 0 or 1.
                var stamp = new TextStamp(dateTimeText, textState)
                {
                    Opacity = Math.Clamp(settings.Opacity, 0, 1)
                };
                double angle = Math.Abs(settings.RotationValue);
                if (settings.RotationSign == "-")
                {
                    angle = -angle;
                }

                stamp.RotateAngle = angle;
                stamp.Background = settings.Layer == "Under The PDF Text";
                return stamp;
            }
            catch (Exception ex)
            {
                logger.WriteLog($"Error creating date/time watermark: {ex}");
                throw;
            }
        }

        /// <summary>
        /// Same structure as ApplyWatermark, applied to the date/time stamp. Here the position is
        /// set by ConfigureDateTimePosition, which swallows its errors, and the mosaic path builds
        /// fresh stamps for each tile.
        /// </summary>
        private void ApplyDateTimeWatermark(Document document, TextStamp stamp, DateTimeWatermarkViewModel settings, CancellationToken cancellationToken)
        {
            try
            {
                cancellationToken.ThrowIfCancellationRequested();
                int pagesCount = document.Pages.Count;
                if (pagesCount == 0)
                    return;
                // Zero is written into the date/time view model, which is the live object passed
                // from Genrate.
                if (settings.Rotation == "None")
                {
                    settings.RotationValue = 0;
                    stamp.RotateAngle = 0;
                }
                // Called before the mosaic branch as in the text path, but the tiles set their own
                // alignment and margins.
                ConfigureDateTimePosition(stamp, settings, cancellationToken);
                if (settings.Mosaic)
                {
                    ApplyMosaicDateTimeWatermark(document, stamp, settings, cancellationToken);
                    return;
                }
                switch (settings.AddWatermarkOn)
                {
                    case "First Page":
                        cancellationToken.ThrowIfCancellationRequested();
                        document.Pages[1].AddStamp(stamp);
                        break;
                    case "Last Page":
                        cancellationToken.ThrowIfCancellationRequested();
                        document.Pages[pagesCount].AddStamp(stamp);
                        break;
                    case "Odd Pages":
                        cancellationToken.ThrowIfCancellationRequested();
                        for (int i = 1; i <= pagesCount; i += 2)
                        {
                            cancellationToken.ThrowIfCancellationRequested();
                            document.Pages[i].AddStamp(stamp);
                        }
                        break;
                    case "Even Pages":
                        cancellationToken.ThrowIfCancellationRequested();
                        for (int i = 2; i <= pagesCount; i += 2)
                        {
                            cancellationToken.ThrowIfCancellationRequested();
                            document.Pages[i].AddStamp(stamp);
                        }
                        break;
                    case "All Pages":
                    default:
                        for (int i = 1; i <= pagesCount; i++)
                        {
                            cancellationToken.ThrowIfCancellationRequested();
                            document.Pages[i].AddStamp(stamp);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                logger.WriteLog(ex.ToString());
                throw;
            }
        }

        /// <summary>
        /// Chooses pages the same way as the other mosaic methods and fills each chosen page
        /// through ApplyMosaicDateTimeToPage. Cancellation is rethrown without being logged.
        /// </summary>
        private void ApplyMosaicDateTimeWatermark(Document document, TextStamp originalStamp, DateTimeWatermarkViewModel settings, CancellationToken cancellationToken)
        {
            try
            {
                int pagesCount = document.Pages.Count;
                if (pagesCount == 0)
                    return;
                switch (settings.AddWatermarkOn)
                {
                    case "First Page":
                        cancellationToken.ThrowIfCancellationRequested();
                        ApplyMosaicDateTimeToPage(document.Pages[1], originalStamp, settings, cancellationToken);
                        break;
                    case "Last Page":
                        cancellationToken.ThrowIfCancellationRequested();
                        ApplyMosaicDateTimeToPage(document.Pages[pagesCount], originalStamp, settings, cancellationToken);
                        break;
                    case "Odd Pages":
                        for (int i = 1; i <= pagesCount; i += 2)
                        {
                            cancellationToken.ThrowIfCancellationRequested();
                            ApplyMosaicDateTimeToPage(document.Pages[i], originalStamp, settings, cancellationToken);
                        }
                        break;
                    case "Even Pages":
                        for (int i = 2; i <= pagesCount; i += 2)
                        {
                            cancellationToken.ThrowIfCancellationRequested();
                            ApplyMosaicDateTimeToPage(document.Pages[i], originalStamp, settings, cancellationToken);
                        }
                        break;
                    case "All Pages":
                    default:
                        for (int i = 1; i <= pagesCount; i++)
                        {
                            cancellationToken.ThrowIfCancellationRequested();
                            ApplyMosaicDateTimeToPage(document.Pages[i], originalStamp, settings, cancellationToken);
                        }
                        break;
                }
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                logger.WriteLog($"Error applying mosaic date/time watermark: {ex}");
                throw;
            }
        }

        /// <summary>
        /// Tiles fresh date/time stamps from the bottom-left corner. The step is based on the
        /// original stamp's reported size, or on 100 by 30 when that size is not positive. The gaps
        /// are 0.8 of the width and 1.5 of the height.
        /// </summary>
        private void ApplyMosaicDateTimeToPage(Page page, TextStamp originalStamp, DateTimeWatermarkViewModel settings, CancellationToken cancellationToken)
        {
            try
            {
                cancellationToken.ThrowIfCancellationRequested();
                double pageWidth = page.Rect.Width;
                double pageHeight = page.Rect.Height;
                double stampWidth = originalStamp.Width;
                double stampHeight = originalStamp.Height;
                if (stampWidth <= 0) stampWidth = 100;
                if (stampHeight <= 0) stampHeight = 30;
                // With the 100 by 30 fallback, stepX is 180 and stepY is 75. On a 612 by 792 page
                // this gives x 0, 180, 360, 540 and y 0, 75 up to 750, a 4 by 11 grid of 44
                // stamps. The original stamp's position settings are ignored.
                double horizontalGap = stampWidth * 0.8;
                double verticalGap = stampHeight * 1.5;
                double stepX = stampWidth + horizontalGap;
                double stepY = stampHeight + verticalGap;

                for (double y = 0; y < pageHeight; y += stepY)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    for (double x = 0; x < pageWidth; x += stepX)
                    {
                        cancellationToken.ThrowIfCancellationRequested();
                        // Each tile is rebuilt from the settings and so formats the current time
                        // again. Tiles built on either side of a change in the formatted value can
                        // show different text.
                        TextStamp mosaicStamp = CreateDateTimeWatermark(settings);
                        mosaicStamp.HorizontalAlignment = HorizontalAlignment.Left;
                        mosaicStamp.VerticalAlignment = VerticalAlignment.Bottom;
                        mosaicStamp.LeftMargin = x;
                        mosaicStamp.BottomMargin = y;
                        page.AddStamp(mosaicStamp);
                    }
                }
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                logger.WriteLog($"Error applying mosaic date/time watermark to page: {ex}");
                throw;
            }
        }

        /// <summary>
        /// Position setup for the date/time stamp. It follows the same rules as the image version
        /// and centres the stamp on unrecognised values. Errors are logged and swallowed, so the
        /// stamp keeps whatever alignment it had.
        /// </summary>
        private void ConfigureDateTimePosition(TextStamp stamp, DateTimeWatermarkViewModel settings, CancellationToken cancellationToken)
        {
            try
            {
                switch (settings.HorizontalFrom)
                {
                    case "Left":
                        cancellationToken.ThrowIfCancellationRequested();
                        stamp.HorizontalAlignment = Aspose.Pdf.HorizontalAlignment.Left;
                        stamp.LeftMargin = Math.Max(0, settings.HorizontalDistance);
                        break;
                    case "Right":
                        cancellationToken.ThrowIfCancellationRequested();
                        stamp.HorizontalAlignment = Aspose.Pdf.HorizontalAlignment.Right;
                        stamp.RightMargin = Math.Max(0, settings.HorizontalDistance);
                        break;
                    case "Center":
                    default:
                        stamp.HorizontalAlignment = Aspose.Pdf.HorizontalAlignment.Center;
                        break;
                }
                switch (settings.VerticalFrom)
                {
                    case "Top":
                        cancellationToken.ThrowIfCancellationRequested();
                        stamp.VerticalAlignment = Aspose.Pdf.VerticalAlignment.Top;
                        stamp.TopMargin = Math.Max(0, settings.VerticalDistance);
                        break;
                    case "Bottom":
                        cancellationToken.ThrowIfCancellationRequested();
                        stamp.VerticalAlignment = Aspose.Pdf.VerticalAlignment.Bottom;
                        stamp.BottomMargin = Math.Max(0, settings.VerticalDistance);
                        break;
                    case "Center":
                    default:
                        stamp.VerticalAlignment = Aspose.Pdf.VerticalAlignment.Center;
                        break;
                }
            }
            catch (Exception ex)
            {
                logger.WriteLog(ex.ToString());
            }
        }
        #endregion
        #region --- Demo Watermark Generation For All Files Type -----
        /// <summary>
        /// Adds three copies of the tool name to every page, at the top, centre and bottom, in
        /// 45-point bold dark red at 40 percent opacity over the page content. It runs before the
        /// user's watermark whenever the licence is not FULL. Every exception, including
        /// cancellation, is logged and swallowed here; the caller's next token check then raises
        /// the cancellation.
        /// </summary>
        private void ApplyDemoWatermark(Document document, CancellationToken cancellationToken)
        {
            try
            {
                cancellationToken.ThrowIfCancellationRequested();
                int pageCount = document.Pages.Count;
                cancellationToken.ThrowIfCancellationRequested();
                if (pageCount == 0)
                    return;
                // The demo text is the tool name from the application configuration.
                string demoText = ApplicationConfig.GetObject.GetToolObject().GetToolName();
                Font repositoryFont;
                // Helvetica is tried first, and Arial if FindFont throws. If Arial also fails, the
                // outer catch takes over and the document gets no demo stamps.
                try
                {
                    repositoryFont = FontRepository.FindFont("Helvetica");
                    cancellationToken.ThrowIfCancellationRequested();
                }
                catch
                {
                    repositoryFont = FontRepository.FindFont("Arial");
                    cancellationToken.ThrowIfCancellationRequested();
                }
                // All three stamps share this single text state.
                var demoTextState = new TextState
                {
                    Font = repositoryFont,
                    FontSize = 45,
                    FontStyle = FontStyles.Bold,
                    ForegroundColor = Color.DarkRed,
                };
                cancellationToken.ThrowIfCancellationRequested();
                // The top and bottom stamps sit 20 in from their edges, and the middle one is
                // centred both ways.
                var demoTopStamp = new TextStamp(demoText, demoTextState)
                {
                    Opacity = 0.40,
                    Background = false,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Top,
                    TopMargin = 20,

                };
                cancellationToken.ThrowIfCancellationRequested();
                var demoMiddleStamp = new TextStamp(demoText, demoTextState)
                {
                    Opacity = 0.40,
                    Background = false,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center
                };
                cancellationToken.ThrowIfCancellationRequested();
                var demoBottomStamp = new TextStamp(demoText, demoTextState)
                {
                    Opacity = 0.40,
                    Background = false,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Bottom,
                    BottomMargin = 20
                };
                cancellationToken.ThrowIfCancellationRequested();
                // The same three stamp objects are added to each page.
                for (int i = 1; i <= pageCount; i++)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    Page page = document.Pages[i];
                    page.AddStamp(demoTopStamp);
                    page.AddStamp(demoMiddleStamp);
                    page.AddStamp(demoBottomStamp);
                }
            }
            catch (Exception ex)
            {
                logger.WriteLog(ex.ToString());
            }
        }
        #endregion
        #region --- File Handling methods ------
        /// <summary>
        /// Returns folder\name.extension when no file exists at that path. Otherwise it tries name
        /// (1), name (2) and so on until it finds a path that does not exist. For example, with
        /// report.pdf and report (1).pdf already present, the result is report (2).pdf. Existence
        /// is checked only at the moment of the call.
        /// </summary>
        private static string GetUniqueOutputPath(string outputFolder, string fileName, string extension)
        {
            string filePath = Path.Combine(outputFolder, $"{fileName}.{extension}");
            if (!File.Exists(filePath))
                return filePath;

            // Counting starts at 1, and the loop ends at the first free numbered name.
            int counter = 1;
            while (true)
            {
                string numberedFilePath = Path.Combine(outputFolder, $"{fileName} ({counter}).{extension}");
                if (!File.Exists(numberedFilePath))
                    return numberedFilePath;
                counter++;
            }
        }
        #endregion
    }
}
