/*
 * Holds the file list shown in the main view, along with its selection state and the commands that
 * act on it. Each FileItem's IsSelected change is caught by FileItem_PropertyChanged. That handler
 * re-derives the IsAllSelected checkbox flag and rebuilds SelectedFiles and SelectedPaths from the
 * items' own flags. Remove and clear operations call the same two updates directly, because
 * removing an item raises no IsSelected change. Navigation commands show a page in an existing
 * ProgramMainWindow, or create one if none is open, on the UI thread. The converter page receives
 * a copy of the selected items together with the output folder.
 */
using Document_Viewer;
using Document_Viewer.Commands;
using Document_Viewer.Services;
using Document_Viewer.Views;
using DocumentOprations.Models;
using LicenseApi;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
namespace DocumentOprations.ViewModels
{
    public class MainViewModel : ViewModelBase
    {
        private ICollectionView _filesView;
        private readonly LogGenerator _logger;
        /// <summary>
        /// Read from the application configuration on every access; the value is not cached.
        /// </summary>
        public string ToolName
        {
            get
            {
                return ApplicationConfig.GetObject.GetToolObject().GetToolName();
            }
        }
        /// <summary>
        /// Replaced in the constructor by the caller's collection, so views bind to the list the
        /// caller passed in.
        /// </summary>
        public ObservableCollection<FileItem> File { get; }
            = new ObservableCollection<FileItem>();
        public ObservableCollection<FileItem> SelectedFiles { get; } = new ObservableCollection<FileItem>();
        private readonly ToolVersion m_ToolVersion;
        /// <summary>
        /// A null selectedFiles yields an empty list. The catch writes through _logger, so it
        /// cannot log a failure that happens before _logger is assigned.
        /// </summary>
        public MainViewModel(ObservableCollection<FileItem> selectedFiles, ToolVersion toolVersion, string outputfolder)
        {
            try
            {
                m_ToolVersion = toolVersion;
                visible = true;
                OutputFolder = outputfolder;
                _logger = new LogGenerator("MainwindowVm");
                File = selectedFiles ?? new ObservableCollection<FileItem>();
                // Every incoming file is marked selected before the handler is attached. These
                // assignments therefore do not run FileItem_PropertyChanged.
                foreach (var file in File)
                {
                    file.IsSelected = true;
                }
                foreach (var file in File)
                {
                    file.PropertyChanged += FileItem_PropertyChanged;
                }
                // Initialize FolderSelectionDimension
                m_dictForFolderSelection = new Dictionary<string, List<string>>();
                // Initialize commands
                SelectAllCommand = new RelayCommand(_ => ToggleSelectAllVisible());
                // The commands share a single shape: each runs a private method that wraps its
                // work, except RemoveAllFiles, which has no try/catch.
                RemoveCommand = new RelayCommand(_ => RemoveSelected());
                RemoveAllCommand = new RelayCommand(_ => RemoveAllFiles());
                BackToHomeCommand = new RelayCommand(_ => BackToHome());
                OpenConverterCommand = new RelayCommand(OpenConverterPage);
            }
            catch (Exception ex)
            {
                _logger.WriteLog("Error in MainViewModel constructor: " + ex.Message);
            }
        }
        /// <summary>
        /// Toggles rather than mirrors the checkbox. With three files where one is unchecked,
        /// selectAll is true and all three become checked. When all are checked, all are unchecked.
        /// An empty list is left alone.
        /// </summary>
        private void ToggleSelectAllVisible()
        {
            try
            {
                var items = File;
                if (!items.Any()) return;

                // If any item is unselected → select all, else deselect all
                bool selectAll = items.Any(f => !f.IsSelected);

                foreach (var item in items)
                {
                    item.IsSelected = selectAll;
                }

                // Each item change above already triggers this update through
                // FileItem_PropertyChanged. This final call covers the case where no item actually
                // changed.
                UpdateIsAllSelectedState(); // sync checkbox state
            }
            catch (Exception ex)
            {
                _logger.WriteLog("Error in ToggleSelectAllVisible: " + ex.Message);
            }
        }

        private bool _visible = true;

        private string _nextbtn = "Next";

        /// <summary>
        /// Created empty in the constructor. The property is get-only, so the dictionary can't be
        /// replaced, but its contents can change.
        /// </summary>
        public Dictionary<string, List<string>> m_dictForFolderSelection { get; }

        private int _currentStep = 1;

        public int CurrentStep
        {
            get => _currentStep;
            set
            {
                // SetProperty raises the notification only when the step actually changes.
                if (SetProperty(ref _currentStep, value))
                {
                }
            }
        }

        public bool visible
        {
            get => _visible;
            // Unlike SetProperty, this raises PropertyChanged on every assignment, even when the
            // value is the same.
            set { _visible = value; OnPropertyChanged("visible"); }
        }
        public string NextBtn
        {
            get => _nextbtn;
            set
            {
                _nextbtn = value;
                OnPropertyChanged("NextBtn");
            }
        }
        /// <summary>
        /// Computed on each read. No notification is raised for it when File changes.
        /// </summary>
        public bool IsFilesEmpty => File.Count == 0;
        private bool _isAllSelected;
        public bool IsAllSelected
        {
            get => _isAllSelected;
            set
            {
                // Pushes the checkbox value down to the items. Items already in that state are
                // skipped. Each changed item re-enters FileItem_PropertyChanged, which re-derives
                // the flag and rebuilds SelectedFiles. After the last item, both match the items.
                if (SetProperty(ref _isAllSelected, value))
                {
                    foreach (var file in File)
                    {
                        if (file.IsSelected != value)
                        {
                            file.IsSelected = value;
                        }
                    }
                }
            }
        }
        private Visibility _upgradeButtonVisibility = Visibility.Visible;
        public Visibility UpgradeButtonVisibility
        {
            get => _upgradeButtonVisibility;
            set
            {
                _upgradeButtonVisibility = value;
                OnPropertyChanged(nameof(UpgradeButtonVisibility));
            }
        }
        public ICommand SelectAllCommand { get; }
        public ICommand RemoveCommand { get; }
        public ICommand RemoveAllCommand { get; }
        public ICommand BackCommand { get; }
        public ICommand NextCommand { get; }
        public ICommand ActivateCommand { get; }
        public ICommand BackToHomeCommand { get; }
        public ICommand OpenConverterCommand { get; }
        public ICollectionView FilesView => _filesView;
        /// <summary>
        /// Asks for a Yes/No confirmation first. Anything other than Yes leaves the current page in
        /// place.
        /// </summary>
        private void BackToHome()
        {
            try
            {
                // Show confirmation dialog
                var result = MessageBox.Show(
                    "Are you sure you want to go back to the Home page?",
                    ApplicationConfig.GetObject.GetToolObject().GetToolName(),
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Question);

                if (result != MessageBoxResult.Yes)
                {
                    // User clicked No → cancel operation
                    return;
                }
                // Ensure this runs on UI thread
                Application.Current.Dispatcher.Invoke(() =>
                {
                    var window = Application.Current.Windows.OfType<ProgramMainWindow>().FirstOrDefault();
                    if (window == null)
                    {
                        window = new ProgramMainWindow();
                        window.Closing += WindowCloseHelper.Window_Closing;
                        window.Show();
                    }

                    if (window.WindowState == WindowState.Minimized)
                        window.WindowState = WindowState.Normal;

                    // Navigate to HomePage
                    window.OpenPage(GetHomeObject.HomeViewObject);

                    window.Activate();
                    // Setting Topmost on and then off brings the window to the front without
                    // leaving it pinned above other windows.
                    window.Topmost = true;
                    window.Topmost = false;
                });

            }
            catch (Exception ex)
            {
                // Shows the raw exception message and does not log it, unlike the other handlers
                // here.
                MessageBox.Show(ex.Message);
            }
        }
        private string _selectedPaths;
        public string SelectedPaths
        {
            get => _selectedPaths;
            set => SetProperty(ref _selectedPaths, value);
        }
        /// <summary>
        /// Rebuilds SelectedFiles from scratch, in File's order, on every call. SelectedPaths holds
        /// one path per line, or "No file selected" when nothing is checked.
        /// </summary>
        private void UpdateSelectedPaths()
        {
            try
            {
                // Clear the previous selection
                SelectedFiles.Clear();

                // Collect currently selected files
                var selected = File.Where(f => f.IsSelected).ToList();

                // Add them to the ObservableCollection
                foreach (var file in selected)
                {
                    SelectedFiles.Add(file);
                }

                // Update the SelectedPaths string for display purposes
                SelectedPaths = selected.Any()
                    ? string.Join(Environment.NewLine, selected.Select(f => f.FilePath))
                    : "No file selected";
            }
            catch (Exception ex)
            {
                _logger.WriteLog("Error in UpdateSelectedPaths: " + ex.Message);
            }
        }

        private void FileItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                // Only IsSelected changes matter; changes to other FileItem properties are
                // ignored.
                if (e.PropertyName == nameof(FileItem.IsSelected))
                {
                    UpdateIsAllSelectedState();
                    UpdateSelectedPaths();
                }
            }
            catch (Exception ex)
            {
                _logger.WriteLog("Error in FileItem_PropertyChanged: " + ex.Message);
            }
        }

        // ---------------------------
        // Remove Selected Files
        // ---------------------------
        private void RemoveSelected()
        {
            try
            {
                // ToList snapshots the selection, so File can be modified in the loop below
                // without enumerating it at the same time.
                var selected = File.Where(f => f.IsSelected).ToList();

                if (!selected.Any())
                {
                    MessageBox.Show(
                        "Please select at least one file.",
                        ApplicationConfig.GetObject.GetToolObject().GetToolName(),
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning);
                    return;
                }

                // Removing items raises no IsSelected change, so the checkbox state and the path
                // list are refreshed explicitly afterwards.
                foreach (var file in selected)
                    File.Remove(file);
                UpdateIsAllSelectedState();
                UpdateSelectedPaths();
            }
            catch (Exception ex)
            {
                _logger.WriteLog("Error in RemoveSelected: " + ex.Message);
            }
        }

        // ---------------------------
        // Remove All Files
        // ---------------------------
        private void RemoveAllFiles()
        {
            File.Clear();
            UpdateIsAllSelectedState();
            UpdateSelectedPaths();
        }

        /// <summary>
        /// Writes the backing field directly instead of calling the IsAllSelected setter, which
        /// would loop back over every file. An empty list always forces false and raises the
        /// notification. Otherwise a notification is raised only when the flag flips.
        /// </summary>
        private void UpdateIsAllSelectedState()
        {
            try
            {
                if (File.Count == 0)
                {
                    _isAllSelected = false;
                    OnPropertyChanged(nameof(IsAllSelected));
                    return;
                }
                var areAllSelected = File.All(f => f.IsSelected);
                if (_isAllSelected != areAllSelected)
                {
                    _isAllSelected = areAllSelected;
                    OnPropertyChanged(nameof(IsAllSelected));
                }
            }
            catch (Exception ex)
            {
                _logger.WriteLog("Error in UpdateIsAllSelectedState: " + ex.Message);
            }
        }
        // ---------------------------
        // Open Converter Page
        // ---------------------------
        private void OpenConverterPage()
        {
            try
            {
                // Shows an information message and stops when nothing is selected.
                var selectedFiles = File.Where(f => f.IsSelected).ToList();
                if (!selectedFiles.Any())
                {
                    MessageBox.Show(
                        "Please select at least one file.",
                        ApplicationConfig.GetObject.GetToolObject().GetToolName(),
                        MessageBoxButton.OK,
                        MessageBoxImage.Information);
                    return;
                }
                Application.Current.Dispatcher.Invoke(() =>
                {
                    var window = Application.Current.Windows.OfType<ProgramMainWindow>().FirstOrDefault();
                    if (window == null)
                    {
                        window = new ProgramMainWindow();
                        window.Closing += WindowCloseHelper.Window_Closing;
                        window.Show();
                    }

                    if (window.WindowState == WindowState.Minimized)
                        window.WindowState = WindowState.Normal;

                    // The editor gets a new collection holding the selected items. Later removals
                    // from File therefore do not change the editor's list, although the FileItem
                    // objects themselves are shared.
                    window.OpenPage(new Document_Viewer.Views.WatermarkEditor(new ObservableCollection<FileItem>(selectedFiles), OutputFolder));
                    window.Activate();
                    window.Topmost = true;  // Bring to front briefly
                    window.Topmost = false;
                });
            }
            catch (Exception ex)
            {
                MessageBox.Show("Something went wrong.",
                        ApplicationConfig.GetObject.GetToolObject().GetToolName(),
                        MessageBoxButton.OK,
                        MessageBoxImage.Information);
                // ToString records the full exception with its stack trace, while the user sees
                // only a generic message.
                _logger.WriteLog("Error in OpenConverterPage: " + ex.ToString());
            }
        }
        private readonly string OutputFolder;
    }
}
