/*
 * Reports the fixed settings of a document converter tool through ITool: display name, index,
 * module list, version, web links, headings and upgrade texts. Each method returns a literal, so
 * callers need no call order and share no state.
 */
using System;
using System.Collections.Generic;

namespace ApplicationConfig
{
    public class CDocumentConverter :ITool
    {
        public string GetToolName()
        {
            return "Solrevo Document Converter";
        }
        public int GetToolIndex()
        {
            return 32;
        }
        /// <summary>
        /// Builds a new one-entry list on every call, so a caller that edits it does not change
        /// what later calls return. Module id 32 here equals the GetToolIndex value.
        /// </summary>
        public List<ModuleData> GetModuleList()
        {
            List<ModuleData> objModuleList = new List<ModuleData>();
            objModuleList.Add(new ModuleData{ ModuleName = "Solrevo Document Converter", ModuleId = 32});
            return objModuleList;
        }
        public string GetBuyLink()
        {
            return "https://solrevo.example/products/document-converter/buy-online";
        }
        public string GetContactLinks()
        {
            return "https://solrevo.example/contactUs";
        }
        public string GetWebsiteLink()
        {
            return "https://solrevo.example/products/document-Converter";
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
            return "Unlock file Conversion";
        }
        /// <summary>
        /// The 50-file limit and the watermark named in this text are plain words; nothing in this
        /// class applies them.
        /// </summary>
        public string GetUpgradSubTitile()
        {
            return "You can process up to 50 files per selection in the free version. Files will include a watermark. Upgrade to Premium to remove limitations and access all features.";
        }
        public string GetSubTitle()
        {
            return "Fast Document Processing";
        }
        public string MainHeading()
        {
            return "Document Converter Tool";
        }
    }
}
