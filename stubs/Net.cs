// Stand-in for XNA 4.0's Microsoft.Xna.Framework.Net (not in MonoGame): the enums, errors, event
// arguments, collections and packets that the sessions in NetworkSession.cs use.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Net;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    /// <summary>
    /// Only Local and SystemLink exist in this stub; XNA also has the Xbox LIVE types PlayerMatch
    /// and Ranked.
    /// </summary>
    public enum NetworkSessionType { Local, SystemLink }
    public enum NetworkSessionState { Lobby, Playing, Ended }
    /// <summary>
    /// This stub's SendDataOptions has no None value, unlike XNA's, which has one. The flags are
    /// ignored on sending here: every packet goes over one TCP stream.
    /// </summary>
    [Flags] public enum SendDataOptions { Reliable = 1, InOrder = 2, ReliableInOrder = 3 }
    public enum NetworkSessionEndReason { ClientSignedOut, HostEndedSession, RemovedByHost, Disconnected }
    public enum NetworkSessionJoinError { SessionNotFound, SessionNotJoinable, SessionFull }

    public class NetworkException : Exception
    {
        public NetworkException(string message) : base(message) { }
    }

    public class NetworkSessionJoinException : NetworkException
    {
        public NetworkSessionJoinError JoinError { get; private set; }
        public NetworkSessionJoinException(string message, NetworkSessionJoinError joinError) : base(message) { JoinError = joinError; }
    }

    public class GamerJoinedEventArgs : EventArgs { public NetworkGamer Gamer { get; internal set; } }
    public class GamerLeftEventArgs : EventArgs { public NetworkGamer Gamer { get; internal set; } }
    public class NetworkSessionEndedEventArgs : EventArgs { public NetworkSessionEndReason EndReason { get; internal set; } }

    public class GamerCollection<T> : ReadOnlyCollection<T> where T : NetworkGamer
    {
        public GamerCollection(IList<T> list) : base(list) { }
    }

    public class AvailableNetworkSession
    {
        public string HostGamertag { get; internal set; }
        public int CurrentGamerCount { get; internal set; }
        public int OpenPublicGamerSlots { get; internal set; }

        /// <summary>Where the host listens, and how many local gamers a join brings in.</summary>
        internal IPEndPoint endPoint;
        internal int maxLocalGamers;
    }

    public class AvailableNetworkSessionCollection : ReadOnlyCollection<AvailableNetworkSession>, IDisposable
    {
        public AvailableNetworkSessionCollection(IList<AvailableNetworkSession> list) : base(list) { }
        public void Dispose() { }
    }

    public class PacketWriter : BinaryWriter
    {
        public PacketWriter() : base(new MemoryStream()) { }
        public void Write(Vector3 value) { Write(value.X); Write(value.Y); Write(value.Z); }
        public void Write(Quaternion value) { Write(value.X); Write(value.Y); Write(value.Z); Write(value.W); }

        /// <summary>The bytes written so far; the writer is emptied for the next packet.</summary>
        internal byte[] TakeData()
        {
            Flush();
            MemoryStream stream = (MemoryStream)BaseStream;
            byte[] data = stream.ToArray();
            stream.SetLength(0);
            return data;
        }
    }

    public class PacketReader : BinaryReader
    {
        public PacketReader() : base(new MemoryStream()) { }
        public Vector3 ReadVector3() { return new Vector3(ReadSingle(), ReadSingle(), ReadSingle()); }
        public Quaternion ReadQuaternion() { return new Quaternion(ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle()); }

        /// <summary>Replaces the reader's content with a received packet, read from its start.</summary>
        internal void SetData(byte[] data)
        {
            MemoryStream stream = (MemoryStream)BaseStream;
            stream.SetLength(0);
            stream.Write(data, 0, data.Length);
            stream.Position = 0;
        }
    }
}
