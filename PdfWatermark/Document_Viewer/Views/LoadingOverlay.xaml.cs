/*
 * Overlay control that shows a wait message when made visible and collapses when hidden, so it
 * then takes no layout space.
 */
using System.Windows;
using System.Windows.Controls;

namespace Document_Viewer.Views
{
    public partial class LoadingOverlay : UserControl
    {
        public LoadingOverlay()
        {
            InitializeComponent();
        }

        public void Show(string message = "Please wait...")
        {
            try
            {
                LoadingText.Text = message;
                Visibility = Visibility.Visible;
            }
            catch
            {
            }
        }

        public void Hide()
        {
            Visibility = Visibility.Collapsed;
        }
    }
}
