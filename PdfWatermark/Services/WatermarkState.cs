/*
 * Holds one shared, replaceable WatermarkSettings instance for the whole application.
 */
using Document_Viewer.Models;

namespace Document_Viewer.Services
{
    public static class WatermarkState
    {
        public static WatermarkSettings Settings { get; set; } = new WatermarkSettings();
    }
}
