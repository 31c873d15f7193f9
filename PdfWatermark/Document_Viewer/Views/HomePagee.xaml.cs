/*
 * User-control version of the home screen: the constructor loads the XAML, attaches a
 * HomePageViewModel and gives it delegates to show and hide the overlay, logging any exception
 * instead of rethrowing it. A preview mouse handler on the file list toggles a file's IsSelected
 * when a row is clicked anywhere except on its checkbox; checkbox clicks are left to the
 * checkbox's own behaviour and binding. FindParent walks up from the clicked element to find the
 * enclosing checkbox or row.
 */
using ApplicationConfig;
using Document_Viewer.ViewModels;
using DocumentOprations.Models;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;

namespace Document_Viewer.Views
{
    /// <summary>
    /// Interaction logic for HomePagee.xaml
    /// </summary>
    public partial class HomePagee : UserControl
    {
        private readonly LogGenerator _logger;
        /// <summary>
        /// Initialized at declaration so the constructor's catch block can log even if _logger was
        /// never assigned.
        /// </summary>
        LogGenerator logGenerator = new LogGenerator("Homepage");
        private bool _skipWarning = false;
        public HomePagee()
        {
            try
            {
                LicenseApi.LicenseController m_licenseController = new LicenseApi.LicenseController(GetObject.GetToolObject().GetToolIndex(), GetObject.GetToolObject().GetToolName());
                LicenseApi.ToolVersion m_ToolVersion = m_licenseController.GetLicenceStatus(15);
                InitializeComponent();
                _logger = new LogGenerator("HomePage");
                var vm = new HomePageViewModel();
                DataContext = vm;
                // The view model calls these delegates around slow work, so the overlay's text
                // stays defined here.
                vm.ShowOverlay = () => Overlay.Show("Opening, please wait...");
                vm.HideOverlay = () => Overlay.Hide();
            }
            catch (Exception ex)
            {
                logGenerator.WriteLog($"Error in HomePage constructor: {ex.Message}");
            }
        }
        /// <summary>
        /// Setting e.Handled is never done here, so the ListView's own selection handling still
        /// runs after the manual toggle; any exception is swallowed.
        /// </summary>
        private void FilesListView_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Check if the clicked element is a checkbox
                var clickedCheckBox = FindParent<CheckBox>(e.OriginalSource as DependencyObject);
                if (clickedCheckBox != null)
                {
                    // Checkbox clicked — let native behavior/binding handle it
                    return;
                }

                // If not checkbox, manually toggle the item's selection
                DependencyObject originalSource = e.OriginalSource as DependencyObject;
                if (originalSource != null)
                {
                    var listViewItem = FindParent<ListViewItem>(originalSource);
                    // Clicks on empty list space or headers find no ListViewItem, and rows whose
                    // DataContext is not a FileItem are ignored.
                    if (listViewItem != null && listViewItem.DataContext is FileItem clickedItem)
                    {
                        clickedItem.IsSelected = !clickedItem.IsSelected;
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Returns the element itself if it is already a T, and null if the walk reaches the root
        /// without finding one.
        /// </summary>
        private static T FindParent<T>(DependencyObject child) where T : DependencyObject
        {
            while (child != null && child is not T)
            {
                // Elements such as Run inside a TextBlock are not Visuals, and
                // VisualTreeHelper.GetParent does not accept them, so the logical tree is used for
                // those steps.
                child = child is Visual ? VisualTreeHelper.GetParent(child) : LogicalTreeHelper.GetParent(child);
            }
            return child as T;
        }
    }
}
