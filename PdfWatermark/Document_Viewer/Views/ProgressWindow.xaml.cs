using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Document_Viewer.Views
{
    /// <summary>
    /// Window shown while watermarking is in progress.
    /// </summary>
    public partial class ProgressWindow : Window
    {
        private readonly CancellationTokenSource _cts;
        private readonly string _outputFolder;

        /// <summary>
        /// Gets the cancellation token that external operations
        /// can observe to stop processing.
        /// </summary>
        public CancellationToken CancellationToken => _cts.Token;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProgressWindow"/> class.
        /// </summary>
        /// <param name="outputFolder">
        /// Destination folder where watermarked files will be saved.
        /// </param>
        public ProgressWindow(string outputFolder)
        {
            try
            {
                // Created first, so CancellationToken and the cancel button still work if a later
                // step throws and is swallowed.
                _cts = new CancellationTokenSource();
                InitializeComponent();

                _outputFolder = outputFolder;

                OutputPathText.Text = outputFolder;

                // Center over the owner window.
                WindowStartupLocation = WindowStartupLocation.CenterOwner;
                // Only the owner appears in the taskbar. The progress window is reached through
                // it.
                ShowInTaskbar = false;
            }
            catch
            {
                // Intentionally suppressed to avoid UI interruption
            }
        }

        /// <summary>
        /// Cancels the ongoing watermarking operation and
        /// updates the UI to reflect cancellation.
        /// </summary>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A second click does nothing because the token is already cancelled.
                if (!_cts.IsCancellationRequested)
                {
                    // This only signals cancellation. Work stops only where the caller observes
                    // CancellationToken. The button is disabled to block repeat clicks.
                    _cts.Cancel();
                    ((Button)sender).IsEnabled = false;

                    // ProcessingText is null only if InitializeComponent failed.
                    if (ProcessingText != null)
                    {
                        ProcessingText.Text = "Cancelling...";
                    }
                }
            }
            catch
            {
                // Intentionally suppressed to avoid UI interruption.
            }
        }

        /// <summary>
        /// Enables window dragging when the custom title bar is clicked.
        /// </summary>
        private void TitleBar_MouseLeftButtonDown(
            object sender,
            MouseButtonEventArgs e)
        {
            try
            {
                // DragMove throws InvalidOperationException unless the left button is down.
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    DragMove();
                }
            }
            catch
            {
                // Intentionally suppressed to avoid UI interruption.
            }
        }

        /// <summary>
        /// Opens the output folder in Windows Explorer if it exists.
        /// </summary>
        private void OpenOutputFolder_Click(
            object sender,
            RoutedEventArgs e)
        {
            try
            {
                // A blank or missing path shows a warning instead of starting a process.
                if (!string.IsNullOrWhiteSpace(_outputFolder) &&
                    Directory.Exists(_outputFolder))
                {
                    // UseShellExecute lets the shell open the folder path in Explorer rather than
                    // trying to run it as a program.
                    Process.Start(new ProcessStartInfo
                    {
                        FileName = _outputFolder,
                        UseShellExecute = true
                    });
                }
                else
                {
                    MessageBox.Show(
                        "Output folder does not exist.",
                        "Output Folder",
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning);
                }
            }
            catch
            {
                // Intentionally suppressed to avoid UI interruption.
            }
        }

        /// <summary>
        /// Closes the progress window and restores owner state.
        /// </summary>
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Owner != null)
                {
                    // The owner is re-enabled and activated before closing, so focus returns to it
                    // instead of another application.
                    Owner.IsEnabled = true;
                    Owner.Activate();
                }

                Close();
            }
            catch
            {
                // Intentionally suppressed to avoid UI interruption.
            }
        }

        /// <summary>
        /// Ensures the window is activated and focused when displayed.
        /// </summary>
        protected override void OnContentRendered(EventArgs e)
        {
            try
            {
                base.OnContentRendered(e);
                // Runs after the first render, so the window comes to the front once its content
                // is visible.
                Activate();
                Focus();
            }
            catch
            {
                // Intentionally suppressed to avoid state inconsistencies.
            }
        }

        /// <summary>
        /// Switches the view from loader state to output location state.
        /// </summary>
        public void ShowOutputFolder()
        {
            try
            {
                // Both panels change together, so only one of them is ever visible.
                LoaderPanel.Visibility = Visibility.Collapsed;
                OutputPanel.Visibility = Visibility.Visible;
            }
            catch
            {
                // Intentionally suppressed to avoid UI interruption.
            }
        }

        /// <summary>
        /// Disposes cancellation resources when the window is closed.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            try
            {
                // After this, reading CancellationToken throws ObjectDisposedException. Callers
                // must take the token before the window closes.
                _cts.Dispose();
                base.OnClosed(e);
            }
            catch
            {
                // Intentionally suppressed to avoid UI interruption.
            }
        }
    }
}
