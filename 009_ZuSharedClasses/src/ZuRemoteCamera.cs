/*
 * Fetches media from a phone app over TCP, one connection per command. RemoteConnection opens the
 * socket, writes the command line and hands the stream to a reader delegate. ReadLine and
 * ReadBlock parse the phone's line answers and length-prefixed answers. ZuRemoteVideoImport runs
 * each request on a pool task, fills AvailableFiles from LIST and streams GET answers into files,
 * reporting through its events. CloseConnections may be called from another thread to close the
 * sockets still in use.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace ZuRemoteCamera
{
    /// <summary>
    /// Talks to the phone app over TCP at the address and port its Salaam announcement gave. One
    /// request a connection: a command line ("LIST", "GET name", "SIZE", "FRAME", "PHOTO"), then the
    /// phone's answer: LIST gives "name\tbytes\tmodified" lines ended by an empty line; the others
    /// give a length line (-1: none) and that many bytes.
    /// </summary>
    public class RemoteConnection
    {
        readonly IPAddress address;
        readonly int port;
        /// <summary>
        /// Sockets of requests in progress, shared by the request threads and CloseConnections, so
        /// every access takes its lock.
        /// </summary>
        readonly List<TcpClient> open = new List<TcpClient>();

        public RemoteConnection(IPAddress address, int port)
        {
            this.address = address;
            this.port = port;
        }

        /// <summary>Sends the command; the handler reads the answer from the stream.</summary>
        public T Request<T>(string command, Func<Stream, T> read)
        {
            using (TcpClient client = new TcpClient())
            {
                // Registered before Connect, so CloseConnections can reach the socket from the
                // start of the request.
                lock (open) open.Add(client);
                try
                {
                    client.Connect(address, port);
                    Stream s = client.GetStream();
                    byte[] line = Encoding.UTF8.GetBytes(command + "\n");
                    s.Write(line, 0, line.Length);
                    // The reader runs while the socket is open, and its value is the request's
                    // result; the using block closes the socket afterwards.
                    return read(s);
                }
                finally
                {
                    // Removing it in finally keeps the list to live sockets, whether the reader
                    // returned or threw.
                    lock (open) open.Remove(client);
                }
            }
        }

        public static string ReadLine(Stream s)
        {
            List<byte> bytes = new List<byte>();
            int b;
            // Reads one byte at a time so that nothing past the newline is consumed, since the
            // following bytes belong to the answer's body.
            while ((b = s.ReadByte()) >= 0 && b != '\n')
                bytes.Add((byte)b);
            // Only an end of stream with nothing read throws. A last line without a newline is
            // returned as it is, and an empty line gives an empty string.
            if (b < 0 && bytes.Count == 0)
                throw new EndOfStreamException();
            return Encoding.UTF8.GetString(bytes.ToArray());
        }

        /// <summary>Copies the length-prefixed answer to the target, telling progress in percent.</summary>
        public static bool ReadBlock(Stream s, Stream target, Action<int> progress)
        {
            // A length line that is not a number throws FormatException.
            long length = long.Parse(ReadLine(s), CultureInfo.InvariantCulture), done = 0;
            if (length < 0)
                return false;
            byte[] buffer = new byte[65536];
            while (done < length)
            {
                // Never asks for more than is left. For example, a 100000-byte answer reads at
                // most 65536 bytes and then at most 34464, so bytes after the block stay in the
                // stream.
                int n = s.Read(buffer, 0, (int)Math.Min(buffer.Length, length - done));
                if (n <= 0)
                    throw new EndOfStreamException();
                target.Write(buffer, 0, n);
                done += n;
                // The percentage is of the bytes done: after 65536 of 100000 bytes it reports 65.
                if (progress != null)
                    progress((int)(done * 100 / length));
            }
            return true;
        }

        /// <summary>An image the phone sends for FRAME or PHOTO; null when it has none.</summary>
        public Bitmap RequestImage(string command)
        {
            return Request(command, s =>
            {
                MemoryStream ms = new MemoryStream();
                // A -1 length gives null without building a Bitmap.
                return ReadBlock(s, ms, null) ? new Bitmap(ms) : null;
            });
        }

        /// <summary>
        /// Each request's finally then takes its own closed socket out of the list.
        /// </summary>
        public void CloseConnections()
        {
            lock (open)
                foreach (TcpClient c in open)
                    c.Close();
        }
    }

    /// <summary>A file the phone offers; DestinationFilename (without Ext) can be changed before it is fetched.</summary>
    public class RemoteMediaTransfer : INotifyPropertyChanged
    {
        bool selected;

        public RemoteMediaTransfer(string remoteName, long length, DateTime modified)
        {
            RemoteName = remoteName;
            Length = length;
            Modified = modified;
            // A name with no extension gives an empty Ext.
            DestinationFilename = Path.GetFileNameWithoutExtension(remoteName);
            Ext = Path.GetExtension(remoteName);
        }

        public string RemoteName { get; private set; }
        public long Length { get; private set; }
        public DateTime Modified { get; private set; }
        public string DestinationFilename { get; set; }
        public string Ext { get; private set; }

        public bool SelectedForDownload
        {
            get { return selected; }
            set
            {
                // Raised on every set, even when the value is unchanged.
                selected = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("SelectedForDownload"));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }

    /// <summary>Lists the videos on a phone and fetches them; answers come through the events, off the caller's thread.</summary>
    public class ZuRemoteVideoImport
    {
        readonly RemoteConnection connection;

        public ZuRemoteVideoImport(string name, IPAddress address, int port)
        {
            Name = name;
            connection = new RemoteConnection(address, port);
            AvailableFiles = new List<RemoteMediaTransfer>();
        }

        public string Name { get; private set; }
        public List<RemoteMediaTransfer> AvailableFiles { get; private set; }

        public event EventHandler CommsInfoRecevied;
        public event EventHandler<int> ReceiveFileProgressChanged;
        public event EventHandler ReceiveFileComplete;

        public void RequestAvailableFiles()
        {
            Run("LIST", () =>
            {
                // The list is replaced only once the whole answer has been read; if the request
                // throws, the earlier list stays.
                AvailableFiles = connection.Request("LIST", s =>
                {
                    List<RemoteMediaTransfer> files = new List<RemoteMediaTransfer>();
                    string line;
                    // An empty line ends the list. A stream that ends before that line makes
                    // ReadLine throw EndOfStreamException.
                    while ((line = RemoteConnection.ReadLine(s)).Length > 0)
                    {
                        string[] f = line.Split('\t');
                        // Each line needs three tab-separated fields: name, byte count and a
                        // round-trip date. A line with fewer fields throws
                        // IndexOutOfRangeException.
                        files.Add(new RemoteMediaTransfer(f[0], long.Parse(f[1], CultureInfo.InvariantCulture),
                            DateTime.Parse(f[2], CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind)));
                    }
                    return files;
                });
                if (CommsInfoRecevied != null)
                    CommsInfoRecevied(this, EventArgs.Empty);
            });
        }

        /// <summary>Fetches the file to destination; ReceiveFileComplete follows once it is there.</summary>
        public void RequestFile(RemoteMediaTransfer file, string destination)
        {
            Run("GET", () =>
            {
                // File.Create makes or empties the destination before the answer's length is
                // known, so a -1 answer leaves an empty file there.
                bool found = connection.Request("GET " + file.RemoteName, s =>
                {
                    using (FileStream fs = File.Create(destination))
                        return RemoteConnection.ReadBlock(s, fs, p => { if (ReceiveFileProgressChanged != null) ReceiveFileProgressChanged(this, p); });
                });
                // Throwing here hands the missing file to Run's error log and skips
                // ReceiveFileComplete.
                if (!found)
                    throw new FileNotFoundException(file.RemoteName);
                if (ReceiveFileComplete != null)
                    ReceiveFileComplete(this, EventArgs.Empty);
            });
        }

        public void CloseConnections()
        {
            connection.CloseConnections();
        }

        /// <summary>
        /// Returns at once. The action runs on a pool thread, and any exception it throws is logged
        /// with the device name and the command word instead of reaching the caller.
        /// </summary>
        void Run(string what, Action action)
        {
            Task.Run(() =>
            {
                try { action(); }
                catch (Exception ex) { ErrorLogging.ErrorLog.LogError(ex, "Remote device " + Name + ": " + what); }
            });
        }
    }
}
