/*
 * User-control form of the conversion screen, backed by a DocumentConvertervm created from the
 * file list passed to the constructor. Border clicks toggle a file's selection, grid clicks select
 * a format category, and UpdateFiles passes a replacement list to the existing view model. As a
 * UserControl it has no Closed event, so nothing is detached from LicenseStateNotifier here.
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
    /// Interaction logic for DocumentConverterr.xaml
    /// </summary>
    public partial class DocumentConverterr : UserControl
    {
        private readonly LogGenerator _logger;
        public DocumentConverterr( ObservableCollection<FileItem> files)
        {
            InitializeComponent();
            DataContext = new DocumentConvertervm(files);
            _logger = new LogGenerator("DocumentConverter");
        }
        private void FileItem_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The file is reached through the Border's DataContext, so the XAML must bind each
            // file's Border to a FileItem for the toggle to happen.
            if ((sender as Border)?.DataContext is FileItem item) item.IsSelected = !item.IsSelected;
        }
        public void UpdateFiles(ObservableCollection<FileItem> files)
        {
            // If DataContext is no longer a DocumentConvertervm, the new list is silently dropped.
            if (DataContext is DocumentConvertervm vm)
            {
                vm.UpdateFiles(files);
            }
        }
        private void CategoryGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A sender that is not a Grid makes the cast throw; a DataContext that is not a
            // FormatCategory is ignored.
            var category = ((Grid)sender).DataContext as FormatCategory;
            if (category != null)
            {
                category.IsSelected = true;
            }
        }

    }
}
