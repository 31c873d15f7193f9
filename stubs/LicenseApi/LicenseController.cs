// Stand-in for the maker's licensing library (LicenseApi), which cannot be had here.
// It plays a licence server that always refuses: every copy is an unactivated demo,
// no key or licence file is ever accepted, and no paid or full state is ever reported.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace LicenseApi
{
    public enum ToolVersion
    {
        Demo,
        Evaluation,
        Full,
        FULL,
        Paid
    }

    public enum ItemStatus
    {
        cantaddmore,
        TrialExpired
    }

    public class SubscriptionRequestModel
    {
        public int ModuleIndex { get; set; }
        public string ModelName { get; set; }
    }

    public class LicenseController
    {
        private const string RefusedMessage = "The licence server refused the activation: no licence was found for this copy.";
        private readonly int _toolIndex;
        private readonly string _toolName;

        public LicenseController(int toolIndex, string toolName)
        {
            _toolIndex = toolIndex;
            _toolName = toolName;
        }

        /// <summary>
        /// No licence is ever activated on this copy, so it always runs as the demo.
        /// </summary>
        public ToolVersion GetLicenceStatus(int demoDays)
        {
            return ToolVersion.Demo;
        }

        public ItemStatus GetItemStatusOnAddItem(int moduleId, string moduleName, string item, ref string message)
        {
            message = $"{moduleName}: no licence is activated for module {moduleId}, so no more items can be added.";
            return ItemStatus.cantaddmore;
        }

        public bool ActivateLicenseByKey(string key, int moduleId, ref string message)
        {
            message = RefusedMessage;
            return false;
        }

        public bool ActivateLicense(string filePath, ref string message)
        {
            message = RefusedMessage;
            return false;
        }

        /// <summary>
        /// Writes a licence request file into the user's Documents folder and returns its full path.
        /// </summary>
        public string GenerateCustomLicenceRequest(List<SubscriptionRequestModel> requestModels)
        {
            var sb = new StringBuilder();
            sb.AppendLine($"ToolIndex={_toolIndex}");
            sb.AppendLine($"ToolName={_toolName}");
            foreach (var model in requestModels ?? new List<SubscriptionRequestModel>())
            {
                sb.AppendLine($"Module={model.ModuleIndex};{model.ModelName}");
            }
            sb.AppendLine($"MachineName={Environment.MachineName}");
            sb.AppendLine($"Date={DateTime.Now:yyyy-MM-dd HH:mm:ss}");

            string folder = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            if (string.IsNullOrEmpty(folder))
                folder = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            Directory.CreateDirectory(folder);
            string filePath = Path.Combine(folder, $"LicenceRequest_{_toolIndex}_{DateTime.Now:yyyyMMdd_HHmmss}.req");
            File.WriteAllText(filePath, sb.ToString());
            return filePath;
        }
    }
}
