// Stand-in for the Dolphins.Salaam library: a service a SalaamBrowser found (see SalaamService.cs).
using System;
using System.Net;

namespace Dolphins.Salaam
{
	public class SalaamClient
	{
		internal SalaamClient(IPAddress address, string name, int port) { Address = address; Name = name; Port = port; }
		/// <summary>Where the announcement came from.</summary>
		public IPAddress Address { get; }
		public string Name { get; }
		public int Port { get; }
		internal DateTime LastSeen;
	}

	public class SalaamClientEventArgs : EventArgs
	{
	}
}
