/*
 * Reports the fixed settings of a Word to PDF converter tool through ITool: name, index, module
 * list, version, links, headings and upgrade texts. Each method returns a literal, so callers need
 * no call order and share no state.
 */
using System;
using System.Collections.Generic;

namespace ApplicationConfig
{
    public class CWordToPdfConverter : ITool
    {
        public string GetToolName()
        {
            return "Solrevo Word to PDF Converter";
        }
        public int GetToolIndex()
        {
            return 39;
        }
        /// <summary>
        /// Module id 43 differs from the tool index 39, so code must not assume the two numbers
        /// match. A new list is built on every call, so callers may change it freely.
        /// </summary>
        public List<ModuleData> GetModuleList()
        {
            List<ModuleData> objModuleList = new List<ModuleData>();
            objModuleList.Add(new ModuleData { ModuleName = "Solrevo Word to PDF Converter", ModuleId = 43 });
            return objModuleList;
        }
        public string GetBuyLink()
        {
            return "https://solrevo.example/products/word-to-pdf-converter/buy-online";
        }
        public string GetContactLinks()
        {
            return "https://solrevo.example/contactUs";
        }
        public string GetWebsiteLink()
        {
            return "https://solrevo.example/products/word-to-pdf-Converter";  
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
            return "Unlock Word to Pdf Conversion";
        }
        /// <summary>
        /// This text mentions a watermark but no file count; nothing in this class applies either.
        /// </summary>
        public string GetUpgradSubTitile()
        {
            return "Process your files with a watermark. Upgrade to Premium to remove watermarks and unlock all premium features.";
        }
        public string GetSubTitle()
        {
            return "Quick and Reliable Converter";
        }
        public string MainHeading()
        {
            return "Word to PDF Converter Tool";
        }
    }
}
