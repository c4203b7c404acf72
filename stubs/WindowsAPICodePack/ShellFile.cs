// Stands in for the Windows API Code Pack's ShellFile (not served here): the thumbnail of a file
// is the picture itself when the file is an image, else the icon the system gives its type.
using System;
using System.IO;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace Microsoft.WindowsAPICodePack.Shell
{
    public class ShellFile : IDisposable
    {
        readonly string path;
        ShellThumbnail thumbnail;

        ShellFile(string path)
        {
            this.path = path;
        }

        public static ShellFile FromFilePath(string path)
        {
            if (!File.Exists(path)) throw new FileNotFoundException(path);
            return new ShellFile(path);
        }

        /// <summary>Made on first use; null when neither the picture nor an icon can be had.</summary>
        public ShellThumbnail Thumbnail
        {
            get
            {
                if (thumbnail != null) return thumbnail;
                BitmapSource bs = null;
                try
                {
                    var img = new BitmapImage();
                    img.BeginInit();
                    img.UriSource = new Uri(Path.GetFullPath(path));
                    img.DecodePixelWidth = ShellThumbnail.Size;
                    img.CacheOption = BitmapCacheOption.OnLoad;
                    img.EndInit();
                    bs = img;
                }
                catch (Exception)
                {
                    try
                    {
                        using (var icon = System.Drawing.Icon.ExtractAssociatedIcon(path))
                            bs = Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                    }
                    catch (Exception) { }
                }
                return thumbnail = bs == null ? null : new ShellThumbnail(bs);
            }
        }

        public void Dispose() { }
    }

    public class ShellThumbnail
    {
        internal const int Size = 256;

        internal ShellThumbnail(BitmapSource bitmap)
        {
            BitmapSource = bitmap;
        }

        public BitmapSource BitmapSource { get; private set; }
    }
}
