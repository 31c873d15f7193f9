/*
 * Shows an upgrade prompt for the given tool version, taking its subtitle from the configured tool
 * object and its bindings from an UpgradePopupViewModel. The view model closes the window through
 * a callback that first sets the dialog result, while the close button closes it without one.
 * Clicking buy now opens the tool's purchase link in the system's default handler and reports any
 * failure in a message box.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xaml;
using ApplicationConfig;
using DocumentOprations.ViewModels;
using LicenseApi;


namespace Document_Viewer.Views
{
    /// <summary>
    /// Interaction logic for UpgradePopup.xaml
    /// </summary>
    public partial class UpgradePopup : Window
    {
        public UpgradePopup(ToolVersion toolVersion)
        {
            InitializeComponent();
            ITool tool = ApplicationConfig.GetObject.GetToolObject();

            subtitle.Text = tool.GetUpgradSubTitile();

            var vm = new UpgradePopupViewModel(toolVersion);
            // The view model holds no reference to the window, so it closes the window through
            // this callback; setting DialogResult is only allowed when the window was opened with
            // ShowDialog, and the value becomes what ShowDialog returns.
            vm.CloseAction = (result) =>
            {
                this.DialogResult = result;
                this.Close();
            };

            this.DataContext = vm;
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            // No DialogResult is set here, so a ShowDialog caller sees false.
            this.Close();
        }

        private void BuyNow_Click(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var tool = ApplicationConfig.GetObject.GetToolObject();

                // A missing tool object or a blank link is reported, and the click ends without
                // starting a process.
                if (tool == null)
                {
                    MessageBox.Show(
                        "Tool information could not be loaded.",
                        "Error",
                        MessageBoxButton.OK,
                        MessageBoxImage.Error);
                    return;
                }

                string url = tool.GetBuyLink();

                if (string.IsNullOrWhiteSpace(url))
                {
                    MessageBox.Show(
                        "Purchase link is not available.",
                        "Error",
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning);
                    return;
                }

                // UseShellExecute lets the operating system open the URL with its default handler
                // instead of treating it as the path of an executable.
                Process.Start(new ProcessStartInfo
                {
                    FileName = url,
                    UseShellExecute = true
                });
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                // Process.Start throws this when nothing can open the link, and its text is shown
                // to the user.
                MessageBox.Show(
                    "Unable to open the purchase link.\n\n" + ex.Message,
                    "Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    "An unexpected error occurred.\n\n" + ex.Message,
                    "Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
        }

    }
}
