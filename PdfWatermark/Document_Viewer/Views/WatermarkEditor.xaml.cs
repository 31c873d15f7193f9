/*
 * Hosts a watermark editor that shows one of three sub-views (text, image or date/time) in the
 * WatermarkContent host, chosen by which radio button is checked. The constructor builds a
 * WaterMarkEditorViewModel from the given files and output folder and sets it as the DataContext.
 * Each sub-view is given the matching child view model from it. The first Loaded event shows the
 * text page and sets a flag that enables the radio handler.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using DocumentOprations.Models;
using Document_Viewer.Models;
using Document_Viewer.ViewModels;

namespace Document_Viewer.Views
{
    /// <summary>
    /// Interaction logic for WatermarkEditor.xaml
    /// </summary>
    public partial class WatermarkEditor : UserControl
    {
        /// <summary>
        /// Set on the first Loaded event. WPF can raise Loaded again when the control re-enters the
        /// visual tree, and this flag stops that from resetting the page. It also gates
        /// WatermarkType_Checked.
        /// </summary>
        private bool _pageLoaded = false;
        private readonly ObservableCollection<FileItem> _selectedFiles;


        public WatermarkEditor(ObservableCollection<FileItem> files , string OutputFolder)
        {
            try
            {
                InitializeComponent();
                // A null list is replaced with an empty collection, so the view model always
                // receives a non-null list.
                _selectedFiles = files ?? new ObservableCollection<FileItem>();
                var viewModel = new WaterMarkEditorViewModel(_selectedFiles , OutputFolder);
                this.DataContext = viewModel;

                Loaded += WatermarkEditor_Loaded;

            }
            catch { }
        }

        private void WatermarkEditor_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_pageLoaded) return;
                _pageLoaded = true;
                ShowTextWatermarkPage();
            }
            catch { }

        }

        /// <summary>
        /// Shared by the three radio buttons. Each accepted check creates a new view instance and
        /// binds it to the child view model read from the DataContext.
        /// </summary>
        private void WatermarkType_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!_pageLoaded) return;
                if (TextWatermarkRadio.IsChecked == true)
                {
                    ShowTextWatermarkPage();
                }
                else if (ImageWatermarkRadio.IsChecked == true)
                {
                    ShowImageWatermarkPage();
                }
                else if (DateTimeWatermarkRadio.IsChecked == true)
                {
                    ShowDateTimeWatermarkPage();
                }
            }
            catch { }
        }

        private void ShowTextWatermarkPage()
        {
            try
            {
                // Returns without any change when the host or the expected view model is missing.
                // The other two Show methods use the same guards.
                if(WatermarkContent == null) return;
                var viewModel = this.DataContext as WaterMarkEditorViewModel;
                if (viewModel == null)   return;

                WatermarkContent.Content = new TextWatermarkView
                {
                    DataContext = viewModel.TextWatermarkViewModel
                };
            }
            catch { }

        }

        private void ShowImageWatermarkPage() {
            try
            {
                if (WatermarkContent == null) return;
                var viewModel = this.DataContext as WaterMarkEditorViewModel;
                if (viewModel == null) return;

                WatermarkContent.Content = new ImageWatermarkView
                {
                    DataContext = viewModel.ImageWaterMarkViewModel
                };
            }
            catch { }

        }

        private void ShowDateTimeWatermarkPage() {
            try
            {
                if (WatermarkContent == null) return;
                var viewModel = this.DataContext as WaterMarkEditorViewModel;
                if (viewModel == null) return;

                WatermarkContent.Content = new DateTimeWatermarkView
                {
                    DataContext = viewModel.DateTimeWatermarkViewModel
                };
            }
            catch { }
        }


    }
}
