/*
 * Runs the ffmpeg executable as a hidden child process and reads facts about a media file, or a
 * conversion's progress, from the text ffmpeg writes to standard error. ExecuteFFMPEG starts the
 * process and blocks until it exits. Meanwhile each error-output line goes to
 * nprocess_ErrorDataReceived, which fills duration, frame size, aspect ratios and frame rate and
 * turns time= values into a percentage. Run does this on a new BackgroundWorker and forwards its
 * progress and completion as events. RunOnBWThread uses a caller's worker on the current thread,
 * and LoadVideoData runs synchronously with only an input file. Each parsed field keeps its last
 * value until a new line overwrites it.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;


namespace ZuiOSLib
{
    public class ffmpegWrapper
    {
        /// <summary>
        /// ffmpeg.exe is looked for in this folder, by default the application's base directory.
        /// </summary>
        string pathToffmpeg = AppDomain.CurrentDomain.BaseDirectory;
        double duration;
        Size frameSize=Size.Empty;
        /// <summary>
        /// Stays at -1 until a Video: line is parsed; PAR follows the same rule.
        /// </summary>
        double dar = -1f;
        Size actualFrameSize=Size.Empty;
        double par = -1f;
        double framerate;


        /// <summary>
        /// Set only while ExecuteFFMPEG runs, so that Cancel can kill the process.
        /// </summary>
        Process nprocess;
        BackgroundWorker bw;
        
        public string PathToFFMPEG
        {
            get
            {
                return pathToffmpeg;
            }
            set
            {
                pathToffmpeg = value;
            }
        }

        public double Duration
        {
            get
            {
                return duration;
            }
        }

        public Size FrameSize
        {
            get
            {
                return frameSize;
            }
        }

        public Size ActualFrameSize
        {
            get
            {
                return actualFrameSize;
            }
        }

        public double DAR
        {
            get
            {
                return dar;
            }
        }

        public double PAR
        {
            get
            {
                return par;
            }
        }

        public double FrameRate
        {
            get
            {
                return framerate;
            }
        }

        public event EventHandler<ProgressChangedEventArgs> ReportProgress;
        public event EventHandler<RunWorkerCompletedEventArgs> RunWorkerCompleted;

        /// <summary>
        /// Runs synchronously, on the calling thread. Progress goes through the given worker's
        /// ReportProgress; this class's events are not attached to that worker.
        /// </summary>
        public void RunOnBWThread(string arguments, BackgroundWorker bw)
        {
            this.bw = bw;
            ExecuteFFMPEG(arguments);
        }
        
        /// <summary>
        /// Each call creates a new worker and bw then points at it, so Cancel and IsRunning follow
        /// the latest run.
        /// </summary>
        public void Run(string arguments)
        {
            bw = new BackgroundWorker();
            bw.WorkerReportsProgress = true;
            bw.WorkerSupportsCancellation = true;
            bw.RunWorkerCompleted +=new RunWorkerCompletedEventHandler(bw_RunWorkerCompleted);
            bw.ProgressChanged +=new ProgressChangedEventHandler(bw_ProgressChanged);
            bw.DoWork +=new DoWorkEventHandler(bw_DoWork);

            // The arguments reach bw_DoWork through DoWorkEventArgs.Argument.
            bw.RunWorkerAsync(arguments);
      

        }

        private void bw_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (ReportProgress != null) 
                ReportProgress(this, e);
        }

        private void bw_DoWork(object sender, DoWorkEventArgs e)
        {
            ExecuteFFMPEG(e.Argument.ToString());
        }

        private void ExecuteFFMPEG(string arguments)
        {
            nprocess = new Process();

            nprocess.StartInfo.FileName = Path.Combine(pathToffmpeg,"ffmpeg.exe");
            nprocess.StartInfo.Arguments = arguments;
            nprocess.EnableRaisingEvents = false;
            nprocess.StartInfo.UseShellExecute = false;
            nprocess.StartInfo.CreateNoWindow = true;
            // Standard output is redirected but not read here; ffmpeg's info and progress lines
            // come on standard error.
            nprocess.StartInfo.RedirectStandardOutput = true;
            nprocess.StartInfo.RedirectStandardError = true;
            nprocess.ErrorDataReceived +=new DataReceivedEventHandler(nprocess_ErrorDataReceived);
            nprocess.Start();

            // Must follow Start. Lines arrive through ErrorDataReceived on another thread while
            // WaitForExit blocks.
            nprocess.BeginErrorReadLine();

            nprocess.WaitForExit();
            nprocess.Close();
            // A closed process cannot be killed, so a later Cancel finds none.
            nprocess = null;
        }

        private void nprocess_ErrorDataReceived(object sender, DataReceivedEventArgs e)
        {

            String s = e.Data;
            // A null line marks the end of the stream.
            if (s == null)
                return;
            // There is no return after a Video: line, so the same line still goes through the
            // checks below.
            if( s.Contains("Video:")==true )
                LoadVideoInfo(s);

              // This sets the duration that scales later times, and returns without reporting
              // progress.
              if (s.Contains("Duration: ") == true)
              {
                  duration = SecondsFromDurationString(s);
                  return;
              }

              double currTime = 0;
             if( s.Contains("frame=") )
            {
                currTime = CurrentTimeFromFrameString(s);
               
            }

             else if (s.Contains("time="))
             {
                 currTime = CurrentTimeFromFrameString(s);
             }
          // Example: time 30 s of a 120 s file reports 25. The cap keeps the percentage at 100 or
          // below; before the Duration line is read the duration is 0 and 0 is reported.
          double prog = duration > 0 ? currTime / duration : 0;
          if( prog > 1.0f)
              prog=1.0f;

          // Progress is not reported when no worker has been set, as with LoadVideoData before any
          // Run.
          if (bw != null)
            bw.ReportProgress((int)(prog*100));


        }

        private void bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (RunWorkerCompleted != null)
                RunWorkerCompleted(this, e);
        }

        /// <summary>
        /// PAR is the text after "PAR " up to the next space, split on the colon: 1:1 gives 1.
        /// Without PAR it is 1.
        /// </summary>
        private void LoadVideoInfo(string s)
        {
            // Stream #0.0: Video: mpeg4, yuv420p, 454x256 [PAR 1:1 DAR 227:128], 23.98 tb(r)

          if (s.Contains("PAR") == true)//Pixel Aspect Ratio
          {
              int index = s.IndexOf("PAR ") + 4;
              int endindex = s.IndexOf(' ', index);

              String s2 = s.Substring(index, endindex - index);
              string[] pars = s2.Split(':');
              double x, y;
              x = (double)(int.Parse(pars[0]));
              y = (double)(int.Parse(pars[1]));
              par = x / y;
          }
          else
              par = 1.0f;

          if (s.Contains("x") == true)
          {
              FindFrameSize(s);

          }


          // The number before "tbr", back to the previous comma, parsed in invariant culture: ",
          // 25 tbr" gives 25.
          if ( s.Contains("tbr")==true)
          {
              int index = s.IndexOf("tbr");
             string sr= s.Substring(0, index);
             int lastcomma = sr.LastIndexOf(',');
             sr = sr.Substring(lastcomma + 1);
              sr=sr.Trim();
              framerate = double.Parse(sr, CultureInfo.InvariantCulture);

          }

          // DAR is the text after "DAR " up to the next comma, with ']' trimmed: 227:128 gives
          // about 1.773. Without DAR it is 1.25.
          if (s.Contains("DAR")==true)//Display Aspect Ratio
          {
              int index = s.IndexOf("DAR ") + 4;
              int endindex = s.IndexOf(',', index);

              String s2 = s.Substring(index, endindex - index);
              s2=s2.Trim(']');
              string[] pars = s2.Split(':');
              double x, y;
              x = (double)(int.Parse(pars[0]));
              y = (double)(int.Parse(pars[1]));
              dar = x / y;
          }
          else
              dar = 1.25f;

// If PAR != 1 we need to correct the frame width
          int w = (int)(this.FrameSize.Width * this.PAR);

          // The width is scaled by PAR and truncated: 720x576 with PAR 16:15 gives 768x576.
          actualFrameSize = new Size(w, frameSize.Height);

        }

        /// <summary>
        /// Takes the first 'x' and tries to parse the text between the comma before it and the next
        /// ',' or '[' after it as WxH. If that fails, everything up to that 'x' is dropped and the
        /// search repeats on the rest, so an 'x' elsewhere in the line is skipped.
        /// </summary>
        private void FindFrameSize(string s) // Video: jpeg2000, yuvj420p, 1280x720, 22.81 tb(r)
        {

            int index = 0;
            
            index = s.IndexOf('x');
            string s1 = s.Substring(0, index);
            int firstcomma = s1.LastIndexOf(',');
            if (firstcomma != -1)
            {
                int secondcomma = s.IndexOfAny(new char[] { ',', '[' }, index);

                if (secondcomma != -1)
                {
                    string s2 = s.Substring(firstcomma + 1, secondcomma - (firstcomma + 1));
                    s2 = s2.Trim();
                    string[] sizes = s2.Split('x');
                    int xSize = 0;
                    int ySize = 0;
                    if (int.TryParse(sizes[0], out xSize) && int.TryParse(sizes[1], out ySize))
                    {
                        frameSize.Width = xSize;
                        frameSize.Height = ySize;
                        return;
                    }
                }
            }

            // Retries on the text after this 'x' while any 'x' remains.
            if (index < s.Length)
            {
                s = s.Substring(index + 1, s.Length - (index + 1));

                if (s.Contains("x") == true)
                    FindFrameSize(s);
            }
        }

        /// <summary>
        /// Only an input and no output, so ffmpeg prints the stream info and exits; the call blocks
        /// the caller.
        /// </summary>
        public void LoadVideoData(string videoName)
        {
            ExecuteFFMPEG("-i " + QuoteArgument(videoName));
           
        }

        /// <summary>
        /// Quotes for Windows command-line parsing. Backslashes before a quote are doubled and the
        /// quote is escaped, and trailing backslashes are doubled. For example a\"b becomes
        /// "a\\\"b", C:\dir\ becomes "C:\dir\\", and null becomes "".
        /// </summary>
        private static string QuoteArgument(string value)
        {
            StringBuilder sb = new StringBuilder("\"");
            int backslashes = 0;
            foreach (char c in value ?? string.Empty)
            {
                if (c == '\\')
                {
                    backslashes++;
                    continue;
                }
                sb.Append('\\', c == '"' ? backslashes * 2 + 1 : backslashes);
                backslashes = 0;
                sb.Append(c);
            }
            sb.Append('\\', backslashes * 2);
            sb.Append('"');
            return sb.ToString();
        }

        /// <summary>
        /// Example: "Duration: 00:01:30.50," gives 0*3600 + 1*60 + 30.5 = 90.5. Any part that fails
        /// to parse counts as 0.
        /// </summary>
        double SecondsFromDurationString(string s)
        {
            s = s.ToLower();
            int index = s.IndexOf("duration: ") + 10;
            int endindex = s.IndexOf(',', index);
            string sub = s.Substring(index, endindex - index);

            string[] substrings = sub.Split(':');
            int hours = 0;
            int.TryParse(substrings[0], out hours);
            int mins = 0;
            int.TryParse(substrings[1], out mins);
            double secs = 0;
            double.TryParse(substrings[2], NumberStyles.Float, CultureInfo.InvariantCulture, out secs);

            double durRet = (double)(hours * 60 * 60 + mins * 60 + secs);

            return durRet;
        }

        double CurrentTimeFromFrameString(string s)
        {
       //     frame=   12 fps=  0 q=6.0 size=       0 time=0.48 bitrate=  20.0kbits/s

            s = s.ToLower();

            // The value after "time=" up to the next space: seconds as in the sample above, or
            // hh:mm:ss.xx as newer ffmpeg writes it. Anything else (N/A) counts as 0.
            int index = s.IndexOf("time=") + 5;

            int endindex = s.IndexOf(' ', index);

            string sub = s.Substring(index, endindex - index);

            // time=00:01:05.50 fails the plain number parse, and TimeSpan turns it into 65.5.
            double t; if (!double.TryParse(sub, NumberStyles.Float, CultureInfo.InvariantCulture, out t)) t = TimeSpan.TryParse(sub, CultureInfo.InvariantCulture, out TimeSpan ts) ? ts.TotalSeconds : 0;

            return t;
        }

        /// <summary>
        /// Killing the process is what ends the wait in ExecuteFFMPEG; CancelAsync only sets the
        /// worker's cancellation flag.
        /// </summary>
        public void Cancel()
        {

            if( bw!=null )
            bw.CancelAsync();
            if (nprocess != null)
              nprocess.Kill();
        }


        /// <summary>
        /// Reflects only the worker's IsBusy, so a synchronous LoadVideoData run is not reported as
        /// running.
        /// </summary>
        public bool IsRunning()
        {
            bool isRunning=false;

            if( bw!=null )
                 isRunning = isRunning || bw.IsBusy;

            return isRunning;
        }
 

    }
}
