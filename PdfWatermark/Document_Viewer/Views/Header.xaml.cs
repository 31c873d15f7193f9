/*
 * Header bar that shows the tool's heading and subtitle from ApplicationConfig and drives
 * licence-related buttons. The constructor creates a licence controller and reads the tool version
 * once, then labels the purchase button and decides whether Buy and Activate are visible. Menu
 * handlers open the buy or contact link through the shell, write a licence request file, open the
 * activation dialog modally, or show the About window while blocking clicks on its owner. Failures
 * in the link and request handlers are swallowed, so nothing is shown to the user.
 */
using ApplicationConfig;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Diagnostics;
using System.Windows.Input;

namespace Document_Viewer.Views
{
    /// <summary>
    /// Interaction logic for Header.xaml
    /// </summary>
    public partial class Header : UserControl
    {
        /// <summary>
        /// Created in the constructor and later used by UpdateBuyNowVisibility, so it must be
        /// assigned before that call.
        /// </summary>
        LicenseApi.LicenseController m_licenseController = null;
        /// <summary>
        /// Cached once at construction; the visibility check compares against this value rather
        /// than asking the controller again.
        /// </summary>
        LicenseApi.ToolVersion m_ToolVersion;
        public Header()
        {
            InitializeComponent();
            txtToolName.Text = ApplicationConfig.GetObject.GetToolObject().MainHeading();
            txtToolSubtitle.Text = ApplicationConfig.GetObject.GetToolObject().GetSubTitle();
            m_licenseController = new LicenseApi.LicenseController(GetObject.GetToolObject().GetToolIndex(), GetObject.GetToolObject().GetToolName());
            m_ToolVersion = m_licenseController.GetLicenceStatus(15);
            // Tool index 31 gets "Upgrade" wording on both the menu item and the text; every other
            // index gets "Buy Now".
            if (GetObject.GetToolObject().GetToolIndex() == 31)
            {
                BuyNowBtnMenu.Header = "Upgrade";
                UpgradeText.Text = "Upgrade Now";
            }
            else
            {
                BuyNowBtnMenu.Header = "Buy Now";
                UpgradeText.Text = "Buy Now";
            }
            // Must run last, after both licence fields are set; otherwise a null controller would
            // throw, the catch would run and the buttons would be left visible.
            UpdateBuyNowVisibility();
        }
        void UpdateBuyNowVisibility()
        {
            try
            {
                int moduleId = GetObject.GetToolObject().GetToolIndex();
                string errorCode = "";
                // Only the first entry of the module list is checked, so an empty list throws and
                // falls into the catch below.
                LicenseApi.ItemStatus status = m_licenseController.GetItemStatusOnAddItem(GetObject.GetToolObject().GetModuleList()[0].ModuleId, GetObject.GetToolObject().GetToolName(), "", ref errorCode);
                // Buttons are hidden only when the version is Full and the item is not
                // TrialExpired; any other combination shows them.
                if (m_ToolVersion == LicenseApi.ToolVersion.Full && status != LicenseApi.ItemStatus.TrialExpired)
                {
                    BuyNowBtn.Visibility = Visibility.Hidden;
                    activateBtn.Visibility = Visibility.Hidden;
                }
                else
                {
                    BuyNowBtn.Visibility = Visibility.Visible;
                    activateBtn.Visibility = Visibility.Visible;
                }
            }
            catch
            {
                // Any failure while checking falls back to showing both buttons.
                BuyNowBtn.Visibility = Visibility.Visible;
                activateBtn.Visibility = Visibility.Visible;
            }
        }
        /// <summary>
        /// Attached to the owner's PreviewMouseDown, a tunnelling event, so setting Handled stops
        /// clicks from reaching the owner's controls while About Us is open.
        /// </summary>
        void BlockBackgroundClick(object sender, MouseButtonEventArgs e)
        {
            MessageBox.Show("Please close the About Us window first.", GetObject.GetToolObject().GetToolName(), MessageBoxButton.OK, MessageBoxImage.Warning);
            e.Handled = true;
        }
        void AboutUs_Click(object sender, RoutedEventArgs e)
        {
            var parentWindow = Window.GetWindow((DependencyObject)sender);
            // The About window is opened with Show, which is not modal, so the owner is blocked by
            // hand through BlockBackgroundClick instead.
            var aboutWindow = new AboutUsWindow();
            aboutWindow.Owner = parentWindow;
            parentWindow.PreviewMouseDown += BlockBackgroundClick;
            // Removing the handler on close makes the owner window clickable again; without it,
            // every later click would show the warning.
            aboutWindow.Closed += (s, args) =>
            {
                parentWindow.PreviewMouseDown -= BlockBackgroundClick;
            };
            aboutWindow.Show();
        }
        /// <summary>
        /// Two overloads let both mouse-button and routed click events reach the same link-opening
        /// code.
        /// </summary>
        void BuyNow_Click(object sender, MouseButtonEventArgs e)
        {
            OpenBuyNowLink();
        }
        void BuyNow_Click(object sender, RoutedEventArgs e)
        {
            OpenBuyNowLink();
        }
        void OpenBuyNowLink()
        {
            try
            {
                // UseShellExecute lets the configured link open in the system's default handler;
                // if launching fails, the error is ignored and nothing is shown.
                Process.Start(new ProcessStartInfo { FileName = GetObject.GetToolObject().GetBuyLink(), UseShellExecute = true });
            }
            catch
            {

            }
        }
        void ContactUs_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Process.Start(new ProcessStartInfo { FileName = GetObject.GetToolObject().GetContactLinks(), UseShellExecute = true });
            }
            catch
            {

            }
        }
        void GenrateLicence_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The request holds a single model for the first configured module, named after
                // the tool.
                List<LicenseApi.SubscriptionRequestModel> requestModels = new List<LicenseApi.SubscriptionRequestModel>();
                LicenseApi.SubscriptionRequestModel model = new LicenseApi.SubscriptionRequestModel();
                model.ModuleIndex = GetObject.GetToolObject().GetModuleList()[0].ModuleId;
                model.ModelName = GetObject.GetToolObject().GetToolName();
                requestModels.Add(model);
                // This controller is built with the first module's name, while the field
                // controller uses the tool name.
                LicenseApi.LicenseController licenseController = new LicenseApi.LicenseController(GetObject.GetToolObject().GetToolIndex(), GetObject.GetToolObject().GetModuleList()[0].ModuleName);
                // The returned path is shown to the user so they know which file to send.
                string FileName = licenseController.GenerateCustomLicenceRequest(requestModels);
                MessageBox.Show("Your file has been saved successfully.\nSaved to:" + FileName + "\nPlease email this file to support@vendor.example to receive your license file", GetObject.GetToolObject().GetToolName(), MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch
            {

            }
        }
        void Activate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The activation window is shown modally, centred on the application's main
                // window, and any exception is reported only through its message.
                License licenseWindow = new License();
                licenseWindow.Owner = Application.Current.MainWindow;
                licenseWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                licenseWindow.ShowDialog();

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
