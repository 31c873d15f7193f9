/*
 * Reports the fixed settings of a PDF extractor tool through ITool: name, index, module list,
 * version, links, headings and upgrade texts. Each method returns a literal, so callers need no
 * call order and share no state.
 */
using System.Collections.Generic;

namespace ApplicationConfig
{
    public class CImageExtractor :ITool
    {
        public string GetToolName()
        {
            return "Solrevo PDF Extractor";
        }
        public int GetToolIndex()
        {
            return 58;
        }
        /// <summary>
        /// Module id 60 differs from the tool index 58, so code must not assume the two are equal.
        /// A fresh list is built on every call.
        /// </summary>
        public List<ModuleData> GetModuleList()
        {
            List<ModuleData> objModuleList = new List<ModuleData>();
            objModuleList.Add(new ModuleData { ModuleName = "Solrevo PDF Extractor", ModuleId = 60 });
            return objModuleList;
        }
        public string GetBuyLink()
        {
            return "https://solrevo.example/products/pdf-extractor/buy-online";
        }
        public string GetContactLinks()
        {
            return "https://solrevo.example/contactUs";
        }
        public string GetWebsiteLink()
        {
            return "https://solrevo.example/products/pdf-extractor";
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
            return "Unlock pdf Extractor";
        }
        /// <summary>
        /// This text names a 20-file limit, lower than the 50 stated by several other tools. The
        /// number is only words here; this class does not apply it.
        /// </summary>
        public string GetUpgradSubTitile()
        {
            return "You can process up to 20 files per selection in the free version. Files will include a watermark. Upgrade to Premium to remove limitations and access all features.";
        }
        public string GetSubTitle()
        {
            return "Advanced PDF Extractor Tool";
        }
        public string MainHeading()
        {
            return "PDF Extractor Tool";
        }
    }
}
