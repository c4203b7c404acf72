// Stand-in for the Dolphins.Salaam library (UDP service discovery on the local network; not served here).
// A SalaamService announces a service (type, name, port) once a second with a datagram sent to BroadCastPort at
// the address named by the appSetting "Salaam.BroadcastAddress" or the environment variable
// SALAAM_BROADCAST_ADDRESS; unset, that is 127.0.0.1, so discovery stays on this machine. Unregister sends a
// goodbye. SalaamBrowser listens on the same port and address.
using System;
using System.Configuration;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Dolphins.Salaam
{
	public class SalaamService
	{
		/// <summary>The UDP port announcements go to and browsers listen on.</summary>
		public static int BroadCastPort { get; set; } = 45320;

		internal static IPAddress BroadcastAddress
		{
			get
			{
				string a = ConfigurationManager.AppSettings["Salaam.BroadcastAddress"] ?? Environment.GetEnvironmentVariable("SALAAM_BROADCAST_ADDRESS");
				return string.IsNullOrEmpty(a) ? IPAddress.Loopback : IPAddress.Parse(a);
			}
		}

		/// <summary>Lines of a datagram: "Salaam", "hello" or "bye", service type, name, port.</summary>
		internal static byte[] Message(string kind, string serviceType, string name, int port)
		{
			return Encoding.UTF8.GetBytes(string.Join("\n", "Salaam", kind, serviceType, name, port.ToString()));
		}

		private readonly string serviceType, name;
		private readonly int port;
		private Timer timer;

		public SalaamService(string serviceType, string name, int port)
		{
			this.serviceType = serviceType;
			this.name = name;
			this.port = port;
		}

		public void Register()
		{
			if (timer == null) timer = new Timer(_ => Send("hello"), null, 0, 1000);
		}

		public void Unregister()
		{
			if (timer == null) return;
			timer.Dispose();
			timer = null;
			Send("bye");
		}

		private void Send(string kind)
		{
			using (var udp = new UdpClient { EnableBroadcast = true })
			{
				byte[] msg = Message(kind, serviceType, name, port);
				udp.Send(msg, msg.Length, new IPEndPoint(BroadcastAddress, BroadCastPort));
			}
		}
	}
}
