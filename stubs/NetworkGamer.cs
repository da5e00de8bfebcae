// Stand-in for XNA 4.0's Microsoft.Xna.Framework.Net (not in MonoGame): NetworkGamer and
// LocalNetworkGamer, the gamers of a NetworkSession and the data they send and receive.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    /// <summary>A gamer in a session. The id is the same on every machine; Tag stays on this one.</summary>
    public class NetworkGamer : Gamer
    {
        #region Fields

        internal bool isReady;

        /// <summary>On the host: the connection of the program this remote gamer plays in.</summary>
        internal SystemLinkConnection connection;

        #endregion

        #region Properties

        public byte Id { get; internal set; }
        public bool IsHost { get; internal set; }
        public bool IsLocal { get; internal set; }
        public NetworkSession Session { get; internal set; }

        /// <summary>Only a local gamer's flag can be set; the others' arrive over the network. The
        /// flags are cleared when the session goes back to the lobby.</summary>
        public virtual bool IsReady
        {
            get { return isReady; }
            set { Session.SetReady(this, value); }
        }

        #endregion

        internal NetworkGamer(NetworkSession session, byte id, string gamertag, bool isHost, bool isLocal)
        {
            Session = session;
            Id = id;
            Gamertag = gamertag;
            IsHost = isHost;
            IsLocal = isLocal;
        }
    }

    /// <summary>A gamer signed in on this machine: sends data and receives what is sent to it.</summary>
    public class LocalNetworkGamer : NetworkGamer
    {
        #region Fields

        readonly Queue<KeyValuePair<NetworkGamer, byte[]>> received = new Queue<KeyValuePair<NetworkGamer, byte[]>>();

        #endregion

        #region Properties

        public SignedInGamer SignedInGamer { get; internal set; }

        public bool IsDataAvailable
        {
            get { lock (Session.sync) return received.Count > 0; }
        }

        #endregion

        internal LocalNetworkGamer(NetworkSession session, byte id, SignedInGamer signedInGamer, bool isHost)
            : base(session, id, signedInGamer.Gamertag, isHost, true)
        {
            SignedInGamer = signedInGamer;
        }

        #region Send and receive

        /// <summary>Sends the packet to every other gamer in the session and empties the writer. All
        /// packets go over one reliable stream, so every option arrives, in order.</summary>
        public void SendData(PacketWriter data, SendDataOptions options)
        {
            Session.SendData(this, data, null);
        }

        /// <summary>Sends the packet to one gamer and empties the writer.</summary>
        public void SendData(PacketWriter data, SendDataOptions options, NetworkGamer recipient)
        {
            if (recipient == null)
                throw new ArgumentNullException("recipient");
            Session.SendData(this, data, recipient);
        }

        /// <summary>Puts the oldest packet for this gamer into the reader; returns its length.</summary>
        public int ReceiveData(PacketReader data, out NetworkGamer sender)
        {
            lock (Session.sync)
            {
                if (received.Count == 0)
                    throw new InvalidOperationException("No network data is available for " + Gamertag + ".");
                KeyValuePair<NetworkGamer, byte[]> packet = received.Dequeue();
                sender = packet.Key;
                data.SetData(packet.Value);
                return packet.Value.Length;
            }
        }

        internal void Enqueue(NetworkGamer sender, byte[] data)
        {
            received.Enqueue(new KeyValuePair<NetworkGamer, byte[]>(sender, data));
        }

        #endregion
    }
}
