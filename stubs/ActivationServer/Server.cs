// Stand-in for the activation server, the vendor's web service that checks activation codes.
// It listens on this machine (the prefix given, else the one the program's ActivationURL setting
// names by default) and refuses every code: it issues no activation.
using System;
using System.Net;
using System.Text;
using System.Threading;

namespace ActivationServer
{
	public static class Server
	{
		public static HttpListener Start(string prefix)
		{
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add(prefix);
			listener.Start();
			listener.BeginGetContext(Answer, listener);
			return listener;
		}

		static void Answer(IAsyncResult result)
		{
			HttpListener listener = (HttpListener)result.AsyncState;
			HttpListenerContext context;
			try
			{
				context = listener.EndGetContext(result);
			}
			catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException)
			{
				return; // stopped
			}
			listener.BeginGetContext(Answer, listener);
			byte[] reply = Encoding.UTF8.GetBytes("Result=Refused\nError=This activation code is not valid.\n");
			context.Response.ContentType = "text/plain";
			context.Response.OutputStream.Write(reply, 0, reply.Length);
			context.Response.Close();
		}

		static void Main(string[] args)
		{
			Start(args.Length > 0 ? args[0] : "http://127.0.0.1:8731/activate/");
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
