/*
 * Describes one file's conversion: its name, source and destination paths, target format, whether
 * it succeeded and a message.
 */
namespace Document_Viewer.Models
{
    public class ConversionAuditEntry
    {
        public string FileName { get; set; }
        public string SourcePath { get; set; }
        public string DestinationPath { get; set; }
        public string TargetFormat { get; set; }
        public bool Success { get; set; }
        public string Message { get; set; }
    }
}
