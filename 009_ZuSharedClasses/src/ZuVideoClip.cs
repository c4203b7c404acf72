using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace ZuiOSLib
{
    /// <summary>
    /// Serializable timeline clip. Clips sort by StartFrame through CompareTo, and Equals treats
    /// two clips as the same clip when their ClipID matches.
    /// </summary>
    [Serializable()]
    public partial class ZuVideoClip : TimeLineObject, ISerializable, IComparable
    {
        /// <summary>
        /// Every new instance gets a fresh ID. The copy constructor and the deserializing
        /// constructor replace it with the stored or source ID.
        /// </summary>
        System.Guid clipID = System.Guid.NewGuid();
        System.Guid videoTrackID = System.Guid.Empty;
        
        /// <summary>
        /// Unique Identifier for each Clip in the project.
        /// </summary>
        public System.Guid ClipID
        {
            get { return this.clipID; }
            internal set { this.clipID = value; }
        }

        /// <summary>
        /// Unique Identifier for each VideoTrack in the project.
        /// </summary>
        public System.Guid VideoTrackID
        {
            get { return this.videoTrackID; }
            internal set { this.videoTrackID = value; }
        }

        /// <summary>
        /// Used by <see cref="TimeLineObject"/> to implement abstract class.
        /// </summary>
        public override object ID
        {
            get { return ClipID; }
        }

        internal int startFrame = 0;
        /// <summary>
        /// Frame clip starts on.
        /// </summary>
        public override int StartFrame
        {
            get { return startFrame; }
        }

        /// <summary>
        /// Frame clip ends on.
        /// </summary>
        public int EndFrame = 0;

        /// <summary>
        /// Number of frames trimmed from the end of the clip.
        /// </summary>
        public int EndTrimmedAmount;

        /// <summary>
        /// Number of frames trimmed from the start of the clip.
        /// </summary>
        public int StartTrimmedAmount;

        /// <summary>
        /// Last frame of the original frames; frames after it are duplicates.
        /// </summary>
        public int EndOfOrignalFrames;

        /// <summary>
        /// First visible frame of the clip.
        /// </summary>
        public AnimationFrame FirstVisibleFrame;

        /// <summary>
        /// Last visible frame of the clip.
        /// </summary>
        public AnimationFrame LastVisibleFrame;

        /// <summary>
        /// Name of the clip shown on the timeline.
        /// </summary>
        public string ClipName;

        /// <summary>
        /// Number of frames in clip.
        /// </summary>
        public int Duration
        {
            // Counts both ends. StartFrame 10 and EndFrame 14 give 5 frames.
            get { return (EndFrame - StartFrame) + 1; }
        }

        /// <summary>
        /// Whether the clip is selected.
        /// </summary>
        public override bool Selected
        {
            get { return base.Selected; }
            set { base.Selected = value; }
        }
        
        /// <summary>
        /// If <see cref="FadeIn"/> is set to true this shows what mode it is using.
        /// </summary>
        public enum enFadeMode
        {
            /// <summary>
            /// Clip has transparent fade in or fade out.
            /// </summary>
            Transparent,

            /// <summary>
            /// Clip has fade to a specified <see cref="System.Drawing.Color">Color</see>.
            /// </summary>
            Colour,

            /// <summary>
            /// Clip has fade to or from the frame from the clip in front of it.
            /// </summary>
            PreviousClip
        }

        /// <summary>
        /// InFade method for this clip.
        /// </summary>
        public enFadeMode FadeInMode = enFadeMode.Transparent;

        /// <summary>
        /// OutFade method for this clip.
        /// </summary>
        public enFadeMode FadeOutMode = enFadeMode.Transparent;

        /// <summary>
        /// If <see cref="FadeIn"/> is applied this contains what colour to fade to.
        /// </summary>
        public Color FadeInColour = Color.Black;
        /// <summary>
        /// If <see cref="FadeOut"/> is applied this contains what colour to fade to.
        /// </summary>
        public Color FadeOutColour = Color.Black;

        /// <summary>
        /// Since Duration adds one EndFrame - StartFrame would usually return clip length in frames. Also used
        /// for clips with no start or end frame.
        /// </summary>
        public int LengthInFrames
        {
            // One less than Duration. StartFrame 10 and EndFrame 14 give 4 here.
            get { return EndFrame - StartFrame; }
        }

        /// <summary>
        /// Determines wheather a clip is visible in the timeline and movie playback. If set to false 
        /// clip is treated as a hidden clip: NOT deleted but playable from the playback window.
        /// </summary>
        public bool Visible = true;
        /// <summary>
        /// 1.00 means normal speed. Outside this assembly the value can only be changed through
        /// deserialization or CopyClipData.
        /// </summary>
        double _s = 1.00;

        internal double speedAdjust
        {
            get { return _s; }
            set { _s = value; }
        }

        /// <summary>
        /// Frame speed modifier for clip. Anything greater than 1.00 will increase speed, providing
        /// fewer frames for same duration time, less than slows it down. Negative values not supported, playing
        /// backwards - reverse clip.
        /// </summary>
        public double SpeedAdjust
        {
            get { return speedAdjust; }
        }

        /// <summary>
        /// If set to a value between 0 and 1 the clip has transparency.
        /// </summary>
        public float Transparency = 1.0f;

        /// <summary>
        /// Constructor: associates clip with track.
        /// </summary>
        /// <param name="vidTrackID">VidoeTrackID track clip is on.</param>
        public ZuVideoClip(Guid vidTrackID)
            
        {
            this.videoTrackID = vidTrackID;
        }

        /// <summary>
        /// Copy Constructor
        /// </summary>
        /// <param name="src"></param>
        public ZuVideoClip(ZuVideoClip src)
        {
            // Copies only ID, frame range, track and first visible frame; fades, name, speed and
            // transparency keep their defaults. The copy shares the source ClipID, so Equals
            // reports the two as the same clip.
            ClipID = src.ClipID;
            this.EndFrame = src.EndFrame;
            startFrame = src.StartFrame; 
            VideoTrackID = src.VideoTrackID;
            FirstVisibleFrame =  src.FirstVisibleFrame;
        }

        /// <summary>
        /// Constructor used by to Deserialize clip in .t3d project file.
        /// </summary>
        /// <param name="info">Container for information to De/Serialize clip.</param>
        /// <param name="ctxt">Context in which to de/serialize clip object.</param>
        public ZuVideoClip(SerializationInfo info, StreamingContext ctxt) 
            
        {
            // These four entries are read outside any try, so a stream lacking one of them fails
            // the whole load.
            this.ClipID = (Guid)info.GetValue("ClipID", typeof(System.Guid));
            
            this.startFrame = (int)info.GetValue("StartFrame", typeof(int));
            this.EndFrame = (int)info.GetValue("EndFrame", typeof(int));
            this.Selected = (bool)info.GetValue("Selected", typeof(bool));
            // All optional entries share one try. The first entry that is missing or fails ends
            // the block, and every field after it keeps its default. Keep entries that may be
            // absent at the end of the block.
            try
            {
                this.FadeIn = (bool)info.GetValue("FadeIn", typeof(bool));
                this.FadeOut = (bool)info.GetValue("FadeOut", typeof(bool));
                this.FadeInFrameCount = (int)info.GetValue("FadeInFrameCount", typeof(int));
                this.FadeOutFrameCount = (int)info.GetValue("FadeOutFrameCount", typeof(int));
                this.FadeInColour = (Color)info.GetValue("FadeInColour", typeof(Color));
                this.FadeOutColour = (Color)info.GetValue("FadeOutColour", typeof(Color));
                this.ClipName = (string)info.GetValue("ClipName", typeof(string));
                this.FadeInMode = (ZuVideoClip.enFadeMode)info.GetValue("FadeInMode", typeof(enFadeMode));
                this.IsEmpty = (bool)info.GetValue("Empty", typeof(bool));
                this.videoTrackID = (Guid)info.GetValue("videoTrackID", typeof(Guid));
                this.speedAdjust = (double)info.GetValue("clipSpeedAdjust", typeof(double));
                this.Transparency = (float)info.GetValue("Transparency", typeof(float));
                this.FadeOutMode = (ZuVideoClip.enFadeMode)info.GetValue("FadeOutMode", typeof(enFadeMode));
            }
            catch {}

            // Read on its own so that missing background info leaves the fields above intact.
            try
            {
                this.AutoGenInfo = (AutoGenerateInformation)info.GetValue("BkgInfo", typeof(AutoGenerateInformation));
            }
            catch { }
            ReadEditData(info);

        

            // Read outside any try, so a stream without "Blank" fails the whole load.
            this.CapturedImagesAutoGen = (bool)info.GetValue("Blank", typeof(bool));
        }

        #region ISerialization Implementation
        /// <summary>
        /// Interface used to serialize data so object can be stored in file or send over a network. Member of
        /// ISerializable.
        /// </summary>
        /// <param name="info">Container for information to De/Serialize object.</param>
        /// <param name="ctxt">Context in which to de/Serialize object.</param>
        public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            // The key names must match those read in the deserializing constructor. Renaming one
            // stops existing project files from loading that value.
            info.AddValue("ClipID", ClipID);

            info.AddValue("StartFrame", StartFrame);
            info.AddValue("EndFrame", EndFrame);
            info.AddValue("Selected", Selected);
            info.AddValue("FadeIn", FadeIn);
            info.AddValue("FadeOut", FadeOut);
            info.AddValue("FadeInFrameCount", FadeInFrameCount);
            info.AddValue("FadeOutFrameCount", FadeOutFrameCount);
            info.AddValue("FadeInColour", FadeInColour);
            info.AddValue("FadeOutColour", FadeOutColour);
            info.AddValue("ClipName", ClipName);
            info.AddValue("BkgInfo", AutoGenInfo);
            info.AddValue("Blank", CapturedImagesAutoGen);
            info.AddValue("FadeInMode", FadeInMode);
            info.AddValue("Empty", IsEmpty);
            info.AddValue("videoTrackID", videoTrackID);
            info.AddValue("clipSpeedAdjust", speedAdjust);
            info.AddValue("Transparency", Transparency);
            info.AddValue("FadeOutMode", FadeOutMode);
            WriteEditData(info);
        }
        #endregion

        #region IComparison Implementation
        public int CompareTo(object obj)
        {
            // Orders by start frame only, so two clips starting on the same frame compare as
            // equal. Anything that is not a ZuVideoClip, including null, throws.
            if (obj is ZuVideoClip)
            {
                ZuVideoClip temp = (ZuVideoClip)obj;
                return this.StartFrame.CompareTo(temp.StartFrame);
            }
            throw new System.ArgumentException("Object is not a Clip");
        }
        #endregion
        /// <summary>
        /// Determines if specified object given has the same ClipID; if so then identical. Concrete 
        /// implementation of <see cref="Object.Equals"/>
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // Compares ClipID only; frame range, track and the other settings are ignored.
            ZuVideoClip temp = (ZuVideoClip)obj;

            if (temp.ClipID == this.ClipID)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gets ClipID of clip.
        /// </summary>
        /// <returns></returns>
        public System.Guid hashCode()
        {
            return this.ClipID;
        }

        /// <summary>
        /// Hash code from ClipID, matching <see cref="Equals"/>.
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            return this.ClipID.GetHashCode();
        }

        /// <summary>
        /// This helper method copies important clip info from specified clip. Prupose is to allow successive copies when 
        /// clips are repeatly replaced when adding a texture file. It doesn't make sense to have to reset most of these
        /// values.
        /// </summary>
        /// <param name="oldClip"></param>
        /// <param name="copySelected"></param>
        public void CopyClipData(ZuVideoClip oldClip, bool copySelected)
        {
            // Frame range, ClipID and VideoTrackID are never copied, so the clip keeps its own
            // place on the timeline. Selected is copied only when copySelected is true.
            this.FadeIn = oldClip.FadeIn;
            this.FadeOut = oldClip.FadeOut;
            if (copySelected)
            {
                this.Selected = oldClip.Selected;
            }
            this.FadeInFrameCount = oldClip.FadeInFrameCount;
            this.FadeOutFrameCount = oldClip.FadeOutFrameCount;
            this.FadeOutColour = oldClip.FadeOutColour;
            this.FadeInColour = oldClip.FadeInColour;
            this.ClipName = oldClip.ClipName;
            this.FadeInMode = oldClip.FadeInMode;
            this.FadeOutMode = oldClip.FadeOutMode;
            this.speedAdjust = oldClip.speedAdjust;
            this.Transparency = oldClip.Transparency;

            if (this.CapturedImagesAutoGen && oldClip.CapturedImagesAutoGen)
            {
                this.AutoGenInfo = (AutoGenerateInformation)Utilities.Clone(oldClip.AutoGenInfo);
            }
            CopyEditData(oldClip);
        }

        /// <summary>
        /// Empty clips have an associated <see cref="AutoGenerateInformation"/> object. It will recreate
        /// the empty clips background and return it as an <see cref="Image"/> object. This was created since it is
        /// used in several places and to avoid redundant code.
        /// </summary>
        /// <param name="BkgInfo">Empty clips <see cref="AutoGenerateInformation"/> object.</param>
        /// <param name="FrameSize">Current size of video frame: project - video track or playback.</param>
        /// <returns></returns>
        public static Image CreateBackgroundImage(AutoGenerateInformation BkgInfo, Size FrameSize)
        {
            // An empty size or (-1, -1) falls back to the project's capture frame size.
            if (FrameSize == Size.Empty || FrameSize == new Size(-1, -1))
                FrameSize = PrideNixProject.theProject.CaptureFrameSize;

            // The caller owns the returned bitmap and must dispose it.
            Image bkg = new Bitmap(FrameSize.Width, FrameSize.Height);
            Graphics bkgG = Graphics.FromImage(bkg);
            DrawBackground(BkgInfo, bkgG, new Rectangle(0, 0, FrameSize.Width, FrameSize.Height));
            bkgG.Dispose();
            return bkg;
        }

        /// <summary>
        /// Fills from (0, 0) using only the width and height of destRect; its X and Y are not used.
        /// In Image mode no brush is made, so nothing is painted over the image. Any other fill
        /// mode draws nothing.
        /// </summary>
        public static void DrawBackground(AutoGenerateInformation BkgInfo, Graphics g, Rectangle destRect)
        {
            Brush br = null;
            if (BkgInfo.BackgroundFillMode == ColorFillMode.LinearGradient)
            {
                // Vertical gradient from the top edge (first colour) to the bottom edge (second
                // colour).
                br = new LinearGradientBrush(new Point(0, 0), new Point(0, destRect.Height), BkgInfo.BackgroundFirstColor, BkgInfo.BackgroundSecondColor);
            }
            else if (BkgInfo.BackgroundFillMode == ColorFillMode.Solid)
            {
                br = new SolidBrush(BkgInfo.BackgroundSolidColor);
            }
            else if (BkgInfo.BackgroundFillMode == ColorFillMode.RadialGradient)
            {
                GraphicsPath path = new GraphicsPath();
                // The ellipse reaches a quarter of the size past each edge so the corners stay
                // inside it. For 400x300 it spans (-100, -75) with size 600x450. A corner then
                // sits at 0.89 of the radius, which keeps it inside the blend.
                path.AddEllipse(-destRect.Width / 4, -destRect.Height / 4, (int) (destRect.Width * 1.5), (int) (destRect.Height * 1.5));
                br = new PathGradientBrush(path);
                (br as PathGradientBrush).WrapMode = WrapMode.Tile;
                (br as PathGradientBrush).SurroundColors = new Color[] { BkgInfo.BackgroundSecondColor };
                (br as PathGradientBrush).CenterColor = BkgInfo.BackgroundFirstColor;
                path.Dispose();
            }
            else if (BkgInfo.BackgroundFillMode == ColorFillMode.Image)
            {
                Image img = null;
                if (BkgInfo.BackgroundImageLocation == AutoGenerateInformation.ImageLocation.Embedded)
                {
                    // Looked up by name in the embedded resources. A missing name gives null and
                    // nothing is drawn.
                    img = (Image)TitleBackgrounds.ResourceManager.GetObject(BkgInfo.EmbeddImgName);
                }
                else if (BkgInfo.BackgroundImageLocation == AutoGenerateInformation.ImageLocation.UserSelect)
                {
                    // Image.FromFile throws when the file cannot be read, and the exception leaves
                    // this method.
                    img = Image.FromFile(BkgInfo.UserImagePath);
                }
                if (img != null)
                {
                    g.DrawImage(img, 0, 0, destRect.Width, destRect.Height);
                    img.Dispose();
                }
                // Frees the resource sets cached by the ResourceManager after each image draw.
                TitleBackgrounds.ResourceManager.ReleaseAllResources();
            }
            if (br != null)
            {
                g.FillRectangle(br, 0, 0, destRect.Width, destRect.Height);
                br.Dispose();
            }
        }

        public override RectangleF DisplayRect
        {
            get
            {
                return this.AllFramesRect;
            }
        }

        public RectangleF AllFramesRect
        {
            get {
                int startFrameLocal = this.StartFrame;
                int endFrameLocal = this.EndFrame;

                int vtIndx =  PrideNixProject.theProject.VideoTrackIndxFromID(this.VideoTrackID);

                // Inset 2 pixels at left and top, with the height shrunk by 4. With FrameWidth 10
                // and frames 5 to 7, the width is 10 * 3 - 2 = 28.
                RectangleF allFrames = new RectangleF(AnimationFrame.FrameLeftEdge(startFrameLocal) + 2, 
                                                      PrideNixProject.theProject.TopOfVideoTrack(vtIndx) + 2, 
                                                      (AnimationFrame.FrameWidth * (endFrameLocal - startFrameLocal + 1)) - 2,
                                                      PrideNixProject.theProject.HeightOfVideoTrack(vtIndx) - 4);
                return allFrames;
            }
        }

        public RectangleF DuplicatedFramesRect
        {
            get
            {
                int startFrameLocal = this.StartFrame;
                int endFrameLocal = this.EndFrame;

                // When hidden frames are shown, the end moves one frame right.
                if (ZuClipCollection.ShowHiddenFrames)
                {
                    startFrameLocal++;
                    endFrameLocal++;
                }

                int vtIndx = PrideNixProject.theProject.VideoTrackIndxFromID(this.VideoTrackID);
                // Spans from EndOfOrignalFrames to the end frame. With EndOfOrignalFrames 8,
                // EndFrame 10 and FrameWidth 10, the width is 10 * 2 - 2 = 18, or 28 when hidden
                // frames are shown.
                RectangleF allFrames = new RectangleF(AnimationFrame.FrameLeftEdge(this.EndOfOrignalFrames) + 2,
                                                      PrideNixProject.theProject.TopOfVideoTrack(vtIndx),
                                                      (AnimationFrame.FrameWidth * ((endFrameLocal - this.EndOfOrignalFrames))) - 2,
                                                      PrideNixProject.theProject.HeightOfVideoTrackByID(this.VideoTrackID));
                return allFrames;
            }
        }

        /// <summary>
        /// Determines if clips are identical via <see cref="Object.Equals"/>
        /// </summary>
        /// <param name="clip1">First clip to compare.</param>
        /// <param name="clip2">Second clip to compare</param>
        /// <returns></returns>
        public static bool CompareClipsByID(object clip1, object clip2)
        {
            if (clip1 == clip2)
                return true;
            if (clip1 == null && clip2 != null)
                return false;
            if (clip2 == null && clip1 != null)
                return false;
            if (clip1.GetType() != clip2.GetType())
                return false;

            //Why not just use .Equals? Our own method to clarify this.
            return ((ZuVideoClip)clip1).ClipID == ((ZuVideoClip)clip2).ClipID;
        }

        public void DrawClipOnTimeline(Graphics g)
        {
            // Created on every call and disposed at the end, whichever branch runs.
            Font fnt = new Font("Arial", (float)8.0, System.Drawing.FontStyle.Bold, GraphicsUnit.Point);

            // Hidden clips are drawn only while hidden frames are shown. Empty clips are never
            // drawn here.
            if (this.Visible || ZuClipCollection.ShowHiddenFrames)
            {
                if (!IsEmpty)
                {
                    int start = this.StartFrame;
                    RectangleF allFrames = this.AllFramesRect;

                    if (!Selected)
                    {
                        // Unselected clips get translucent blue (alpha 100). Selected clips get
                        // stronger yellow (alpha 200) with a dashed red border drawn inside the
                        // rectangle.
                        Brush brCrystal = new SolidBrush(Color.FromArgb(100, Color.Blue));
                        g.FillRectangle(brCrystal, allFrames);
                        brCrystal.Dispose();
                    }
                    else
                    {
                        using (Brush brHighlight = new SolidBrush(Color.FromArgb(200, Color.Yellow)))
                        {
                            g.FillRectangle(brHighlight, allFrames);
                        }
                        using (Pen selectPen = new Pen(Color.Red, 2.0f))
                        {
                            selectPen.DashStyle = DashStyle.Dash;
                            selectPen.Alignment = PenAlignment.Inset;
 
                            g.DrawRectangle(selectPen,allFrames.X,allFrames.Y, allFrames.Width, allFrames.Height);
                        }
                    }

                    // A hidden clip is hatched over its whole span. Otherwise, with hidden frames
                    // shown, only the individual hidden frames are greyed.
                    if (!this.Visible)
                    {
                        Brush subBrush = new HatchBrush(HatchStyle.BackwardDiagonal, System.Drawing.Color.Red, System.Drawing.Color.Gray);
                        g.FillRectangle(subBrush, allFrames);
                        subBrush.Dispose();
                    }
                    else if (ZuClipCollection.ShowHiddenFrames)
                    {
                        List<AnimationFrame> af = PrideNixProject.theProject.GetFramesFromClip(this);
                        foreach (AnimationFrame frame in af)
                        {
                            if (frame.IsHidden)
                            {
                                g.FillRectangle(Brushes.Gray, frame.ZoomedOutRect);
                            }
                        }
                    }

                    Pen dupPen;

                    if (this.EndOfOrignalFrames < this.EndFrame && !ZuClipCollection.ShowHiddenFrames)
                    {
                        dupPen = new Pen(Brushes.Blue, 1);
                        dupPen.DashStyle = DashStyle.Dash;
                        Pen dup2Pen = new Pen(Brushes.Black, 1);
                        dup2Pen.DashStyle = DashStyle.Dash;
                        dup2Pen.Dispose();
                        dupPen.Dispose();
                    }

                    Bitmap imgFirst = null;
                    
                    // The thumbnail comes from the first visible frame. With no such frame, no
                    // thumbnail is drawn and the name starts at the left edge.
                    if (imgFirst == null && FirstVisibleFrame != null)
                    {
                        imgFirst = (Bitmap)FirstVisibleFrame.FrameImage;
                    }

                    float thumbWidth = 0;
                    if (imgFirst != null)
                    {
                        // Any failure while scaling or drawing the thumbnail is swallowed, so the
                        // border and name are still drawn.
                        try
                        {
                            int clipOff = 3;
                            // Scaled to the clip height minus a 3 pixel margin on each side. For a
                            // 40 high clip and a 320x240 image, the scale is 34/240 and the width
                            // is 45. If the clip is only 30 wide, the width is clamped to 24.
                            double scaleAdjust = (double)(allFrames.Height - (clipOff * 2)) / ((double)imgFirst.Height);
                            thumbWidth = (int)((double)imgFirst.Width * scaleAdjust);
                            if (thumbWidth > (allFrames.Width - (clipOff * 2)))
                            {
                                thumbWidth = allFrames.Width - (clipOff * 2);
                            }
                            g.DrawImage(imgFirst, allFrames.Left + clipOff, allFrames.Top + clipOff, thumbWidth, allFrames.Height - (clipOff * 2));
                        }
                        catch { }
                    }

                    if (!Selected)
                    {
                        g.DrawRectangle(Pens.Black, allFrames.X, allFrames.Y, allFrames.Width, allFrames.Height);
                    }
                    else
                    {
                        Pen selectPen = new Pen(Brushes.Black, 1.0f);

                        g.DrawRectangle(selectPen, allFrames.X, allFrames.Y, allFrames.Width, allFrames.Height);
                        selectPen.Dispose();
                        // Shrinks the rectangle 2 pixels on each side so the white dotted line
                        // sits inside the black border.
                        allFrames.Inflate(-2.0f, -2.0f);
                        Pen selectDotPen = new Pen(Brushes.White,1.0f);
                        selectDotPen.DashStyle = DashStyle.Dot;
                        g.DrawRectangle(selectDotPen, allFrames.X, allFrames.Y, allFrames.Width, allFrames.Height);
                        selectDotPen.Dispose();
                    }

                    // The text starts after the thumbnail. It is white on the blue unselected fill
                    // and black on the yellow selected fill.
                    if (ClipName != null)
                    {
                        if (!Selected)
                        {
                            g.DrawString(ClipName, fnt, Brushes.White, new RectangleF(allFrames.Left + thumbWidth, allFrames.Top + 2, allFrames.Width - thumbWidth, allFrames.Height - 4));
                        }
                        else
                        {
                            g.DrawString(ClipName, fnt, Brushes.Black, new RectangleF(allFrames.Left + thumbWidth, allFrames.Top + 2, allFrames.Width - thumbWidth, allFrames.Height - 4));
                        }
                    }
                }
            }
            fnt.Dispose();
        }

        /// <summary>
        /// Moves only the start. EndFrame is unchanged, so Duration and LengthInFrames change by
        /// the same amount.
        /// </summary>
        public void UpdateClipStartFrame(int startFrm)
        {
            this.startFrame = startFrm;
        }

        Image _autoGenClipImgCache = null;
        /// <summary>
        /// Gets a <see cref="Image"/> associated with the clips <see cref="AutoGenerateInformation"/>. It is used
        /// inplace of the video image when displaying the clip. If the cache becomes invalidated set it to null and
        /// it will be recreated.
        /// </summary>
        public Image AutoGenClipImgCache
        {
            get
            {
                // Built once, on first use, then reused. The size is 4:3 from the track height, so
                // a height of 60 gives 80x60.
                if (_autoGenClipImgCache == null)
                {
                    _autoGenClipImgCache = CreateBackgroundImage(this.AutoGenInfo, new Size(PrideNixProject.theProject.HeightOfVideoTrackByID(this.VideoTrackID) * 4 / 3, PrideNixProject.theProject.HeightOfVideoTrackByID(this.VideoTrackID)));
                }
                return _autoGenClipImgCache;
            }
        }

        public void RecreateAutoGenClipImgCache()
        {
            // Rebuilds the cache immediately from the current background settings and track
            // height.
            _autoGenClipImgCache = CreateBackgroundImage(this._autoGenInfo, new Size(PrideNixProject.theProject.HeightOfVideoTrackByID(this.VideoTrackID) * 4 / 3, PrideNixProject.theProject.HeightOfVideoTrackByID(this.VideoTrackID)));
        }

        bool capImagesAutoGen = false;
        /// <summary>
        /// Saved under the key "Blank".
        /// </summary>
        public bool CapturedImagesAutoGen //In other words this is an easy to detect empty.
        {
            get { return capImagesAutoGen; }
            internal set { capImagesAutoGen = value; }
        }

        bool empty = false;
        /// <summary>
        /// Saved under the key "Empty".
        /// </summary>
        public bool IsEmpty //once empty always empty, clear animation list and that is it, same for captured.
        {
            get { return empty; }
            internal set { empty = value; }
        }

        AutoGenerateInformation _autoGenInfo;
        public AutoGenerateInformation AutoGenInfo
        {
            get { return this._autoGenInfo; }
            set { this._autoGenInfo = value; }
        }
    }

}
