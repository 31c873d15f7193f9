/*
 * Backs the upgrade popup. Its two commands report the user's choice through CloseAction, which
 * the caller sets: true for a free trial and false for purchase. Nothing happens if CloseAction is
 * unset. The tool name is read from configuration on each access.
 */
using ApplicationConfig;
using Document_Viewer.Commands;
using LicenseApi;
using System;
using System.Windows;
using System.Windows.Input;
namespace DocumentOprations.ViewModels
{
    public class UpgradePopupViewModel : ViewModelBase
    {
        public string ToolName
        {
            get
            {
                return ApplicationConfig.GetObject.GetToolObject().GetToolName();
            }
        }
        public ICommand FreeTrialCommand { get; }
        public ICommand PurchaseCommand { get; }

        public Action<bool> CloseAction { get; set; }

        public UpgradePopupViewModel(ToolVersion toolVersion)
        {
            ToolVersion = toolVersion;

            FreeTrialCommand = new RelayCommand(_ =>
            {
                CloseAction?.Invoke(true); // true = free trial
            });

            PurchaseCommand = new RelayCommand(_ =>
            {
                CloseAction?.Invoke(false); // false = purchase
            });
        }
        public string ToolNames
        {
            get => ApplicationConfig.GetObject.GetToolObject().GetToolName();
        }
        /// <summary>
        /// Hides the free-trial option when the configured tool name matches one fixed name
        /// exactly. The comparison is case-sensitive.
        /// </summary>
        public bool ShowFreeTrialButton
        {
            get
            {
                return ToolName != "Solrevo Document Viewer";
            }
        }
        public ToolVersion ToolVersion { get; }
    }
}
