// Stand-in for the film services the program uploads to (YouTube and the PrideNix gallery), on this machine: an
// HttpListener on 127.0.0.1 that takes what the product's upload clients send and keeps each film in a folder.
//   POST /youtube/token?user=NAME   a plain token for the user (YouTube's sign-in is not rebuilt); no name: 400
//   PUT  /youtube/upload?title=&description=&tags=   body: the film; needs "Authorization: Bearer TOKEN"
//        (else 401) and a title (else 400); answers the new video's id
//   POST /gallery/upload?title=&description=&tags=&author=&email=&school=   body: multipart form with the film;
//        needs a title, author and email (else 400); answers the film's address on the gallery
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Linq;
using System.Threading;

namespace UploadServices
{
	public class UploadServer : IDisposable
	{
		private readonly HttpListener listener = new HttpListener();
		private readonly HashSet<string> tokens = new HashSet<string>();
		private readonly string folder;

		/// <summary>The address the clients are pointed at, ending in '/'.</summary>
		public string Address { get; }

		public UploadServer(int port, string folder)
		{
			this.folder = folder;
			Directory.CreateDirectory(folder);
			Address = "http://127.0.0.1:" + port + "/";
			listener.Prefixes.Add(Address);
			listener.Start();
			new Thread(Serve) { IsBackground = true, Name = "Upload stand-in" }.Start();
		}

		public void Dispose() { listener.Close(); }

		private void Serve()
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try { context = listener.GetContext(); }
				catch (Exception) { return; }
				try { Answer(context); }
				catch (Exception) { context.Response.Abort(); }
			}
		}

		private void Answer(HttpListenerContext context)
		{
			HttpListenerRequest q = context.Request;
			int status = 200;
			string reply;
			switch (q.Url.AbsolutePath)
			{
				case "/youtube/token":
					if (string.IsNullOrEmpty(q.QueryString["user"])) { status = 400; reply = "no user"; break; }
					reply = Guid.NewGuid().ToString("N");
					lock (tokens) tokens.Add(reply);
					break;
				case "/youtube/upload":
					string auth = q.Headers["Authorization"] ?? "";
					bool known;
					lock (tokens) known = auth.StartsWith("Bearer ") && tokens.Contains(auth.Substring(7));
					if (!known) { status = 401; reply = "not signed in"; break; }
					if (string.IsNullOrEmpty(q.QueryString["title"])) { status = 400; reply = "no title"; break; }
					reply = Keep(q, "youtube");
					break;
				case "/gallery/upload":
					if (new[] { "title", "author", "email" }.Any(k => string.IsNullOrWhiteSpace(q.QueryString[k])))
					{
						status = 400; reply = "title, author and email are needed"; break;
					}
					reply = Address + "gallery/films/" + Keep(q, "gallery");
					break;
				default:
					status = 404; reply = "not found"; break;
			}
			context.Response.StatusCode = status;
			byte[] bytes = Encoding.UTF8.GetBytes(reply);
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}

		/// <summary>Writes the request body to the folder; returns the new film's id.</summary>
		private string Keep(HttpListenerRequest q, string service)
		{
			string id = Guid.NewGuid().ToString("N");
			using (FileStream fs = File.Create(Path.Combine(folder, service + "-" + id)))
				q.InputStream.CopyTo(fs);
			return id;
		}
	}
}
