/*
 * Backs a home page where the user picks file types, adds PDF files one at a time or from a
 * folder, chooses an output folder, and then opens either a viewer page or a watermark editor in
 * the program's main window. The constructor builds the commands, reads the license status into
 * m_ToolVersion, registers the Aspose licenses, loads categories and selects a default one. Adding
 * files follows one path: SyncSelectedExtensions, then a dialog, then ProcessSingleFileAsync for
 * each file, then a case-insensitive duplicate check against SelectedFiles. The
 * _selectedExtensions set is shared state: it is written from the file type selections and read by
 * IsSupportedFile and BuildFilter. m_ToolVersion sets how many files can be loaded and processed.
 */
using Aspose.Slides;
using Document_Viewer.Commands;
using Document_Viewer.Models;
using Document_Viewer.Services;
using Document_Viewer.Views;
using DocumentOprations.Models;
using LicenseApi;
using Lib;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Aspose.Pdf;
using MessageBox = System.Windows.MessageBox;
using ProgramMainWindow = Document_Viewer.Views.ProgramMainWindow;


namespace Document_Viewer.ViewModels
{
    /// <summary>
    /// Setters raise PropertyChanged by property name through OnPropertyChanged so that bound views
    /// refresh; a few fields are written directly with a manual notification so that a setter's
    /// side effects are skipped.
    /// </summary>
    public class HomePageViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Static, so every instance shares it. It becomes true only after all four SetLicense
        /// calls succeed. The constructor checks it before calling setAsposeLic, so the first
        /// instance subscribes to LicenseChanged, and later instances subscribe only if an earlier
        /// license load did not finish.
        /// </summary>
        private static bool m_isLicSet = false;


        private readonly LogGenerator _logger;


        /// <summary>
        /// Holds the text form of m_ToolVersion. It is set in the constructor and again in
        /// RefreshLicenseStatus.
        /// </summary>
        private string _toolversion;
        public string ToolVersion;
        public string toolversion
        {
            get => _toolversion;

            set
            {
                _toolversion = value;
                OnPropertyChanged("toolversion");
            }
        }

        /// <summary>
        /// Read from ApplicationConfig on every get, and no change notification is ever raised for
        /// it.
        /// </summary>
        public string ToolName => ApplicationConfig.GetObject.GetToolObject().GetToolName();

        public event PropertyChangedEventHandler? PropertyChanged;

        public ObservableCollection<CategoryItem> Categories { get; set; }
        public ObservableCollection<FileTypeItem> FileTypes { get; set; }
        /// <summary>
        /// The loaded files. The constructor hooks CollectionChanged so that every add, remove or
        /// clear raises HasFiles.
        /// </summary>
        public ObservableCollection<FileItem> SelectedFiles { get; } = [];


        /// <summary>
        /// Built in the constructor from the tool index and name, and queried for the license
        /// status at startup and on each LicenseChanged event.
        /// </summary>
        private LicenseController m_licenseController = null;


        private CategoryItem _selectedCategory;
        public CategoryItem SelectedCategory
        {
            get => _selectedCategory;
            set
            {
                _selectedCategory = value;
                OnPropertyChanged("SelectedCategory");
            }
        }


        public ICommand AddFilesCommand { get; }
        public ICommand AddFolderCommand { get; }
        public ICommand ProceedCommand { get; }
        public ICommand ToggleFileTypeCommand { get; }
        public ICommand CategoryClickCommand { get; }
        public ICommand ViewFolderCommand { get; }
        public ICommand BrowseFolderCommand { get; }
        public ICommand WithPreviewCommand { get; }
        public ICommand WithoutPreviewCommand { get; }
        public ICommand RemoveCommand { get; }
        public ICommand RemoveAllCommand { get; }

        public ICommand ToggleFilesCommand { get; }


        /// <summary>
        /// Encodes the license text to UTF-8 once. Each Aspose product then gets its own
        /// MemoryStream over the same bytes, so each SetLicense starts reading at position zero. If
        /// any call throws, the products after it are not licensed and m_isLicSet stays false.
        /// </summary>
        private void setAsposeLic()
        {
            try
            {
                var licenseXml = Lib.AsposeLicense.Get();

                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(
                    licenseXml
                );

                using (var stream = new MemoryStream(bytes))
                {
                    // Aspose.Pdf
                    var pdfLic = new Aspose.Pdf.License();
                    pdfLic.SetLicense(stream);
                }

                using (var stream = new MemoryStream(bytes))
                { // Aspose.Slides
                    var slidesLic = new Aspose.Slides.License();
                    slidesLic.SetLicense(stream);
                }

                using (var stream = new MemoryStream(bytes))
                {
                    // Aspose.Page
                    var pageLic = new Aspose.Page.License();
                    pageLic.SetLicense(stream);
                }

                using (var stream = new MemoryStream(bytes))
                { // Aspose.Imaging
                    var imagingLic = new Aspose.Imaging.License();
                    imagingLic.SetLicense(stream);
                }

                // Reached only when every product above accepted the license.
                m_isLicSet = true;

            }
            catch (Exception ex)
            {
            }

        }

        

      
        /// <summary>
        /// Computed on every get; SelectedFiles_CollectionChanged raises the notification for it.
        /// </summary>
        public bool HasFiles => SelectedFiles.Count > 0;

        /// <summary>
        /// True only when the tool index equals 35. RefreshLicenseStatus re-raises it after a
        /// license change.
        /// </summary>
        public bool IsShowEnabled => ApplicationConfig.GetObject.GetToolObject().GetToolIndex() == 35;

      
        /// <summary>
        /// Construction order: the collections and the HasFiles hook come first, then the logger
        /// and commands, then the license status and Aspose licenses. After that the categories
        /// load, the default category's file types load (which selects them all), and finally the
        /// select-all checkbox state is synced.
        /// </summary>
        public HomePageViewModel()
        {
            try
            {
                SelectedFiles.CollectionChanged += SelectedFiles_CollectionChanged;

                Categories = new ObservableCollection<CategoryItem>();
                FileTypes = new ObservableCollection<FileTypeItem>();

                _logger = new LogGenerator("Homevmlog");

             
                AddFilesCommand = new RelayCommand(AddFiles);
                WithPreviewCommand = new RelayCommand(OpenMainWindow);
                WithoutPreviewCommand = new RelayCommand(OpenWaterMarkPage);
                RemoveCommand = new RelayCommand(_ => RemoveSelected());
                RemoveAllCommand = new RelayCommand(_ => RemoveAllFiles());
                ViewFolderCommand = new RelayCommandGeneric<string>(OpenFolder);

                BrowseFolderCommand = new RelayCommand(BrowseFolder);
                AddFolderCommand = new RelayCommand(AddFolder);

                m_licenseController = new LicenseController(
                                                   ApplicationConfig.GetObject.GetToolObject().GetToolIndex(),
                                                   ApplicationConfig.GetObject.GetToolObject().GetToolName()
                                                 );

                // The status read here sets the caps used in AddFiles, AddFolder, OpenMainWindow
                // and OpenWaterMarkPage. Only the Paid value lifts or raises those caps.
                m_ToolVersion = m_licenseController.GetLicenceStatus(15);


                toolversion = m_ToolVersion.ToString();

                ProceedCommand = new RelayCommand(OpenMainWindow);
                ToggleFileTypeCommand = new RelayCommand(ToggleFileType);


                if (!m_isLicSet)
                   LicenseStateNotifier.LicenseChanged += RefreshLicenseStatus;

                setAsposeLic();

                // Gives single selection: every category is cleared first, then only the clicked
                // one is marked, and its file types are reloaded.
                CategoryClickCommand = new RelayCommand(parameter =>
                {
                    if (parameter is CategoryItem category)
                    {
                        // Deselect all categories
                        foreach (var item in Categories)
                            item.IsSelected = false;

                        // Select clicked category
                        category.IsSelected = true;

                        LoadCategory(category);
                    }
                });

                LoadCategories();
                // With exactly one category, that one is used. Otherwise the one named "All Files
                // Types" is preferred, falling back to the first entry, or null when there are
                // none. For example, with tool index 60 LoadCategories adds only "PDF", so Count
                // is 1 and PDF is chosen; for any other tool the collection is empty and nothing
                // is selected.
                var defaultCategory = Categories.Count != 1 ? Categories.FirstOrDefault(x => x.Name == "All Files Types") ?? Categories.FirstOrDefault() : Categories.FirstOrDefault();
                 

                // Marks the default category, publishes it as SelectedCategory, and loads its file
                // types, which turns every type on.
                if (defaultCategory != null)
                {
                    defaultCategory.IsSelected = true;

                    SelectedCategory = defaultCategory;

                    LoadCategory(defaultCategory);
                }


                if (defaultCategory != null)
                {
                    defaultCategory.IsSelected = true;
                    SelectedCategory = defaultCategory;
                    LoadCategory(defaultCategory);
                }
                UpdateSelectAllState();
            }
            catch (Exception ex)
            {
                _logger.WriteLog("Error in HomePageViewModel constructor: " + ex.Message);
            }
        }

        /// <summary>
        /// The null-conditional call makes this a no-op when no view has subscribed yet.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(
                this,
                new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Compared with LicenseApi.ToolVersion.Paid to choose the file limits. It is refreshed by
        /// RefreshLicenseStatus.
        /// </summary>
        private ToolVersion m_ToolVersion;

   
        /// <summary>
        /// Starts enabled. AddFiles and AddFolder set it to false while files are processed and set
        /// it back in their finally blocks.
        /// </summary>
        private bool _isRootEnabled = true;

        public bool IsRootEnabled
        {
            get => _isRootEnabled;
            set
            {
                if (_isRootEnabled != value)
                {
                    _isRootEnabled = value;
                    OnPropertyChanged(nameof(IsRootEnabled));
                }
            }
        }

        /// <summary>
        /// Handler for LicenseStateNotifier.LicenseChanged. The work goes through the application
        /// dispatcher, so the status query and the notifications run on the UI thread whichever
        /// thread raises the event.
        /// </summary>
        public void RefreshLicenseStatus()
        {
            try
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                   
                    m_ToolVersion = m_licenseController.GetLicenceStatus(15);
                    toolversion = m_ToolVersion.ToString();
                    OnPropertyChanged("toolversion");
                    OnPropertyChanged("IsShowEnabled");
                });
            }
            catch (Exception ex)
            {
                _logger.WriteLog("Error in RefreshLicenseStatus: " + ex.Message);
            }
        }

        private int ToolId => ApplicationConfig.GetObject.GetToolObject().GetToolIndex();

        /// <summary>
        /// For each file type, removing UpdateSelectAllState before adding it keeps a single
        /// subscription per item, even though this runs after every category load.
        /// </summary>
        private void AttachFileEvents()
        {
            try
            {
                foreach (var item in FileTypes)
                {
                    // remove first
                    item.SelectionChanged -= UpdateSelectAllState;

                    // add again
                    item.SelectionChanged += UpdateSelectAllState;

                   
                    // Mirrors the item's IsSelected into _selectedExtensions whenever the item
                    // raises SelectionChanged. The captured item supplies both the extension and
                    // the new state.
                    item.SelectionChanged += () =>
                    {
                        ToggleExtension(item.Extension, item.IsSelected);
                    };
                }
            }
            catch (Exception e)
            {
                _logger.WriteLog("Error in AttachFileEvents: " + e.Message);
            }
        }

        /// <summary>
        /// Set only through BrowseFolder. OpenMainWindow and OpenWaterMarkPage refuse to continue
        /// while it is blank.
        /// </summary>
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

        private bool _isAllSelected;

        /// <summary>
        /// The early return on an unchanged value stops repeat work. A real change is pushed down
        /// to every file type through ApplySelectionToFiles.
        /// </summary>
        public bool IsAllSelected
        {
            get => _isAllSelected;

            set
            {
                if (_isAllSelected == value)
                    return;

                _isAllSelected = value;
                OnPropertyChanged(nameof(IsAllSelected));

                ApplySelectionToFiles();
            }
        }

        /// <summary>
        /// True while ApplySelectionToFiles writes each item, so that UpdateSelectAllState returns
        /// early. Without it, checking select-all over three unchecked types would set the first
        /// item, recompute "not all selected", and flip IsAllSelected back to false in the middle
        /// of the loop.
        /// </summary>
        private bool _isUpdatingSelection;
        private void ApplySelectionToFiles()
        {
            try
            {
                _isUpdatingSelection = true;

                foreach (var item in FileTypes)
                {
                    item.IsSelected = _isAllSelected;
                }
                _isUpdatingSelection = false;
            }
            catch (Exception ex)
            {
                _logger.WriteLog("Error in ApplySelectionToFiles: " + ex.Message);
            }
        }

        /// <summary>
        /// Backs Display. LoadCategories sets it to true only for tool index 60.
        /// </summary>
        bool _display;


        /// <summary>
        /// Takes the checked files into a list before removing them, because removing items from
        /// the ObservableCollection while enumerating it would throw. With nothing checked, a
        /// warning is shown instead.
        /// </summary>
        private void RemoveSelected()
        {
            try
            {
                var selected = SelectedFiles.Where(f => f.IsSelected).ToList();

                if (!selected.Any())
                {
                    MessageBox.Show("Please select at least one file.", ApplicationConfig.GetObject.GetToolObject().GetToolName(),
                                MessageBoxButton.OK,
                                    MessageBoxImage.Warning);
                    return;
                }

                foreach (var item in selected)
                    SelectedFiles.Remove(item);
            }
            catch (Exception ex)
            {
                _logger.WriteLog("Error in RemoveSelected: " + ex.ToString());
            }
        }


        /// <summary>
        /// Asks for confirmation first. Clear raises a reset, which refreshes HasFiles through the
        /// collection hook.
        /// </summary>
        private void RemoveAllFiles()
        {
            try
            {
                var result = MessageBox.Show(
                    "Are you sure you want to remove all files?",
                    ApplicationConfig.GetObject.GetToolObject().GetToolName(),
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Warning);

                if (result == MessageBoxResult.Yes)
                {
                    SelectedFiles.Clear();
                }
            }
            catch (Exception ex)
            {
                _logger.WriteLog("Error in RemoveAllFiles: " + ex.ToString());
            }
        }

     
        /// <summary>
        /// Flips the clicked type, updates _selectedExtensions to match, then recomputes whether
        /// every type is now checked.
        /// </summary>
        private void ToggleFileType(object item)
        {
            try
            {
                if (item is FileTypeItem file)
                {

                    file.IsSelected = !file.IsSelected;
                    ToggleExtension(file.Extension, file.IsSelected);
                    UpdateSelectAllState();
                }
            }
            catch (Exception ex)
            {
                _logger.WriteLog("Error in ToggleFileType: " + ex.Message);
            }
        }

        /// <summary>
        /// Uses the WinForms folder picker with the description shown as its title. Cancelling
        /// leaves OutputFolder as it was, and the using declaration disposes the dialog.
        /// </summary>
        private void BrowseFolder()
        {
            try
            {
                using var dialog = new System.Windows.Forms.FolderBrowserDialog();
                dialog.Description = "Select Output Folder";
                dialog.UseDescriptionForTitle = true;

                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    OutputFolder = dialog.SelectedPath;
                }
            }
            catch (Exception ex)
            {
                _logger.WriteLog("Error in BrowseFolder: " + ex.Message);
            }
        }

        /// <summary>
        /// Formats sizes in 1024-based units with one decimal, using the current culture. Examples:
        /// 512 bytes gives "512 B", 1536 gives 1536/1024.0 = "1.5 KB", and 5,242,880 gives "5.0
        /// MB". A blank or missing path, or any error while reading, gives "0 KB".
        /// </summary>
        static string GetFileSize(string filePath)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(filePath) || !File.Exists(filePath))
                {
                    return "0 KB";
                }

                long bytes = new FileInfo(filePath).Length;

                if (bytes < 1024)
                    return $"{bytes} B";

                if (bytes < 1024 * 1024)
                    return $"{bytes / 1024.0:F1} KB";

                if (bytes < 1024 * 1024 * 1024)
                    return $"{bytes / (1024.0 * 1024):F1} MB";

                return $"{bytes / (1024.0 * 1024 * 1024):F1} GB";
            }
            catch (Exception)
            {
               
                return "0 KB";
            }
        }

        /// <summary>
        /// Syncs the select-all checkbox from the items. It writes the field and raises the
        /// notification directly, bypassing the IsAllSelected setter, so ApplySelectionToFiles is
        /// not triggered in return. The empty-list guard matters because All on an empty sequence
        /// is true, which would show select-all as checked with nothing listed.
        /// </summary>
        private void UpdateSelectAllState()
        {
            try
            {
                if (_isUpdatingSelection)
                    return;

                if (FileTypes.Count == 0)
                    return;

                bool allSelected = FileTypes.All(x => x.IsSelected);

                if (_isAllSelected != allSelected)
                {
                    _isAllSelected = allSelected;
                    OnPropertyChanged(nameof(IsAllSelected));
                }
            }
            catch (Exception ex)
            {
                _logger.WriteLog("Error in UpdateSelectAllState: " + ex.Message);
            }
        }
        public bool Display { get => _display; set { _display = value; OnPropertyChanged(nameof(Display)); } }





        /// <summary>
        /// Rebuilds the categories. Only tool index 60 adds a category, a single PDF one; for any
        /// other tool the list stays empty. Errors here are shown in a message box instead of being
        /// logged.
        /// </summary>
        private void LoadCategories()
        {
            try
            {
                Categories.Clear();



                if (ToolId == 60)
                {
                    Display = true;
                    Categories.Add(new CategoryItem
                    {
                        Name = "PDF",
                        Description = "PDF Files",
                        Icon = "/Assets/LatestIcon/document.png"
                    });
                }
              
                    AttachFileEvents();
                    UpdateSelectAllState();

                    // Writing the field directly, rather than the property, resets the checkbox
                    // without pushing false to the file types.
                    _isAllSelected = false;
                    OnPropertyChanged("IsAllSelected");
                
            }
            catch (Exception ex)
            {
                MessageBox.Show("Something Wrong : " + ex);
            }
        }


        private bool _allowOtherDocumentTypes;
        /// <summary>
        /// A change reloads the file types for SelectedCategory, which turns every file type back
        /// on.
        /// </summary>
        public bool AllowOtherDocumentTypes
        {
            get => _allowOtherDocumentTypes;

            set
            {
                if (_allowOtherDocumentTypes == value)
                    return;

                _allowOtherDocumentTypes = value;

                OnPropertyChanged(nameof(AllowOtherDocumentTypes));

                LoadCategory(SelectedCategory);
                 
            }
        }
  
        /// <summary>
        /// Clears FileTypes, adds the PDF entry, and attaches events before selecting the items, so
        /// that any SelectionChanged raised by these assignments reaches the handlers. It ends with
        /// UpdateSelectAllState, which checks select-all once every type is on.
        /// </summary>
        private void LoadCategory(CategoryItem category)
        {
            try
            {
                FileTypes.Clear();


                 AddPDFOnly(); 
                 
                AttachFileEvents();
                foreach (var fileType in FileTypes)
                {
                    fileType.IsSelected = true;
                }
                UpdateSelectAllState();
            }
            catch (Exception ex)
            {
                _logger.WriteLog("Error in LoadCategory: " + ex.Message);
            }
        }

        /// <summary>
        /// Adds a single file type whose Extension is the uppercase "PDF". Its consumers lowercase
        /// it before comparing.
        /// </summary>
        private void AddPDFOnly()
        {
            try
            { 
                {
                    FileTypes.Add(new FileTypeItem { Extension = "PDF", Description = "PDF File", Icon = "/Assets/LatestIcon/PDF.png" });
                }
            }
            catch (Exception ex)
            {
                _logger.WriteLog("Error in AddPDFOnly: " + ex.Message);
            }
        }


       
        /// <summary>
        /// Lowercase extensions without a leading dot, for example "pdf". Being a set, adding an
        /// extension twice leaves one entry. It is written by ToggleExtension and
        /// SyncSelectedExtensions and read by IsSupportedFile and BuildFilter.
        /// </summary>
        private readonly HashSet<string> _selectedExtensions = [];

       

     
        /// <summary>
        /// Normalizes the extension so that ".PDF" and "PDF" both become "pdf". Adding an extension
        /// already in the set, or removing one that is absent, changes nothing.
        /// </summary>
        public void ToggleExtension(string ext, bool isSelected)
        {
            try
            {
                ext = ext.TrimStart('.').ToLowerInvariant();

                if (isSelected)
                    _selectedExtensions.Add(ext);
                else
                    _selectedExtensions.Remove(ext);
            }
            catch
            {
                _logger.WriteLog("Error in ToggleExtension");
            }
        }
        /// <summary>
        /// Matches a path against the selected extensions. For example, "Report.PDF" gives ".PDF",
        /// then "pdf", which is accepted when PDF is checked. It runs on worker threads from
        /// ProcessSingleFileAsync, which is why AddFiles and AddFolder rebuild the set on the UI
        /// thread first.
        /// </summary>
        internal bool IsSupportedFile(string path)
        {
             
            var ext = Path.GetExtension(path).TrimStart('.').ToLowerInvariant();
            return _selectedExtensions.Contains(ext);
        }
        /// <summary>
        /// For .pdf files it opens the document with Aspose, using the password when one is given,
        /// and accepts it only if it has at least one page. Any exception counts as invalid. Every
        /// other extension passes unchecked.
        /// </summary>
        internal bool IsValidFile(string filePath, string? password = null)
        {
            try
            {
                var ext = Path.GetExtension(filePath).ToLowerInvariant();

                switch (ext)
                {
                    case ".pdf":
                        {
                            using var doc = string.IsNullOrEmpty(password)? new Aspose.Pdf.Document(filePath): new Aspose.Pdf.Document(filePath, password);
                                return doc.Pages.Count > 0;
                           
                                  
                        }

                    default:
                        return true;
                }
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Asks for exclusive read access with FileShare.None. An IOException means another handle
        /// holds the file, so it reports true. Other exceptions propagate to
        /// ProcessSingleFileAsync, which logs them and skips the file.
        /// </summary>
        private bool IsFileLocked(string filePath)
        {
            try
            {
                _logger.WriteLog("is in looked file   ");

                using (var stream = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.None))
                {
                    stream.Close();
                }

                return false; // file is not locked
            }
            catch (IOException)
            {
                return true; // file is locked / used by another process
            }
        }




        /// <summary>
        /// At most one loader exists at a time; the field is null whenever no loader is shown.
        /// </summary>
        LoadingWindow _loadingWindow;
        /// <summary>
        /// Does nothing if a loader is already showing. The loader is owned by the currently active
        /// window; when no window is active, only a log entry is written and no loader appears.
        /// </summary>
        private void ShowLoader(string message)
        {
            try
            {
                if (_loadingWindow != null)
                    return;

                var owner = Application.Current.Windows
                    .OfType<Window>()
                    .FirstOrDefault(w => w.IsActive);

                if (owner == null)
                {
                    _logger.WriteLog("Loading window owner not found.");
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
                _logger.WriteLog("ShowLoader Error : " + ex);
            }
        }


        /// <summary>
        /// Clears the field after closing the loader, so that the next ShowLoader can create a new
        /// one.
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
                _logger.WriteLog("HideLoader Error : " + ex);
            }
        }



        /// <summary>
        /// Checks a file in a fixed order: selected extension, then lock state, then password, then
        /// document validity. Each check runs on the thread pool through Task.Run, while message
        /// boxes and dialogs go through the dispatcher. Every rejection returns null, so callers
        /// just skip that file.
        /// </summary>
        private async Task<FileItem?> ProcessSingleFileAsync(string file)
        {
            try
            {
                // Supported check is UI-safe if SyncSelectedExtensions() is called BEFORE
                bool supported = await Task.Run(() => IsSupportedFile(file));
                if (!supported)
                    return null;

                // File locked check
                bool locked = await Task.Run(() => IsFileLocked(file));
                if (locked)
                {

                    await Application.Current.Dispatcher.InvokeAsync(() =>
                    {
                        MessageBox.Show("The file is currently open in another application:\n" + Path.GetFileName(file), ApplicationConfig.GetObject.GetToolObject().GetToolName(),
                                MessageBoxButton.OK,
                                MessageBoxImage.Warning);

                    });

                    return null;
                }

                string? password = null;
                bool isPasswordProtected = false;
                bool protectedFile = false;
                // For tool indexes 53, 51, 57 and 44 the password check is skipped and password
                // stays null.
                if ((ApplicationConfig.GetObject.GetToolObject().GetToolIndex() != 53) && (ApplicationConfig.GetObject.GetToolObject().GetToolIndex() != 51) && (ApplicationConfig.GetObject.GetToolObject().GetToolIndex() != 57) && (ApplicationConfig.GetObject.GetToolObject().GetToolIndex() != 44))
                {
                    protectedFile = await Task.Run(() => IsPasswordProtected(file));
                }

                if (protectedFile)
                {
                    bool passwordAccepted = false;

                    // Repeats until ValidatePassword accepts the entered password. Cancelling or
                    // closing the dialog ends the loop by dropping the file.
                    while (!passwordAccepted)
                    {
                        PasswordProtect passwordWindow = null;

                        // passwordWindow is assigned inside the dispatcher call. Awaiting
                        // InvokeAsync guarantees the assignment is done before Password is read
                        // below.
                        bool? dialogResult =
                            await Application.Current.Dispatcher.InvokeAsync(() =>
                            {
                                passwordWindow = new PasswordProtect(
                                    Path.GetFileName(file));

                                return passwordWindow.ShowDialog();
                            });

                        if (dialogResult != true)
                            return null;

                        password = passwordWindow.Password;

                        bool validPassword =
                            await Task.Run(() => ValidatePassword(file, password));

                        if (validPassword)
                        {
                            passwordAccepted = true;
                            isPasswordProtected = true;
                        }
                        else
                        {
                            await Application.Current.Dispatcher.InvokeAsync(() =>
                            {
                                MessageBox.Show(
                                    "Incorrect password. Please try again.",
                                    "Invalid Password",
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Warning);
                            });
                        }
                    }
                }

                // Passes the accepted password, so that encrypted PDFs can be opened for the
                // page-count check.
                bool validFile =await Task.Run(() => IsValidFile(file, password));
                if (!validFile)
                {

                     await Application.Current.Dispatcher.InvokeAsync(() =>
                     {
                         MessageBox.Show(
                             "Invalid or corrupted file:\n" + Path.GetFileName(file), ApplicationConfig.GetObject.GetToolObject().GetToolName(),
                                MessageBoxButton.OK,
                                MessageBoxImage.Warning);

                     });
                    return null;
                }

                // New items start checked, so OpenMainWindow and OpenWaterMarkPage include them by
                // default.
                return new FileItem
                {
                    FilePath = file,
                    Password = password,
                    IsPasswordProtected = isPasswordProtected,
                    Size = GetFileSize(file),
                    IsSelected = true
                };
            }
            catch (Exception ex)
            {
                // Logging and returning null keeps one bad file from stopping the rest of a batch.
                _logger.WriteLog($"File processing error {file}: {ex}");
                return null;
            }
        }

        /// <summary>
        /// Accepts either a file path or a folder path; a file path is replaced by its parent
        /// directory. UseShellExecute hands the folder to the shell's default handler for
        /// directories.
        /// </summary>
        private void OpenFolder(string path)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(path))
                    return;

                if (File.Exists(path))
                {
                    path = Path.GetDirectoryName(path);
                }

                if (Directory.Exists(path))
                {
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
        /// Command handler, so it is async void with every exception caught inside. The finally
        /// block also runs on the early returns above, where it sets IsRootEnabled to true again
        /// and HideLoader does nothing because no loader exists.
        /// </summary>
        private async void AddFiles()
        {
            try
            {

                // Rebuilds the extension set from the checkboxes before the dialog filter is built
                // and before worker threads read the set.
                SyncSelectedExtensions();

                if (_selectedExtensions == null || _selectedExtensions.Count == 0)
                {
                    MessageBox.Show("Please select at least one file extension.", ApplicationConfig.GetObject.GetToolObject().GetToolName(),
                            MessageBoxButton.OK,
                            MessageBoxImage.Information);
                    return;
                }
              

                // With {"pdf"} selected, the filter is "Supported Files (*.pdf)|*.pdf|All Files
                // (*.*)|*.*". Files picked under All Files are still rejected later by
                // IsSupportedFile.
                var dialog = new OpenFileDialog
                {
                    Multiselect = true,
                    Filter = BuildFilter()
                };

                // A null dialog result is treated the same as a cancel.
                if (!dialog.ShowDialog().GetValueOrDefault())
                    return;

                // Paid status gives int.MaxValue, so Take keeps every file; otherwise the cap is
                // 20. Choosing 25 files without Paid status keeps the first 20 in the dialog's
                // order and shows a warning.
                int totalFiles = m_ToolVersion == LicenseApi.ToolVersion.Paid ? int.MaxValue :20;

                var selectedFiles = dialog.FileNames.Take(totalFiles).ToList();

                if (dialog.FileNames.Length > totalFiles)
                {
                    MessageBox.Show(
                        $"You can select a maximum of {totalFiles} files at a time. Only the first {totalFiles} files will be loaded.",
                        ApplicationConfig.GetObject.GetToolObject().GetToolName(),
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning);
                }

                IsRootEnabled = false;



                ShowLoader("Loading Files...");

                // Ends the synchronous part of the handler, so the rest runs as a continuation
                // after the loader is shown.
                await Task.Yield();

                var results = new List<FileItem>();
                foreach (var file in selectedFiles)
                {

                    var item = await ProcessSingleFileAsync(file);

                    if (item == null)
                        continue;

                    // Compares full paths ignoring case, so "C:\A.pdf" and "c:\a.PDF" count as the
                    // same file already in the list.
                    bool alreadyExists =SelectedFiles.Any(x => string.Equals(x.FilePath, item.FilePath, StringComparison.OrdinalIgnoreCase));

                    if (alreadyExists)
                    {
                        continue;
                    }
                    results.Add(item);
                }

                // Accepted files are added only after the whole batch is checked, so the list
                // changes once the loop ends rather than while it runs.
                foreach (var item in results)
                {
                    SelectedFiles.Add(item);
                }
            }
            catch (Exception ex)
            {
                _logger.WriteLog("Error in AddFiles: " + ex?.ToString());
            }
            finally
            {
                IsRootEnabled = true;
                HideLoader();
            }
        }
        /// <summary>
        /// Only .pdf files can pass: a successful open with the password and at least one page
        /// means it is correct. Any other extension, or any failure to open, returns false.
        /// </summary>
        internal bool ValidatePassword(string filePath, string password)
        {
            try
            {
                _logger.WriteLog("File in valid password  ");


                var ext = Path.GetExtension(filePath).ToLowerInvariant();
                switch (ext)
                {
                    case ".pdf":
                        {
                            using var doc = new Aspose.Pdf.Document(filePath, password);

                            return doc.Pages.Count > 0;
                        }

                    default:
                        return false;
                }
            }
            catch
            {
                return false;
            }
        }


        /// <summary>
        /// Opens the PDF without a password. Success means it is not protected. On failure, the
        /// exception message is searched for "password" or "encrypted", ignoring case, to decide it
        /// is protected. Other failures are logged and return false, leaving IsValidFile to reject
        /// the file.
        /// </summary>
        internal bool IsPasswordProtected(string filePath)
        {
            try
            {
                _logger.WriteLog("File in ispassword protective file  ");

                var ext = Path.GetExtension(filePath).ToLowerInvariant();

                switch (ext)
                {
                    case ".pdf":
                        try
                        {
                            using var doc = new Aspose.Pdf.Document(filePath); // try opening without password

                            return false; // Opened = not password protected
                        }
                        catch (Exception ex)
                        {
                            if (ex.Message.Contains("password", StringComparison.OrdinalIgnoreCase) ||
                                ex.Message.Contains("encrypted", StringComparison.OrdinalIgnoreCase) || ex.Message.Contains("invalid password", StringComparison.OrdinalIgnoreCase))
                            {
                                return true; // Password protected
                            }

                            _logger.WriteLog("PDF password check failed: " + filePath + " : " + ex.Message);

                            return false;
                        }

                    default:
                        return false;
                }
            }
            catch (Exception ex)
            {
                _logger.WriteLog($"Password detection error: {filePath} : {ex}");
                return false;
            }
        }

        /// <summary>
        /// Keeps HasFiles bound views current for every add, remove or clear.
        /// </summary>
        private void SelectedFiles_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(nameof(HasFiles));
        }
        /// <summary>
        /// Rebuilds the set from scratch from the checked file types. This only lowercases each
        /// extension, while ToggleExtension also strips a leading dot; both give "pdf" for the
        /// "PDF" entry.
        /// </summary>
        private void SyncSelectedExtensions()
        {
            try
            {
                _selectedExtensions.Clear();

                foreach (var item in FileTypes)
                {
                    if (item.IsSelected)
                    {
                        _selectedExtensions.Add(
                           item.Extension.ToLowerInvariant());
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.WriteLog("Error in SyncSelectedExtensions: " + ex.Message);
            }
        }

        /// <summary>
        /// Searches the chosen folder recursively. IgnoreInaccessible skips folders that cannot be
        /// read, and AttributesToSkip = 0 includes hidden and system files. IsSupportedFile filters
        /// the results on the UI thread before any are processed. Unlike AddFiles, each accepted
        /// file is added as soon as it is processed.
        /// </summary>
        private async void AddFolder()
        {
            try
            {

                SyncSelectedExtensions();

                if (_selectedExtensions == null || _selectedExtensions.Count == 0)
                {
                    MessageBox.Show(
                        "Please select at least one file extension.", ApplicationConfig.GetObject.GetToolObject().GetToolName(),
                        MessageBoxButton.OK,
                        MessageBoxImage.Information);
                    return;
                }
                using var dialog = new System.Windows.Forms.FolderBrowserDialog();

                if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    return;

                var files = Directory.EnumerateFiles(
                                 dialog.SelectedPath,
                                 "*.*",
                                 new EnumerationOptions { RecurseSubdirectories = true, IgnoreInaccessible = true, AttributesToSkip = 0 }).Where(IsSupportedFile).ToList();

                if (files.Count == 0)
                {
                    MessageBox.Show(
                        "No files found in selected folder.", ApplicationConfig.GetObject.GetToolObject().GetToolName(),
                        MessageBoxButton.OK,
                        MessageBoxImage.Information);
                    return;
                }

                // The folder cap is 50 with Paid status and 20 otherwise. For example, 73 matching
                // files with Paid status keeps the first 50 in enumeration order and shows a
                // warning.
                int maxFiles = m_ToolVersion == LicenseApi.ToolVersion.Paid ? 50 : 20;

                if (files.Count > maxFiles)
                {

                    MessageBox.Show($"Selected folder contains {files.Count} files. Only the first {maxFiles} files will be loaded.", ApplicationConfig.GetObject.GetToolObject().GetToolName(), MessageBoxButton.OK, MessageBoxImage.Warning);

                    files = files.Take(maxFiles).ToList();

                }

                IsRootEnabled = false;

                ShowLoader("Loading Folder Files...");

                await Task.Yield();
              
                foreach (var file in files)
                {
                    FileItem? item = null;

                    // The per-file try logs the failing path and moves on, so one file cannot
                    // abort the folder load.
                    try
                    {
                       item = await ProcessSingleFileAsync(file);
                    }
                    catch (Exception ex)
                    {
   

                        _logger.WriteLog($"Error processing file '{file}': {ex}");
                    }

                    if (item == null)
                        continue;

                    bool alreadyExists = SelectedFiles.Any(x =>string.Equals(x.FilePath, item.FilePath, StringComparison.OrdinalIgnoreCase));
                   
                    if (alreadyExists)
                        continue;



                    SelectedFiles.Add(item);
                }
            }
            catch (UnauthorizedAccessException ex)
            {
                _logger.WriteLog("Access denied in AddFolder: " + ex?.ToString());

                MessageBox.Show(
                    "Some folders could not be accessed because of permission restrictions.", ApplicationConfig.GetObject.GetToolObject().GetToolName(),
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
            }
            catch (Exception ex)
            {
               _logger.WriteLog("Error in AddFolder: " + ex?.ToString());

            }
            finally
            {
                // Always hides the loader and re-enables the root, whether loading ends normally
                // or with an error.
                HideLoader();
                IsRootEnabled = true;
            }
        }


        /// <summary>
        /// Optional callbacks supplied from outside; each open method invokes them around opening a
        /// window, and the null-conditional calls make unset callbacks harmless.
        /// </summary>
        public Action? ShowOverlay { get; set; }
        public Action? HideOverlay { get; set; }

        /// <summary>
        /// Checks that at least one file is checked and an output folder is set, before the overlay
        /// is shown.
        /// </summary>
        private async void OpenMainWindow()
        {
            if (!SelectedFiles.Any(x => x != null && x.IsSelected))
            {
                MessageBox.Show("Please select at least one file to continue.", ApplicationConfig.GetObject.GetToolObject().GetToolName(),
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                return;
            }

            if (string.IsNullOrWhiteSpace(OutputFolder))
            {
                MessageBox.Show("Please select the destination path to continue.", ApplicationConfig.GetObject.GetToolObject().GetToolName(),
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                return;
            }
            ShowOverlay?.Invoke();
            try
            {

                // Copies the checked files into a new collection, so trimming for the free tier
                // never touches SelectedFiles. Without Paid status, index 5 is removed until five
                // remain: from 8 checked files, three removals keep the first five.
                var filesToProcess = new ObservableCollection<FileItem>(SelectedFiles.Where(x => x != null && x.IsSelected));
                if (m_ToolVersion != LicenseApi.ToolVersion.Paid)
                {
                    while (filesToProcess.Count > 5)
                    {
                        filesToProcess.RemoveAt(5);
                    }
                }

                 Application.Current.Dispatcher.Invoke(() =>
                {
                    // Reuses an open ProgramMainWindow if there is one. Otherwise it creates one,
                    // hooks WindowCloseHelper to its Closing event and shows it before navigating.
                    var window = Application.Current.Windows.OfType<ProgramMainWindow>().FirstOrDefault();

                    if (window == null)
                    {
                        window = new ProgramMainWindow();
                        window.Closing += WindowCloseHelper.Window_Closing;
                        window.Show();   // Important!
                    }

                    if (window.WindowState == WindowState.Minimized)
                        window.WindowState = WindowState.Normal;

                    window.OpenPage(new ViewerPage(filesToProcess,OutputFolder));

                    window.Activate();
                    // Setting Topmost to true and then false brings the window to the front
                    // without leaving it always on top.
                    window.Topmost = true;
                    window.Topmost = false;
                });

            }
            catch (Exception ex)
            {
                MessageBox.Show("Error opening window: " + ex.Message, "Error",
                                MessageBoxButton.OK, MessageBoxImage.Error);

                _logger.WriteLog("Error in OpenMainWindow: " + ex.Message);

            }
            finally
            {
                HideOverlay?.Invoke();
            }
        }

        /// <summary>
        /// Trims to five files before checking for an empty selection, so the empty check sees the
        /// same list that is sent to the editor. Unlike OpenMainWindow, it also re-shows an
        /// existing window that is hidden and gives it focus after activating it.
        /// </summary>
        private async void OpenWaterMarkPage()
        {
            var filesToProcess = new ObservableCollection<FileItem>(SelectedFiles.Where(x => x != null && x.IsSelected));
            if (m_ToolVersion != LicenseApi.ToolVersion.Paid)
            {
                while (filesToProcess.Count > 5)
                {
                    filesToProcess.RemoveAt(5);
                }
            }
             
            if (filesToProcess.Count == 0)
            {
                MessageBox.Show("Please select at least one PDF file to process.", ApplicationConfig.GetObject.GetToolObject().GetToolName(),
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                return;
            }

            if (string.IsNullOrWhiteSpace(OutputFolder))
            {
                MessageBox.Show("Please select a destination path to continue.", ApplicationConfig.GetObject.GetToolObject().GetToolName(),
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                return;
            }
            ShowOverlay?.Invoke();
            try
            {
                 await Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    var window = Application.Current.Windows
                        .OfType<ProgramMainWindow>()
                        .FirstOrDefault();

                    if (window == null)
                    {
                        window = new ProgramMainWindow();
                        window.Closing += WindowCloseHelper.Window_Closing;

                        window.Show();
                    }
                    else
                    {
                        if (window.WindowState == WindowState.Minimized)
                        {
                            window.WindowState = WindowState.Normal;
                        }

                        if (!window.IsVisible)
                        {
                            window.Show();
                        }
                    }

                    // Hands the trimmed list and the output folder to a new WatermarkEditor page
                    // hosted in the main window.
                    window.OpenPage(new WatermarkEditor(filesToProcess,OutputFolder));

                    window.Activate();
                    window.Topmost = true;
                    window.Topmost = false;
                    window.Focus();
                });
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error opening Watermark Editor: " + ex.Message, "Error",
                                MessageBoxButton.OK, MessageBoxImage.Error);

                _logger.WriteLog("Error in OpenWaterMarkPage: " + ex?.ToString());

            }
            finally
            {
                HideOverlay?.Invoke();
            }
        }


        /// <summary>
        /// Shuts the application down and returns true when the user confirms. Otherwise it returns
        /// false and leaves the application running.
        /// </summary>
        public bool CloseWarning()
        {
            var result = MessageBox.Show("Are you sure you want to exit?", ApplicationConfig.GetObject.GetToolObject().GetToolName(), MessageBoxButton.YesNo, MessageBoxImage.Information);
            if (result == MessageBoxResult.Yes)
            {
                Application.Current.Shutdown();
                return true;
            }
            else
                return false;
        }
        /// <summary>
        /// Joins the selected patterns with semicolons into one entry, followed by an All Files
        /// entry. For example, {"pdf","docx"} gives "Supported Files
        /// (*.pdf;*.docx)|*.pdf;*.docx|All Files (*.*)|*.*". An empty set offers All Files only.
        /// </summary>
        private string BuildFilter()
        {
            if (_selectedExtensions.Count == 0)
                return "All Files (*.*)|*.*";

            var patterns = _selectedExtensions
                .Select(e => "*." + e)
                .ToArray();

            var allPatterns = string.Join(";", patterns);

            return $"Supported Files ({allPatterns})|{allPatterns}|All Files (*.*)|*.*";
        }
    }
}
