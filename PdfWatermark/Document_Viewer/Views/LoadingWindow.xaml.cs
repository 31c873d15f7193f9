/*
 * Shows a message window that follows its owner's minimized state. Once the native window exists,
 * it subscribes to the owner's StateChanged, hides itself while the owner is minimized and shows
 * itself again otherwise, and it unsubscribes when closed. Owner must be set before the window is
 * shown, because it is read only in OnSourceInitialized.
 */
using System;
using System.Windows;

namespace Document_Viewer.Views
{
    public partial class LoadingWindow : Window
    {
        public LoadingWindow()
        {
            InitializeComponent();
        }

        public void SetMessage(string message)
        {
            txtMessage.Text = message;
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            try
            {
                base.OnSourceInitialized(e);

                if (Owner != null)
                {
                    Owner.StateChanged += Owner_StateChanged;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error initializing LoadingWindow: {ex.Message}");
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            if (Owner != null)
            {
                // Unsubscribing stops the owner, which can outlive this window, from calling back
                // into a window that has already closed.
                Owner.StateChanged -= Owner_StateChanged;
            }
            base.OnClosed(e);
        }

        private void Owner_StateChanged(object sender, EventArgs e)
        {
            try
            {
                // Hide the window when parent is minimized
                if (Owner.WindowState == WindowState.Minimized)
                {
                    this.Hide();
                }
                else
                {
                    this.Show();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error handling owner state change: {ex.Message}");
            }
        }
    }
}
