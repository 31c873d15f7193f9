/*
 * Exposes to COM callers a set of calls that ask the owning ViewerPage for its next lazily loaded
 * batch of pages, with one call each for OXPS, XPS and other documents. Each call is marshalled
 * onto the application dispatcher before the page is touched.
 */
using ApplicationConfig;
using DocumentOprations.ViewModels;
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace Document_Viewer.Views
{
    [ComVisible(true)]
    public class PreviewScriptBridge
    {
        private readonly ViewerPage _owner;

        public PreviewScriptBridge(ViewerPage owner)
        {
            // A null owner is rejected at construction, so the request methods never need to check
            // it.
            _owner = owner ?? throw new ArgumentNullException(nameof(owner));
        }

        public void RequestNextOxpsPage()
        {
            try
            {
                // Invoke runs the lambda on the UI thread but returns once the lambda reaches its
                // first incomplete await, so the batch may still be loading when this call
                // returns.
                Application.Current.Dispatcher.Invoke(async () =>
                {
                    await _owner.LoadNextLazyOxpsPageBatchAsync();
                });
            }
            catch (Exception ex)
            {
            }
        }

        public void RequestNextXpsPage()
        {
            try
            {
                Application.Current.Dispatcher.Invoke(async () =>
                {
                    await _owner.LoadNextLazyXpsPageBatchAsync();
                });
            }
            catch (Exception ex)
            {
            }
        }

        public void RequestNextPage()
        {
            try
            {
                Application.Current.Dispatcher.Invoke(async () =>
                {
                    await _owner.LoadNextLazyPageBatchAsync();
                });
            }
            catch (Exception ex)
            {
            }
        }

        public void RequestRows(int sheetIndex, int startRow)
        {
        }

    }
}
