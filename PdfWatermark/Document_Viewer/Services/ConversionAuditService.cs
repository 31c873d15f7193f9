/*
 * Collects per-file conversion results in memory and appends them as one formatted text block to a
 * log file under the user's application-data folder. AddEntry buffers each result.
 * WriteReportAsync writes the buffer and then clears it, so entries added after a write go into
 * the next session block. The log file path is fixed for the whole process through static fields,
 * and GetPersistentLogPath returns it without writing anything.
 */
using Document_Viewer.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;

namespace Document_Viewer.Services
{

    public class ConversionAuditService
    {
        private readonly List<ConversionAuditEntry> _entries = new List<ConversionAuditEntry>();
        private static readonly string PersistentLogFolder = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
        "DCR",
        "ConversionReports");
        /// <summary>
        /// Read once when the type is first used, so every session in this process appends to the
        /// same file, named after the tool index.
        /// </summary>
        private static readonly int toolId = ApplicationConfig.GetObject.GetToolObject().GetToolIndex();
        private static readonly string PersistentLogFile = Path.Combine(PersistentLogFolder, $"{toolId}.log");

        /// <summary>
        /// Add new Entry in Report
        /// </summary>
        public void AddEntry(string fileName,string source, string destination, string targetFormat, bool success, string message)
        {
            _entries.Add(new ConversionAuditEntry
            {
                FileName          = fileName,
                SourcePath        = source,
                DestinationPath   = destination,
                TargetFormat      = targetFormat,
                Success           = success,
                Message  = message
            });
        }

        /// <summary>
        /// Append the session report as text to the persistent log file
        /// </summary>
        public async Task<string> WriteReportAsync(string outputFolder)
        {
            try
            {
                // With nothing buffered, no session header is written. The call returns the
                // existing log path from earlier sessions, or null if no log exists yet, so
                // callers must handle null.
                if (!_entries.Any())
                    return File.Exists(PersistentLogFile)? PersistentLogFile : null;

                // AppendAllTextAsync creates a missing file but not a missing folder, so the
                // folder is created first. This call does nothing if the folder already exists.
                Directory.CreateDirectory(PersistentLogFolder);
                StringBuilder sb = new StringBuilder();
                // The leading blank line separates this block from the previous session's block in
                // the appended file.
                sb.AppendLine();
                sb.AppendLine(new string('=', 80));
                sb.AppendLine($"SESSION: {DateTime.Now:yyyy-MM-dd HH:mm:ss}   (Output folder: {outputFolder})");
                sb.AppendLine(new string('=', 80));

                foreach (ConversionAuditEntry entry in _entries)
                {
                    sb.AppendLine($"File        : {entry.FileName}");
                    sb.AppendLine($"Source      : {entry.SourcePath}");
                    sb.AppendLine($"Destination : {entry.DestinationPath}");
                    sb.AppendLine($"Format      : {entry.TargetFormat}");
                    sb.AppendLine($"Status      : {(entry.Success ? "SUCCESS" : "FAILED")}");
                    sb.AppendLine($"Message     : {entry.Message}");
                    sb.AppendLine();
                }

                await File.AppendAllTextAsync(PersistentLogFile, sb.ToString());
                // The buffer is cleared only after the append succeeds. If the append throws, the
                // entries stay and are written again with any new ones on the next call.
                _entries.Clear();

                return PersistentLogFile;
            }
            catch (UnauthorizedAccessException ex)
            {
                // The message shows only the exception's message text, while the general handler
                // below shows the whole exception, including its stack trace.
                MessageBox.Show(
                    $"Access denied while writing the log file.\n\n{ex.Message}",
                    "Log Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);

                return null;
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    $"Failed to write the log file.\n\n{ex}",
                    "Log Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);

                return null;
            }
        }

        /// <summary>
        /// Get path of log file
        /// </summary>
        public static string GetPersistentLogPath() => PersistentLogFile;
    }
}
