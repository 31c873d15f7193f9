/*
 * Static event relay: NotifyLicenseChanged invokes every LicenseChanged subscriber and does
 * nothing when there are none.
 */
using System;

namespace Document_Viewer.Services
{
    public static class LicenseStateNotifier
    {
        public static event Action LicenseChanged;

        public static void NotifyLicenseChanged()
        {
            LicenseChanged?.Invoke();
        }
    }
}
