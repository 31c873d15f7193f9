/*
 * Carries one folder path as a plain property with no change notification.
 */
namespace Document_Viewer.Models
{
    public class ConvertedFolderItem
    {
        public string FolderPath { get; set; } 
    }
}
