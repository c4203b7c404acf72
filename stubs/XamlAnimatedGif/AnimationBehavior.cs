// Stands in for XamlAnimatedGif's AnimationBehavior (not served here): SourceUri shows the picture
// at that address on an Image, a GIF frame by frame; null takes it away.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using AnimatedGifStandIn;

namespace XamlAnimatedGif
{
    public static class AnimationBehavior
    {
        public static readonly DependencyProperty SourceUriProperty = DependencyProperty.RegisterAttached("SourceUri", typeof(Uri), typeof(AnimationBehavior),
            new PropertyMetadata(null, (d, e) => OnSourceUriChanged(d as Image, e.NewValue as Uri)));

        public static void SetSourceUri(Image image, Uri value)
        {
            image.SetValue(SourceUriProperty, value);
        }

        static void OnSourceUriChanged(Image image, Uri uri)
        {
            if (image == null) return;
            GifFrames.Stop(image);
            if (uri != null) GifFrames.Play(image, BitmapDecoder.Create(uri, BitmapCreateOptions.None, BitmapCacheOption.OnLoad));
        }
    }
}
