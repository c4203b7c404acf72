/*
 * Exports a copy of the open project to an MP4 file on a background task. DoExport registers a
 * progress task, then writes the mixed sound for every frame to a temporary raw file before the
 * encoder starts, since the encoder takes that file as input at start. Each frame is then
 * composed, fed to the encoder and disposed. A cancel flag set from the task reporter stops the
 * frame loop, ExportComplete is raised only for an uncancelled success, and the temporary sound
 * file is deleted whatever the outcome.
 */
using System;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;
using ZuVCWrapper;

namespace ZuiOSLib
{
    public class ExportEventArgs : EventArgs
    {
        public ExportEventArgs(string exportFileName, PrideNixProject exportProject)
        {
            ExportFileName = exportFileName;
            ExportProject = exportProject;
        }

        public string ExportFileName { get; private set; }
        public PrideNixProject ExportProject { get; private set; }
    }

    /// <summary>
    /// Writes the film: a copy of the open project is taken, so work can go on while it runs in
    /// the background; every output frame is composed (titles, fades, the watermark of an
    /// unregistered copy) and handed with the mixed sound to the encoder.
    /// </summary>
    public class ZuWinProjectExporter
    {
        public event EventHandler<ExportEventArgs> ExportComplete;

        /// <summary>The film goes to file with the format's extension; the returned task ends with it.</summary>
        public Task DoExport(string file, ZuGraphics.SizeF size, FileExportFormats format)
        {
            PrideNixProject project = PrideNixProject.theProject.CreateCopy(true);
            // Any extension is replaced, so "film.mov" becomes "film.mp4" whatever format says.
            string output = Path.ChangeExtension(file, ".mp4");
            // Rounded rather than truncated, so 1279.6 x 719.5 gives 1280 x 720; the encoder still
            // scales odd sides down to even.
            Size frameSize = new Size((int)Math.Round(size.Width), (int)Math.Round(size.Height));
            ZuBackgroundTaskReporter.ReportingTask task = ZuBackgroundTaskReporter.TheTaskReporter.AddNewTask(LocalizeTools.GetString("_Export_Film"));
            bool cancelled = false;
            task.OnTaskCancelled += (s, e) => cancelled = true;
            task.TaskStarted(Path.GetFileName(output));
            return Task.Run(() =>
            {
                string sound = null;
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(output)));
                    // Last frame index plus one, so index 239 gives 240 frames; the sound loop
                    // writes one sound frame per video frame to keep both the same length.
                    int frames = (int)project.LastAnimationFrameIndx + 1;
                    if (project.ActiveSounds.Count > 0)
                    {
                        sound = Path.Combine(Utilities.GetLocalTempPath(), Guid.NewGuid() + ".raw");
                        project.ActiveSounds.CalcVolumeScale();
                        using (FileStream fs = File.Create(sound))
                            for (int i = 0; i < frames; i++)
                            {
                                byte[] bytes = project.ActiveSounds.GetSoundFrameBytes(i, true);
                                fs.Write(bytes, 0, bytes.Length);
                            }
                    }
                    ZuVCWrapper.ZuVCWrapper encoder = new ZuVCWrapper.ZuVCWrapper();
                    encoder.StartEncoding(output, frameSize, project.mFrameRate, format, sound);
                    // Cancelling only stops adding frames; FinishEncoding still runs on the frames
                    // written so far.
                    for (int i = 0; i < frames && !cancelled; i++)
                    {
                        Bitmap frame;
                        project.CreateCompositeFrame(project.GetFramesAtIndex(i), frameSize, out frame, true, true);
                        encoder.AddFrame(frame);
                        frame.Dispose();
                        // Integer percentage, so frame 120 of 240 reports 50 and the loop never
                        // reports 100; TaskComplete ends it.
                        task.TaskProgressChanged(i * 100 / frames);
                    }
                    encoder.FinishEncoding();
                    task.TaskComplete();
                    if (!cancelled && ExportComplete != null)
                        ExportComplete(this, new ExportEventArgs(output, project));
                }
                catch (Exception ex)
                {
                    ErrorLogging.ErrorLog.LogError(ex, "Export film");
                    // The reporter's task is ended here too, so a failure does not leave it
                    // running; no event is raised.
                    task.TaskComplete();
                }
                finally
                {
                    if (sound != null)
                        File.Delete(sound);
                }
            });
        }
    }
}
