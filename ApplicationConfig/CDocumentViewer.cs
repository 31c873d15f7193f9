/*
 * Reports the fixed settings of a document viewer tool through ITool: name, index, module list,
 * version, links, headings and upgrade texts. Each method returns a literal, so callers need no
 * call order and share no state.
 */
using System.Collections.Generic;

namespace ApplicationConfig
{
    public class CDocumentViewer :ITool
    {
        public string GetToolName()
        {
            return  "Solrevo Document Viewer";
        }
        public int GetToolIndex()
        {
            return 31;
        }
        /// <summary>
        /// A new one-item list is made per call, so edits by one caller never reach another. Module
        /// id 31 equals the GetToolIndex value.
        /// </summary>
        public List<ModuleData> GetModuleList()
        {
            List<ModuleData> objModuleList = new List<ModuleData>();
            objModuleList.Add(new ModuleData { ModuleName = "Solrevo Document Viewer", ModuleId = 31 });
            return objModuleList;
        }
        public string GetBuyLink()
        {
            return "https://solrevo.example/products/document-viewer/buy-online";
        }
        public string GetContactLinks()
        {
            return "https://solrevo.example/contactUs";
        }
        public string GetWebsiteLink()
        {
            return "https://solrevo.example/products/document-viewer";
        }
        public string GetToolVersion()
        {
            return "1.0.0.1";
        }
        public string GetAboutLink()
        {
            return "https://solrevo.example/about";
        }

        public string GetUpgradTitile()
        {
            return "Unlock Document Viewer";
        }
        /// <summary>
        /// The embedded carriage return and line feed split this text into two lines wherever the
        /// display honours line breaks.
        /// </summary>
        public string GetUpgradSubTitile()
        {
            return "Unlock 50+ document view capability for all file types.\r\nEnjoy fast, clear, and responsive document viewing experience.";
        }
        public string GetSubTitle()
        {
            return "Fast and Easy Document Viewing";
        }
        public string MainHeading()
        {
            return "Document Viewer Tool";
        }
    }
}
