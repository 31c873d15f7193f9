/*
 * Describes the outcome of converting one file: its paths and target format, success, the output
 * path, an error message and when the conversion ran.
 */
using System;

namespace Document_Viewer.Models
{
    public class ConversionResult
    {
        public string FileName { get; set; }
        public string SourcePath { get; set; }
        public string DestinationPath { get; set; }
        public string TargetFormat { get; set; }
        public bool Success { get; set; }
        public string OutputPath { get; set; }
        public string ErrorMessage { get; set; }
        public DateTime ConvertedOn { get; set; }
    }
}
