/*
 * Counts how many conversions and previews have been used, each capped at five, and keeps each
 * count as a user-protected, Base64-encoded number in its own file. Every check reads the count
 * fresh from disk. Each increment reads the count, adds one and writes it back.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Document_Viewer.ViewModels;

public static class DemoLimitManager
{
    private const int MaxLimit = 5;

    /// <summary>
    /// Read once, when the class is first used, so the convert file name stays fixed for the life
    /// of the process.
    /// </summary>
    private static readonly int ToolId = ApplicationConfig.GetObject.GetToolObject().GetToolIndex();

    private static readonly string FolderPath =
        @"C:\Windows\SysWOW64\SDE";

    private static readonly string ConvertFilePath =
        Path.Combine(FolderPath, $"{ToolId}.txt");

    private static readonly string PreviewFilePath =
        Path.Combine(FolderPath, "Preview.txt");

    // Entropy for encryption - adds uniqueness
    private static readonly byte[] Entropy = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

    // Check if user can convert (max 5 times)
    public static bool CanConvert() => GetCount() < MaxLimit;

    // Remaining conversions
    public static int GetRemaining() => MaxLimit - GetCount();

    // Increment count after successful conversion
    public static void IncrementCount()
    {
        // Example: with 4 stored, the file now holds 5, so CanConvert returns false and
        // GetRemaining returns 0; a stored 7 would give -2.
        SaveCount(ConvertFilePath, GetCount() + 1);
    }

    private const int MaxPreviewLimit = 5;

    public static bool CanPreview() => GetPreviewCount() < MaxPreviewLimit;

    public static int GetRemainingPreview() => MaxPreviewLimit - GetPreviewCount();

    public static void IncrementPreviewCount()
    {
        // Same read-add-write steps as IncrementCount, but on the preview file.
        SaveCount(PreviewFilePath, GetPreviewCount() + 1);
    }

    private static int GetCount() => ReadCount(ConvertFilePath);

    private static int GetPreviewCount() => ReadCount(PreviewFilePath);

    /// <summary>
    /// A missing, blank, non-Base64, undecryptable or non-numeric file reads as 0.
    /// </summary>
    private static int ReadCount(string filePath)
    {
        try
        {
            if (!File.Exists(filePath))
                return 0;

            string encryptedStr = File.ReadAllText(filePath);
            if (string.IsNullOrWhiteSpace(encryptedStr))
                return 0;

            byte[] encryptedBytes = Convert.FromBase64String(encryptedStr);
            // With CurrentUser scope, a file written under a different Windows account fails to
            // decrypt here, so its count reads as 0.
            byte[] decryptedBytes = ProtectedData.Unprotect(encryptedBytes, Entropy, DataProtectionScope.CurrentUser);
            string decryptedStr = Encoding.UTF8.GetString(decryptedBytes);

            return int.Parse(decryptedStr);
        }
        catch
        {
            return 0;
        }
    }

    private static void SaveCount(string filePath, int count)
    {
        try
        {
            // Does nothing if the folder already exists.
            Directory.CreateDirectory(FolderPath);

            byte[] plainBytes = Encoding.UTF8.GetBytes(count.ToString());
            byte[] encryptedBytes = ProtectedData.Protect(plainBytes, Entropy, DataProtectionScope.CurrentUser);
            string encryptedStr = Convert.ToBase64String(encryptedBytes);

            // Any failure on the way is swallowed, so the stored count stays unchanged.
            File.WriteAllText(filePath, encryptedStr);
        }
        catch (Exception)
        {
        }
    }
}
