/*
 * Reports the fixed settings of an EPUB to PDF converter tool through ITool: name, index, module
 * list, version, links, headings and upgrade texts. Each method returns a literal, so callers need
 * no call order and share no state.
 */
using System;
using System.Collections.Generic;

namespace ApplicationConfig
{
    public class CEpubToPdfCoverter : ITool
    {
        public string GetToolName()
        {
            return "Solrevo EPUB to PDF Converter";
        }
        public int GetToolIndex()
        {
            return 44;
        }

        /// <summary>
        /// Module id 48 differs from the tool index 44 returned by GetToolIndex, so code pairing
        /// them must not assume the two numbers are equal. A new list is built on every call.
        /// </summary>
        public List<ModuleData> GetModuleList()
        {
            List<ModuleData> objModuleList = new List<ModuleData>();
            objModuleList.Add(new ModuleData { ModuleName = "Solrevo EPUB to PDF Converter", ModuleId = 48 });
            return objModuleList;
        }
        public string GetBuyLink()
        {
            return "https://solrevo.example/products/epub-to-pdf-converter/buy-online";
        }
        public string GetContactLinks()
        {
            return "https://solrevo.example/contactUs";
        }
        public string GetWebsiteLink()
        {
            return "https://solrevo.example/products/epub-to-pdf-converter";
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
            return "Unlock Solrevo EPUB to PDF Converter";
        }
        /// <summary>
        /// The 50-file limit and the watermark are only described here; this class does not apply
        /// them.
        /// </summary>
        public string GetUpgradSubTitile()
        {
            return "You can process up to 50 files per selection in the free version. Files will include a watermark. Upgrade to Premium to remove limitations and access all features.";
        }
        public string GetSubTitle()
        {
            return "Convert EPUB to PDF Effortlessly";
        }
        public string MainHeading()
        {
            return "EPUB to PDF Converter Tool";
        }
    }
}
