/*
 * Dialog that activates the product license either online with a typed key or offline from a
 * chosen license file, with two radio buttons picking the mode. The mode handlers switch which
 * input is editable, and the browse button fills the file path box. BtnActivate_Click validates
 * the input and calls LicenseController; on success it raises
 * LicenseStateNotifier.NotifyLicenseChanged, sets DialogResult and closes. ActivateButton_Click
 * takes the same mode choice, but its helpers only validate the input and report it in a message
 * box.
 */
using ApplicationConfig;
using Document_Viewer.Services;
using LicenseApi;
using Microsoft.Win32;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace Document_Viewer.Views
{
    public partial class License : Window
    {
        public License()
        {
            InitializeComponent();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void ActivateButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Neither branch runs when no radio button is checked, so the click then does
                // nothing.
                if (radiobuttonOnline.IsChecked == true)
                {
                    HandleOnlineActivation();
                }
                else if (radiobuttonOffline.IsChecked == true)
                {
                    HandleOfflineActivation();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Something wrong " + ex.ToString());
            }
        }

        private void HandleOnlineActivation()
        {
            try
            {
                // Trimming means a key made only of spaces counts as empty and brings up the
                // prompt below.
                string licenseKey = tbLicenseKey.Text.Trim();

                if (string.IsNullOrEmpty(licenseKey))
                {
                    MessageBox.Show("Please enter a valid license key.",
                        ApplicationConfig.GetObject.GetToolObject().GetToolName(),
                        MessageBoxButton.OK,
                        MessageBoxImage.Information);
                    return;
                }

                // Echoes the key back to the user; this helper makes no call to LicenseController.
                MessageBox.Show($"Activating online with key: {licenseKey}",
                   ApplicationConfig.GetObject.GetToolObject().GetToolName(),
                    MessageBoxButton.OK,
                    MessageBoxImage.Information);

            }
            catch
            {
            }
        }

        private void HandleOfflineActivation()
        {
            try
            {
                // This path checks only for an empty path, not whether the file exists, unlike the
                // offline branch of BtnActivate_Click.
                string licenseFilePath = LicenseFilePathTextBox.Text.Trim();

                if (string.IsNullOrEmpty(licenseFilePath))
                {
                    MessageBox.Show("Please select a license file.",
                        ApplicationConfig.GetObject.GetToolObject().GetToolName(),
                        MessageBoxButton.OK,
                        MessageBoxImage.Information);
                    return;
                }

                MessageBox.Show($"Activating offline with file: {licenseFilePath}",
                    ApplicationConfig.GetObject.GetToolObject().GetToolName(),
                    MessageBoxButton.OK,
                    MessageBoxImage.Information);
            }
            catch
            {

            }
        }

        private void BrowseLicenseFile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The first filter entry, .lic files, is selected by default, and the all-files
                // entry is the alternative.
                OpenFileDialog openFileDialog = new OpenFileDialog
                {
                    Filter = "License Files (*.lic)|*.lic|All Files (*.*)|*.*",
                    Title = "Select License File"
                };

                // ShowDialog returns a nullable bool, and only an explicit true (a confirmed file
                // choice) updates the path box, so cancelling keeps any earlier path.
                if (openFileDialog.ShowDialog() == true)
                {
                    LicenseFilePathTextBox.Text = openFileDialog.FileName;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Something Wrong " + ex.ToString());
            }
        }

        private void BtnActivate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Any state other than online being checked, including neither button being
                // checked, falls through to the offline file branch.
                if (radiobuttonOnline.IsChecked == true)
                {
                    string licenseKey = tbLicenseKey.Text.Trim();

                    if (string.IsNullOrEmpty(licenseKey))
                    {
                        MessageBox.Show("Please enter valid license key.",
                          ApplicationConfig.GetObject.GetToolObject().GetToolName(),
                          MessageBoxButton.OK,
                          MessageBoxImage.Information);

                        return;
                    }
                    LicenseController licenseController = new LicenseController(
                        ApplicationConfig.GetObject.GetToolObject().GetToolIndex(),
                        ApplicationConfig.GetObject.GetToolObject().GetToolName());

                    // resultMsg starts empty because a ref argument must be definitely assigned;
                    // the controller can overwrite it with a failure reason.
                    string resultMsg = "";
                    // Activation by key uses the first module in the configured list; an empty
                    // list throws, and the outer catch shows that as an error box.
                    int moduleId = ApplicationConfig.GetObject.GetToolObject()
                    .GetModuleList()[0].ModuleId;
                    bool isActivated = licenseController.ActivateLicenseByKey(
                        licenseKey, moduleId, ref resultMsg);

                    if (!isActivated)
                    {
                        // Falls back to a generic text when the controller leaves the message
                        // blank or whitespace.
                        MessageBox.Show(
                            string.IsNullOrWhiteSpace(resultMsg)
                                ? "License activation failed."
                                : resultMsg,
                            ApplicationConfig.GetObject.GetToolObject().GetToolName(),
                            MessageBoxButton.OK,
                            MessageBoxImage.Error);
                        return; // Do not close dialog on failure
                    }

                    // Success
                    MessageBox.Show("License activated successfully.",
                        ApplicationConfig.GetObject.GetToolObject().GetToolName(),
                        MessageBoxButton.OK,
                        MessageBoxImage.Information);
                    // Listeners are notified before the dialog closes, so they see the new license
                    // state; DialogResult true tells the ShowDialog caller that activation
                    // succeeded.
                    LicenseStateNotifier.NotifyLicenseChanged();
                    this.DialogResult = true;
                    this.Close();
                }
                else
                {
                    string licenseFilePath = LicenseFilePathTextBox.Text.Trim();

                    // The path must be non-empty and name an existing file before a controller is
                    // created; a folder path also fails File.Exists.
                    if (string.IsNullOrEmpty(licenseFilePath) ||
                        !File.Exists(licenseFilePath))
                    {
                        MessageBox.Show("Please select the valid file path",
                            ApplicationConfig.GetObject.GetToolObject().GetToolName(),
                            MessageBoxButton.OK,
                            MessageBoxImage.Information);
                        return;
                    }

                    LicenseController licenseController = new LicenseController(
                        ApplicationConfig.GetObject.GetToolObject().GetToolIndex(),
                        ApplicationConfig.GetObject.GetToolObject().GetToolName());

                    string resultMsg = "";
                    bool isActivated = licenseController.ActivateLicense(licenseFilePath,
                        ref resultMsg);

                    if (!isActivated)
                    {
                        // On offline failure the controller's message is shown unchanged, with no
                        // fallback text, and the dialog stays open for another attempt.
                        MessageBox.Show(
                            resultMsg,
                            ApplicationConfig.GetObject.GetToolObject().GetToolName(),
                            MessageBoxButton.OK,
                            MessageBoxImage.Information);
                        return;
                    }

                    MessageBox.Show("License activated successfully.",
                        ApplicationConfig.GetObject.GetToolObject().GetToolName(),
                        MessageBoxButton.OK,
                        MessageBoxImage.Information);
                    LicenseStateNotifier.NotifyLicenseChanged();
                    this.DialogResult = true;
                    this.Close();
                }
            }
            catch (Exception ex)
            {
                // Any exception from either branch, including one from the controller, is shown in
                // full with its stack trace, and the dialog stays open.
                MessageBox.Show(ex.ToString(),
                    ApplicationConfig.GetObject.GetToolObject().GetToolName(),
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
        }

        private void radiobuttonOffline_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Offline mode clears and locks the key box and enables browsing; the path box
                // stays read-only and unfocusable, so a path can only come from the file dialog.
                if (radiobuttonOffline.IsChecked == true)
                {
                    tbLicenseKey.IsReadOnly = true;
                    tbLicenseKey.Clear();

                    LicenseFilePathTextBox.IsReadOnly = true;
                    LicenseFilePathTextBox.Focusable = false;
                    btnBrowseLicenseFile.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message,
                    ApplicationConfig.GetObject.GetToolObject().GetToolName(),
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
        }

        private void radiobuttonOnline_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (radiobuttonOnline.IsChecked == true)
                {
                    // The null checks let this run even when a control field has not been assigned
                    // yet; the path box keeps any earlier path but stays read-only.
                    if (tbLicenseKey != null)
                        tbLicenseKey.IsReadOnly = false;

                    if (LicenseFilePathTextBox != null)
                        LicenseFilePathTextBox.IsReadOnly = true;

                    if (btnBrowseLicenseFile != null)
                        btnBrowseLicenseFile.IsEnabled = false;
                }
            }
            catch
            {

            }
        }
    }
}
