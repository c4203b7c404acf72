using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;

namespace ZuiOSLib
{
    /// <summary>
    /// Importing images and video into the project, the folders films go to and come from, the
    /// copy an export works on, and the film details kept for uploading.
    /// </summary>
    public partial class PrideNixProject
    {
        public enum RecognisedFileTypes { Unknown, ImageFile, VideoFile }

        /// <summary>Extensions in lower case without the dot.</summary>
        public static readonly List<string> ImageExtensions = new List<string> { "jpg", "jpeg", "png", "bmp", "gif", "tif", "tiff" };
        public static readonly List<string> VideoExtension = new List<string> { "mp4", "mov", "avi", "wmv", "m4v", "mpg", "mpeg", "3gp" };
        public static readonly List<string> ImageAndVideoExtensionFilter = ImageExtensions.Concat(VideoExtension).ToList();

        /// <summary>An open-file dialog filter: all media, images, videos.</summary>
        public static string VideoAndImageExtensionFilterFull
        {
            get
            {
                Func<IEnumerable<string>, string> pattern = exts => string.Join(";", exts.Select(e => "*." + e));
                return LocalizeTools.GetString("Images and Videos") + "|" + pattern(ImageAndVideoExtensionFilter) + "|" +
                    LocalizeTools.GetString("Images") + "|" + pattern(ImageExtensions) + "|" +
                    LocalizeTools.GetString("Videos") + "|" + pattern(VideoExtension);
            }
        }

        /// <summary>Takes an extension as Path.GetExtension gives it, in any case.</summary>
        public static RecognisedFileTypes RecognisedFileType(string extension)
        {
            string ext = (extension == null ? "" : extension).TrimStart('.').ToLowerInvariant();
            if (VideoExtension.Contains(ext))
                return RecognisedFileTypes.VideoFile;
            return ImageExtensions.Contains(ext) ? RecognisedFileTypes.ImageFile : RecognisedFileTypes.Unknown;
        }

        static string VideosFolder
        {
            get
            {
                string videos = Environment.GetFolderPath(Environment.SpecialFolder.MyVideos);
                return string.IsNullOrEmpty(videos) ? Environment.GetFolderPath(Environment.SpecialFolder.Personal) : videos;
            }
        }

        /// <summary>Where recorded and downloaded videos wait to be imported.</summary>
        public static string FullPathToImportedVideosFolder
        {
            get { return Path.Combine(VideosFolder, "PrideNix Imported Videos"); }
        }

        public static string FullPathToExportedVideosFolder
        {
            get { return Path.Combine(VideosFolder, "PrideNix Films"); }
        }

        /// <summary>The name with every character a file name cannot hold on Windows replaced by '_'.</summary>
        public static string GetSafeFilename(string name)
        {
            char[] bad = Path.GetInvalidFileNameChars().Concat("<>:\"/\\|?*").ToArray();
            return new string(name.Select(c => bad.Contains(c) ? '_' : c).ToArray()).Trim();
        }

        /// <summary>The project's own copies of the videos imported into it.</summary>
        public string VideoSourcesPath
        {
            get { return Path.Combine(DataFolderPath, "videosources"); }
        }

        /// <summary>
        /// Copies the video into the project's video sources folder, cut to lower..upper seconds
        /// when either is given (re-encoded by ffmpeg), and hands the copy's path to complete. With
        /// putAtPos the copy is then added to the timeline at the play cursor as a clip.
        /// </summary>
        public ZuBackgroundTaskReporter.ReportingTask ImportVideoIntoVideoSourcesFolderAsync(string videoFile, double? lower, double? upper,
            bool putAtPos, Action<string> complete, Action<Exception> failed = null)
        {
            Directory.CreateDirectory(VideoSourcesPath);
            string dest = Utilities.GetUnqiueFilename(Path.Combine(VideoSourcesPath, Path.GetFileName(videoFile)));
            ZuBackgroundTaskReporter.ReportingTask task = ZuBackgroundTaskReporter.TheTaskReporter.AddNewTask(LocalizeTools.GetString("ImportVideo"));
            ffmpegWrapper ffmpeg = new ffmpegWrapper();
            task.OnTaskCancelled += (s, e) => ffmpeg.Cancel();
            BackgroundWorker bw = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
            bw.ProgressChanged += (s, e) => task.TaskProgressChanged(Math.Min(100, Math.Max(0, e.ProgressPercentage)));
            task.TaskStarted(Path.GetFileName(videoFile));
            Task.Run(() =>
            {
                try
                {
                    if (lower == null && upper == null)
                        File.Copy(videoFile, dest);
                    else
                    {
                        string args = "-nostdin -y -i \"" + videoFile + "\"" + (lower != null ? " -ss " + Seconds(lower.Value) : "") +
                            (upper != null ? " -to " + Seconds(upper.Value) : "") + " \"" + dest + "\"";
                        ffmpeg.RunOnBWThread(args, bw);
                        if (!File.Exists(dest))
                            throw new IOException(LocalizeTools.GetString("ImportVideo") + ": " + videoFile);
                    }
                    if (putAtPos)
                        AddMedia(new[] { dest }, null, GetCurrentFrames() == null ? null : GetCurrentFrames()[activeVideoTrackIndex], bw).Wait();
                    task.TaskComplete();
                    if (complete != null)
                        complete(dest);
                }
                catch (Exception ex)
                {
                    ErrorLogging.ErrorLog.LogError(ex, "ImportVideoIntoVideoSourcesFolderAsync");
                    task.TaskComplete();
                    if (failed != null)
                        failed(ex);
                }
            });
            return task;
        }

        static string Seconds(double s)
        {
            return s.ToString("0.###", System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Adds the files where captures go (the capture track, after its last frame): images in a
        /// row become the frames of one new clip, each video a clip of its frames at the project's
        /// frame rate with its sound placed under it. A video imported as a clip is turned into frames
        /// at once too, as this core has no clips that play from their video file. Every new clip
        /// takes clipName when one is given. The returned task ends when everything is in.
        /// </summary>
        public Task UserAddMedaAsClip(string[] filenames, string clipName, bool convertImmediately)
        {
            ZuBackgroundTaskReporter.ReportingTask task = ZuBackgroundTaskReporter.TheTaskReporter.AddNewTask(LocalizeTools.GetString("Import"));
            BackgroundWorker bw = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
            bw.ProgressChanged += (s, e) => task.TaskProgressChanged(Math.Min(100, Math.Max(0, e.ProgressPercentage)));
            task.OnTaskCancelled += (s, e) => bw.CancelAsync();
            task.TaskStarted(string.Join(", ", filenames.Select(Path.GetFileName)));
            return AddMedia(filenames, clipName, GetCurrentCaptureTrack().LastNonEmptyFrame, bw).ContinueWith(t =>
            {
                task.TaskComplete();
                if (t.Exception != null)
                    ErrorLogging.ErrorLog.LogError(t.Exception.InnerException, "UserAddMedaAsClip");
            });
        }

        Task AddMedia(string[] filenames, string clipName, AnimationFrame after, BackgroundWorker bw)
        {
            ZuVideoTrack track = after != null ? VideoTracks.GetTrack(after.VideoTrackID) : GetCurrentCaptureTrack();
            return Task.Run(() =>
            {
                string undoText = LocalizeTools.GetString("Import");
                SuspendUpdateAnimationLength();
                SuspendUndoStateSaving();
                SaveStateForUndo(UndoActionType.EditFrames, undoText, null);
                List<Guid> newClips = new List<Guid>();
                try
                {
                    Guid imageClip = Guid.Empty;
                    foreach (string file in filenames)
                    {
                        RecognisedFileTypes type = RecognisedFileType(Path.GetExtension(file));
                        if (type == RecognisedFileTypes.ImageFile)
                        {
                            if (imageClip == Guid.Empty)
                                newClips.Add(imageClip = track.CreateNewClip().ClipID);
                            after = track.ImportNewFrame(file, imageClip, after, true);
                        }
                        else if (type == RecognisedFileTypes.VideoFile)
                        {
                            imageClip = Guid.Empty;
                            after = ImportVideoFrames(file, track, after, bw);
                            newClips.Add(after.ClipID);
                        }
                    }
                }
                finally
                {
                    ResumeUndoStateSaving(undoText);
                    ResumeUpdateAnimationLength(true);
                }
                if (!string.IsNullOrEmpty(clipName))
                    foreach (Guid id in newClips)
                        ClipFromFrame(FramesOf(track).First(f => f.ClipID == id)).ClipName = clipName;
            });
        }

        /// <summary>
        /// The video's frames, read by ffmpeg at the project's frame rate and capture size, become
        /// a clip after the given frame (ImportVideo2 inserts before its destination frame, so it
        /// gets the one that follows, an empty one made at the end of the track when none does).
        /// Returns the clip's last frame.
        /// </summary>
        AnimationFrame ImportVideoFrames(string videoFile, ZuVideoTrack track, AnimationFrame after, BackgroundWorker bw)
        {
            string tmp = Path.Combine(Utilities.GetLocalTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(tmp);
            System.Drawing.Size size = CaptureFrameSize;
            new ffmpegWrapper().RunOnBWThread(string.Format(System.Globalization.CultureInfo.InvariantCulture,
                "-nostdin -i \"{0}\" -an -vf fps={1},scale={2}:{3} \"{4}\"", videoFile, mFrameRate, size.Width, size.Height,
                Path.Combine(tmp, "%06d.png")), bw);

            LinkedListNode<AnimationFrame> node = after == null ? null : track.FindFrame(after);
            ZuVideoTrack.ImportVideoInfo info = new ZuVideoTrack.ImportVideoInfo();
            info.videoFile = videoFile;
            info.videoSize = size;
            info.destFrame = after == null ? FramesOf(track).FirstOrDefault() : node.Next != null ? node.Next.Value :
                CheckForVirtualFrameAndExtendTrack(MakeDummyFrameCollection(after.Index + 1, track.VideoTrackID)[VideoTrackIndxFromID(track.VideoTrackID)]);
            info = track.ImportVideo2(info, tmp, bw, new DoWorkEventArgs(null));
            AnimationFrame last = after == null ? FramesOf(track).First() : track.FindFrame(after).Next.Value;
            for (int i = 1; i < info.outFramesImported; i++)
                last = track.FindFrame(last).Next.Value;
            FindClip(last.ClipID).VideoSourceFile = videoFile;

            if (File.Exists(info.outSoundFilePath) && new FileInfo(info.outSoundFilePath).Length > 44)
            {
                ZuSound snd = AddActiveSound(new ZuSound(info.outSoundFilePath));
                UpdateSoundPosition(snd, FramesOf(track).First(f => f.ClipID == last.ClipID).Index, 0);
            }
            return last;
        }

        static IEnumerable<AnimationFrame> FramesOf(ZuVideoTrack track)
        {
            foreach (AnimationFrame f in track)
                yield return f;
        }

        /// <summary>
        /// A copy of the project through its own serialization, sharing its folder, for work done
        /// beside the open project (an export). rebuildFrameList loads its sounds and
        /// builds its frame indexes and list.
        /// </summary>
        public PrideNixProject CreateCopy(bool rebuildFrameList)
        {
            PrideNixProject copy = Utilities.Clone(this);
            copy.SetProjectPaths(projectPath, projectName);
            copy.theInterfaceSettings = theInterfaceSettings;
            copy.defaultBackgroundColour = defaultBackgroundColour;
            copy.uploadDetails = uploadDetails;
            if (rebuildFrameList)
            {
                copy.LoadAnimationSounds();
                // A track's rebuild also rebuilds the open project's list (it reaches it through
                // theProject), which leaves that one as it was; the copy's own list comes after.
                foreach (ZuVideoTrack vt in copy.VideoTracks)
                    vt.RebuildFrameIndexesAndClips();
                copy.RebuildAllFramesList();
                copy.UpdateAnimationLength();
            }
            return copy;
        }

        #region Upload details
        /// <summary>Title, description and tags, kept in a file beside the project's data, written when the project is saved.</summary>
        string[] uploadDetails;

        string UploadDetailsFile { get { return Path.Combine(DataFolderPath, "upload.txt"); } }

        string[] UploadDetails
        {
            get
            {
                if (uploadDetails == null)
                    uploadDetails = File.Exists(UploadDetailsFile) ? File.ReadAllText(UploadDetailsFile).Split('\0') : new string[0];
                if (uploadDetails.Length < 3)
                    Array.Resize(ref uploadDetails, 3);
                return uploadDetails;
            }
        }

        [OnSerialized]
        void SaveUploadDetails(StreamingContext context)
        {
            if (uploadDetails != null && projectPath != null)
                File.WriteAllText(UploadDetailsFile, string.Join("\0", uploadDetails));
        }

        public string UploadFilmTitle { get { return UploadDetails[0]; } set { UploadDetails[0] = value; } }
        public string UploadFilmDescription { get { return UploadDetails[1]; } set { UploadDetails[1] = value; } }
        public string UploadFilmTags { get { return UploadDetails[2]; } set { UploadDetails[2] = value; } }
        #endregion
    }
}
