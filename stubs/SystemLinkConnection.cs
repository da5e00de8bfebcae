// Stand-in for XNA 4.0's Microsoft.Xna.Framework.Net (not in MonoGame): the System Link wire. One TCP
// connection between a program and the host carries length-prefixed messages; the address comes
// from settings (PELTELIO_SYSTEMLINK_HOST, PELTELIO_SYSTEMLINK_PORT), this machine by default.
using System;
using System.Buffers.Binary;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Microsoft.Xna.Framework.Net
{
    /// <summary>What a message on the wire says; its first byte.</summary>
    internal enum SystemLinkMessage : byte
    {
        Query, SessionInfo, Join, Welcome, Refused, GamerJoined, GamerLeft, Ready, GameStarted, GameEnded, SessionEnded, Data
    }

    /// <summary>A connection to another program of the session.</summary>
    internal class SystemLinkConnection
    {
        #region Fields

        public const int DefaultPort = 31416;
        const int ConnectTimeout = 3000;
        const int MaxMessageLength = 1 << 20;

        readonly TcpClient client;
        readonly NetworkStream stream;
        readonly BinaryReader reader;

        /// <summary>On the host: the gamers of this connection's program are in the session.</summary>
        public bool joined;

        #endregion

        #region Settings

        /// <summary>The host's address: PELTELIO_SYSTEMLINK_HOST (an address or name; this machine's
        /// loopback address if unset) and PELTELIO_SYSTEMLINK_PORT (DefaultPort if unset).</summary>
        public static IPEndPoint EndPoint()
        {
            string host = Environment.GetEnvironmentVariable("PELTELIO_SYSTEMLINK_HOST");
            IPAddress address = IPAddress.Loopback;
            if (!string.IsNullOrWhiteSpace(host) && !IPAddress.TryParse(host.Trim(), out address))
                address = Dns.GetHostAddresses(host.Trim())[0];

            int port;
            if (!int.TryParse(Environment.GetEnvironmentVariable("PELTELIO_SYSTEMLINK_PORT"), out port))
                port = DefaultPort;
            return new IPEndPoint(address, port);
        }

        #endregion

        #region Connect and close

        public SystemLinkConnection(TcpClient client)
        {
            this.client = client;
            client.NoDelay = true;
            stream = client.GetStream();
            reader = new BinaryReader(stream);
        }

        /// <summary>Connects to a host; throws if nobody answers there.</summary>
        public static SystemLinkConnection Connect(IPEndPoint endPoint)
        {
            TcpClient client = new TcpClient(endPoint.AddressFamily);
            try
            {
                if (!client.ConnectAsync(endPoint.Address, endPoint.Port).Wait(ConnectTimeout))
                    throw new TimeoutException();
                return new SystemLinkConnection(client);
            }
            catch
            {
                client.Dispose();
                throw;
            }
        }

        /// <summary>Sends what is queued, then no more; the reader closes the socket when the other
        /// side has closed its end.</summary>
        public void Finish()
        {
            try { client.Client.Shutdown(SocketShutdown.Send); }
            catch (Exception) { Close(); }
        }

        public void Close()
        {
            client.Dispose();
        }

        #endregion

        #region Messages

        public static byte[] Message(SystemLinkMessage type, Action<BinaryWriter> write = null)
        {
            MemoryStream message = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(message);
            writer.Write((byte)type);
            if (write != null)
                write(writer);
            return message.ToArray();
        }

        /// <summary>Sends a message; a broken connection is closed, and its reader reports it.</summary>
        public void Send(byte[] message)
        {
            byte[] frame = new byte[message.Length + 4];
            BinaryPrimitives.WriteInt32LittleEndian(frame, message.Length);
            message.CopyTo(frame, 4);
            try { stream.Write(frame, 0, frame.Length); }
            catch (Exception) { Close(); }
        }

        /// <summary>The next message, or null when the connection is closed, broken or timed out.</summary>
        public byte[] Receive(int timeout = 0)
        {
            try
            {
                client.ReceiveTimeout = timeout;
                int length = reader.ReadInt32();
                if (length < 1 || length > MaxMessageLength)
                    return null;
                byte[] message = reader.ReadBytes(length);
                return message.Length == length ? message : null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>Reads messages on a background thread into the session's inbox until the
        /// connection ends, which it reports with a null message.</summary>
        public void StartReading(ConcurrentQueue<KeyValuePair<SystemLinkConnection, byte[]>> inbox)
        {
            Thread thread = new Thread(() =>
            {
                byte[] message;
                do
                {
                    message = Receive();
                    inbox.Enqueue(new KeyValuePair<SystemLinkConnection, byte[]>(this, message));
                }
                while (message != null);
                Close();
            });
            thread.IsBackground = true;
            thread.Start();
        }

        #endregion
    }
}
