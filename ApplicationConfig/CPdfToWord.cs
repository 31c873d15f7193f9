/*
 * Reports the fixed settings of a PDF to Word converter tool through ITool: name, index, module
 * list, version, links, headings and upgrade texts. Each method returns a literal, so callers need
 * no call order and share no state.
 */
using System;
using System.Collections.Generic;

namespace ApplicationConfig
{
    public class CPdfToWord : ITool
    {
        public string GetToolName()
        {
            return "Solrevo PDF to Word Converter";
        }
        public int GetToolIndex()
        {
            return 38;
        }
        /// <summary>
        /// Module id 41 differs from the tool index 38, so code matching modules to tools must not
        /// treat them as the same number. A fresh list is built on every call.
        /// </summary>
        public List<ModuleData> GetModuleList()
        {
            List<ModuleData> objModuleList = new List<ModuleData>();
            objModuleList.Add(new ModuleData { ModuleName = "Solrevo PDF to Word Converter", ModuleId = 41 });
            return objModuleList;
        }
        public string GetBuyLink()
        {
            return "https://solrevo.example/products/pdfToword-converter/buy-online";
        }
        public string GetContactLinks()
        {
            return "https://solrevo.example/contactUs";
        }
        public string GetWebsiteLink()
        {
            return "https://solrevo.example/products/pdfToword";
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
            return "Unlock PDF To Word Conversion";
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
            return "High-Quality Conversion";
        }
        public string MainHeading()
        {
            return "PDF to Word Converter Tool";
        }
    }
}
