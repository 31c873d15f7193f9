/*
 * Static identity values for the tool: title and name, numeric tool and module identifiers, a
 * module name, and several web links.
 */
namespace Document_Viewer.ToolDetails
{
    public class CToolDetails
    {
        #region "Module"
        /// <summary>
        /// ToolTitle is get-only; the other members are public static fields that any code can
        /// reassign.
        /// </summary>
        public static string ToolTitle { get; } = "Solrevo Document Viewer";
        public static string ToolName = "Solrevo Document Viewer";
        public static int ToolId = 31;
        public static string ModuleName = "Document Viewer";
        public static int ModuleId = 31;

        public static string aboutLink = "https://vendor.example";
        public static string contactLink = "https://vendor.example";
        public static string buyNowLink = "https://vendor.example/products/document-viewer/buy-online";
        public static string websiteLinks = "https://vendor.example";
        #endregion
    }
}
