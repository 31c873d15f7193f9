/*
 * Window that hosts the conversion screen, backed by a DocumentConvertervm built from the file
 * list it is given. Clicks on a file's border toggle that file's IsSelected, and clicks on a
 * category grid mark the category selected. UpdateFiles hands a new list to the same view model
 * instead of creating a new one.
 */
using Document_Viewer.Models;
using Document_Viewer.ViewModels;
using DocumentOprations.Models;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Document_Viewer.Views
{
    /// <summary>
    /// Interaction logic for DocumentConverter.xaml
    /// </summary>
    public partial class DocumentConverter : Window
    {
        private readonly LogGenerator _logger;
        public DocumentConverter(ObservableCollection<FileItem> files)
        {
            InitializeComponent();
            DataContext = new DocumentConvertervm(files);
            // LicenseChanged is reached through the type name, so it is a static event; detaching
            // RefreshLicenseStatus on close stops the event from keeping this window's view model
            // alive.
            Closed += (s, e) => LicenseStateNotifier.LicenseChanged -= ((DocumentConvertervm)DataContext).RefreshLicenseStatus;
            _logger = new LogGenerator("DocumentConverter");
        }
        private void FileItem_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Each click flips the flag, so a second click deselects; a sender that is not a
            // Border is ignored.
            if ((sender as Border)?.DataContext is FileItem item) item.IsSelected = !item.IsSelected;
        }
        public void UpdateFiles(ObservableCollection<FileItem> files)
        {
            // The pattern match skips the call if DataContext has been replaced by something other
            // than DocumentConvertervm.
            if (DataContext is DocumentConvertervm vm)
            {
                vm.UpdateFiles(files);
            }
        }
        private void CategoryGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The hard cast throws if the sender is not a Grid; the handler only ever sets
            // IsSelected to true, so clicking a selected category leaves it selected.
            var category = ((Grid)sender).DataContext as FormatCategory;
            if (category != null)
            {
                category.IsSelected = true;
            }
        }

    }
}
