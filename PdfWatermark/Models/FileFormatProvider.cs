/*
 * Static catalog of file formats grouped by category. Each category lists the extensions it
 * recognizes and, separately, maps a source extension to the target extensions it can be converted
 * to. Lookups strip leading dots and ignore case. GetCategoryByExtension reads the extension sets,
 * while GetSupportedConversions and CanConvert read the conversion maps, whose keys don't always
 * match those sets. GetCategoriesForUI copies the catalog into bindable FormatCategory objects
 * with sorted extension lists. The catalog is built once in a static initializer, and no method
 * here changes it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Document_Viewer.Models
{
    /// <summary>
    /// The four entries are Document, Spreadsheet, Presentation and Image. Extension sets and
    /// conversion-map keys use a case-insensitive comparer, but the inner target sets use the
    /// default one. A value repeated in a set initializer is kept once, because HashSet.Add ignores
    /// duplicates. Spelling differs by category: upper case for documents and images, lower case
    /// for spreadsheets. That casing carries through to the UI lists.
    /// </summary>
    public static class FileFormatProvider
    {
        // Complete format definitions with primary source extensions
        private static readonly Dictionary<FileCategory, CategoryFormat> _categories = new()
        {
            // Document Formats
            [FileCategory.Document] = new CategoryFormat
            {
                Name = "Document",
                DisplayName = "Word Processing Documents",
                Extensions = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
                {
                    "PDF", "DOC", "DOCX", "DOT", "DOTX", "DOCM", "DOTM",
                    "DOT", "RTF", "ODT", "TXT", "PDF", "EPUB", "XPS"
                },
                SupportedConversions = new Dictionary<string, HashSet<string>>(StringComparer.OrdinalIgnoreCase)
                {
                    ["pdf"] = new HashSet<string> { "DOCX", "DOC", "DOTM", "DOTX", "DOT", "DOCM", "TXT",
                        "HTML", "XLSX", "XLS", "PPTX", "XML", "EPUB", "SVG", "CSV",
                        "PNG", "JPG", "JPEG", "BMP", "ODS", "TIFF", "TIF", "GIF","XPS","PDF"},
                    ["doc"] = new HashSet<string> { "DOCX", "DOT", "DOTX", "DOCM", "DOTM",
                        "DOT", "DOC", "RTF", "ODT", "TXT", "EPUB", "PDF",
                        "JPEG", "PNG", "BMP", "TIFF", "GIF", "XPS", "CSV", "SVG", "JPG"},
                    ["docx"] = new HashSet<string> { "DOC", "DOT", "DOTX", "DOCM", "DOTM", "DOT",
                        "DOCX", "RTF", "ODT", "TXT", "EPUB", "PDF", "JPEG",
                        "PNG", "BMP", "TIFF", "GIF", "XPS", "CSV", "SVG", "JPG"},
                    ["dot"] = new HashSet<string> { "DOC", "DOCX", "DOT", "DOTX", "DOCM", "DOTM",
                        "DOT", "DOT", "RTF", "ODT", "TXT", "EPUB", "PDF", "JPEG",
                        "PNG", "BMP", "TIFF", "GIF", "XPS", "CSV", "SVG", "JPG"},
                    ["dotx"] = new HashSet<string> { "DOC", "DOCX", "DOT", "DOCM", "DOTM", "DOT",
                        "DOTX", "RTF", "ODT", "TXT", "EPUB", "PDF", "JPEG",
                        "PNG", "BMP", "TIFF", "GIF", "XPS", "CSV", "SVG", "JPG"},
                    ["docm"] = new HashSet<string> { "DOC", "DOCX", "DOT", "DOTX", "DOTM", "DOT",
                        "DOCM", "RTF", "ODT", "TXT", "EPUB", "PDF", "JPEG",
                        "PNG", "BMP", "TIFF", "GIF", "XPS", "CSV", "SVG", "JPG"},
                    ["dotm"] = new HashSet<string> { "DOC", "DOCX", "DOT", "DOTX", "DOCM", "DOT",
                        "DOTM", "RTF", "ODT", "TXT", "EPUB", "PDF", "JPEG",
                        "PNG", "BMP", "TIFF", "GIF", "XPS", "CSV", "SVG", "JPG"},
                    ["epub"] = new HashSet<string> { "PDF" },
                    ["xps"] = new HashSet<string> { "PDF", "DOCX", "DOC", "HTML", "EPUB", "DOCM", "DOTM", "DOT", "DOTX", "PPTX", "PPT", "PNG", "JPEG", "JPG", "TIFF", "TIF", "BMP", "XLSX", "GIF", "TXT", "RTF", "SVG",  },
                    ["oxps"] = new HashSet<string> { "PDF", "DOCX", "DOC", "HTML", "EPUB", "DOCM", "DOTM", "DOT", "DOTX", "PPTX", "PPT", "PNG", "JPEG", "JPG", "TIFF", "TIF", "BMP", "XLSX", "GIF", "TXT", "RTF", "SVG", },
                    ["rtf"] = new HashSet<string> { "DOC", "DOCX", "DOT", "DOTX", "DOCM", "DOTM",
                        "DOT", "RTF", "ODT", "TXT", "EPUB", "PDF", "JPEG",
                        "PNG", "BMP", "TIFF", "GIF", "XPS", "CSV", "SVG", "JPG"},
                    ["odt"] = new HashSet<string> { "PDF", "DOCX", "DOC", "DOCM", "ODT", "DOT",
                        "JPG", "DOTX", "DOTM", "RTF", "TXT", "HTML", "EPUB",
                        "PNG", "JPG", "JPEG", "TIFF", "TIF"},
                     ["txt"] = new HashSet<string> { "PDF", "DOCX", "DOC", "DOT", "RTF", "HTML", "ODT", "TXT", "EPUB", "DOCM", "DOTM", "DOTX", "PNG", "JPEG", "GIF", "SVG", "XPS"}
                   }
            },

            // Spreadsheet Formats
            [FileCategory.Spreadsheet] = new CategoryFormat
            {
                Name = "Spreadsheet",
                DisplayName = "Spreadsheet Documents",
                Extensions = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
                {
                    "xls", "xlsx", "xlsb","xltm","xlam","xlsm",
                    "xltx","xlt","ods","tsv","csv"
                },
                SupportedConversions = new Dictionary<string, HashSet<string>>(StringComparer.OrdinalIgnoreCase)
                {
                    ["xls"] = new HashSet<string> { "XLS", "XLSB", "XLSM", "XLTX", "XLTM", "XLAM", "XLSX", "CSV", "TXT", "HTML", "ODS", "TSV", "DOCX", "PDF", "JSON" ,"XPS"},
                    ["xlsx"] = new HashSet<string> { "XLS", "XLSB", "XLSM", "XLTX", "XLTM", "XLAM", "CSV", "TXT", "HTML", "ODS", "TSV", "DOCX", "PDF", "XLSX" ,"XPS", "JSON"},
                    ["xlsm"] = new HashSet<string> { "XLS", "XLSB", "XLSM", "XLTX", "XLTM", "XLAM", "CSV", "TXT", "HTML", "ODS", "TSV", "DOCX", "PDF", "XLSX" ,"XPS", "JSON"},
                    ["xlsb"] = new HashSet<string> { "XLS", "XLSB", "XLSM", "XLTX", "XLTM", "XLAM", "CSV", "TXT", "HTML", "ODS", "TSV", "DOCX", "PDF", "XLSX" ,"XPS", "JSON"},
                    ["xlt"] = new HashSet<string> { "XLS", "XLSB", "XLSM", "XLTX", "XLTM", "XLAM", "CSV", "TXT", "HTML", "ODS", "TSV", "DOCX", "PDF", "XLSX" ,"XPS", "JSON"},
                    ["xltx"] = new HashSet<string> { "XLS", "XLSB", "XLSM", "XLTX", "XLTM", "XLAM", "CSV", "TXT", "HTML", "ODS", "TSV", "DOCX", "PDF", "XLSX" ,"XPS", "JSON"},
                    ["xltm"] = new HashSet<string> { "XLS", "XLSB", "XLSM", "XLTX", "XLTM", "XLAM", "CSV", "TXT", "HTML", "ODS", "TSV", "DOCX", "PDF", "XLSX" ,"XPS", "JSON"},
                    ["xlam"] = new HashSet<string> { "XLS", "XLSB", "XLSM", "XLTX", "XLTM", "XLAM", "CSV", "TXT", "HTML", "ODS", "TSV", "DOCX", "PDF", "XLSX" ,"XPS", "JSON"},
                    ["csv"] = new HashSet<string> { "XLS", "XLSB", "XLSM", "XLTX", "XLTM", "XLAM", "CSV", "TXT", "HTML", "ODS", "TSV", "DOCX", "PDF", "XLSX" ,"XPS", "JSON"},
                    ["ods"] = new HashSet<string> { "XLS", "XLSB", "XLSM", "XLTX", "XLTM", "XLAM", "CSV", "TXT", "HTML", "ODS", "TSV", "DOCX", "PDF", "XLSX" ,"XPS", "JSON"},
                    ["tsv"] = new HashSet<string> { "XLS", "XLSB", "XLSM", "XLTX", "XLTM", "XLAM", "CSV", "TXT", "HTML", "ODS", "TSV", "DOCX", "PDF", "XLSX" ,"XPS", "JSON"}
                }
            },

            // Presentation Formats
            [FileCategory.Presentation] = new CategoryFormat
            {
                Name = "Presentation",
                DisplayName = "Presentation Documents",
                Extensions = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
                {
                    "PPT", "PPTX",
                },
                SupportedConversions = new Dictionary<string, HashSet<string>>(StringComparer.OrdinalIgnoreCase)
                {
                    ["ppt"] = new HashSet<string> { "PPTX", "PDF", "PPT", "HTML", "XPS", "ODP", "SVG", "TIFF", "TXT" },
                    ["pptx"] = new HashSet<string> { "PDF", "PPT", "HTML", "XPS", "ODP", "SVG", "TIFF", "TXT","PPTX" },
                }
            },

            // Image Formats
            [FileCategory.Image] = new CategoryFormat
            {
                Name = "Image",
                DisplayName = "Image Files",
                Extensions = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
                {
                    "JPG", "JPEG", "PNG", "BMP", "GIF", "TIFF", "TIF",
                    "ICO","SVG"
                },
                SupportedConversions = new Dictionary<string, HashSet<string>>(StringComparer.OrdinalIgnoreCase)
                {
                    ["png"] = new HashSet<string> { "BMP", "PNG", "GIF", "JPEG", "SVG", "JPG", "TIFF", "TIF", "PDF" },
                    ["webp"] = new HashSet<string> { "BMP", "PNG", "GIF", "JPEG", "SVG", "JPG", "TIFF", "TIF", "PDF" },
                    ["svg"] = new HashSet<string> { "PNG", "JPG", "JPEG", "BMP", "TIFF", "TIF", "GIF", "PDF" },
                    ["ico"] = new HashSet<string> { "BMP", "PNG", "GIF", "JPEG", "SVG", "JPG", "TIFF", "TIF", "PDF" },
                    ["jpg"] = new HashSet<string> { "BMP", "PNG", "GIF", "JPEG", "SVG", "JPG", "TIFF", "TIF", "PDF" },
                    ["jpeg"] = new HashSet<string> { "BMP", "PNG", "GIF", "JPEG", "SVG", "JPG", "TIFF", "TIF", "PDF" },
                    ["gif"] = new HashSet<string> { "BMP", "PNG", "GIF", "JPEG", "SVG", "JPG", "TIFF", "TIF", "PDF" },
                    ["tiff"] = new HashSet<string> { "BMP", "PNG", "GIF", "JPEG", "SVG", "JPG", "TIFF", "TIF", "PDF" },
                    ["bmp"] = new HashSet<string> { "BMP", "PNG", "GIF", "JPEG", "SVG", "JPG", "TIFF", "TIF", "PDF" },
                    ["tif"] = new HashSet<string> { "BMP", "PNG", "GIF", "JPEG", "SVG", "JPG", "TIFF", "TIF", "PDF" }
                },
            }
        };

        /// <summary>
        /// Returns the live key collection in the dictionary's enumeration order.
        /// </summary>
        public static IEnumerable<FileCategory> GetAllCategories() =>
            _categories.Keys;

        /// <summary>
        /// Throws ArgumentException for any category without an entry, such as Archive, instead of
        /// returning null.
        /// </summary>
        public static CategoryFormat GetCategory(FileCategory category)
        {
            if (!_categories.TryGetValue(category, out var format))
                throw new ArgumentException($"Category '{category}' not found.", nameof(category));
            return format;
        }

        /// <summary>
        /// Returns the category's own extension set, not a copy; an unknown category throws inside
        /// GetCategory.
        /// </summary>
        public static IEnumerable<string> GetExtensionsByCategory(FileCategory category) =>
            GetCategory(category)?.Extensions!;

        /// <summary>
        /// Example: ".Docx" is trimmed to "Docx", matches "DOCX" in the Document set and returns
        /// Document. "webp" matches no extension set and returns null, even though a conversion
        /// entry exists for it.
        /// </summary>
        public static FileCategory? GetCategoryByExtension(string extension)
        {
            // A null argument throws; an empty string simply finds no match and returns null.
            ArgumentNullException.ThrowIfNull(extension, nameof(extension));
            // TrimStart removes every leading dot, so "..png" is looked up as "png".
            var match = _categories.FirstOrDefault(kvp =>
                kvp.Value.Extensions.Contains(extension.TrimStart('.'), StringComparer.OrdinalIgnoreCase));
            // When nothing matches, FirstOrDefault yields a default pair whose Value is null,
            // which tells a miss apart from a real entry.
            return match.Value != null ? match.Key : (FileCategory?)null;
        }

        /// <summary>
        /// Checks each category's conversion map in turn and returns the first hit, sorted
        /// alphabetically. As written, no source key appears in two categories, so the search order
        /// doesn't change the result.
        /// </summary>
        public static IEnumerable<string> GetSupportedConversions(string sourceExtension)
        {
            ArgumentNullException.ThrowIfNull(sourceExtension, nameof(sourceExtension));
            // Example: ".PDF" becomes "PDF", which finds the "pdf" entry under Document through
            // the case-insensitive key comparer.
            string normalized = sourceExtension.TrimStart('.').ToUpperInvariant();

            foreach (var category in _categories.Values)
            {
                // OrderBy returns a deferred sorted view over the stored set, not a copy, and it
                // is re-sorted each time it is enumerated.
                if (category.SupportedConversions.TryGetValue(normalized, out var conversions))
                    return conversions.OrderBy(x => x);
            }

            // An unknown or empty extension gives an empty sequence rather than null, so callers
            // can enumerate it without a check.
            return Enumerable.Empty<string>();
        }

        /// <summary>
        /// Example: CanConvert("epub", ".pdf") normalizes to EPUB and PDF and returns true.
        /// CanConvert("epub", "docx") returns false because the epub entry lists only PDF.
        /// </summary>
        public static bool CanConvert(string sourceExtension, string targetExtension)
        {
            ArgumentNullException.ThrowIfNull(sourceExtension, nameof(sourceExtension));
            ArgumentNullException.ThrowIfNull(targetExtension, nameof(targetExtension));

            // Both sides are trimmed and upper-cased the same way, so ".docx" and "DOCX" compare
            // equal.
            string normalizedSource = sourceExtension.TrimStart('.').ToUpperInvariant();
            string normalizedTarget = targetExtension.TrimStart('.').ToUpperInvariant();

            var conversions = GetSupportedConversions(normalizedSource);
            // The explicit case-insensitive comparer is needed because the target sets themselves
            // compare case-sensitively.
            return conversions.Contains(normalizedTarget, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Builds a fresh collection on every call, so selection state set on one result is never
        /// shared with another call's result.
        /// </summary>
        public static ObservableCollection<FormatCategory> GetCategoriesForUI()
        {
            var result = new ObservableCollection<FormatCategory>();
            foreach (var kvp in _categories)
            {
                // Skip the Archive category
                if (kvp.Key == FileCategory.Archive)
                {
                    continue;
                }

                var category = kvp.Value;
                // Name takes the long DisplayName, not the short Name. The extension list is a
                // sorted copy, so UI edits never reach the catalog sets.
                var uiCategory = new FormatCategory
                {
                    Name = category.DisplayName,
                    // Create a copy of the HashSet contents for the UI
                    Extensions = new ObservableCollection<string>(category.Extensions
                                                       .OrderBy(x => x))
                };
                result.Add(uiCategory);
            }
            return result;
        }
    }

    /// <summary>
    /// Data for one category: short name, display name, recognized extensions and conversion map.
    /// Every member is settable and raises no change notification.
    /// </summary>
    public class CategoryFormat
    {
        public string Name { get; set; }
        public string DisplayName { get; set; }
        /// <summary>
        /// Used only for category lookup by extension; conversion sources are keyed separately in
        /// SupportedConversions.
        /// </summary>
        public HashSet<string> Extensions { get; set; }

        // Key: source extension (case-insensitive)
        // Value: list of supported target extensions (uppercase)
        public Dictionary<string, HashSet<string>> SupportedConversions { get; set; }
    }
}
