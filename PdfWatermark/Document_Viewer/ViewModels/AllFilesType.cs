/*
 * Builds a fixed list of five source-file categories, each with a name and a description of the
 * extensions it covers, and exposes it as an observable collection for binding.
 */
using Document_Viewer.Models;
using System.Collections.ObjectModel;

namespace Document_Viewer.ViewModels
{
    public class AllFilesType
    {
        public ObservableCollection<CategoryItem> SourceCategories { get; }
        public AllFilesType()
        {
            // The catch-all entry comes first, so any list bound to this collection shows it at
            // the top.
            SourceCategories = new ObservableCollection<CategoryItem>
            {
                new CategoryItem { Name = "All File Types", Description = "All supported file formats" },
                new CategoryItem { Name = "Documents", Description = "DOC, DOCX, PDF, TXT" },
                new CategoryItem { Name = "Spreadsheets", Description = "XLS, XLSX, CSV" },
                new CategoryItem { Name = "Images", Description = "JPG, PNG, BMP" },
                new CategoryItem { Name = "Emails", Description = "MSG, EML, MBOX" }
            };
        }   

    }
}
