/*
 * Reports the fixed settings of an XPS to PDF converter tool through ITool: name, index, module
 * list, version, links, headings and upgrade texts. Each method returns a literal, so callers need
 * no call order and share no state.
 */
using System;
using System.Collections.Generic;

namespace ApplicationConfig
{
    public class CXpsToPdfConverter :ITool
    {
        public string GetToolName()
        {
            return "Solrevo XPS to PDF Converter";
        }
        public int GetToolIndex()
        {
            return 53;
        }
        /// <summary>
        /// Module id 56 differs from the tool index 53, so code must not assume the two are equal.
        /// A fresh list is built on every call.
        /// </summary>
        public List<ModuleData> GetModuleList()
        {
            List<ModuleData> objModuleList = new List<ModuleData>();
            objModuleList.Add(new ModuleData { ModuleName = "Solrevo XPS to PDF Converter", ModuleId = 56 });
            return objModuleList;
        }
        public string GetBuyLink()
        {
            return "https://solrevo.example/products/xps-to-pdf-converter/buy-online";
        }
        public string GetContactLinks()
        {
            return "https://solrevo.example/contactUs";
        }
        public string GetWebsiteLink()
        {
            return "https://solrevo.example/products/xps-to-pdf-Converter";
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
            return "Unlock XPS to Pdf Conversion";
        }
        /// <summary>
        /// This text says conversion is Premium-only; this class only supplies the words and
        /// enforces nothing.
        /// </summary>
        public string GetUpgradSubTitile()
        {
            return "File conversion is available in Premium only. Upgrade to convert your files";
        }
        public string GetSubTitle()
        {
            return "Quick and Reliable Converter";
        }
        public string MainHeading()
        {
            return "XPS to PDF Converter Tool";
        }
    }
}
