/*
 * Clears the read-only flag on a file located through FilesHelper so it can be written, then
 * returns the located path.
 */
using DevExpress.Utils;
using System.ComponentModel;
using System.IO;

namespace ZalbeDex.UploadMeterData
{
    public static class DBPathHelper
    {
        public static string EnsureWriteable(string path, string name)
        {
            var filePath = FilesHelper.FindingFileName(path, name);
            // A null or empty lookup result skips the attribute work and is returned as is.
            if (!string.IsNullOrEmpty(filePath))
            {
                FileAttributes attributes = File.GetAttributes(filePath);
                if ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                {
                    // Masks out only ReadOnly, leaving every other attribute flag unchanged.
                    File.SetAttributes(filePath, attributes & ~FileAttributes.ReadOnly);
                }
            }
            return filePath;
        }
    }
}
