using System;
using System.ComponentModel;
using System.Configuration;
using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace ZuYouTubeUpload
{
    /// <summary>
    /// Sends a film to the video service at the address the setting "YouTubeUploadURL" holds (the
    /// app setting, else the environment variable of that name). Sign-in is the service's plain
    /// token for the user name; the upload goes up in pieces with progress.
    /// </summary>
    public class UploadVideo
    {
        string token;

        public bool Authorised { get { return token != null; } }

        public event EventHandler<ProgressChangedEventArgs> UploadProgressChanged;
        public event EventHandler UploadComplete;
        public event ErrorEventHandler UploadFailed;

        static string ServiceUrl
        {
            get
            {
                string url = ConfigurationManager.AppSettings["YouTubeUploadURL"];
                if (url == null)
                    url = Environment.GetEnvironmentVariable("YouTubeUploadURL");
                return (url != null ? url : "").TrimEnd('/') + "/";
            }
        }

        public async Task GetCredential(string username)
        {
            // The old token is cleared first, so a sign-in that throws leaves Authorised false.
            token = null;
            using (WebClient client = new WebClient())
                token = await client.UploadStringTaskAsync(ServiceUrl + "token?user=" + Uri.EscapeDataString(username), "");
        }

        /// <summary>Returns at once; the outcome comes through the events.</summary>
        public void DoUploadVideo(string file, string title, string description, string[] tags)
        {
            // This is the only failure thrown to the caller. Everything after it, including a null
            // title, description or tags, is reported through UploadFailed on a pool thread.
            if (!Authorised)
                throw new InvalidOperationException("Not signed in to YouTube.");
            Task.Run(() =>
            {
                try
                {
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(ServiceUrl + "upload?title=" + Uri.EscapeDataString(title) +
                        "&description=" + Uri.EscapeDataString(description) + "&tags=" + Uri.EscapeDataString(string.Join(",", tags)));
                    request.Method = "PUT";
                    request.Headers["Authorization"] = "Bearer " + token;
                    request.ContentType = "video/mp4";
                    // Without write buffering, ContentLength must be set before GetRequestStream,
                    // and the file streams from disk in 64 KiB pieces.
                    request.AllowWriteStreamBuffering = false;
                    using (FileStream fs = File.OpenRead(file))
                    {
                        request.ContentLength = fs.Length;
                        using (Stream body = request.GetRequestStream())
                        {
                            byte[] buffer = new byte[65536];
                            int n;
                            while ((n = fs.Read(buffer, 0, buffer.Length)) > 0)
                            {
                                body.Write(buffer, 0, n);
                                if (UploadProgressChanged != null)
                                    UploadProgressChanged(this, new ProgressChangedEventArgs((int)(fs.Position * 100 / Math.Max(1, fs.Length)), null));
                            }
                        }
                    }
                    // GetResponse throws on an error status, which sends it to UploadFailed. Close
                    // releases the connection.
                    request.GetResponse().Close();
                    if (UploadComplete != null)
                        UploadComplete(this, EventArgs.Empty);
                }
                catch (Exception ex)
                {
                    if (UploadFailed != null)
                        UploadFailed(this, new ErrorEventArgs(ex));
                }
            });
        }
    }
}
