/*
 * Backs a WPF window that takes a list of files, lets the user pick output categories and a
 * destination folder, and then runs a batch over every ticked file and category. The constructor
 * reads the licence status once, hooks change handlers onto the file items and selects the first
 * file, which fills Categories through LoadFileTypes. ConvertFiles checks the licence and the
 * inputs, then loops on a worker thread, sending each file and category through ConvertSingle.
 * Each outcome is recorded both in a ConversionAuditService and in a result list, which is copied
 * into ConvertedFolders on the UI thread. Select-all flags and per-item IsSelected values are kept
 * in step by setters that cascade down and handlers that recompute upward.
 */
using Document_Viewer.Commands;
using Document_Viewer.Models;
using Document_Viewer.Services;
using Document_Viewer.Views;
using DocumentOprations.Models;
using DocumentOprations.Services;
using LicenseApi;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using FolderBrowserDialog = System.Windows.Forms.FolderBrowserDialog;
using DialogResult = System.Windows.Forms.DialogResult;

namespace Document_Viewer.ViewModels
{
    public class DocumentConvertervm : INotifyPropertyChanged
    {
        #region Properties

        /// <summary>
        /// Licence tier read from LicenseController in the constructor and again in
        /// RefreshLicenseStatus; ConvertFiles branches on it for the file cap, the Demo stop and
        /// the per-item usage check.
        /// </summary>
        ToolVersion m_ToolVersion;
		private readonly LogGenerator _logger;
		private string _toolversion;
		/// <summary>
		/// Text form of m_ToolVersion for binding; RefreshLicenseStatus sets it, and the
		/// constructor does not.
		/// </summary>
		public string toolversion
		{
			get => _toolversion;
			set
			{
				_toolversion = value;
				OnPropertyChanged(nameof(toolversion));
			}
		}
		/// <summary>
		/// Gets the tool name from application configuration.
		/// </summary>
		public string ToolName
        {
            // Read from configuration on every access and not cached; no change notification is
            // ever raised for it.
            get => ApplicationConfig.GetObject.GetToolObject().GetToolName();

        }
        #endregion

        #region Parameterized Commands
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for the given name; the null-conditional call makes it a no-op
        /// while nothing is subscribed.
        /// </summary>
        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        public RelayCommandGeneric<string> ViewFolderCommand { get; set; }
        public RelayCommand ClearSelectionCommand { get;}

        #endregion
        #region Relay Commands
        private bool _isLoading;
        /// <summary>
        /// Gets or sets a value indicating whether the conversion process is running.
        /// </summary>
        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                _isLoading = value;
                OnPropertyChanged(nameof(IsLoading));
                // IsUiEnabled is computed from _isLoading, so it has to be announced here too, or
                // bindings to it would keep showing the old value.
                OnPropertyChanged(nameof(IsUiEnabled));
            }
        }
        /// <summary>
        /// Indicates whether UI is enabled based on loading state.
        /// </summary>
        public bool IsUiEnabled => !_isLoading;
        private bool _isProcessingFinished;
        /// <summary>
        /// Gets or sets a value indicating whether file conversion has completed.
        /// </summary>
        public bool IsProcessingFinished
        {
            get => _isProcessingFinished;
            set
            {
                _isProcessingFinished = value;
                OnPropertyChanged(nameof(IsProcessingFinished));
            }
        }
		private bool _canConvert;
        /// <summary>
        /// Gets or sets a value indicating whether the Convert action is allowed.
        /// This property is used to disable the Convert button at the start
        /// of the conversion process and re-enable it after completion.
        /// </summary>
        public bool CanConvert
        {
            get => _canConvert;
            set
            {
                _canConvert = value;
                OnPropertyChanged(nameof(CanConvert));
            }
        }
        public RelayCommand Previous { get; }
        public RelayCommand BrowseFolderCommand { get; }
        public RelayCommand OpenFolderCommand { get; }
        public RelayCommand ConvertCommand { get; }
        /// <summary>
        /// Holds the same collection instance passed to the constructor; UpdateFiles clears and
        /// refills it in place rather than replacing it.
        /// </summary>
        public ObservableCollection<FileItem> SelectedFiles { get; private set; }
        /// <summary>
        /// Output choices for the current tool, rebuilt by LoadFileTypes whenever SelectedFile is
        /// assigned; ConvertFiles uses only the entries that are ticked and have a
        /// SelectedExtension.
        /// </summary>
        public ObservableCollection<FormatCategory> Categories { get; set; } =
            new ObservableCollection<FormatCategory>();
        public ObservableCollection<ConvertedFolderItem> ConvertedFolderss { get; set; } =
    new ObservableCollection<ConvertedFolderItem>();
        /// <summary>
        /// Created empty in the constructor; SetAllFileTypesSelection writes to it and
        /// FileTypeSelectionChanged reads it to keep IsAllSelected in step.
        /// </summary>
        public ObservableCollection<FileTypeItem> FileTypes { get; set; }
        /// <summary>
        /// Returns the lowercase extension of a file without its dot, or an empty string when
        /// nothing can be found or detection throws.
        /// </summary>
        private string NormalizeExt(string path)
        {
            try
            {
                // Content-based detection is tried first; only when it yields nothing does the
                // extension in the file name decide.
                string ext = MimeDetectionService.DetectFileExtension(path);
                string normalized = string.IsNullOrWhiteSpace(ext)
                                    ? Path.GetExtension(path)
                                    : ext;

                // Trimming the dot and lowercasing turns '.PDF' into 'pdf'; the null fallback
                // covers a null path, for which Path.GetExtension returns null.
                return normalized?.TrimStart('.').ToLowerInvariant()??"";
            }
            catch (Exception ex)
            {
                _logger.WriteLog(ex.ToString());
                return "";
            }
        }
        private FileTypeItem _selectedFileType;
        public FileTypeItem SelectedFileType
        {
            get => _selectedFileType;
            set
            {
                _selectedFileType = value;
                OnPropertyChanged(nameof(SelectedFileType));
            }
        }
        private string _outputFolder;
        public string OutputFolder
        {
            get => _outputFolder;
            set
            {
                _outputFolder = value;
                OnPropertyChanged(nameof(OutputFolder));
            }
        }
        /// <summary>
        /// Result history bound to the UI, newest first: ConvertFiles inserts each batch at index
        /// 0, while AddFolderToHistory appends at the end.
        /// </summary>
        public ObservableCollection<ConversionResult> ConvertedFolders { get; set; } =
    new ObservableCollection<ConversionResult>();
		private LicenseController m_licenseController = null;

		/// <summary>
		/// Tool configuration captured at construction; the Evaluation pre-checks in ConvertFiles
		/// read its module list.
		/// </summary>
		private ApplicationConfig.ITool m_ToolConfiguration = ApplicationConfig.GetObject.GetToolObject();


        #endregion


        #region Constructor
		/// <summary>
		/// Initializes a new instance of the <see cref="DocumentConvertervm"/> class.
		/// Sets up the UI state, commands, and default values when the window opens.
		/// </summary>
		public DocumentConvertervm(ObservableCollection<FileItem> files)
        {
            try
            {
                // The logger is created first so that the catch below and every later method can
                // write to it.
                _logger = new LogGenerator("DocumentConverter");
                m_licenseController = new LicenseController(ApplicationConfig.GetObject.GetToolObject().GetToolIndex(), ApplicationConfig.GetObject.GetToolObject().GetToolName());
                // Subscribes to a static event, so a licence change raised anywhere re-runs
                // RefreshLicenseStatus for this instance.
                LicenseStateNotifier.LicenseChanged += RefreshLicenseStatus;
                m_ToolVersion = m_licenseController.GetLicenceStatus(15);
                _logger.WriteLog("Received tool licence status ");
                // SelectedFiles must be set before HookFileSelectionChanged, which iterates it,
                // and before IsAllFilesSelected, whose setter cascades into each item.
                SelectedFiles = files;
                HookFileSelectionChanged();
                // The handlers are already attached, so each item change fires
                // OnFileItemPropertyChanged, which recomputes the flag; once the last item is set,
                // the flag reads true again.
                IsAllFilesSelected = true;
                Previous = new RelayCommand(GoPrevious);
                ConvertCommand = new RelayCommand(ConvertFiles);
                ViewHistoryCommand = new RelayCommand(OpenLogReport);
                FileTypes = new ObservableCollection<FileTypeItem>();

                IsLoading = false;
                IsProcessingFinished = false;
                CanConvert = true;
                ViewFolderCommand = new RelayCommandGeneric<string>(OpenFolder);
                // Unticks every item; each change goes through OnFileItemPropertyChanged, which
                // drops IsAllFilesSelected to false and refreshes the count.
                ClearSelectionCommand = new RelayCommand(() =>
                {
                    foreach (var item in SelectedFiles)
                    {
                        item.IsSelected = false;
                    }
                });
                BrowseFolderCommand = new RelayCommand(BrowseFolder);
                
                // Assigning SelectedFile runs LoadFileTypes, which is what fills Categories; with
                // an empty list, Categories stays empty until a file is selected or UpdateFiles
                // runs.
                if (SelectedFiles != null && SelectedFiles.Count > 0)
                {
                    SelectedFile = SelectedFiles[0];
                }
            }
            catch(Exception ex)
            {
                _logger.WriteLog(ex.ToString());
            }
        }
        /// <summary>
        /// Re-reads the licence tier and republishes it as text; this is the handler for
        /// LicenseStateNotifier.LicenseChanged.
        /// </summary>
        public void RefreshLicenseStatus()
        {
            try
            {
                // Marshals onto the UI thread because the event may be raised from any thread and
                // the property feeds bindings; Invoke blocks the caller until the update is done.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    m_ToolVersion = m_licenseController.GetLicenceStatus(15);
                    toolversion = m_ToolVersion.ToString();
                    OnPropertyChanged(nameof(toolversion));
                    
                });
            }
            catch (Exception ex)
            {
                _logger.WriteLog("Error in RefreshLicenseStatus: " + ex.Message);
            }
        }

        #endregion
        public RelayCommand OpenFileCommand { get; }
        /// <summary>
        /// Command to open the last conversion report file.
        /// Used by the "Conversion Report" button in the UI.
        /// </summary>
        public RelayCommand ViewHistoryCommand { get; }

        /// <summary>
        /// Full path to the last generated conversion report file.
        /// </summary>
        private string _lastReportPath;
        public string LastReportPath
        {
            get => _lastReportPath;
            set
            {
                _lastReportPath = value;
                OnPropertyChanged(nameof(LastReportPath));
                OnPropertyChanged(nameof(HasReport));
            }
        }
        /// <summary>
        /// Dynamic text for the conversion target selection.
        /// Shows "Extract To" for the extraction tool and "Convert To" for others.
        /// </summary>
        public string ConvertToText
        {
            get
            {
                // Tool index 58 switches the wording; the same test picks the category list in
                // LoadFileTypes, and it is the only index ConvertFiles lets through on an
                // Evaluation licence.
                return ApplicationConfig.GetObject.GetToolObject().GetToolIndex() == 58 ? "Extract To" : "Convert To";
            }
        }
        /// <summary>
        /// Dynamic text for the conversion history button.
        /// Shows "Extract History" for the extraction tool and "Convert History" for others.
        /// </summary>
        public string ConvertHistory
        {
            get
            {
                return ApplicationConfig.GetObject.GetToolObject().GetToolIndex() == 58 ? "Extract History" : "Convert History";
            }
        }
        public string Convertbtn
        {
            get
            {
                return ApplicationConfig.GetObject.GetToolObject().GetToolIndex() == 58 ? "Extract" : "Convert";
            }
        }
        /// <summary>
        /// Opens the last generated conversion report in the system's default viewer.
        /// </summary>
        private void OpenLogReport()
        {
            try
            {
                // Checked again at click time because the report may have been removed since
                // HasReport was last read.
                if (string.IsNullOrWhiteSpace(LastReportPath) || !File.Exists(LastReportPath))
                {
                    MessageBox.Show("No conversion report found yet. Convert some files first.",
                                    ApplicationConfig.GetObject.GetToolObject().GetToolName(), 
                                    MessageBoxButton.OK, 
                                    MessageBoxImage.Information);
                    return;
                }

                // UseShellExecute hands the report to the program registered for its file type
                // instead of trying to run it as an executable.
                Process.Start(new ProcessStartInfo
                {
                    FileName = LastReportPath,
                    UseShellExecute = true
                });
            }
            catch (Exception ex)
            {
                _logger.WriteLog("Error opening log report: " + ex.Message);
            }
        }
        /// <summary>
        /// Indicates whether a conversion report is available to open.
        /// </summary>
        public bool HasReport =>
     !string.IsNullOrWhiteSpace(LastReportPath) && File.Exists(LastReportPath);

        #region Select checbox
        private bool _isAllSelected;
        public bool IsAllSelected
        {
            get => _isAllSelected;
            set
            {
                // Returning on an unchanged value keeps a repeated binding write from re-applying
                // the cascade to every file type.
                if (_isAllSelected == value) return;

                _isAllSelected = value;
                OnPropertyChanged(nameof(IsAllSelected));
                // Pushes the new value down to every FileTypeItem; FileTypeSelectionChanged
                // recomputes upward by writing the field, so neither path calls the other's
                // setter.
                SetAllFileTypesSelection(value); // 🔥 cascade
            }
        }

        /// <summary>
        /// Attaches OnFileItemPropertyChanged to each current item; items added later are covered
        /// only if they are attached the way UpdateFiles does it.
        /// </summary>
        private void HookFileSelectionChanged()
        {
            foreach (var file in SelectedFiles)
                file.PropertyChanged += OnFileItemPropertyChanged;
        }
        private void OnFileItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                if (e.PropertyName != nameof(FileItem.IsSelected))
                    return;
                // Writes the field rather than the setter, because the setter would cascade the
                // value to every file, so unticking one file would untick them all. Example: with
                // three files and one unticked, All yields false and only the check-all box
                // changes.
                _isAllFilesSelected = SelectedFiles.All(f => f.IsSelected);
                OnPropertyChanged(nameof(IsAllFilesSelected));

                // Count and any-flag are computed properties, so they are announced here to
                // refresh their bindings.
                OnPropertyChanged(nameof(SelectedFilesCount));
                OnPropertyChanged(nameof(IsAnyFileSelected));
            }
            catch(Exception ex)
            {
                _logger.WriteLog("Error in OnFileItemPropertyChanged: " + ex.Message);
            }
        }
        #endregion

        #region Visibility
        private bool _isVisible = true;
        /// <summary>
        /// Controls visibility of the main UI panel.
        /// Used to hide content during conversion.
        /// </summary>
        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                if (_isVisible == value) return;
                _isVisible = value;
                OnPropertyChanged(nameof(IsVisible));
            }
        }
        #endregion
        #region File
        /// <summary>
        /// Updates the selected files after a conversion is completed.
        /// Clears the current selection and assigns the provided converted files.
        /// </summary>
        public void UpdateFiles(ObservableCollection<FileItem> files)
        {
            try
            {
                // A null list leaves the current files and their handlers untouched.
                if (files == null) return;
                // 🔥 SAFE: detach old handlers ONLY
                foreach (var f in SelectedFiles)
                {
                    // Clear does not remove event subscriptions, so handlers are taken off first;
                    // left attached, a removed item's later changes would still recompute the
                    // flags over the new list.
                    f.PropertyChanged -= OnFileItemPropertyChanged;
                }

                SelectedFiles.Clear();

                foreach (var file in files)
                {
                    // Selection is set before the handler is attached, so these writes do not
                    // reach OnFileItemPropertyChanged; the explicit notifications below make up
                    // for that.
                    file.IsSelected = true;

                    // 🔥 Attach fresh handler
                    file.PropertyChanged += OnFileItemPropertyChanged;

                    SelectedFiles.Add(file);
                }

                // If the flag is already true, the setter stops at its guard and no cascade runs;
                // the loop has already ticked every item either way.
                IsAllFilesSelected = true;

                // Force UI refresh
                OnPropertyChanged(nameof(SelectedFiles));
                OnPropertyChanged(nameof(SelectedFilesCount));
                OnPropertyChanged(nameof(IsAnyFileSelected));

                // Reselecting the first item reloads Categories, which also resets every category
                // choice to its default.
                if (SelectedFiles.Count > 0)
                {
                    SelectedFile = SelectedFiles[0]; // ✅ safe
                }
            }
            catch (Exception ex)
            {
                _logger.WriteLog("Error in UpdateFiles: " + ex.Message);
            }
        }
        private void SetAllFileTypesSelection(bool isSelected)
        {
            try
            {
                // An exception from any item stops the loop and is only logged, so later items
                // keep their old value.
                foreach (var fileType in FileTypes)
                {
                    fileType.IsSelected = isSelected;
                }
            }
            catch(Exception ex)
            {
                _logger.WriteLog("Error in SetAllFileTypesSelection: " + ex.Message);
            }
        }
        private bool _isAllFilesSelected;
        /// <summary>
        /// Gets or sets the selection of all files.
        /// Used to select or deselect all files in the UI.
        /// </summary>
        public bool IsAllFilesSelected
        {
            get => _isAllFilesSelected;
            set
            {
                // The guard matters because OnFileItemPropertyChanged writes the field directly; a
                // bound checkbox writing back the same value does not re-cascade.
                if (_isAllFilesSelected == value) return;

                _isAllFilesSelected = value;
                OnPropertyChanged(nameof(IsAllFilesSelected));

                // Each item's change reaches OnFileItemPropertyChanged, which leaves the field and
                // the counts consistent once the loop ends.
                foreach (var f in SelectedFiles)
                    f.IsSelected = value; // cascade down
            }
        }
        /// <summary>
        /// Counts ticked items, so 5 files with 2 ticked gives 2; a null list gives 0.
        /// </summary>
        public int SelectedFilesCount =>SelectedFiles?.Count(f=>f.IsSelected)??0;

		public bool IsAnyFileSelected => SelectedFiles?.Any(f => f.IsSelected) ?? false;

        /// <summary>
        /// Recomputes IsAllSelected from FileTypes when an item's IsSelected changes; writing the
        /// field skips the setter's cascade, which would force every file type to one value.
        /// </summary>
        private void FileTypeSelectionChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                if (e.PropertyName == nameof(FileTypeItem.IsSelected))
                {
                    _isAllSelected = FileTypes.All(x => x.IsSelected);
                    OnPropertyChanged(nameof(IsAllSelected));
                }
            }
            catch(Exception ex)
            {
                _logger.WriteLog("Error in FileTypeSelectionChanged: " + ex.Message);
            }
        }

        private FileItem _selectedFile;
        /// <summary>
        /// Sets the selected file and reloads the available format categories.
        /// </summary>
        public FileItem SelectedFile
        {
            get => _selectedFile;
            set
            {
                _selectedFile = value;
                OnPropertyChanged(nameof(SelectedFile));
                // Categories are rebuilt on every assignment, even when the same file or null is
                // assigned, so choices the user made in them are lost.
                LoadFileTypes(_selectedFile);
            }

        }
        private void LoadFileTypes(FileItem file)
        {
            try
            {
                // Cleared first, so for any tool index other than 58 this method leaves Categories
                // empty, and ConvertFiles then stops at its 'select at least one format' check.
                Categories.Clear();
                if (ApplicationConfig.GetObject.GetToolObject().GetToolIndex() == 58)
                {
                    // Image starts ticked with PNG, so a fresh load has exactly one category ready
                    // for ConvertFiles; the other four start unticked with their own default
                    // extension.
                    Categories.Add(new FormatCategory
                    {
                        Name = "Image",
                        IsSelected = true,
                        Extensions = new ObservableCollection<string>
        {
            "PNG", "JPG", "JPEG", "GIF", "TIFF", "BMP"
        },
                        SelectedExtension = "PNG"
                    });

                    Categories.Add(new FormatCategory
                    {
                        Name = "Text",
                        IsSelected = false,
                        Extensions = new ObservableCollection<string>
        {
            "PDF", "DOCX", "TXT", "DOC"
        },
                        SelectedExtension = "PDF"
                    });

                    Categories.Add(new FormatCategory
                    {
                        Name = "Comment",
                        IsSelected = false,
                        Extensions = new ObservableCollection<string>
        {
            "PDF", "DOCX", "TXT", "DOC"
        },
                        SelectedExtension = "DOCX"
                    });

                    Categories.Add(new FormatCategory
                    {
                        Name = "Hyperlink",
                        IsSelected = false,
                        Extensions = new ObservableCollection<string>
        {
            "PDF", "DOCX", "TXT", "DOC"
        },
                        SelectedExtension = "TXT"
                    });

                    Categories.Add(new FormatCategory
                    {
                        Name = "Metadata",
                        IsSelected = false,
                        Extensions = new ObservableCollection<string>
        {
            "PDF", "DOCX", "TXT", "DOC"
        },
                        SelectedExtension = "PDF"
                    });
                }

            }
            catch (Exception ex)
            {
                _logger.WriteLog(ex.Message);
            }
        }

        // =========================
        // Folder Browser
        // =========================
        private void BrowseFolder()
        {
            try
            {
                // Ignored while IsVisible is false, which ConvertFiles keeps for the length of a
                // run, so the destination cannot change mid-batch.
                if (!IsVisible) return;
                using (FolderBrowserDialog dlg = new FolderBrowserDialog())
                {
                    dlg.Description = "Select Output Folder";
                    dlg.UseDescriptionForTitle = true;
                    // Cancelling the dialog keeps the previous OutputFolder.
                    if (dlg.ShowDialog() == DialogResult.OK)
                    {
                        OutputFolder = dlg.SelectedPath;
                    }
                }
            }
            catch(Exception ex)
            {
                _logger.WriteLog("Error in BrowseFolder: "+ex.Message);
            }
        }

        /// <summary>
        /// Switches to the program window: it finds the open ProgramMainWindow or opens one,
        /// restores it from minimized and brings it forward, leaving this window's state as it is.
        /// </summary>
        private void GoPrevious()
        {
			try
			{
				// With no running WPF application there are no windows to switch to.
				if (Application.Current == null) return;

				// Ensure UI thread access
				if (!Application.Current.Dispatcher.CheckAccess())
				{
					// Re-enters through Invoke so the window lookups run on the UI thread that
					// owns them; the off-thread call then just returns.
					Application.Current.Dispatcher.Invoke(GoPrevious);
					return;
				}

				// 🔍 Find existing ProgramMainWindow instance
				var programWindow =Application.Current.Windows
					.OfType<ProgramMainWindow>()
					.FirstOrDefault();

				// 🆕 If not found, create ONE instance
				if (programWindow == null)
				{
					// Created only when no window of that type is open, so repeated clicks reuse
					// one instance.
					programWindow = new ProgramMainWindow();
					programWindow.Show();
				}

				// Restore window if minimized
				if (programWindow.WindowState == WindowState.Minimized)
					programWindow.WindowState = WindowState.Normal;

				// Bring to front safely
				programWindow.Show();
				programWindow.Activate();
				// Turning Topmost on and then off raises the window above others without leaving
				// it pinned on top.
				programWindow.Topmost = true;
				programWindow.Topmost = false;
			}
			catch (Exception ex)
			{
				_logger.WriteLog("Error in GoPrevious: " + ex.Message);
			}
		}
		private void OpenFolder(string path)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(path))
                    return;
                // A file path is reduced to its folder, so 'out\a.txt' becomes 'out'.
                if (File.Exists(path))
                {
                    path = Path.GetDirectoryName(path);
                }

                // Handle only folders
                if (Directory.Exists(path))
                {
                    // Passing a folder with UseShellExecute opens it in the system file browser.
                    Process.Start(new ProcessStartInfo
                    {
                        FileName = path,
                        UseShellExecute = true
                    });
                }
                else
                {
                    MessageBox.Show("Folder not found: " + path);
                }

            }
            catch (Exception ex)
            {
                _logger.WriteLog("Error in OpenFolder: " + ex.Message);
            }
        }
        /// <summary>
        /// Appends one result for a path to ConvertedFolders; blank paths are ignored, and fileName
        /// falls back to the last path segment, so a folder ending in 'Text' is listed as 'Text'.
        /// </summary>
        public void AddFolderToHistory(
     string path,
     bool success = true,
     string fileName = null)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(path))
                    return;

                ConvertedFolders.Add(new ConversionResult
                {
                    FileName = fileName ?? Path.GetFileName(path),
                    DestinationPath = path,
                    OutputPath = path,
                    Success = success,
                    ConvertedOn = DateTime.Now
                });
            }
            catch(Exception ex)
            {
                _logger.WriteLog("Error in AddFolderToHistory: " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the first free file path: 'name.ext', then 'name (1).ext', 'name (2).ext', and
        /// so on. Example: with 'a_Text.txt' and 'a_Text (1).txt' present, it returns 'a_Text
        /// (2).txt'. It only picks a name and creates nothing.
        /// </summary>
        private static string GetUniqueOutputPath(
     string outputFolder,
     string fileName,
     string extension)
        {
            // Accepts 'txt' and '.txt' alike, so the name never gets a double dot.
            extension = extension.TrimStart('.');

            // Try normal file name
            string outputPath = Path.Combine(
                outputFolder,
                $"{fileName}.{extension}"
            );

            // If file already exists, generate new name
            if (!File.Exists(outputPath))
                return outputPath;

            int counter = 1;

            while (true)
            {
                string newPath = Path.Combine(
                    outputFolder,
                    $"{fileName} ({counter}).{extension}"
                );

                if (!File.Exists(newPath))
                    return newPath;

                counter++;
            }
        }
        /// <summary>
        /// Routes one file and one category to a per-category subfolder under outputFolder,
        /// reporting that folder through actualOutputPath and returning a success flag. For text,
        /// metadata, comment and hyperlink it creates a unique subfolder, picks a unique file name
        /// inside it and returns whether a file exists at that name; image returns true at once.
        /// Any failure is logged and turned into false with an empty path, so the caller's loop
        /// carries on.
        /// </summary>
        private bool ConvertSingle(
    string filePath,
    string sourceExt,
    string category,
    string targetExt,
    string outputFolder,
    string password,
    out string actualOutputPath,
	List<ConversionResult> results) // caller-owned bucket
		{
            try
            {
                // Starts empty so that every path out of the method leaves it defined.
                actualOutputPath = string.Empty;

                
                // A blank category throws here, and the catch below turns that into a false
                // result.
                if (string.IsNullOrWhiteSpace(category))
                    throw new ArgumentException("Conversion category is required.", nameof(category));
                // Lowercasing lets UI names such as 'Hyperlink' match the case labels; targetExt
                // loses spaces and a leading dot, so ' .TXT' becomes 'txt'.
                category = category.Trim().ToLowerInvariant();
                targetExt = targetExt.Trim().TrimStart('.').ToLowerInvariant();

                string fileName = Path.GetFileNameWithoutExtension(filePath);

                // ========================================================
                // Category-based routing
                // ========================================================
                switch (category)
                {
                    // ======================
                    // IMAGE
                    // ======================
                    case "image":
                        // No folder is created on this branch; the location reported is
                        // outputFolder itself.
                        actualOutputPath = outputFolder;
                        return true;

                    // ======================
                    // TEXT
                    // ======================
                    case "text":
                        // The name comes from GetUniqueOutputFolder, so a second run into the same
                        // place gets 'Text(1)' instead of reusing 'Text'.
                        string textFolder = GetUniqueOutputFolder(outputFolder, "Text");
                        Directory.CreateDirectory(textFolder);
                        string textOutput = GetUniqueOutputPath(textFolder, fileName + "_Text", targetExt);
                        actualOutputPath = textFolder;
                        return File.Exists(textOutput);

                    // ======================
                    // METADATA
                    // ======================
                    case "metadata":
                        string metaFolder = GetUniqueOutputFolder(outputFolder, "Metadata");
                        Directory.CreateDirectory(metaFolder);
                        string metaOutput = GetUniqueOutputPath(metaFolder, fileName + "_Metadata", targetExt);
                        actualOutputPath = metaFolder;
                        return File.Exists(metaOutput);

                    // ======================
                    // COMMENTS
                    // ======================
                    case "comment":
                    // Both the singular and plural names are accepted; the UI list uses the
                    // singular.
                    case "comments":
                        string commentFolder = GetUniqueOutputFolder(outputFolder, "Comments");
                        Directory.CreateDirectory(commentFolder);
                        string commentOutput = GetUniqueOutputPath(commentFolder, fileName + "_Comments", targetExt);
                        actualOutputPath = commentFolder;
                        return File.Exists(commentOutput);

                    // ======================
                    // HYPERLINKS
                    // ======================
                    case "hyperlink":
                    case "hyperlinks":
                        string linkFolder = GetUniqueOutputFolder(outputFolder, "HyperLinks");
                        Directory.CreateDirectory(linkFolder);
                        string linkOutput = GetUniqueOutputPath(linkFolder, fileName + "_Hyperlinks", targetExt);
                        actualOutputPath = linkFolder;
                        return File.Exists(linkOutput);

                    // Any other name throws and is reported as a failed item through the catch.
                    default:
                        throw new NotSupportedException(
                            "Unsupported conversion category: " + category);
                }
            }
            catch (Exception ex)
            {
                string msg =
                    $"Conversion failed. " +
                    $"File: {filePath}, " +
                    $"Category: {category}, " +
                    $"Target: {targetExt}. " +
                    $"Error: {ex.Message}";

                // Written to the console as well; the logger gets the full exception text,
                // including the stack trace.
                Console.WriteLine(msg);

                if (_logger != null)
                {
                    _logger.WriteLog(ex.ToString());
                }

                actualOutputPath = string.Empty;
                return false; // do NOT throw → prevents UI breaking
            }
        }
        /// <summary>
        /// Makes sure outputFolder exists, then returns the first unused child name: 'Text', then
        /// 'Text(1)', 'Text(2)'. Unlike GetUniqueOutputPath, there is no space before the counter.
        /// The returned folder is not created here; callers create it.
        /// </summary>
        private string GetUniqueOutputFolder(string outputFolder, string folderName)
        {
            Directory.CreateDirectory(outputFolder);

            string outputPath = Path.Combine(outputFolder, folderName);

            if (!Directory.Exists(outputPath))
                return outputPath;

            int counter = 1;

            while (true)
            {
                string newPath = Path.Combine(
                    outputFolder,
                    $"{folderName}({counter})"
                );

                if (!Directory.Exists(newPath))
                    return newPath;

                counter++;
            }
        }

        /// <summary>
        /// Runs as async void from ConvertCommand, so every exception has to be caught inside. The
        /// stages are licence check, input validation, a worker loop over files and categories,
        /// report writing and UI reset.
        /// </summary>
        private async void ConvertFiles()
        {
            /* ===================== INIT ===================== */

            var auditService = new ConversionAuditService();
            // New audit instance per call; every entry added in the loop goes to it, and
            // WriteReportAsync is called on it after the loop.
            try
            {
				int Maximumconversion;

				// Any tier other than Evaluation gets a cap of 20 files per run and Evaluation
				// gets 50; Demo is stopped just below, before the cap is reached.
				if (m_ToolVersion != ToolVersion.Evaluation)
				{
					Maximumconversion = 20;
				}
				else
				{
					Maximumconversion = 50;
				}

                /* ================= LICENSE CHECK ================= */

                if (m_ToolVersion == ToolVersion.Demo)
                {
                    // A Demo status ends the run before any state or UI change.
                    MessageBox.Show(
                        "Your demo period has expired. Please purchase a license to continue.",
                        ApplicationConfig.GetObject.GetToolObject().GetToolName(),
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning);
                    return;


                }
                else if (m_ToolVersion == ToolVersion.Evaluation)
                {
                    // Evaluation pre-checks: each failure shows a message and returns before the
                    // UI is locked; the per-item usage check happens later, inside the loop.
                    try
                    {
                        var toolConfig = ApplicationConfig.GetObject.GetToolObject();
                        if (toolConfig == null)
                        {
                            MessageBox.Show("Tool configuration not found.", "License Error",
                                MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }

                        int toolId = toolConfig.GetToolIndex();

                        // Check if this tool is available in license
                        if (toolId != 58)
                        {
                            // Under Evaluation, only tool index 58 may continue.
                            MessageBox.Show(
                                "Converter is not available for this License.",
                                toolConfig.GetToolName(),
                                MessageBoxButton.OK,
                                MessageBoxImage.Warning);
                            return;
                        }

                        // Validate selection
                        if (SelectedFiles == null || SelectedFiles.Count == 0)
                        {
                            MessageBox.Show("No files selected.", toolConfig.GetToolName(),
                                MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }

                        if (m_licenseController == null)
                        {
                            MessageBox.Show("License controller not initialized.",
                                toolConfig.GetToolName(),
                                MessageBoxButton.OK,
                                MessageBoxImage.Error);
                            return;
                        }

                        // Get module config
                        var moduleList = m_ToolConfiguration?.GetModuleList();
                        if (moduleList == null || moduleList.Count == 0)
                        {
                            MessageBox.Show("License module configuration not found.",
                                toolConfig.GetToolName(),
                                MessageBoxButton.OK,
                                MessageBoxImage.Error);
                            return;
                        }

                        // Only the first module is checked here, and the loop also uses the first
                        // module for its usage check.
                        var module = moduleList[0];
                        if (module == null)
                        {
                            MessageBox.Show("Invalid module configuration.",
                                toolConfig.GetToolName(),
                                MessageBoxButton.OK,
                                MessageBoxImage.Error);
                            return;
                        }

                    }
                    catch (Exception ex)
                    {
                        var toolConfig = ApplicationConfig.GetObject.GetToolObject();
                        string toolName = toolConfig?.GetToolName() ?? "License Error";
                        MessageBox.Show($"License validation failed.\n\n{ex.Message}", toolName,
                            MessageBoxButton.OK, MessageBoxImage.Error);
                        _logger?.WriteLog(
                                        $"License validation failed: {ex.Message}");
                        return;
                    }
                }

                /* ================= VALIDATION ================= */

                if (string.IsNullOrWhiteSpace(OutputFolder))
                {
                    MessageBox.Show("Please select a destination folder.",
                        ApplicationConfig.GetObject.GetToolObject().GetToolName(),
                        MessageBoxButton.OK,
                        MessageBoxImage.Information);
                    return;
                }

                // The destination is created up front; a path that cannot be created throws into
                // the outer catch.
                Directory.CreateDirectory(OutputFolder);
                // A category counts only if it is ticked and has an extension chosen.
                var selectedCategories = Categories
     .Where(x => x != null && x.IsSelected && !string.IsNullOrWhiteSpace(x.SelectedExtension))
     .ToList();

                if (selectedCategories.Count == 0)
                {
                    MessageBox.Show("Please select at least one format.",
                        ApplicationConfig.GetObject.GetToolObject().GetToolName(),
                        MessageBoxButton.OK,
                        MessageBoxImage.Information);
                    return;
                }

                // Only ticked files are converted, and the cap below is checked against this
                // count, not the full list.
                var filesToConvert =
                    SelectedFiles?.Where(f => f != null && f.IsSelected).ToList();

                if (filesToConvert == null || filesToConvert.Count == 0)
                {
                    MessageBox.Show("Please select at least one file.",
                        ApplicationConfig.GetObject.GetToolObject().GetToolName(),
                        MessageBoxButton.OK,
                        MessageBoxImage.Information);
                    return;
                }

                //  Demo File Limit Check
                if (filesToConvert.Count > Maximumconversion)
                {
                    // Example: 25 ticked files on a non-Evaluation licence exceed 20 and stop
                    // here; on Evaluation, up to 50 are allowed.
                    MessageBox.Show(
                        $"You can convert maximum {Maximumconversion} files at a time in Demo\n\n" +
                        $"Selected files: {filesToConvert.Count}",
                        ApplicationConfig.GetObject.GetToolObject().GetToolName(),
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning);
                    return;
                }
                /* ================= UI STATE ================= */

                IsVisible = false;
                // The UI is locked before the worker starts; the finally block restores these
                // values on every exit.
                IsLoading = true;
                CanConvert = false;
                IsProcessingFinished = false;

                // A plain list written only by the worker thread, then copied to ConvertedFolders
                // on the UI thread once the loop ends.
                var results = new List<ConversionResult>();
                // Runs the batch off the UI thread so the window stays responsive; the await
                // resumes on the UI thread, where the report is written and LastReportPath is set,
                // which also refreshes HasReport.
                await Task.Run(() =>
{
	foreach (var fileItem in filesToConvert)
	{
		if (fileItem == null) continue;

		// Computed once per file and shared across all of its categories.
		var sourceExt = NormalizeExt(fileItem.FilePath);

		foreach (var cat in selectedCategories)
		{
			if (cat == null) continue;

			// Safe to trim because selectedCategories excludes blank extensions.
			var targetExt =
				cat.SelectedExtension.Trim().TrimStart('.').ToLowerInvariant();

			var category = cat.Name?.Trim();

			// 🔒 HARD GUARD: UI category MUST exist
			if (string.IsNullOrWhiteSpace(category))
			{
				// A nameless category is logged and skipped, with no audit entry and no result.
				_logger?.WriteLog(
					$"Category name is empty for {fileItem.FileName}.");
				continue;
			}

			// A try per file and category keeps one failure from ending the batch; every outcome,
			// success or failure, adds one audit entry and one result.
			try
			{
				// =========================================
				// 🔐 LICENSE + USAGE CHECK
				// =========================================
				if (m_ToolVersion == ToolVersion.Evaluation)
				{
					// 1. Get modules (license units / usage)
					var module = ApplicationConfig.GetObject.GetToolObject().GetModuleList();
					if (module == null || module.Count == 0)
					{
						throw new Exception("License module not found.");
					}

					// 2. Call LicenseController
					string message = string.Empty;

					// message is filled by reference and shown as the error text when the licence
					// refuses the item.
					ItemStatus status =
						m_licenseController.GetItemStatusOnAddItem(
							module[0].ModuleId,
							module[0].ModuleName,
							fileItem.FilePath,   // file passed for usage check
							ref message);

					// 3. Handle license result
					if (status == ItemStatus.cantaddmore)
					{
						string errorMsg = string.IsNullOrWhiteSpace(message)
							? "Conversion failed. Your license is either invalid, expired, or has exceeded its limit."
							: message;
						auditService.AddEntry(
								   fileItem.FileName,
								   fileItem.FilePath,
								   OutputFolder,
								   $"{category} -> {targetExt}",
								   false,
								   errorMsg);

						results.Add(new ConversionResult
						{
							FileName = fileItem.FileName,
							SourcePath = fileItem.FilePath,
							DestinationPath = OutputFolder,
							TargetFormat = $"{category} -> {targetExt}",
							Success = false,
							OutputPath = OutputFolder,
							ErrorMessage = errorMsg,
							ConvertedOn = DateTime.Now
						});

						// Skips only this category; the loop goes on with the next one.
						continue; // stop this conversion
					}
				}
				var inputFileName =
					   Path.GetFileNameWithoutExtension(fileItem.FilePath);

				// Each input gets its own folder under OutputFolder, named after the file, so
				// 'report.pdf' goes under OutputFolder\report, and ConvertSingle makes the
				// category folder inside that.
				var mainOutput =
					Path.Combine(OutputFolder, inputFileName);

				var finalOutput =
					Path.Combine(mainOutput, category);

				// Attempt conversion
				bool success = ConvertSingle(
					fileItem.FilePath,
					sourceExt,
					category,
					targetExt,
					mainOutput,
					fileItem.Password,
					out var actualOutputPath,
					results);

				// On success the entry points at the folder ConvertSingle returned; failures point
				// at OutputFolder.
				if (success)
				{
					string successMsg =
						$"Conversion completed successfully. {category} -> {targetExt}";

					auditService.AddEntry(
						fileItem.FileName,
						fileItem.FilePath,
						actualOutputPath,
						$"{category} -> {targetExt}",
						true,
						successMsg);

					results.Add(new ConversionResult
					{
						FileName = fileItem.FileName,
						SourcePath = fileItem.FilePath,
						DestinationPath = actualOutputPath,
						TargetFormat = $"{category} -> {targetExt}",
						Success = true,
						OutputPath = actualOutputPath,
						ErrorMessage = null,
						ConvertedOn = DateTime.Now
					});
				}
				else
				{
					string errorMsg =
						$"Conversion failed for {category} -> {targetExt}.";

					auditService.AddEntry(
						fileItem.FileName,
						fileItem.FilePath,
						OutputFolder,
						$"{category} -> {targetExt}",
						false,
						errorMsg);

					results.Add(new ConversionResult
					{
						FileName = fileItem.FileName,
						SourcePath = fileItem.FilePath,
						DestinationPath = OutputFolder,
						TargetFormat = $"{category} -> {targetExt}",
						Success = false,
						OutputPath = OutputFolder,
						ErrorMessage = errorMsg,
						ConvertedOn = DateTime.Now
					});
				}
			}
			catch (Exception ex)
			{
				// Exceptions from the licence call or from routing land here and are recorded like
				// any other failure.
				string msg =
					$"Error converting " +
					$"'{fileItem.FileName}' " +
					$"[{category}] " +
					$"to '{targetExt}': {ex.Message}";

				_logger?.WriteLog(msg);

				auditService.AddEntry(
							fileItem.FileName,
							fileItem.FilePath,
							OutputFolder,
							$"{category} -> {targetExt}",
							false,
							ex.Message);

				results.Add(new ConversionResult
				{
					FileName = fileItem.FileName,
					SourcePath = fileItem.FilePath,
					DestinationPath = OutputFolder,
					TargetFormat = $"{category} -> {targetExt}",
					Success = false,
					OutputPath = OutputFolder,
					ErrorMessage = ex.Message,
					ConvertedOn = DateTime.Now
				});
			}
		}
	}
// ConvertedFolders is bound to the UI, so it is changed through the dispatcher; inserting each
// result at 0 in list order leaves the last one on top, so results A, B, C show as C, B, A.
System.Windows.Application.Current.Dispatcher.Invoke(() =>
{
	foreach (var r in results)
	{
		ConvertedFolders.Insert(0, r);
	}
});
});


				/* ================= REPORT ================= */

				LastReportPath =
					await auditService.WriteReportAsync(OutputFolder);

                /* ================= UI RESET ================= */

                IsLoading = false;
                // Reset here so the window is usable before the message box shows; the finally
                // block repeats this for the error and early-return paths.
                IsVisible = true;
                CanConvert = true;
                IsProcessingFinished = true;

                /* ================= SUCCESS MESSAGE ================= */

                var owner =
                    Application.Current.Windows
                        .OfType<Window>()
                        .FirstOrDefault(w => w.IsActive)
                    ?? Application.Current.MainWindow;

                // The dialog is owned by the active window, or by MainWindow if none is active, so
                // it appears in front of the application.
                MessageBox.Show(owner,
                    $"Conversion process finished.\n\n" +
                    $"Converted files have been saved to:\n{OutputFolder}",
                    ApplicationConfig.GetObject.GetToolObject().GetToolName(),
                    MessageBoxButton.OK,
                    MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                // Catches failures from validation, the worker task and the report write; the
                // error is logged and shown, and the finally block unlocks the UI.
                _logger?.WriteLog(
                    $"Unexpected error in ConvertFiles: {ex.Message}");

                MessageBox.Show(Application.Current.MainWindow,
                    $"An unexpected error occurred.\n\n{ex.Message}",
                    ApplicationConfig.GetObject.GetToolObject().GetToolName(),
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
            finally
            {
                // Runs on every exit, including the early validation returns, so
                // IsProcessingFinished ends true even when nothing was converted.
                IsLoading = false;
                IsVisible = true;
                CanConvert = true;
                IsProcessingFinished = true;
            }
        }
        #endregion

    }

}
