/*
 * Builds a path for a named log file in a Logs folder beside the running assembly, creating the
 * folder first. Any failure yields null instead of an exception.
 */
namespace Document_Viewer.Services
{
    public static class PathHelper
    {
        public static string? GetLogFilePath(string fileName)
        {
            string? logFilePath = null;
            try
            {
                // Get the executable directory
                string exePath = System.Reflection.Assembly.GetExecutingAssembly().Location;
                string exeDir = System.IO.Path.GetDirectoryName(exePath)!;

                // Create Logs subfolder in executable directory
                string logDir = System.IO.Path.Combine(exeDir, "Logs");
                if (!System.IO.Directory.Exists(logDir))
                {
                    System.IO.Directory.CreateDirectory(logDir);
                }

                // Log file path in Logs folder
                logFilePath = System.IO.Path.Combine(logDir, fileName);
                return logFilePath;
            }
            catch { return null; }
        }
    }
}
