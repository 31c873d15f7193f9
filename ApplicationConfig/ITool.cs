/*
 * Defines the settings contract each tool class implements, plus ModuleData, a name-and-id pair
 * used as module list entries.
 */
using System.Collections.Generic;

namespace ApplicationConfig
{
    public class ModuleData
    {
        public string ModuleName { get; set; }
        public int ModuleId { get; set; }
    }
    /// <summary>
    /// Every member returns data only, so implementations can be swapped without any call order.
    /// </summary>
    public interface ITool
    {
        string GetToolName();
        int GetToolIndex();
        List<ModuleData>    GetModuleList();
        string GetToolVersion();
        string GetBuyLink();
        string GetContactLinks();
        string GetWebsiteLink();
        string GetAboutLink();
        string GetSubTitle();
        string GetUpgradTitile();
        string GetUpgradSubTitile();
        string MainHeading();

    }
}
