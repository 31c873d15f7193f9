/*
 * Reports the fixed settings of an XPS converter tool through ITool: name, index, module list,
 * version, links, headings and upgrade texts. Each method returns a literal, so callers need no
 * call order and share no state.
 */
using System;
using System.Collections.Generic;

namespace ApplicationConfig
{
    public class CXpsConverter : ITool
    {
        public string GetToolName()
        {
            return "Solrevo XPS Converter";
        }
        public int GetToolIndex()
        {
            return 57;
        }
        /// <summary>
        /// Here module id and tool index are both 57. A new list is built on every call, so edits
        /// by one caller do not reach later calls.
        /// </summary>
        public List<ModuleData> GetModuleList()
        {
            List<ModuleData> objModuleList = new List<ModuleData>();
            objModuleList.Add(new ModuleData { ModuleName = "Solrevo XPS Converter", ModuleId = 57 });
            return objModuleList;
        }
        public string GetBuyLink()
        {
            return "https://solrevo.example/products/xps-converter/buy-online";
        }
        public string GetContactLinks()
        {
            return "https://solrevo.example/contactUs";
        }
        public string GetWebsiteLink()
        {
            return "https://solrevo.example/products/xps-Converter";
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
            return  "Unlock XPS Conversion";
        }
        /// <summary>
        /// This text says conversion needs Premium, unlike the file-limit texts of several other
        /// tools; this class only supplies the words.
        /// </summary>
        public string GetUpgradSubTitile()
        {
            return "File conversion is available in Premium only. Upgrade to convert your files.";
        }
        public string GetSubTitle()
        {
            return "Quick and Reliable Converter";
        }
        public string MainHeading()
        {
            return "XPS Converter Tool";
        }
    }
}
