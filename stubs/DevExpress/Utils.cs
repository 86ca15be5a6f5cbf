// Stand-in for DevExpress.Utils and DevExpress.Utils.Svg (no registry serves DevExpress).
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;

namespace DevExpress.Utils
{
    public class SuperToolTip
    {
        public List<ToolTipItem> Items { get; } = new List<ToolTipItem>();
    }

    public class ToolTipItem
    {
        public string Text { get; set; }
    }

    public static class ResourceImageHelperCore
    {
        /// <summary>The image embedded in the assembly under that manifest name, or null.</summary>
        public static Image CreateImageFromResourcesEx(string name, Assembly assembly)
        {
            Stream stream = assembly.GetManifestResourceStream(name);
            return stream == null ? null : Image.FromStream(stream);
        }
    }

    public static class FilesHelper
    {
        /// <summary>The file named name in folder path or the nearest parent folder holding it, else null.</summary>
        public static string FindingFileName(string path, string name)
        {
            for (DirectoryInfo folder = new DirectoryInfo(path); folder != null; folder = folder.Parent)
            {
                string file = Path.Combine(folder.FullName, name);
                if (File.Exists(file)) return file;
            }
            return null;
        }
    }
}

namespace DevExpress.Utils.Svg
{
    /// <summary>An SVG document kept as its bytes; nothing here renders it.</summary>
    public class SvgImage
    {
        public SvgImage(Stream stream)
        {
            using (var copy = new MemoryStream())
            {
                stream.CopyTo(copy);
                Data = copy.ToArray();
            }
        }

        public byte[] Data { get; }
    }
}
