// Part of the replacement for Aspose.Pdf.Text: PDFsharp's font resolver, which PDFsharp needs on
// Linux. It reads the family and style names of the TrueType fonts in the system's font folders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using PdfSharp.Fonts;

namespace Aspose.Pdf.Text
{
    internal sealed class SystemFontResolver : IFontResolver
    {
        private static readonly string[] SansSerifFamilies = { "Arial", "Liberation Sans", "DejaVu Sans", "FreeSans" };

        public static SystemFontResolver Instance { get; } = Register();

        // family name -> (bold, italic) -> font file
        private readonly Dictionary<string, Dictionary<(bool, bool), string>> _families =
            new Dictionary<string, Dictionary<(bool, bool), string>>(StringComparer.OrdinalIgnoreCase);

        private SystemFontResolver()
        {
            string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            string[] folders =
            {
                Environment.GetFolderPath(Environment.SpecialFolder.Fonts),
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Microsoft", "Windows", "Fonts"),
                "/usr/share/fonts",
                "/usr/local/share/fonts",
                Path.Combine(home, ".fonts"),
                Path.Combine(home, ".local", "share", "fonts")
            };
            var options = new EnumerationOptions { RecurseSubdirectories = true, MatchCasing = MatchCasing.CaseInsensitive, IgnoreInaccessible = true };
            foreach (string folder in folders.Where(f => !string.IsNullOrEmpty(f) && Directory.Exists(f)))
            {
                foreach (string file in Directory.EnumerateFiles(folder, "*.ttf", options))
                {
                    if (TryReadNames(file, out string family, out string subfamily))
                    {
                        if (!_families.TryGetValue(family, out var styles))
                        {
                            styles = new Dictionary<(bool, bool), string>();
                            _families[family] = styles;
                        }
                        bool bold = subfamily.Contains("Bold", StringComparison.OrdinalIgnoreCase);
                        bool italic = subfamily.Contains("Italic", StringComparison.OrdinalIgnoreCase)
                                      || subfamily.Contains("Oblique", StringComparison.OrdinalIgnoreCase);
                        styles.TryAdd((bold, italic), file);
                    }
                }
            }
        }

        private static SystemFontResolver Register()
        {
            var resolver = new SystemFontResolver();
            GlobalFontSettings.FontResolver = resolver;
            return resolver;
        }

        /// <summary>The installed family of that name, spelled as the font spells it, or null.</summary>
        public string FindFamily(string familyName)
        {
            return _families.Keys.FirstOrDefault(k => string.Equals(k, familyName, StringComparison.OrdinalIgnoreCase));
        }

        public string SansSerifFamily()
        {
            return SansSerifFamilies.Select(FindFamily).FirstOrDefault(f => f != null) ?? _families.Keys.FirstOrDefault();
        }

        public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic)
        {
            if (!_families.TryGetValue(familyName, out var styles))
                return null;
            if (styles.TryGetValue((bold, italic), out string file))
                return new FontResolverInfo(file);
            // Simulate the style that the family does not have.
            string regular = styles.TryGetValue((false, false), out string plain) ? plain : styles.Values.First();
            return new FontResolverInfo(regular, bold, italic);
        }

        public byte[] GetFont(string faceName)
        {
            return File.ReadAllBytes(faceName);
        }

        /// <summary>Reads the family (name ID 1) and subfamily (name ID 2) from a TrueType 'name' table.</summary>
        private static bool TryReadNames(string file, out string family, out string subfamily)
        {
            family = subfamily = null;
            try
            {
                using var stream = File.OpenRead(file);
                using var reader = new BinaryReader(stream);
                stream.Position = 4;
                int tableCount = ReadUInt16(reader);
                uint nameOffset = 0;
                for (int i = 0; i < tableCount; i++)
                {
                    stream.Position = 12 + i * 16;
                    string tag = Encoding.ASCII.GetString(reader.ReadBytes(4));
                    stream.Position += 4;
                    uint offset = ReadUInt32(reader);
                    if (tag == "name")
                    {
                        nameOffset = offset;
                        break;
                    }
                }
                if (nameOffset == 0)
                    return false;

                stream.Position = nameOffset + 2;
                int count = ReadUInt16(reader);
                int stringOffset = ReadUInt16(reader);
                for (int i = 0; i < count; i++)
                {
                    stream.Position = nameOffset + 6 + i * 12;
                    int platform = ReadUInt16(reader);
                    ReadUInt16(reader);
                    int language = ReadUInt16(reader);
                    int nameId = ReadUInt16(reader);
                    int length = ReadUInt16(reader);
                    int offset = ReadUInt16(reader);
                    bool windowsEnglish = platform == 3 && language == 0x409;
                    bool macEnglish = platform == 1 && language == 0;
                    if ((nameId != 1 && nameId != 2) || !(windowsEnglish || macEnglish))
                        continue;
                    stream.Position = nameOffset + stringOffset + offset;
                    byte[] bytes = reader.ReadBytes(length);
                    string value = windowsEnglish ? Encoding.BigEndianUnicode.GetString(bytes) : Encoding.Latin1.GetString(bytes);
                    if (nameId == 1 && (family == null || windowsEnglish))
                        family = value;
                    if (nameId == 2 && (subfamily == null || windowsEnglish))
                        subfamily = value;
                }
                return !string.IsNullOrWhiteSpace(family) && subfamily != null;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static int ReadUInt16(BinaryReader reader)
        {
            byte[] b = reader.ReadBytes(2);
            return (b[0] << 8) | b[1];
        }

        private static uint ReadUInt32(BinaryReader reader)
        {
            byte[] b = reader.ReadBytes(4);
            return (uint)((b[0] << 24) | (b[1] << 16) | (b[2] << 8) | b[3]);
        }
    }
}
