// Stand-in for XNA 4.0's Microsoft.Xna.Framework.Net (not in MonoGame). SKELETON: to be filled in.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    public enum NetworkSessionType { Local, SystemLink }
    public enum NetworkSessionState { Lobby, Playing, Ended }
    [Flags] public enum SendDataOptions { None = 0, Reliable = 1, InOrder = 2, ReliableInOrder = 3 }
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
    public class GameStartedEventArgs : EventArgs { }
    public class GameEndedEventArgs : EventArgs { }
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
    }

    public class AvailableNetworkSessionCollection : ReadOnlyCollection<AvailableNetworkSession>, IDisposable
    {
        public AvailableNetworkSessionCollection(IList<AvailableNetworkSession> list) : base(list) { }
        public void Dispose() { }
    }

    public class NetworkGamer : Gamer
    {
        public byte Id { get; internal set; }
        public bool IsHost { get; internal set; }
        public bool IsLocal { get; internal set; }
        public virtual bool IsReady { get; set; }
        public NetworkSession Session { get; internal set; }
    }

    public class LocalNetworkGamer : NetworkGamer
    {
        public SignedInGamer SignedInGamer { get; internal set; }
        public bool IsDataAvailable { get { throw new NotImplementedException(); } }
        public void SendData(PacketWriter data, SendDataOptions options) { throw new NotImplementedException(); }
        public void SendData(PacketWriter data, SendDataOptions options, NetworkGamer recipient) { throw new NotImplementedException(); }
        public int ReceiveData(PacketReader data, out NetworkGamer sender) { throw new NotImplementedException(); }
    }

    public class PacketWriter : BinaryWriter
    {
        public PacketWriter() : base(new MemoryStream()) { }
        public int Length { get { return (int)BaseStream.Length; } }
        public void Write(Vector3 value) { Write(value.X); Write(value.Y); Write(value.Z); }
        public void Write(Quaternion value) { Write(value.X); Write(value.Y); Write(value.Z); Write(value.W); }
    }

    public class PacketReader : BinaryReader
    {
        public PacketReader() : base(new MemoryStream()) { }
        public int Length { get { return (int)BaseStream.Length; } }
        public Vector3 ReadVector3() { return new Vector3(ReadSingle(), ReadSingle(), ReadSingle()); }
        public Quaternion ReadQuaternion() { return new Quaternion(ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle()); }
    }

    public class NetworkSession : IDisposable
    {
        public static NetworkSession Create(NetworkSessionType sessionType, int maxLocalGamers, int maxGamers) { throw new NotImplementedException(); }
        public static IAsyncResult BeginCreate(NetworkSessionType sessionType, int maxLocalGamers, int maxGamers, AsyncCallback callback, object asyncState) { throw new NotImplementedException(); }
        public static NetworkSession EndCreate(IAsyncResult result) { throw new NotImplementedException(); }
        public static AvailableNetworkSessionCollection Find(NetworkSessionType sessionType, int maxLocalGamers) { throw new NotImplementedException(); }
        public static IAsyncResult BeginFind(NetworkSessionType sessionType, int maxLocalGamers, AsyncCallback callback, object asyncState) { throw new NotImplementedException(); }
        public static AvailableNetworkSessionCollection EndFind(IAsyncResult result) { throw new NotImplementedException(); }
        public static NetworkSession Join(AvailableNetworkSession availableSession) { throw new NotImplementedException(); }
        public static IAsyncResult BeginJoin(AvailableNetworkSession availableSession, AsyncCallback callback, object asyncState) { throw new NotImplementedException(); }
        public static NetworkSession EndJoin(IAsyncResult result) { throw new NotImplementedException(); }

        public GamerCollection<LocalNetworkGamer> LocalGamers { get; private set; }
        public GamerCollection<NetworkGamer> AllGamers { get; private set; }
        public GamerCollection<NetworkGamer> RemoteGamers { get; private set; }
        public NetworkGamer Host { get; private set; }
        public bool IsHost { get; private set; }
        public NetworkSessionState SessionState { get; private set; }
        public NetworkSessionType SessionType { get; private set; }
        public int MaxGamers { get; private set; }
        public bool IsEveryoneReady { get { throw new NotImplementedException(); } }
        public bool IsDisposed { get; private set; }

        public event EventHandler<GamerJoinedEventArgs> GamerJoined;
        public event EventHandler<GamerLeftEventArgs> GamerLeft;
        public event EventHandler<GameStartedEventArgs> GameStarted;
        public event EventHandler<GameEndedEventArgs> GameEnded;
        public event EventHandler<NetworkSessionEndedEventArgs> SessionEnded;

        public void Update() { throw new NotImplementedException(); }
        public void StartGame() { throw new NotImplementedException(); }
        public void EndGame() { throw new NotImplementedException(); }
        public NetworkGamer FindGamerById(byte gamerId) { throw new NotImplementedException(); }
        public void Dispose() { throw new NotImplementedException(); }
    }
}
