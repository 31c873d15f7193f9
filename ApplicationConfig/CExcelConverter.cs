/*
 * Reports the fixed settings of an Excel converter tool through ITool: name, index, module list,
 * version, links, headings and upgrade texts. Each method returns a literal, so callers need no
 * call order and share no state.
 */
using System;
using System.Collections.Generic;

namespace ApplicationConfig
{
    public class CExcelConverter : ITool
    {
        public string GetToolName()
        {
            return "Solrevo Excel Converter";
        }
        public int GetToolIndex()
        {
            return 45;
        }
        /// <summary>
        /// Module id 49 differs from the tool index 45, so code matching modules to tools must not
        /// treat them as one number. A fresh list is built on every call.
        /// </summary>
        public List<ModuleData> GetModuleList()
        {
            List<ModuleData> objModuleList = new List<ModuleData>();
            objModuleList.Add(new ModuleData { ModuleName = "Solrevo Excel Converter", ModuleId = 49 });
            return objModuleList;
        }
        public string GetBuyLink()
        {
            return "https://solrevo.example/products/excel-converter/buy-online";
        }
        public string GetContactLinks()
        {
            return "https://solrevo.example/contactUs";
        }
        public string GetWebsiteLink()
        {
            return "https://solrevo.example/products/excel-converter";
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
            return "Unlock Excel Coverter";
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
            return "Seamless Data Conversion";
        }
        public string MainHeading()
        {
            return "Excel Converter Tool";
        }
    }
}
