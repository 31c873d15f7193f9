/*
 * Main application window that takes its title from the configured tool name and hosts one page at
 * a time in its content area. The constructor reuses a shared home page held in GetHomeObject,
 * creating it only the first time, and OpenPage swaps pages by replacing that content. Closing
 * asks for confirmation first.
 */
using ApplicationConfig;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Document_Viewer.Views
{
    public partial class ProgramMainWindow : Window
    {
        string toolName;
        public ProgramMainWindow()
        {
            try
            {
                InitializeComponent();

                this.Title = ApplicationConfig.GetObject.GetToolObject().GetToolName();

                // Creating the home page only when none exists yet means later windows show the
                // same page instance and keep its state.
                if (GetHomeObject.HomeViewObject is null)
                    GetHomeObject.HomeViewObject = new HomePagee();

                OpenPage(GetHomeObject.HomeViewObject);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error opening window: " + ex.Message, "Error",
                                MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        public void OpenPage(UserControl page)
        {
            MainContent.Content = page;
        }

        private void ProgramMainWindow_Closing(object sender, CancelEventArgs e)
        {
            var confirm = MessageBox.Show(
                "Are you sure you want to close the application?",
                ApplicationConfig.GetObject.GetToolObject().GetToolName(),
                MessageBoxButton.YesNo,
                MessageBoxImage.Question);

            // Any answer other than No lets the window close.
            if (confirm == MessageBoxResult.No)
            {
                e.Cancel = true;
            }
        }
    }
}
