/*
 * Reports the fixed settings of a PDF watermark tool through ITool, and is the class
 * GetObject.GetToolObject returns. Each method returns a literal, so callers need no call order
 * and share no state.
 */
using System.Collections.Generic;

namespace ApplicationConfig
{
    public class PDFWatermark : ITool
    {
        public string GetToolName()
        {
            return "Solrevo PDF Watermark";
        }
        public int  GetToolIndex()
        {
            return 60;
        }
        /// <summary>
        /// Module id 63 differs from the tool index 60, so code must not assume the two match. A
        /// new list is built per call.
        /// </summary>
        public List<ModuleData> GetModuleList()
        {
            List<ModuleData> objModuleList = new List<ModuleData>();
            objModuleList.Add(new ModuleData { ModuleName = "Solrevo PDF Watermark", ModuleId = 63 });
            return objModuleList;
        }
        public string GetBuyLink()
        {
            return  "https://solrevo.example/products/pdf-watermark/buy-online";
        }
        public string GetContactLinks()
        {
            return  "https://solrevo.example/contactUs";
        }
        public string GetWebsiteLink()
        {
            return "https://solrevo.example/products/pdf-watermark";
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
            return  "Unlock PDF Watermark" ;
        }
        /// <summary>
        /// This text speaks of file conversion being Premium-only; this class only supplies the
        /// words.
        /// </summary>
        public string GetUpgradSubTitile()
        {
            return "File conversion is available in Premium only. Upgrade to convert your files.";
        }
        public string GetSubTitle()
        {
            return "Quick and Reliable Watermark Tool";
        }
        public string MainHeading()
        {
            return "PDF Watermark Tool";
        }
    }
}
