/*
 * Detects a file's MIME type and extension from its content, using an inspector built once by
 * reflection from whichever loaded assemblies define types named DefinitionsBuilder and
 * ContentInspectorBuilder. That inspector sits in a static field shared by both public methods; if
 * it cannot be built it stays null and both methods return fallback values. DetectMimeType reads
 * Definition.MimeType from the first match the inspector reports for the file's stream.
 * DetectFileExtension tries an extension property on that first match, then maps a MIME type
 * through a fixed table, then uses the path's own extension, and may call DetectMimeType, which
 * opens and inspects the file again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace DocumentOprations.Services
{
    /// <summary>
    /// Service for detecting MIME types of files using MimeDetective library.
    /// </summary>
    public static class MimeDetectionService
    {
        // Cache the inspector instance
        private static readonly dynamic? Inspector;

        /// <summary>
        /// Runs once, before first use, and scans only assemblies already loaded into the AppDomain
        /// at that moment, so if none of them holds the builder types, Inspector stays null for the
        /// life of the process.
        /// </summary>
        static MimeDetectionService()
        {
            // Any failure while finding, constructing or invoking the builders leaves Inspector
            // null instead of letting the static constructor throw, which would make every later
            // call to this class fail with TypeInitializationException.
            try
            {
                // Dynamically find the types
                var allAssemblies = AppDomain.CurrentDomain.GetAssemblies();
                Type? definitionsBuilderType = null;
                Type? contentInspectorBuilderType = null;

                foreach (var asm in allAssemblies)
                {
                    Type[]? types = null;
                    // GetTypes can throw, for example ReflectionTypeLoadException for an assembly
                    // with types that cannot load; such an assembly is skipped whole, even if it
                    // holds one of the wanted types.
                    try
                    {
                        types = asm.GetTypes();
                    }
                    catch { continue; }

                    foreach (var t in types)
                    {
                        // Types are matched by simple name only, ignoring namespace, and the
                        // null-coalescing keeps the first one seen, so a same-named type in an
                        // earlier-scanned assembly wins.
                        if (t.Name == "DefinitionsBuilder") definitionsBuilderType = definitionsBuilderType ?? t;
                        if (t.Name == "ContentInspectorBuilder") contentInspectorBuilderType = contentInspectorBuilderType ?? t;
                    }

                    // Stops scanning once both types are found, since later assemblies could not
                    // replace them anyway.
                    if (definitionsBuilderType != null && contentInspectorBuilderType != null)
                        break;
                }

                if (definitionsBuilderType != null && contentInspectorBuilderType != null)
                {
                    // Needs a public parameterless constructor; Defaults is optional and its
                    // return value replaces the builder, and if Build is missing the definitions
                    // are null.
                    var builder = Activator.CreateInstance(definitionsBuilderType);
                    var defaultsMethod = definitionsBuilderType.GetMethod("Defaults");
                    if (defaultsMethod != null)
                        builder = defaultsMethod.Invoke(builder, null);
                    
                    var buildMethod = definitionsBuilderType.GetMethod("Build");
                    var definitions = buildMethod?.Invoke(builder, null);

                    // Definitions is assigned only if that property exists; if the second builder
                    // has no Build method, Inspector ends up null.
                    var contentBuilder = Activator.CreateInstance(contentInspectorBuilderType);
                    var defProp = contentInspectorBuilderType.GetProperty("Definitions");
                    if (defProp != null)
                        defProp.SetValue(contentBuilder, definitions);
                    
                    var contentBuildMethod = contentInspectorBuilderType.GetMethod("Build");
                    Inspector = contentBuildMethod?.Invoke(contentBuilder, null);
                }
                else
                {
                    Inspector = null;
                }
            }
            catch
            {
                Inspector = null;
            }
        }

        /// <summary>
        /// Detects the MIME type of a file.
        /// </summary>
        /// <param name="filePath">The path to the file.</param>
        /// <returns>The MIME type of the file, or application/octet-stream if detection fails.</returns>
        public static string DetectMimeType(string filePath)
        {
            try
            {
                // A missing path returns the generic type without opening anything or using the
                // inspector.
                if (!File.Exists(filePath))
                    return "application/octet-stream";

                if (Inspector == null)
                    return "application/octet-stream";

                // Inspect is bound at run time through dynamic, so a missing or mismatched method
                // throws a binder exception that the outer catch turns into the default result;
                // the using block closes the stream on every path.
                using (var stream = File.OpenRead(filePath))
                {
                    // Use dynamic to call Inspect
                    var matches = Inspector.Inspect(stream);

                    if (matches != null)
                    {
                        // Get the first match
                        object? firstMatch;
                        // GetMethod looks only at the runtime type's own members; LINQ's
                        // FirstOrDefault is an extension method and is not found, so ordinary
                        // collections take the IEnumerable branch.
                        if (matches.GetType().GetMethod("FirstOrDefault") == null)
                        {
                            // Fallback to IEnumerable
                            var enumerable = matches as System.Collections.IEnumerable;
                            // A result that is not enumerable gives a null first match and so the
                            // default type.
                            firstMatch = enumerable?.Cast<object>().FirstOrDefault();
                        }
                        else
                        {
                            firstMatch = matches.GetType().InvokeMember("FirstOrDefault", 
                                BindingFlags.InvokeMethod,
                                null, matches, Array.Empty<object>());
                        }

                        // Follows first match, then Definition, then MimeType; any missing member
                        // or null at a step falls through. A MimeType of "image/png" is returned
                        // as is, while a whitespace-only one yields application/octet-stream.
                        if (firstMatch != null)
                        {
                            var definitionProperty = firstMatch.GetType().GetProperty("Definition");
                            if (definitionProperty != null)
                            {
                                var definition = definitionProperty.GetValue(firstMatch);
                                if (definition != null)
                                {
                                    var mimeTypeProperty = definition.GetType().GetProperty("MimeType");
                                    if (mimeTypeProperty != null)
                                    {
                                        var mimeType = mimeTypeProperty.GetValue(definition) as string;
                                        if (!string.IsNullOrWhiteSpace(mimeType))
                                            return mimeType;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // If detection fails, return default
            }

            // Reached when there is no match, a member is missing, the value is blank, or an
            // exception was caught.
            return "application/octet-stream";
        }

        /// <summary>
        /// Detects the file extension from MIME type detection.
        /// </summary>
        /// <param name="filePath">The path to the file.</param>
        /// <returns>The detected file extension, or empty string if detection fails.</returns>
        public static string DetectFileExtension(string filePath)
        {
            try
            {
                if (!File.Exists(filePath))
                    return string.Empty;

                // The file is opened before the inspector check; with no inspector, the path's
                // extension is returned with its case kept, so "report.PDF" gives "PDF".
                using (var stream = File.OpenRead(filePath))
                {
                    if (Inspector == null)
                        return Path.GetExtension(filePath).TrimStart('.');

                    var matches = Inspector.Inspect(stream);

                    // Get the first match
                    object? firstMatch;
                    // A null result also takes this branch, where the as-cast yields null and so
                    // no first match.
                    if (matches?.GetType().GetMethod("FirstOrDefault") == null)
                    {
                        var enumerable = matches as System.Collections.IEnumerable;
                        firstMatch = enumerable?.Cast<object>().FirstOrDefault();
                    }
                    else
                    {
                        firstMatch = matches.GetType().InvokeMember("FirstOrDefault", 
                            BindingFlags.InvokeMethod,
                            null, matches, Array.Empty<object>());
                    }

                    object? definition = null;
                    if (firstMatch != null)
                    {
                        var definitionProperty = firstMatch.GetType().GetProperty("Definition");
                        if (definitionProperty != null)
                        {
                            definition = definitionProperty.GetValue(firstMatch);
                        }
                    }

                    if (definition != null)
                    {
                        // First try to get extension directly from the definition
                        var definitionType = definition.GetType();
                        // Only the first of these names that exists is read, even if its value is
                        // empty; other names are not tried, and an empty value sends the code on
                        // to the MIME mapping.
                        var extensionsProperty = definitionType.GetProperty("Extensions")
                            ?? definitionType.GetProperty("FileExtensions")
                            ?? definitionType.GetProperty("DefaultExtension")
                            ?? definitionType.GetProperty("Extension")
                            ?? definitionType.GetProperty("DefaultFileExtension");
                        if (extensionsProperty != null)
                        {
                            var extensions = extensionsProperty.GetValue(definition);
                            // For a sequence, only the first item is used and a leading dot is
                            // trimmed, so ".jpg" gives "jpg"; a plain string property is handled
                            // by the next branch.
                            if (extensions is IEnumerable<string> extList)
                            {
                                var ext = extList.FirstOrDefault();
                                if (!string.IsNullOrEmpty(ext))
                                    return ext.TrimStart('.');
                            }
                            else if (extensions is string extStr && !string.IsNullOrEmpty(extStr))
                            {
                                return extStr.TrimStart('.');
                            }
                        }
                    }

                    // Fallback to mapping from MIME type
                    string? mimeType = null;
                    if (definition != null)
                    {
                        var mimeTypeProperty = definition.GetType().GetProperty("MimeType");
                        if (mimeTypeProperty != null)
                        {
                            mimeType = mimeTypeProperty.GetValue(definition) as string;
                        }
                    }

                    // Calling DetectMimeType opens the file again while this stream is still open;
                    // File.OpenRead shares read access, so the second open is allowed.
                    if (string.IsNullOrEmpty(mimeType))
                    {
                        mimeType = DetectMimeType(filePath);
                    }

                    // Map MIME type to common file extensions
                    var mimeToExtension = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
                    {
                        { "application/pdf", "pdf" },
                        { "image/png", "png" },
                        { "image/jpeg", "jpg" },
                        { "image/jpg", "jpg" },
                        { "image/gif", "gif" },
                        { "text/plain", "txt" },
                        { "application/zip", "zip" },
                        { "application/x-rar-compressed", "rar" },
                        { "application/msword", "doc" },
                        { "application/vnd.openxmlformats-officedocument.wordprocessingml.document", "docx" },
                        { "application/vnd.ms-excel", "xls" },
                        { "application/vnd.ms-powerpoint", "ppt" },
                        { "application/vnd.openxmlformats-officedocument.presentationml.presentation", "pptx" },
                        { "application/octet-stream", string.Empty }
                    };

                    // The lookup ignores case, so "IMAGE/JPEG" gives "jpg".
                    // application/octet-stream maps to an empty string, which this check rejects,
                    // so it and any type not in the table, such as "image/webp", fall back to the
                    // path's extension.
                    if (mimeToExtension.TryGetValue(mimeType, out var extension) && !string.IsNullOrEmpty(extension))
                    {
                        return extension;
                    }

                    // Fallback to file extension
                    var originalExtension = Path.GetExtension(filePath);
                    // A path with no extension gives an empty string; "archive.tar.gz" gives "gz",
                    // since only the last extension is taken.
                    return string.IsNullOrEmpty(originalExtension) ? string.Empty : originalExtension.TrimStart('.');
                }
            }
            catch (Exception)
            {
                // Any exception, such as an unreadable file or a failed dynamic call, falls back
                // to the extension taken from the path.
                var originalExtension = Path.GetExtension(filePath);
                return string.IsNullOrEmpty(originalExtension) ? string.Empty : originalExtension.TrimStart('.');
            }
        }
    }
}
