/*
 * Reports the fixed settings of an XPS viewer tool through ITool: name, index, module list,
 * version, links, headings and upgrade texts. Each method returns a literal, so callers need no
 * call order and share no state.
 */
using System.Collections.Generic;

namespace ApplicationConfig
{
    public class CXpsViewer : ITool
    {
        public string GetToolName()
        {
            return   "Solrevo XPS Viewer";
        }
        public int GetToolIndex()
        {
            return 51;
        }
        /// <summary>
        /// Module id 58 differs from the tool index 51, so code must not assume the two match. A
        /// new list is built per call, so callers may change it freely.
        /// </summary>
        public List<ModuleData> GetModuleList()
        {
            List<ModuleData> objModuleList = new List<ModuleData>();
            objModuleList.Add(new ModuleData { ModuleName = "Solrevo XPS Viewer", ModuleId = 58 });
            return objModuleList;
        }
        public string GetBuyLink()
        {
            return "https://solrevo.example/products/xps-viewer/buy-online";
        }
        public string GetContactLinks()
        {
            return "https://solrevo.example/contactUs";
        }
        public string GetWebsiteLink()
        {
            return "https://solrevo.example/products/xps-viewer";
        }
        public string GetToolVersion()
        {
            return "1.0.0.1";
        }
        public string GetAboutLink()
        {
            return "https://solrevo.example/aboutUs";
        }

        public string GetUpgradTitile()
        {
            return  "Unlock XPS Viewer";
        }
        /// <summary>
        /// The 50-file limit and the watermark are only described in this text; nothing here
        /// enforces them.
        /// </summary>
        public string GetUpgradSubTitile()
        {
            return "You can process up to 50 files per selection in the free version. Files will include a watermark. Upgrade to Premium to remove limitations and access all features.";
        }
        public string GetSubTitle()
        {
            return "Quick and Reliable Viewer";
        }
        public string MainHeading()
        {
            return "XPS Viewer Tool";
        }
    }
}
