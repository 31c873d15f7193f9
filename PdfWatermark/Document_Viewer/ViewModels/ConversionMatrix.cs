using System;
using System.Collections.Generic;
using System.Linq;
using Document_Viewer.Models;

namespace Document_Viewer.ViewModels
{
    /// <summary>
    /// Central conversion-capability map.
    ///
    /// PREFER <see cref="FileFormatProvider"/> for new code.
    ///
    /// This class (ConversionMatrix) is kept for backward compatibility with any
    /// legacy callers that have not yet been migrated. All public methods now
    /// forward to FileFormatProvider where possible.
    /// </summary>
    public static class ConversionMatrix
    {
        // ── Primary API (delegates to FileFormatProvider) ────────────────

        /// <summary>
        /// Returns true when <paramref name="sourceExtension"/> can be converted
        /// to <paramref name="targetExtension"/>.
        /// </summary>
        public static bool IsSupported(string sourceExtension, string targetExtension)
        {
            // Null arguments throw before delegating. Empty strings are passed through unchanged.
            ArgumentNullException.ThrowIfNull(sourceExtension);
            ArgumentNullException.ThrowIfNull(targetExtension);
            // The result depends only on FileFormatProvider. _legacyMap is not consulted.
            return FileFormatProvider.CanConvert(sourceExtension, targetExtension);
        }

        /// <summary>Returns all formats the given source extension can be converted into.</summary>
        public static IEnumerable<string> GetSupportedTargets(string sourceExtension)
        {
            ArgumentNullException.ThrowIfNull(sourceExtension);
            return FileFormatProvider.GetSupportedConversions(sourceExtension);
        }

        /// <summary>Returns the FileCategory for an extension, or null if unknown.</summary>
        public static FileCategory? GetCategory(string extension)
        {
            // Null throws here. An unknown extension returns null instead.
            ArgumentNullException.ThrowIfNull(extension);
            return FileFormatProvider.GetCategoryByExtension(extension);
        }

        /// <summary>Returns true when the extension is recognised by FileFormatProvider.</summary>
        public static bool IsExtensionSupported(string extension)
        {
            ArgumentNullException.ThrowIfNull(extension);
            // An extension counts as recognised exactly when a category is found.
            return FileFormatProvider.GetCategoryByExtension(extension) != null;
        }

        /// <summary>Checks a conversion against the static legacy matrix only.</summary>
        [Obsolete("Use FileFormatProvider.CanConvert instead")]
        public static bool IsLegacySupported(string sourceExtension, string targetExtension)
        {
            // Keys have no leading dot. Lookup ignores case, so "PDF" finds the "pdf" entry, but
            // ".pdf" finds nothing and returns false.
            if (!_legacyMap.TryGetValue(sourceExtension, out var targets)) return false;
            // LINQ Contains with OrdinalIgnoreCase lets "pdf" match "PDF". A null target returns
            // false.
            return targets.Contains(targetExtension, StringComparer.OrdinalIgnoreCase);
        }

        // ── Legacy matrix (kept for backward-compat checks against old callers) ──
        // This is a STATIC BOOTSTRAP ONLY — it is never loaded from a file at
        // runtime. IsSupported() delegates to FileFormatProvider and does not
        // consult this matrix.

        private static readonly Dictionary<string, HashSet<string>> _legacyMap =
    new(StringComparer.OrdinalIgnoreCase)
    {
        // ✅ PDF
["pdf"] = new()
{
    "DOC","DOCX","TXT","RTF","HTML","XLS","XLSX","CSV","PPTX",
    "XML","SVG","EPUB","ODS","XPS","TEX",
    "JPG","JPEG","PNG","BMP","GIF","TIFF","TIF"
},

// ✅ DOTM
["dotm"] = new()
{
    "PDF","DOC","DOCX","DOCM","DOT","DOTX",
    "TXT","HTML","RTF","ODT","EPUB","XPS",
    "SVG","PNG","JPEG","BMP","GIF","TIFF"
},

// ✅ DOTX
["dotx"] = new()
{
    "PDF","DOC","DOCX","DOCM","DOT","DOTM",
    "TXT","HTML","RTF","ODT","EPUB","XPS",
    "SVG","PNG","JPEG","BMP","GIF","TIFF"
},

// ✅ DOT
["dot"] = new()
{
    "PDF","DOC","DOCX","DOCM","DOTX","DOTM",
    "TXT","HTML","RTF","ODT","EPUB","XPS",
    "SVG","PNG","JPEG","BMP","GIF","TIFF"
},

// ✅ DOCM
["docm"] = new()
{
    "PDF","DOC","DOCX","DOT","DOTX","DOTM",
    "TXT","HTML","RTF","ODT","EPUB","XPS",
    "SVG","PNG","JPEG","BMP","GIF","TIFF"
},

// ✅ DOCX
["docx"] = new()
{
    "PDF","DOC","DOCM","DOT","DOTX","DOTM",
    "TXT","HTML","RTF","ODT","EPUB","XPS",
    "SVG","PNG","JPEG","BMP","GIF","TIFF"
},

// ✅ DOC
["doc"] = new()
{
    "PDF","DOCX","DOCM","DOT","DOTX","DOTM",
    "TXT","HTML","RTF","ODT","EPUB","XPS",
    "SVG","PNG","JPEG","BMP","GIF","TIFF"
},

// ✅ XLS
["xls"] = new()
{
    "PDF","XLSX","XLSB","XLSM","XLTX","XLTM","XLAM",
    "CSV","TXT","HTML","ODS","JSON","DOCX","EPUB","XML","XPS","SVG"
},

// ✅ XLSX
["xlsx"] = new()
{
    "PDF","XLS","XLSB","XLSM","XLTX","XLTM","XLAM",
    "CSV","TXT","HTML","ODS","JSON","DOCX","EPUB","XML","XPS","SVG"
},

// ✅ XLSM
["xlsm"] = new()
{
    "PDF","XLS","XLSX","XLSB","XLTX","XLTM","XLAM",
    "CSV","TXT","HTML","ODS","JSON","DOCX","EPUB","XML","XPS","SVG"
},

// ✅ XLSB
["xlsb"] = new()
{
    "PDF","XLS","XLSX","XLSM","XLTX","XLTM","XLAM",
    "CSV","TXT","HTML","ODS","JSON","DOCX","EPUB","XML","XPS","SVG"
},

// ✅ XLT
["xlt"] = new()
{
    "PDF","XLS","XLSX","XLSB","XLSM","XLTX","XLTM","XLAM",
    "CSV","TXT","HTML","ODS","JSON","DOCX","EPUB","XML","XPS","SVG"
},

// ✅ XLTX
["xltx"] = new()
{
    "PDF","XLS","XLSX","XLSB","XLSM","XLT","XLTM","XLAM",
    "CSV","TXT","HTML","ODS","JSON","DOCX","EPUB","XML","XPS","SVG"
},

// ✅ XLTM
["xltm"] = new()
{
    "PDF","XLS","XLSX","XLSB","XLSM","XLT","XLTX","XLAM",
    "CSV","TXT","HTML","ODS","JSON","DOCX","EPUB","XML","XPS","SVG"
},

// ✅ XLAM
["xlam"] = new()
{
    "PDF","XLS","XLSX","XLSB","XLSM","XLT","XLTX","XLTM",
    "CSV","TXT","HTML","ODS","JSON","DOCX","EPUB","XML","XPS","SVG"
},

// ✅ PPT
["ppt"] = new()
{
    "PPTX","PDF","HTML","XPS","ODP","SVG","TIFF","TXT"
},

// ✅ PPTX
["pptx"] = new()
{
    "PDF","HTML","XPS","ODP","SVG","TIFF","TXT"
},

// ✅ PNG
["png"] = new()
{
    "BMP","GIF","TIFF","TIF","PDF"
},

// ✅ JPG
["jpg"] = new()
{
    "PNG","BMP","GIF","TIFF","TIF","PDF"
},

// ✅ JPEG
["jpeg"] = new()
{
    "PNG","BMP","GIF","TIFF","TIF","PDF"
},

// ✅ GIF
["gif"] = new()
{
    "PNG","BMP","TIFF","TIF","PDF"
},

// ✅ TIFF
["tiff"] = new()
{
    "PNG","BMP","GIF","PDF"
},

// ✅ BMP
["bmp"] = new()
{
    "PNG","GIF","TIFF","TIF","PDF"
},

// ✅ TIF
["tif"] = new()
{
    "PNG","BMP","GIF","PDF"
},
   // ✅ CSV
["csv"] = new()
{
    "XLS","XLSX","PDF","HTML","ODS","XML","EPUB","SVG",
    "DOCX","XLAM","XLSB","XLSM","XLTM","XLTX","XLT","XPS"
},
// ✅ ODT
["odt"] = new()
{
    "PDF","DOCX","DOC","DOCM","DOT","DOTX","DOTM",
    "RTF","TXT","HTML","EPUB","PNG","JPG","JPEG","TIFF","TIF"
},

// ✅ RTF
["rtf"] = new()
{
    "DOCX","TXT","RTF","HTML","ODT","EPUB","PDF",
    "DOC","DOTX","DOCM","XPS"
},
// ✅ ODS
["ods"] = new()
{
    "XLSX","XLS","TSV","TXT","CSV","PDF",
    "DOCX","EPUB","XLAM","XLSM","XLTM","XLSB","XLTX","XPS","SVG"
},

// ✅ TXT
["txt"] = new()
{
    "PDF","DOCX","DOC","DOT","RTF","HTML","ODT","EPUB",
    "DOCM","DOTM","DOTX",
    "PNG","JPEG","GIF","SVG","XPS"
}
    };
    }
}
