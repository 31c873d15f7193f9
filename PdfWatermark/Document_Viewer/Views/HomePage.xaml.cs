/*
 * Main window whose constructor builds the licence controller, sets the title from the tool name,
 * loads the XAML and attaches a HomePageViewModel. The view model gets two delegates that show and
 * hide the window's overlay, so it can drive the overlay without referring to the control. Any
 * exception in the constructor is logged instead of being rethrown.
 */
using ApplicationConfig;
using Document_Viewer.ViewModels;
using DocumentOprations.Models;
using System;
using System.Collections.ObjectModel;
using System.Windows;

namespace Document_Viewer.Views
{
    /// <summary>
    /// Interaction logic for HomePage.xaml
    /// </summary>
    public partial class HomePage : Window
    {
        /// <summary>
        /// A field initializer runs before the constructor body, so this logger is ready for the
        /// catch block even if the body fails before _logger is assigned.
        /// </summary>
        LogGenerator logGenerator = new LogGenerator("Homepage");
        private readonly LogGenerator _logger;
        private bool _skipWarning = false;
        public HomePage(ObservableCollection<FileItem> selectedFiles)
        {
            try
            {
                LicenseApi.LicenseController m_licenseController = new LicenseApi.LicenseController(GetObject.GetToolObject().GetToolIndex(), GetObject.GetToolObject().GetToolName());
                LicenseApi.ToolVersion m_ToolVersion = m_licenseController.GetLicenceStatus(15);
                Title = GetObject.GetToolObject().GetToolName();
                InitializeComponent();
                _logger = new LogGenerator("HomePage");
                var vm = new HomePageViewModel();
                DataContext = vm;
                // The overlay text is fixed here; the view model only decides when to call these
                // delegates.
                vm.ShowOverlay = () => Overlay.Show("Opening, please wait...");
                vm.HideOverlay = () => Overlay.Hide();
            }
            catch (Exception ex)
            {
                logGenerator.WriteLog($"Error in HomePage constructor: {ex.Message}");
            }
        }
        /// <summary>
        /// The flag is set before Close so that it already holds true while the Closing and Closed
        /// events raised by Close run.
        /// </summary>
        public void SkipWarningAndClose()
        {
            _skipWarning = true;
            this.Close();
        }
    }
}
