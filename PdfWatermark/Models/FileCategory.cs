/*
 * Names the kinds of file: documents, spreadsheets, presentations, images and archives.
 */
namespace Document_Viewer.Models
{
    public enum FileCategory
    {
        Document,
        Spreadsheet,
        Presentation,
        Image,
        Archive
    }
}
