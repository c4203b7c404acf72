// Stand-in for the phone app the program uses as a video source and as a remote camera. It listens on a TCP
// port of 127.0.0.1 and announces itself through Salaam as "_pridenixRemoteVideo._tcp" and
// "_pridenixRemoteCamera._tcp". One request a connection, a command line, then the answer:
//   LIST        the videos in its folder: "name\tbytes\tmodified" lines, then an empty line
//   GET name    a length line (-1: no such file), then the file
//   SIZE        "width height" of its camera's photos
//   FRAME/PHOTO a length line, then a PNG from its camera: a colour ramp with the shot number on it
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Dolphins.Salaam;

namespace RemotePhone
{
	public class PhoneApp : IDisposable
	{
		private static readonly Size PhotoSize = new Size(640, 480);
		private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		private readonly SalaamService video, camera;
		private readonly string folder;
		private int shots;

		public int Port { get; }

		public PhoneApp(string name, string folder)
		{
			this.folder = folder;
			listener.Start();
			Port = ((IPEndPoint)listener.LocalEndpoint).Port;
			new Thread(Serve) { IsBackground = true, Name = "Phone stand-in" }.Start();
			video = new SalaamService("_pridenixRemoteVideo._tcp", name, Port);
			camera = new SalaamService("_pridenixRemoteCamera._tcp", name, Port);
			video.Register();
			camera.Register();
		}

		public void Dispose()
		{
			video.Unregister();
			camera.Unregister();
			listener.Stop();
		}

		private void Serve()
		{
			while (true)
			{
				TcpClient client;
				try { client = listener.AcceptTcpClient(); }
				catch (Exception) { return; }
				new Thread(() => { using (client) try { Answer(client.GetStream()); } catch (IOException) { } }) { IsBackground = true }.Start();
			}
		}

		private void Answer(Stream s)
		{
			StringBuilder line = new StringBuilder();
			int b;
			while ((b = s.ReadByte()) >= 0 && b != '\n') line.Append((char)b);
			string command = line.ToString(), arg = command.Contains(' ') ? command.Substring(command.IndexOf(' ') + 1) : "";
			switch (command.Split(' ')[0])
			{
				case "LIST":
					foreach (FileInfo f in new DirectoryInfo(folder).GetFiles())
						Write(s, f.Name + "\t" + f.Length + "\t" + f.LastWriteTimeUtc.ToString("o", CultureInfo.InvariantCulture) + "\n");
					Write(s, "\n");
					break;
				case "GET":
					string path = Path.Combine(folder, Path.GetFileName(arg));
					if (!File.Exists(path)) { Write(s, "-1\n"); break; }
					Write(s, new FileInfo(path).Length + "\n");
					using (FileStream fs = File.OpenRead(path)) fs.CopyTo(s);
					break;
				case "SIZE":
					Write(s, PhotoSize.Width + " " + PhotoSize.Height + "\n");
					break;
				case "FRAME":
				case "PHOTO":
					byte[] png = Photo(Interlocked.Increment(ref shots));
					Write(s, png.Length + "\n");
					s.Write(png, 0, png.Length);
					break;
			}
		}

		private static byte[] Photo(int shot)
		{
			using (Bitmap b = new Bitmap(PhotoSize.Width, PhotoSize.Height))
			using (Graphics g = Graphics.FromImage(b))
			using (MemoryStream ms = new MemoryStream())
			{
				using (var ramp = new System.Drawing.Drawing2D.LinearGradientBrush(new Rectangle(Point.Empty, PhotoSize), Color.DarkBlue, Color.Orange, 0f))
					g.FillRectangle(ramp, 0, 0, PhotoSize.Width, PhotoSize.Height);
				g.DrawString(shot.ToString(), SystemFonts.DefaultFont, Brushes.White, 10, 10);
				b.Save(ms, ImageFormat.Png);
				return ms.ToArray();
			}
		}

		private static void Write(Stream s, string text)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(text);
			s.Write(bytes, 0, bytes.Length);
		}
	}
}
