// Stands in for WpfAnimatedGif's ImageBehavior (not served here): with AutoStart on, an Image
// whose Source is a GIF (or any multi-frame picture) shows its frames in turn; off shows it still.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using AnimatedGifStandIn;

namespace WpfAnimatedGif
{
    public static class ImageBehavior
    {
        public static readonly DependencyProperty AutoStartProperty = DependencyProperty.RegisterAttached("AutoStart", typeof(bool), typeof(ImageBehavior),
            new PropertyMetadata(false, (d, e) => OnAutoStartChanged(d as Image, (bool)e.NewValue)));

        public static void SetAutoStart(Image image, bool value)
        {
            image.SetValue(AutoStartProperty, value);
        }

        static void OnAutoStartChanged(Image image, bool start)
        {
            if (image == null) return;
            GifFrames.Stop(image);
            BitmapDecoder decoder = null;
            var frame = image.Source as BitmapFrame;
            var bitmap = image.Source as BitmapImage;
            if (frame != null) decoder = frame.Decoder;
            else if (bitmap != null && bitmap.UriSource != null)
                decoder = BitmapDecoder.Create(bitmap.UriSource, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
            if (start && decoder != null && decoder.Frames.Count > 1) GifFrames.Play(image, decoder);
        }
    }
}
