/*
 * Reports the fixed settings of a PDF converter tool through ITool: name, index, module list,
 * version, links, headings and upgrade texts. Each method returns a literal, so callers need no
 * call order and share no state.
 */
using System;
using System.Collections.Generic;

namespace ApplicationConfig
{
    public class CPDFConverter : ITool
    {
        public string GetToolName()
        {
            return "Solrevo PDF Converter";
        }
        public int GetToolIndex()
        {
            return 35;
        }
        /// <summary>
        /// Module id 37 differs from the tool index 35, so code must not assume they match. A new
        /// list is built per call, so callers may change it freely.
        /// </summary>
        public List<ModuleData> GetModuleList()
        {
            List<ModuleData> objModuleList = new List<ModuleData>();
            objModuleList.Add(new ModuleData { ModuleName = "Solrevo PDF Converter", ModuleId = 37 });
            return objModuleList;
        }
        public string GetBuyLink()
        {
             return  "https://solrevo.example/products/pdf-converter/buy-online";
        }
        public string GetContactLinks()
        {
            return "https://solrevo.example/contactUs";
        }
        public string GetWebsiteLink()
        {
             return "https://solrevo.example/products/pdf-converter";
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
            return "Unlock PDF Conversion";
        }
        /// <summary>
        /// This text mentions a watermark but no per-selection file count; nothing in this class
        /// applies either.
        /// </summary>
        public string GetUpgradSubTitile()
        {
            return "Process your files with a watermark. Upgrade to Premium to remove watermarks and unlock all premium features.";
        }
        public string GetSubTitle()
        {
            return "Reliable PDF Conversion";
        }
        public string MainHeading()
        {
            return "PDF Converter Tool";
        }
    }
}
