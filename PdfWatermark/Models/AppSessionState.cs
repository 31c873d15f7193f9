/*
 * Holds one app-wide FileItem collection that any code can read, change or replace.
 */
using DocumentOprations.Models;
using System.Collections.ObjectModel;

namespace Document_Viewer.Models
{
    public static class AppSessionState
    {
        public static ObservableCollection<FileItem> SelectedFiles { get; set; }
            = new ObservableCollection<FileItem>();
    }
}
