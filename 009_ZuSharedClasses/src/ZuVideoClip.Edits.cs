using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using ZuGraphics;

namespace ZuiOSLib
{
    /// <summary>
    /// What the clip editor adds to a clip: its placement in the frame (one transform, or key
    /// frames counted from the clip's first frame and blended between), the crop kept as fractions
    /// of the frame, and for a clip made from a video file that file and the seconds trimmed to.
    /// Saved with the clip, so undo, redo and the timeline rebuild keep them.
    /// </summary>
    public partial class ZuVideoClip
    {
        public ZuMatrixData Transform = new ZuMatrixData();
        public SortedDictionary<int, ZuMatrixData> KeyFrames = new SortedDictionary<int, ZuMatrixData>();
        public System.Drawing.RectangleF Crops = new System.Drawing.RectangleF(0, 0, 1, 1);
        public string VideoSourceFile;
        public double? VideoTrimStart;
        public double? VideoTrimEnd;

        /// <summary>
        /// The transform at a frame offset: the only one without key frames, else the nearest key
        /// frame outside their span and a straight blend between the two around it.
        /// </summary>
        public ZuMatrixData TransformAt(int offset)
        {
            if (KeyFrames.Count == 0)
                return Transform;
            KeyValuePair<int, ZuMatrixData> before = KeyFrames.LastOrDefault(k => k.Key <= offset);
            KeyValuePair<int, ZuMatrixData> after = KeyFrames.FirstOrDefault(k => k.Key >= offset);
            if (before.Value == null) return after.Value;
            if (after.Value == null || after.Key == before.Key) return before.Value;
            double t = (offset - before.Key) / (double)(after.Key - before.Key);
            Func<double, double, double> mix = (a, b) => a + (b - a) * t;
            ZuMatrixData a1 = before.Value, b1 = after.Value;
            return new ZuMatrixData
            {
                X = mix(a1.X, b1.X),
                Y = mix(a1.Y, b1.Y),
                XScale = mix(a1.XScale, b1.XScale),
                YScale = mix(a1.YScale, b1.YScale),
                Rotate = mix(a1.Rotate, b1.Rotate)
            };
        }

        void ReadEditData(SerializationInfo info)
        {
            foreach (SerializationEntry e in info)
            {
                switch (e.Name)
                {
                    case "Transform": Transform = (ZuMatrixData)e.Value; break;
                    case "KeyFrames": KeyFrames = (SortedDictionary<int, ZuMatrixData>)e.Value; break;
                    case "Crops": Crops = (System.Drawing.RectangleF)e.Value; break;
                    case "VideoSourceFile": VideoSourceFile = (string)e.Value; break;
                    case "VideoTrimStart": VideoTrimStart = (double?)e.Value; break;
                    case "VideoTrimEnd": VideoTrimEnd = (double?)e.Value; break;
                }
            }
        }

        void WriteEditData(SerializationInfo info)
        {
            info.AddValue("Transform", Transform);
            info.AddValue("KeyFrames", KeyFrames);
            info.AddValue("Crops", Crops);
            info.AddValue("VideoSourceFile", VideoSourceFile);
            info.AddValue("VideoTrimStart", VideoTrimStart);
            info.AddValue("VideoTrimEnd", VideoTrimEnd);
        }

        void CopyEditData(ZuVideoClip oldClip)
        {
            Transform = oldClip.Transform;
            KeyFrames = oldClip.KeyFrames;
            Crops = oldClip.Crops;
            VideoSourceFile = oldClip.VideoSourceFile;
            VideoTrimStart = oldClip.VideoTrimStart;
            VideoTrimEnd = oldClip.VideoTrimEnd;
        }
    }
}
