// Stand-in for the Dolphins.Salaam library: listens for the announcements of SalaamService (see there) of one
// service type. A client appears on its first announcement and disappears on its goodbye or when it has not
// been heard for five seconds. Events are raised on the browser's own thread.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Dolphins.Salaam
{
	public class SalaamBrowser : IDisposable
	{
		public delegate void SalaamClientEventHandler(object sender, SalaamClientEventArgs e);
		public event SalaamClientEventHandler ClientAppeared;
		public event SalaamClientEventHandler ClientDisappeared;

		private readonly Dictionary<string, SalaamClient> clients = new Dictionary<string, SalaamClient>();
		private UdpClient udp;
		private Thread thread;
		private string serviceType;

		public bool Enabled { get; private set; }

		/// <summary>A snapshot; a client keeps the same object while it stays.</summary>
		public SalaamClient[] SalaamClients { get { lock (clients) return clients.Values.ToArray(); } }

		public void Start(string serviceType)
		{
			if (Enabled) return;
			this.serviceType = serviceType;
			IPAddress at = SalaamService.BroadcastAddress;
			udp = new UdpClient();
			udp.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
			udp.Client.Bind(new IPEndPoint(IPAddress.IsLoopback(at) ? at : IPAddress.Any, SalaamService.BroadCastPort));
			udp.Client.ReceiveTimeout = 500;
			Enabled = true;
			thread = new Thread(Listen) { IsBackground = true, Name = "Salaam browser" };
			thread.Start();
		}

		public void Stop()
		{
			if (!Enabled) return;
			Enabled = false;
			udp.Close();
			if (thread != Thread.CurrentThread) thread.Join(2000);
			lock (clients) clients.Clear();
		}

		public void Dispose() { Stop(); }

		private void Listen()
		{
			while (Enabled)
			{
				try
				{
					IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
					string[] parts = Encoding.UTF8.GetString(udp.Receive(ref from)).Split('\n');
					int port;
					if (parts.Length == 5 && parts[0] == "Salaam" && parts[2] == serviceType && int.TryParse(parts[4], out port))
					{
						Heard(parts[1] == "hello", from.Address, parts[3], port);
					}
				}
				catch (SocketException) { }
				catch (ObjectDisposedException) { }
				Expire();
			}
		}

		private void Heard(bool hello, IPAddress address, string name, int port)
		{
			string key = address + "|" + name + "|" + port;
			SalaamClient client;
			bool appeared = false, gone = false;
			lock (clients)
			{
				if (clients.TryGetValue(key, out client))
				{
					if (hello) client.LastSeen = DateTime.UtcNow;
					else gone = clients.Remove(key);
				}
				else if (hello)
				{
					clients[key] = new SalaamClient(address, name, port) { LastSeen = DateTime.UtcNow };
					appeared = true;
				}
			}
			if (appeared) ClientAppeared?.Invoke(this, new SalaamClientEventArgs());
			if (gone) ClientDisappeared?.Invoke(this, new SalaamClientEventArgs());
		}

		private void Expire()
		{
			int removed;
			lock (clients)
			{
				var old = clients.Where(c => DateTime.UtcNow - c.Value.LastSeen > TimeSpan.FromSeconds(5)).Select(c => c.Key).ToList();
				old.ForEach(k => clients.Remove(k));
				removed = old.Count;
			}
			if (removed > 0 && Enabled) ClientDisappeared?.Invoke(this, new SalaamClientEventArgs());
		}
	}
}
