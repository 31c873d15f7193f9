/*
 * A Closing handler that asks the user to confirm exit. No cancels the close; Yes sets a static
 * flag and shuts down the whole application.
 */
using System.ComponentModel;
using System.Windows;

namespace Document_Viewer.Services
{
    public static class WindowCloseHelper
    {
        /// <summary>
        /// Shared by every window that uses this handler; once set, it stays set.
        /// </summary>
        private static bool _isApplicationClosing = false;

        public static void Window_Closing(object? sender, CancelEventArgs e)
        {
            if (_isApplicationClosing) return;

            MessageBoxResult result = MessageBox.Show("Are you sure you want to exit?",
                                                        ApplicationConfig.GetObject.GetToolObject().GetToolName(),
                                                        MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result != MessageBoxResult.Yes)
            {
                e.Cancel = true; // cancel close
            }
            else
            {
                // The flag is set before Shutdown so that Closing events raised during shutdown
                // return without asking again.
                _isApplicationClosing = true;
                Application.Current.Shutdown();
            }
        }
    }
}
