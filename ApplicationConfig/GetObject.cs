/*
 * Chooses which tool's settings callers receive; each call returns a new PDFWatermark.
 */
namespace ApplicationConfig
{
    public class GetObject
    {
        public static ITool GetToolObject()
        {
            return new PDFWatermark();
        }
    }
}
