/*
 * Code-behind for an About window. It fills in the tool name, window title, version and website
 * link from the application configuration, and opens clicked links with the system shell.
 */
using System;
using System.Windows;
using System.Diagnostics;
using System.Windows.Navigation;

namespace Document_Viewer.Views
{
    public partial class AboutUsWindow : Window
    {
        public AboutUsWindow()
        {
            InitializeComponent();

            // Any failure here, including an invalid website string rejected by the Uri
            // constructor, shows a message box, and the window still opens.
            try
            {
                txtToolName.Text = ApplicationConfig.GetObject.GetToolObject().GetToolName();
                Title = txtToolName.Text;

                versionToolName.Text = ApplicationConfig.GetObject.GetToolObject().GetToolVersion();
                WebsiteLink.NavigateUri = new Uri(ApplicationConfig.GetObject.GetToolObject().GetWebsiteLink());
            }
            catch (Exception ex)
            {
                MessageBox.Show("Something went wrong : " + ex);
            }
            
        }

        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void OpenSupportEmail(object sender, RequestNavigateEventArgs e)
        {
            // UseShellExecute lets the operating system choose the handler, so a mailto link opens
            // the default mail client. Exceptions from this call are not caught here.
            Process.Start(
                new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
            // Marking the event handled stops WPF from also trying to navigate to the link itself.
            e.Handled = true;
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri)
                {
                    UseShellExecute = true
                });

                e.Handled = true;
            }
            catch(Exception ex)
            {
                MessageBox.Show("Something Wrong" + ex);
            }
            
        }


    }
}
