// Shared by the WpfAnimatedGif and XamlAnimatedGif stand-ins (neither library is served here):
// shows a picture's frames one after another on an Image, each for its own GIF delay.
// Frames are shown as decoded, without combining partial frames.
using System;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace AnimatedGifStandIn
{
    internal static class GifFrames
    {
        /// <summary>Runs the frames on image.Source; an animation outranks a Source set later in code.</summary>
        public static void Play(Image image, BitmapDecoder decoder)
        {
            var anim = new ObjectAnimationUsingKeyFrames { RepeatBehavior = RepeatBehavior.Forever };
            TimeSpan t = TimeSpan.Zero;
            foreach (BitmapFrame frame in decoder.Frames)
            {
                anim.KeyFrames.Add(new DiscreteObjectKeyFrame(frame, KeyTime.FromTimeSpan(t)));
                t += Delay(frame);
            }
            anim.Duration = t;
            image.BeginAnimation(Image.SourceProperty, anim);
        }

        public static void Stop(Image image)
        {
            image.BeginAnimation(Image.SourceProperty, null);
        }

        /// <summary>The GIF delay is in hundredths of a second; none (or zero) counts as 0.1 s.</summary>
        static TimeSpan Delay(BitmapFrame frame)
        {
            try
            {
                var meta = frame.Metadata as BitmapMetadata;
                object d = meta != null && meta.ContainsQuery("/grctlext/Delay") ? meta.GetQuery("/grctlext/Delay") : null;
                if (d is ushort && (ushort)d > 0) return TimeSpan.FromMilliseconds((ushort)d * 10);
            }
            catch (NotSupportedException) { }
            return TimeSpan.FromMilliseconds(100);
        }
    }
}
