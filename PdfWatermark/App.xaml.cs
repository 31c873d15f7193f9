/*
 * Starts the WPF application, calling ApplicationErrorHandler.Initialize before the base startup
 * work runs, so error handling is in place first.
 */
using DocumentOprations.Services;
using System.Windows;

namespace DocumentOprations
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : System.Windows.Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            ApplicationErrorHandler.Initialize();
            base.OnStartup(e);
        }
    }
}
