// Replacement for Aspose.Pdf.Text (paid licence, not used here): only the members this program calls.
// Fonts are the TrueType fonts installed on the machine (Windows' Fonts folder, or the system font
// folders on Linux), read by SystemFontResolver and handed to PDFsharp.
using System;
using PdfSharp.Drawing;

namespace Aspose.Pdf.Text
{
    [Flags]
    public enum FontStyles
    {
        Regular = 0,
        Bold = 1,
        Italic = 2
    }

    public class Font
    {
        internal Font(string fontName)
        {
            FontName = fontName;
        }

        public string FontName { get; }
    }

    public class TextState
    {
        public Font Font { get; set; } = FontRepository.FindFont("Helvetica");
        public float FontSize { get; set; } = 12;
        public FontStyles FontStyle { get; set; }
        public Color ForegroundColor { get; set; } = Color.Black;
        public bool Underline { get; set; }

        internal XFont CreateFont()
        {
            XFontStyleEx style = XFontStyleEx.Regular;
            if (FontStyle.HasFlag(FontStyles.Bold))
                style |= XFontStyleEx.Bold;
            if (FontStyle.HasFlag(FontStyles.Italic))
                style |= XFontStyleEx.Italic;
            if (Underline)
                style |= XFontStyleEx.Underline;
            return new XFont(Font.FontName, FontSize, style);
        }
    }

    public static class FontRepository
    {
        /// <summary>
        /// Finds an installed font of that family. "Helvetica" always resolves to the platform's
        /// sans-serif; an unknown family throws.
        /// </summary>
        public static Font FindFont(string fontName)
        {
            string family = SystemFontResolver.Instance.FindFamily(fontName);
            if (family == null && string.Equals(fontName, "Helvetica", StringComparison.OrdinalIgnoreCase))
            {
                family = SystemFontResolver.Instance.SansSerifFamily();
            }
            if (family == null)
            {
                throw new ArgumentException($"Font '{fontName}' was not found on this machine.", nameof(fontName));
            }
            return new Font(family);
        }
    }
}
