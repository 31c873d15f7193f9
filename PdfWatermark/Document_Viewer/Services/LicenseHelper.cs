/*
 * Asks a license controller, built from the tool's index and name, for the current license status,
 * and returns Demo if anything in that lookup throws.
 */
namespace Document_Viewer.Services
{
    public static class LicenseHelper
    {

        public static LicenseApi.ToolVersion GetCurrentToolVersion(int nDemoDays = 15)
        {
            try
            {
                LicenseApi.LicenseController licenseController = new LicenseApi.LicenseController((ApplicationConfig.GetObject.GetToolObject().GetToolIndex()), (ApplicationConfig.GetObject.GetToolObject().GetToolName()));
                // nDemoDays is passed to the controller unchanged.
                return licenseController.GetLicenceStatus(nDemoDays);
            }
            catch
            {
                return LicenseApi.ToolVersion.Demo;
            }

        }
    }
}
