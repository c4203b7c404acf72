/*
 * Drives timeline editing through PrideNixProject as the timeline control and dialogs do, checking
 * selection, menus, zoom, undo and redo, clip speed, transparency, key frames, crops, trims, held
 * frames, timelapse captures and fades. Project builds one clip per colour run on the first video
 * track, and OnFrame turns a frame index into a canvas point in the middle of that track. Pixel
 * renders a frame's composite at 320×240 to read colours, and ClipAt finds the clip owning a
 * frame. Callbacks that would open dialogs or move the view are replaced by lambdas recording what
 * they are handed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Tests.Core;
using Xunit;
using ZuiOSLib;
using ZuGraphics;
using Color = System.Drawing.Color;
using Size = System.Drawing.Size;
using SizeF = ZuGraphics.SizeF;

namespace Tests.Timeline
{
    /// <summary>
    /// Timeline jobs through PrideNixProject.theProject, called as 002's ZuTimeline, MainWindow
    /// and clip dialogs call it: pointer positions are canvas points on the timeline.
    /// </summary>
    [Collection("Core")]
    public class TimelineTests
    {
        /// <summary>A project whose first track holds one clip per colour run.</summary>
        static PrideNixProject Project(params Color[][] clips)
        {
            PrideNixProject p = CoreSetup.NewProject();
            foreach (Color[] colours in clips)
            {
                ZuVideoClip clip = p.CreateNewClip(0);
                foreach (Color c in colours)
                    p.AddNewFrame(CoreSetup.Solid(c), clip.ClipID, p.ActiveVideoTrackID, true);
            }
            // Frame indexes and clip ranges are rebuilt once after all frames are added, so
            // GetFramesAtIndex and ClipFromFrame see the new frames.
            p.RebuildAllFrameIndexesAndClips();
            return p;
        }

        static ZuGraphics.PointF OnFrame(PrideNixProject p, int index)
        {
            // The centre of the frame both ways: its left edge plus half a frame width, and half
            // the height of video track 0; FrameLeftEdge follows the current timeline scale.
            return new ZuGraphics.PointF(AnimationFrame.FrameLeftEdge(index) + AnimationFrame.FrameWidth / 2, p.TopOfVideoTrack(0) + p.HeightOfVideoTrack(0) / 2);
        }

        static Color Pixel(PrideNixProject p, int index, int x = 160, int y = 120)
        {
            Bitmap b;
            // Composites the frames at the index into a new bitmap, disposed once a pixel is read;
            // the default point 160,120 is the centre.
            p.CreateCompositeFrame(p.GetFramesAtIndex(index), new Size(320, 240), out b, false, true);
            using (b)
                return b.GetPixel(x, y);
        }

        static ZuVideoClip ClipAt(PrideNixProject p, int index)
        {
            return p.ClipFromFrame(p.GetFramesAtIndex(index)[0]);
        }

        [Fact]
        public void PressingOnTheTimelineSelectsTheClipAndOffersItsEdits()
        {
            PrideNixProject p = Project(new[] { Color.Red, Color.Red }, new[] { Color.Blue, Color.Blue, Color.Blue });
            int refreshes = 0;
            p.RefreshTimelineFunctionBtns += () => refreshes++;

            // Frames 0–1 are the red clip and 2–4 the blue one, so frame 3 selects the blue clip;
            // split is offered as 3 is not that clip's first frame, and join needs two selected
            // clips.
            p.UserSinglePressOnTimeLine(OnFrame(p, 3), false, false);
            Assert.Equal(3, p.CurrentFrameIndex);
            Assert.True(p.AreAnyClipsSelected());
            Assert.True(ClipAt(p, 2).Selected);
            Assert.False(ClipAt(p, 0).Selected);
            Assert.True(p.EnableSplitTimelineObjectButton());
            Assert.False(p.CanSelectedClipsBeJoined());
            Assert.True(refreshes > 0);

            // Shift adds the first clip, so the two can be joined; a press past the film clears.
            p.UserSinglePressOnTimeLine(OnFrame(p, 0), false, true);
            Assert.True(p.CanSelectedClipsBeJoined());
            // Frame 40 lies past the last frame, 4, so the press selects nothing and clears the
            // selection.
            p.UserSinglePressOnTimeLine(OnFrame(p, 40), false, false);
            Assert.False(p.AreAnyTimelineObjectsSelected());

            Guid? askedTrack = null;
            p.OpenChangeVideoTrackTransDialog = id => askedTrack = id;
            // On a clip's first frame there is nothing to split off.
            PrideNixProject.TimelineContentMenuItem[] items = p.UserContextPressOnTimeLine(OnFrame(p, 0)).EnabledItems;
            Assert.True(ClipAt(p, 0).Selected);
            string[] names = items.Select(i => i.Name).ToArray();
            Assert.Contains("Reverse Clip", names);
            Assert.DoesNotContain("Split", names);
            // The track transparency item hands the active video track's ID to the dialog
            // callback.
            items.Single(i => i.Name == "Change Track Transparency").ActionOnClick();
            Assert.Equal(p.ActiveVideoTrackID, askedTrack);
            items.Single(i => i.Name == "Delete").ActionOnClick();
            // Deleting the selected two-frame red clip leaves the three blue frames.
            Assert.Equal(3, p.GetFrameCount());
        }
    
        [Fact]
        public void ZoomFitsTheFilmAndTheDrawingShowsTheCurrentFrame()
        {
            PrideNixProject p = Project(Enumerable.Repeat(Color.Red, 30).ToArray());
            SizeF resized = SizeF.Empty;
            double scrolledTo = -1;
            p.UpdateTimeLineSize = s => resized = s;
            p.UpdateTimelineXScroll = (x, percent, allowNegative) => scrolledTo = x;
            SizeF window = new SizeF(600, 200);

            // MainWindow's slider runs 0..max*100 and hands value/100 back.
            double max = p.GetTimelineSliderMaxValue(600);
            p.SetScaleFromTimeLineSliderValue((float)max, window, new ZuGraphics.PointF(0, 0));
            Assert.Equal((float)max, p.LinearGUITimelineScale, 3);
            Assert.InRange(AnimationFrame.FrameLeftEdge(30), 540, 600);
            Assert.Equal(p.CalcTimelineSize(window), resized);
            Assert.True(resized.Width >= 600 && resized.Height >= 200);

            p.SetScaleFromTimeLineSliderValue(0, window, new ZuGraphics.PointF(0, 0));
            p.GotoFrameAtIndx(3);
            // With frame 3 current, changing the zoom scrolls the view to that frame's left edge.
            p.SetScaleFromTimeLineSliderValue(1, window, new ZuGraphics.PointF(0, 0));
            Assert.Equal(AnimationFrame.FrameLeftEdge(3), scrolledTo, 1);

            ZuGraphicsContext context = ZuGraphicsContext.ForImage(600, 200);
            // Draws the timeline into an image, read back to check that the pixel at the current
            // frame's centre is red and the one 10 px right of it is not.
            p.DrawTheTimeline(context, new ZuGraphics.RectangleF(0, 0, 600, 200), new ZuGraphics.RectangleF(0, 0, 600, 200), 0, 0, false);
            using (Bitmap drawn = context.UnderLyingImage)
            {
                int playhead = (int)(AnimationFrame.FrameLeftEdge(3) + AnimationFrame.FrameWidth / 2);
                Assert.Equal(Color.Red.ToArgb(), drawn.GetPixel(playhead, 5).ToArgb());
                Assert.NotEqual(Color.Red.ToArgb(), drawn.GetPixel(playhead + 10, 5).ToArgb());
            }
            context.Dispose();
        }

        [Fact]
        public void SplitJoinReverseAndDeleteAreEachUndoneAndRedone()
        {
            PrideNixProject p = Project(new[] { Color.Red, Color.Green, Color.Blue, Color.Yellow });
            string undoText = null, redoText = null;
            p.UpdateUndoMenuItem += (text, enable) => undoText = enable ? text : null;
            p.UpdateRedoMenuItem += (text, enable) => redoText = enable ? text : null;
            // Counts distinct clip IDs among frames 0–3, whose number never changes here, so
            // splits and joins show as 1 or 2.
            Func<int> clipCount = () => Enumerable.Range(0, 4).Select(i => ClipAt(p, i).ClipID).Distinct().Count();

            p.UserSinglePressOnTimeLine(OnFrame(p, 2), false, false);
            p.UserSplitTimelineObject();
            Assert.Equal(2, clipCount());
            // The undo and redo callbacks store null when the item is disabled, so a value means
            // the item is enabled with that label.
            Assert.Equal("Split", undoText);
            Assert.True(p.Undo());
            Assert.Equal(1, clipCount());
            Assert.Equal("Split", redoText);
            Assert.True(p.Redo());
            Assert.Equal(2, clipCount());

            p.UserSinglePressOnTimeLine(OnFrame(p, 0), false, false);
            p.UserSinglePressOnTimeLine(OnFrame(p, 3), false, true);
            p.UserJoinSelectedClips();
            Assert.Equal(1, clipCount());
            p.Undo();
            Assert.Equal(2, clipCount());
            p.Redo();
            Assert.Equal(1, clipCount());

            p.UserSinglePressOnTimeLine(OnFrame(p, 1), false, false);
            p.UserReverseSelectedClips();
            // Reversing the single four-frame clip puts yellow, its last colour, at frame 0.
            Assert.Equal(Color.Yellow.ToArgb(), Pixel(p, 0).ToArgb());
            p.Undo();
            Assert.Equal(Color.Red.ToArgb(), Pixel(p, 0).ToArgb());
            p.Redo();
            Assert.Equal(Color.Yellow.ToArgb(), Pixel(p, 0).ToArgb());

            p.UserSinglePressOnTimeLine(OnFrame(p, 1), false, false);
            p.UserDeleteSelectedTimelineObject();
            // After the only clip is deleted the test expects 0 here, and 3 once the delete is
            // undone.
            Assert.Equal(0, p.LastNonEmptyFrameIndx);
            p.Undo();
            Assert.Equal(3, p.LastNonEmptyFrameIndx);
            p.Redo();
            Assert.Equal(0, p.LastNonEmptyFrameIndx);
        }

        [Fact]
        public void ClipSpeedChangesItsLengthAndOnlyTheDropCounts()
        {
            PrideNixProject p = Project(new[] { Color.Red, Color.Green, Color.Blue, Color.Yellow });
            double? offered = null;
            p.OpenChangeClipSpeedDialog += c => offered = c;
            p.UserSinglePressOnTimeLine(OnFrame(p, 0), false, false);
            p.UserOpenChangeClipSpeedDialog();
            // The dialog is offered the selected clip's current speed, 1.0 for a new clip.
            Assert.Equal(1.0, offered);

            // ZuChangeClipSpeed: previews while the thumb moves, then sets on the drop.
            p.UserFakeChangeSpeedOfSelectedClips(0.7);
            Assert.Equal(4, ClipAt(p, 0).Duration);
            p.UserChangeSpeedOfSelectedClips(0.5f);
            // At half speed the four frames become seven, and the last of them, frame 6, is still
            // yellow.
            Assert.Equal(7, ClipAt(p, 0).Duration);
            Assert.Equal(0.5, ClipAt(p, 0).SpeedAdjust);
            Assert.Equal(Color.Yellow.ToArgb(), Pixel(p, 6).ToArgb());

            // A second change starts again from the clip as made: 2 keeps every other frame.
            p.UserChangeSpeedOfSelectedClips(2f);
            Assert.Equal(3, ClipAt(p, 0).Duration);
            p.Undo();
            // Each speed change is its own undo step: two undos go from 3 back to 7 and then to 4.
            Assert.Equal(7, ClipAt(p, 0).Duration);
            p.Undo();
            Assert.Equal(4, ClipAt(p, 0).Duration);
        }

        [Fact]
        public void ClipAndTrackTransparencyShowInTheFrameAndASliderDragIsOneUndo()
        {
            // Two white clips, frames 0–1 and frame 2, composited over a black background, so
            // transparency shows as a lower red value.
            PrideNixProject p = Project(new[] { Color.White, Color.White }, new[] { Color.White });
            p.UserSinglePressOnTimeLine(OnFrame(p, 0), false, false);
            Assert.Equal(1.0, p.GetTransparencyOfSelectedClips());

            // ZuChangeClipTransparency sends every value the slider passes.
            p.SetTransparencyOfSelectedClips(0.8);
            p.SetTransparencyOfSelectedClips(0.5);
            // White at half opacity over black reads about 127, so frame 1 falls in 120–135, while
            // frame 2 in the untouched clip stays 255.
            Assert.Equal(0.5, p.GetTransparencyOfSelectedClips(), 3);
            Assert.InRange(Pixel(p, 1).R, 120, 135);
            Assert.Equal(255, Pixel(p, 2).R);

            // Both slider values are undone in one step, back to the full opacity of 1.0.
            p.Undo();
            Assert.Equal(1.0, p.GetTransparencyOfSelectedClips());
            p.Redo();
            Assert.Equal(0.5, p.GetTransparencyOfSelectedClips(), 3);

            // ZuSetTransparancy hands the slider's double to the track.
            p.SetVideoTrackTransparency(p.ActiveVideoTrackID, 0.5);
            Assert.Equal(0.5f, p.GetVideoTrackTransparency(p.ActiveVideoTrackID));
            // Track and clip at 0.5 each multiply to 0.25, about 64 over black, inside 55–70.
            Assert.InRange(Pixel(p, 0).R, 55, 70);
        }

        [Fact]
        public void KeyFramesBlendTheClipsPlacementAndCropsCutItsPicture()
        {
            PrideNixProject p = Project(new[] { Color.Red, Color.Red, Color.Red });
            p.UserSinglePressOnTimeLine(OnFrame(p, 0), false, false);
            Assert.Equal(1, p.GetActiveClipTransforms().XScale);

            p.SetKeyFrame(new ZuMatrixData());
            p.GotoFrameAtIndx(2);
            p.SetKeyFrame(new ZuMatrixData { X = 640 });
            p.GotoFrameAtIndx(1);
            // Key frames at frames 0 and 2 with X at 0 and 640 blend linearly, so frame 1 sits at
            // 320.
            Assert.Equal(320, p.GetActiveClipTransforms().X);
            p.GoToPreviousKeyFrame();
            Assert.Equal(0, p.CurrentFrameIndex);
            p.GoToNextKeyFrame();
            Assert.Equal(2, p.CurrentFrameIndex);

            // Frame 2 is moved half a frame right: its left half shows the background.
            Assert.Equal(Color.Black.ToArgb(), Pixel(p, 2, 100).ToArgb());
            Assert.Equal(Color.Red.ToArgb(), Pixel(p, 2, 220).ToArgb());

            // With a key frame here the sliders change it; removed, the blend is gone.
            p.SetActiveClipTransforms(new ZuMatrixData { X = 0, XScale = 0.5, YScale = 0.5 });
            Assert.Equal(0.5, p.GetActiveClipTransforms().XScale);
            p.RemoveKeyFrame();
            // Without the key frame at frame 2 the placement reads X 0 and scale 1; Undo brings
            // back the key frame and its 0.5 scale.
            Assert.Equal(0, p.GetActiveClipTransforms().X);
            Assert.Equal(1, p.GetActiveClipTransforms().XScale);
            p.Undo();
            Assert.Equal(0.5, p.GetActiveClipTransforms().XScale);

            // The crop is in fractions of the picture: X 0.5 and width 0.5 keep the right half, so
            // x 100 of 320 shows the black background and x 220 shows red.
            p.SetActiveClipCrops(new ZuGraphics.RectangleF(0.5, 0, 0.5, 1));
            Assert.Equal(0.5, p.GetActiveClipCrops().X);
            p.GotoFrameAtIndx(0);
            Assert.Equal(Color.Black.ToArgb(), Pixel(p, 0, 100).ToArgb());
            Assert.Equal(Color.Red.ToArgb(), Pixel(p, 0, 220).ToArgb());
            p.Undo();
            Assert.Equal(1, p.GetActiveClipCrops().Width);
        }

        /// <summary>A video of one second of red then one second of blue, made by ffmpeg.</summary>
        static string RedThenBlueVideo()
        {
            string file = Path.Combine(Path.GetTempPath(), "zutrim-" + Guid.NewGuid() + ".avi");
            // Joins two lavfi colour sources of 64×48, one second each at 12 frames a second, into
            // a motion JPEG AVI, and waits for ffmpeg to exit.
            var ps = new ProcessStartInfo("ffmpeg", "-nostdin -loglevel error -f lavfi -i color=red:s=64x48:d=1:r=12 -f lavfi -i color=blue:s=64x48:d=1:r=12 -filter_complex [0][1]concat=n=2 -c:v mjpeg \"" + file + "\"") { UseShellExecute = false };
            using (Process proc = Process.Start(ps))
                proc.WaitForExit();
            return file;
        }

        [Fact]
        public void TrimmingAVideoClipMakesItsFramesAgainFromTheChosenSeconds()
        {
            PrideNixProject p = Project(new[] { Color.Green }, new[] { Color.White, Color.White });
            // Points the second clip at the video so its frames can be made again from it.
            ClipAt(p, 1).VideoSourceFile = RedThenBlueVideo();
            p.UserSinglePressOnTimeLine(OnFrame(p, 1), false, false);

            // MainWindow.OpenTrimClip, then its OK handler.
            Guid refClip = p.GetActiveVideoClipID();
            Assert.NotNull(p.GetActiveClipVideoSourceFile());
            double? start, end;
            p.GetActiveClipTrims(out start, out end);
            Assert.Null(start);
            // A start of 1.25 s and no end keeps the last 0.75 s of the two-second video, all
            // blue: 0.75 × 12 = 9 frames, hence the range 8 to 10.
            p.UpdateClipVideoTrims(refClip, 1.25, null);

            ZuVideoClip clip = ClipAt(p, 1);
            Assert.Equal(refClip, clip.ClipID);
            Assert.InRange(clip.Duration, 8, 10);
            Assert.True(Pixel(p, 1).B > 200 && Pixel(p, 1).R < 50);
            Assert.Equal(Color.Green.ToArgb(), Pixel(p, 0).ToArgb());
            p.GotoFrameAtIndx(2);
            // Frame 2 lies in the remade clip, so its trims are read back: start 1.25, no end.
            p.GetActiveClipTrims(out start, out end);
            Assert.Equal(1.25, start);
            Assert.Null(end);

            p.Undo();
            Assert.Equal(2, ClipAt(p, 1).Duration);
            Assert.Equal(Color.White.ToArgb(), Pixel(p, 1).ToArgb());
        }

        [Fact]
        public void HoldFrameRepeatsTheFramePressed()
        {
            PrideNixProject p = Project(new[] { Color.Red, Color.Green, Color.Blue });
            ZuGraphics.PointF asked = ZuGraphics.PointF.Empty;
            p.OpenHoldFrameDialog += location => asked = location;
            // The Hold Frame item passes the pressed point to the dialog callback, and
            // UserHoldFrame takes that point back with the count.
            p.UserContextPressOnTimeLine(OnFrame(p, 1)).EnabledItems.Single(i => i.Name == "Hold Frame").ActionOnClick();
            Assert.Equal(OnFrame(p, 1), asked);

            p.UserHoldFrame(asked, 3);
            // A count of 3 means frame 1 shows three times in all: two frames are inserted, so the
            // last frame moves from index 2 to 4.
            Assert.Equal(4, p.LastNonEmptyFrameIndx);
            Assert.Equal(new[] { Color.Red, Color.Green, Color.Green, Color.Green, Color.Blue }.Select(c => c.ToArgb()), Enumerable.Range(0, 5).Select(i => Pixel(p, i).ToArgb()));
            p.Undo();
            Assert.Equal(2, p.LastNonEmptyFrameIndx);
        }

        [Fact]
        public void TimelapseDialogOpensAndItsCapturesAddTheLiveImage()
        {
            PrideNixProject p = Project(new[] { Color.Red });
            bool opened = false;
            p.OpenTimelapseDialog += () => opened = true;
            p.UserOpenTimelapseDialog();
            Assert.True(opened);

            using (Bitmap cam = new Bitmap(64, 48, PixelFormat.Format24bppRgb))
            {
                using (Graphics g = Graphics.FromImage(cam))
                    g.Clear(Color.Blue);
                // LockBits exposes the row stride and first pixel address that SetImage takes; the
                // bits are unlocked right after SetImage returns.
                BitmapData bd = cam.LockBits(new Rectangle(0, 0, 64, 48), ImageLockMode.ReadOnly, cam.PixelFormat);
                ZuLiveImage.Instance.SetImage(64, 48, bd.Stride, cam.PixelFormat, bd.Scan0);
                cam.UnlockBits(bd);
            }
            // ZuTimelapse's timer ticks capture as the capture button does (ZuCamController).
            for (int i = 0; i < 3; i++)
                p.CaptureNewImageFromLiveImage(1);
            // Three captures after the single red frame fill frames 1 to 3 with the blue live
            // image.
            Assert.Equal(3, p.LastNonEmptyFrameIndx);
            Assert.Equal(Color.Blue.ToArgb(), Pixel(p, 3).ToArgb());
        }

        [Fact]
        public void AFadeDroppedNearAClipsEndFadesItOutAndTheNextIn()
        {
            PrideNixProject p = Project(new[] { Color.Red, Color.Red, Color.Red, Color.Red }, new[] { Color.Blue, Color.Blue });
            // ZuTimeline.UserControl_DragOver, then _Drop, with a FadeDrag from the fade button.
            p.UserDragFadeOverTimeline(OnFrame(p, 3));
            Assert.False(ClipAt(p, 0).FadeOut);
            p.UserDropFadeOntoTimeline(OnFrame(p, 3));
            // A drop on frame 3, the red clip's last, fades that clip out and the blue clip after
            // it in, so frame 4 is no longer pure blue.
            Assert.True(ClipAt(p, 0).FadeOut);
            Assert.True(ClipAt(p, 4).FadeIn);
            Assert.NotEqual(Color.Blue.ToArgb(), Pixel(p, 4).ToArgb());
            Assert.False(ClipAt(p, 0).FadeIn);

            // Off the clips nothing is dropped.
            p.UserDropFadeOntoTimeline(new ZuGraphics.PointF(OnFrame(p, 3).X, 5));
            // The drop off the clips added no undo step, so one Undo removes the fade from both
            // clips.
            p.Undo();
            Assert.False(ClipAt(p, 0).FadeOut);
            Assert.False(ClipAt(p, 4).FadeIn);
            p.Redo();
            Assert.True(ClipAt(p, 0).FadeOut);
        }
}
}
