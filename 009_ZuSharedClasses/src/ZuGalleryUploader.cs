/*
 * Uploads a film file by HTTP POST to the gallery's "upload" address, sending title, description,
 * tags and the user's author, email and school as query-string fields. SetUserDetails must come
 * before StartUploadAsync, whose WebClient's progress and completion become this class's events. A
 * finished upload stores the gallery's reply as FilmUrl and sets FilmUploaded; CancelUpload stops
 * the upload most recently started.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using System.Net;
using System.Text;

namespace PrideNix.MyFilms.Gallery
{
    /// <summary>
    /// Sends a film with its details and the author's to the gallery at the address the setting
    /// "GalleryUploadURL" holds (the app setting, else the environment variable of that name). The
    /// gallery answers with the film's address.
    /// </summary>
    public class ZuGalleryUploader
    {
        string author, email, school;
        WebClient client;

        public bool FilmUploaded { get; private set; }
        public string FilmUrl { get; private set; }

        public event EventHandler<ProgressChangedEventArgs> UploadProgressChanged;
        /// <summary>Also raised, with FilmUploaded false, when the upload was cancelled.</summary>
        public event EventHandler<AsyncCompletedEventArgs> UploadedComplete;
        public event EventHandler<AsyncCompletedEventArgs> UploadedError;

        static string ServiceUrl
        {
            get
            {
                string url = ConfigurationManager.AppSettings["GalleryUploadURL"];
                if (url == null)
                    url = Environment.GetEnvironmentVariable("GalleryUploadURL");
                // Trailing slashes are trimmed and one is put back, so a base with no, one or two
                // final slashes joins "upload" with a single slash.
                return (url != null ? url : "").TrimEnd('/') + "/";
            }
        }

        public void SetUserDetails(string author, string email, string school)
        {
            this.author = author;
            this.email = email;
            this.school = school;
        }

        public void StartUploadAsync(string file, string title, string description, string tags)
        {
            client = new WebClient();
            // A null value is sent as an empty string, so details not yet given to SetUserDetails
            // go out empty.
            foreach (var field in new[] { Tuple.Create("title", title), Tuple.Create("description", description), Tuple.Create("tags", tags),
                Tuple.Create("author", author), Tuple.Create("email", email), Tuple.Create("school", school) })
                client.QueryString[field.Item1] = field.Item2 != null ? field.Item2 : "";
            client.UploadProgressChanged += (s, e) =>
            {
                // Percent is bytes sent times 100 over the total: 250 of 1000 bytes gives 25. A
                // zero total raises nothing, so the division never sees zero.
                if (UploadProgressChanged != null && e.TotalBytesToSend > 0)
                    UploadProgressChanged(this, new ProgressChangedEventArgs((int)(e.BytesSent * 100 / e.TotalBytesToSend), null));
            };
            client.UploadFileCompleted += (s, e) =>
            {
                // A failed upload raises only UploadedError, not UploadedComplete; a cancelled one
                // goes on to UploadedComplete even if Error is set.
                if (e.Error != null && !e.Cancelled)
                {
                    if (UploadedError != null)
                        UploadedError(this, new AsyncCompletedEventArgs(e.Error, false, null));
                    return;
                }
                if (!e.Cancelled)
                {
                    // The reply body, read as UTF-8 and trimmed, is the film's address.
                    FilmUrl = Encoding.UTF8.GetString(e.Result).Trim();
                    FilmUploaded = true;
                }
                if (UploadedComplete != null)
                    UploadedComplete(this, new AsyncCompletedEventArgs(null, e.Cancelled, null));
            };
            client.UploadFileAsync(new Uri(ServiceUrl + "upload"), "POST", file);
        }

        public void CancelUpload()
        {
            if (client != null)
                client.CancelAsync();
        }
    }
}
