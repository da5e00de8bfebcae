// Stand-in for XNA 4.0's Microsoft.Xna.Framework.Net (not in MonoGame): NetworkSession. A Local
// session keeps several local gamers in one program; a System Link session joins programs through
// the host, which listens on TCP (SystemLinkConnection) and relays everything between the others.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    /// <summary>A multiplayer session. Update pumps the network and raises the events on the thread
    /// that calls it; the members may be used from another thread meanwhile.</summary>
    public class NetworkSession : IDisposable
    {
        #region Fields

        const byte AllGamersId = 255;
        const int ReplyTimeout = 5000;

        internal readonly object sync = new object();
        readonly List<Action> pendingEvents = new List<Action>();
        readonly ConcurrentQueue<KeyValuePair<SystemLinkConnection, byte[]>> inbox = new ConcurrentQueue<KeyValuePair<SystemLinkConnection, byte[]>>();

        /// <summary>On the host: every program connected; on a client: the host.</summary>
        readonly List<SystemLinkConnection> connections = new List<SystemLinkConnection>();
        TcpListener listener;

        #endregion

        #region Properties

        // The collections are replaced, never changed, so a loop over one is never disturbed.
        public GamerCollection<LocalNetworkGamer> LocalGamers { get; private set; }
        public GamerCollection<NetworkGamer> AllGamers { get; private set; }
        public NetworkGamer Host { get; private set; }
        public bool IsHost { get; private set; }
        public NetworkSessionState SessionState { get; private set; }
        public NetworkSessionType SessionType { get; private set; }
        public int MaxGamers { get; private set; }
        public bool IsDisposed { get; private set; }

        public bool IsEveryoneReady
        {
            get
            {
                GamerCollection<NetworkGamer> gamers = AllGamers;
                return gamers.Count > 0 && gamers.All(gamer => gamer.IsReady);
            }
        }

        #endregion

        #region Events

        public event EventHandler<GamerJoinedEventArgs> GamerJoined;
        public event EventHandler<GamerLeftEventArgs> GamerLeft;
        public event EventHandler<NetworkSessionEndedEventArgs> SessionEnded;

        #endregion

        #region Create, find and join

        NetworkSession(NetworkSessionType sessionType, int maxGamers, bool isHost)
        {
            SessionType = sessionType;
            MaxGamers = maxGamers;
            IsHost = isHost;
            SessionState = NetworkSessionState.Lobby;
            SetGamers(new List<NetworkGamer>());
        }

        /// <summary>Makes this program the host, with the first signed-in profiles (player one
        /// first) as its local gamers. A System Link host listens at the settings' address.</summary>
        public static NetworkSession Create(NetworkSessionType sessionType, int maxLocalGamers, int maxGamers)
        {
            // This stub does not check the range of maxLocalGamers or maxGamers. XNA requires 1 to
            // 4 local gamers and 2 to 31 gamers, and throws otherwise. Here, too many local gamers
            // are cut to the four profiles and to maxGamers.
            NetworkSession session = new NetworkSession(sessionType, maxGamers, true);
            foreach (SignedInGamer profile in Gamer.SignedInGamers.Take(Math.Min(maxLocalGamers, maxGamers)))
                session.AddGamer(new LocalNetworkGamer(session, session.FreeId(), profile, session.Host == null));

            if (sessionType == NetworkSessionType.SystemLink)
            {
                IPEndPoint endPoint = null;
                try
                {
                    endPoint = SystemLinkConnection.EndPoint();
                    session.listener = new TcpListener(endPoint);
                    session.listener.Start();
                }
                catch (SocketException e)
                {
                    throw new NetworkException("No System Link session can be hosted at " + endPoint + ": " + e.Message);
                }
                Thread accept = new Thread(session.AcceptConnections);
                accept.IsBackground = true;
                accept.Start(session.listener);
            }
            return session;
        }

        /// <summary>Asks the host at the settings' address for its session; lists it while it is
        /// in the lobby. Nobody answering there means no session.</summary>
        static AvailableNetworkSessionCollection Find(NetworkSessionType sessionType, int maxLocalGamers)
        {
            List<AvailableNetworkSession> found = new List<AvailableNetworkSession>();
            // In this stub, only a SystemLink search looks for anything, and it asks a single
            // address from the settings over TCP, so at most one session is listed. XNA's System
            // Link search finds the sessions hosted on the local subnet. A Local search here
            // returns an empty collection.
            if (sessionType == NetworkSessionType.SystemLink)
            {
                SystemLinkConnection connection = null;
                try
                {
                    IPEndPoint endPoint = SystemLinkConnection.EndPoint();
                    connection = SystemLinkConnection.Connect(endPoint);
                    connection.Send(SystemLinkConnection.Message(SystemLinkMessage.Query));
                    byte[] reply = connection.Receive(ReplyTimeout);
                    if (reply != null && reply[0] == (byte)SystemLinkMessage.SessionInfo)
                    {
                        BinaryReader reader = new BinaryReader(new MemoryStream(reply, 1, reply.Length - 1));
                        AvailableNetworkSession session = new AvailableNetworkSession();
                        session.HostGamertag = reader.ReadString();
                        session.CurrentGamerCount = reader.ReadInt32();
                        session.OpenPublicGamerSlots = Math.Max(0, reader.ReadInt32() - session.CurrentGamerCount);
                        session.endPoint = endPoint;
                        session.maxLocalGamers = maxLocalGamers;
                        if (reader.ReadByte() == (byte)NetworkSessionState.Lobby)
                            found.Add(session);
                    }
                }
                catch (Exception)
                {
                    // No host at that address, or it did not answer.
                }
                if (connection != null)
                    connection.Close();
            }
            return new AvailableNetworkSessionCollection(found);
        }

        /// <summary>Joins a found session with the first signed-in profiles as local gamers.</summary>
        static NetworkSession Join(AvailableNetworkSession availableSession)
        {
            const string gone = "The session is no longer available.";
            SystemLinkConnection connection;
            try
            {
                connection = SystemLinkConnection.Connect(availableSession.endPoint);
            }
            catch (Exception)
            {
                throw new NetworkSessionJoinException(gone, NetworkSessionJoinError.SessionNotFound);
            }

            List<SignedInGamer> profiles = Gamer.SignedInGamers.Take(Math.Max(1, availableSession.maxLocalGamers)).ToList();
            connection.Send(SystemLinkConnection.Message(SystemLinkMessage.Join, writer =>
            {
                writer.Write((byte)profiles.Count);
                foreach (SignedInGamer profile in profiles)
                    writer.Write(profile.Gamertag);
            }));

            byte[] reply = connection.Receive(ReplyTimeout);
            if (reply == null || (reply[0] != (byte)SystemLinkMessage.Welcome && reply[0] != (byte)SystemLinkMessage.Refused))
            {
                connection.Close();
                throw new NetworkSessionJoinException(gone, NetworkSessionJoinError.SessionNotFound);
            }
            BinaryReader reader = new BinaryReader(new MemoryStream(reply, 1, reply.Length - 1));
            if (reply[0] == (byte)SystemLinkMessage.Refused)
            {
                connection.Close();
                NetworkSessionJoinError error = (NetworkSessionJoinError)reader.ReadByte();
                throw new NetworkSessionJoinException(error == NetworkSessionJoinError.SessionFull ?
                    "The session is full." : "The session is playing a game and cannot be joined now.", error);
            }

            // Welcome: the most gamers, the gamers already there, then the ids of ours.
            NetworkSession session = new NetworkSession(NetworkSessionType.SystemLink, reader.ReadInt32(), false);
            for (int count = reader.ReadByte(); count > 0; count--)
            {
                NetworkGamer gamer = new NetworkGamer(session, reader.ReadByte(), reader.ReadString(), reader.ReadBoolean(), false);
                gamer.isReady = reader.ReadBoolean();
                session.AddGamer(gamer);
            }
            foreach (SignedInGamer profile in profiles)
                session.AddGamer(new LocalNetworkGamer(session, reader.ReadByte(), profile, false));

            session.connections.Add(connection);
            connection.StartReading(session.inbox);
            return session;
        }

        public static IAsyncResult BeginFind(NetworkSessionType sessionType, int maxLocalGamers, AsyncCallback callback, object asyncState)
        {
            // The callback and asyncState are ignored in this stub. XNA, following the usual
            // Begin/End pattern, calls the callback when the search completes and returns
            // asyncState as the result's AsyncState. Here AsyncState is null and nothing is called
            // back.
            return Begin(() => Find(sessionType, maxLocalGamers));
        }

        public static AvailableNetworkSessionCollection EndFind(IAsyncResult result) { return End<AvailableNetworkSessionCollection>(result); }

        public static IAsyncResult BeginJoin(AvailableNetworkSession availableSession, AsyncCallback callback, object asyncState)
        {
            // As with BeginFind, this stub ignores the callback and asyncState, which XNA calls
            // back and returns as AsyncState when the join completes.
            return Begin(() => Join(availableSession));
        }

        public static NetworkSession EndJoin(IAsyncResult result) { return End<NetworkSession>(result); }

        /// <summary>Runs the work on a thread of its own (callers pass no callback).</summary>
        static IAsyncResult Begin<T>(Func<T> work)
        {
            return Task.Factory.StartNew(work, CancellationToken.None, TaskCreationOptions.LongRunning, TaskScheduler.Default);
        }

        /// <summary>The result, or the operation's own exception.</summary>
        static T End<T>(IAsyncResult result)
        {
            return ((Task<T>)result).GetAwaiter().GetResult();
        }

        #endregion

        #region Update

        /// <summary>Handles what arrived from the network, then raises the events.</summary>
        public void Update()
        {
            List<Action> events;
            lock (sync)
            {
                KeyValuePair<SystemLinkConnection, byte[]> item;
                while (!IsDisposed && SessionState != NetworkSessionState.Ended && inbox.TryDequeue(out item))
                {
                    try
                    {
                        if (IsHost)
                            HostReceive(item.Key, item.Value);
                        else
                            ClientReceive(item.Value);
                    }
                    catch (IOException)
                    {
                        // A message cut short: the other program does not speak this protocol.
                        if (IsHost)
                            DropConnection(item.Key);
                        else
                            End(NetworkSessionEndReason.Disconnected);
                    }
                }
                events = new List<Action>(pendingEvents);
                pendingEvents.Clear();
            }
            foreach (Action raise in events)
                raise();
        }

        void HostReceive(SystemLinkConnection from, byte[] message)
        {
            if (!connections.Contains(from))
                return;
            if (message == null)
            {
                DropConnection(from);
                return;
            }

            BinaryReader reader = new BinaryReader(new MemoryStream(message, 1, message.Length - 1));
            switch ((SystemLinkMessage)message[0])
            {
                case SystemLinkMessage.Query:
                    from.Send(SystemLinkConnection.Message(SystemLinkMessage.SessionInfo, writer =>
                    {
                        writer.Write(Host.Gamertag);
                        writer.Write(AllGamers.Count);
                        writer.Write(MaxGamers);
                        writer.Write((byte)SessionState);
                    }));
                    break;

                case SystemLinkMessage.Join:
                    if (!from.joined)
                        AcceptJoin(from, reader);
                    break;

                case SystemLinkMessage.Ready:
                    {
                        NetworkGamer gamer = FindGamerById(reader.ReadByte());
                        bool isReady = reader.ReadBoolean();
                        if (gamer != null && gamer.connection == from)
                        {
                            gamer.isReady = isReady;
                            SendToClients(message, from);
                        }
                    }
                    break;

                case SystemLinkMessage.Data:
                    {
                        NetworkGamer sender = FindGamerById(reader.ReadByte());
                        byte recipientId = reader.ReadByte();
                        if (sender == null || sender.connection != from)
                            break;
                        byte[] data = message.Skip(3).ToArray();
                        if (recipientId == AllGamersId)
                        {
                            foreach (LocalNetworkGamer local in LocalGamers)
                                local.Enqueue(sender, data);
                            SendToClients(message, from);
                        }
                        else
                        {
                            NetworkGamer recipient = FindGamerById(recipientId);
                            if (recipient is LocalNetworkGamer)
                                ((LocalNetworkGamer)recipient).Enqueue(sender, data);
                            else if (recipient != null)
                                recipient.connection.Send(message);
                        }
                    }
                    break;
            }
        }

        void AcceptJoin(SystemLinkConnection from, BinaryReader reader)
        {
            int count = reader.ReadByte();
            string[] gamertags = new string[count];
            for (int i = 0; i < count; i++)
                gamertags[i] = reader.ReadString();

            if (SessionState != NetworkSessionState.Lobby || AllGamers.Count + count > MaxGamers)
            {
                NetworkSessionJoinError error = SessionState != NetworkSessionState.Lobby ?
                    NetworkSessionJoinError.SessionNotJoinable : NetworkSessionJoinError.SessionFull;
                from.Send(SystemLinkConnection.Message(SystemLinkMessage.Refused, writer => writer.Write((byte)error)));
                return;
            }

            GamerCollection<NetworkGamer> present = AllGamers;
            List<NetworkGamer> joined = new List<NetworkGamer>();
            foreach (string gamertag in gamertags)
            {
                NetworkGamer gamer = new NetworkGamer(this, FreeId(), gamertag, false, false);
                gamer.connection = from;
                AddGamer(gamer);
                joined.Add(gamer);
            }

            from.Send(SystemLinkConnection.Message(SystemLinkMessage.Welcome, writer =>
            {
                writer.Write(MaxGamers);
                writer.Write((byte)present.Count);
                foreach (NetworkGamer gamer in present)
                    WriteGamer(writer, gamer);
                foreach (NetworkGamer gamer in joined)
                    writer.Write(gamer.Id);
            }));
            foreach (NetworkGamer gamer in joined)
                SendToClients(SystemLinkConnection.Message(SystemLinkMessage.GamerJoined, writer => WriteGamer(writer, gamer)), from);
            from.joined = true;
        }

        static void WriteGamer(BinaryWriter writer, NetworkGamer gamer)
        {
            writer.Write(gamer.Id);
            writer.Write(gamer.Gamertag);
            writer.Write(gamer.IsHost);
            writer.Write(gamer.isReady);
        }

        /// <summary>A program left or its connection broke: its gamers leave the session.</summary>
        void DropConnection(SystemLinkConnection connection)
        {
            connections.Remove(connection);
            connection.Close();
            foreach (NetworkGamer gamer in AllGamers.Where(gamer => gamer.connection == connection).ToList())
            {
                RemoveGamer(gamer);
                SendToClients(SystemLinkConnection.Message(SystemLinkMessage.GamerLeft, writer => writer.Write(gamer.Id)), null);
            }
        }

        void ClientReceive(byte[] message)
        {
            if (message == null)
            {
                End(NetworkSessionEndReason.Disconnected);
                return;
            }

            BinaryReader reader = new BinaryReader(new MemoryStream(message, 1, message.Length - 1));
            switch ((SystemLinkMessage)message[0])
            {
                case SystemLinkMessage.GamerJoined:
                    {
                        NetworkGamer gamer = new NetworkGamer(this, reader.ReadByte(), reader.ReadString(), reader.ReadBoolean(), false);
                        gamer.isReady = reader.ReadBoolean();
                        AddGamer(gamer);
                    }
                    break;

                case SystemLinkMessage.GamerLeft:
                    {
                        NetworkGamer gamer = FindGamerById(reader.ReadByte());
                        if (gamer != null)
                            RemoveGamer(gamer);
                    }
                    break;

                case SystemLinkMessage.Ready:
                    {
                        NetworkGamer gamer = FindGamerById(reader.ReadByte());
                        bool isReady = reader.ReadBoolean();
                        if (gamer != null && !gamer.IsLocal)
                            gamer.isReady = isReady;
                    }
                    break;

                case SystemLinkMessage.GameStarted:
                    BeginPlaying();
                    break;

                case SystemLinkMessage.GameEnded:
                    BackToLobby();
                    break;

                case SystemLinkMessage.SessionEnded:
                    End(NetworkSessionEndReason.HostEndedSession);
                    break;

                case SystemLinkMessage.Data:
                    {
                        NetworkGamer sender = FindGamerById(reader.ReadByte());
                        byte recipientId = reader.ReadByte();
                        byte[] data = message.Skip(3).ToArray();
                        foreach (LocalNetworkGamer local in LocalGamers)
                            if (sender != null && (recipientId == AllGamersId || recipientId == local.Id))
                                local.Enqueue(sender, data);
                    }
                    break;
            }
        }

        #endregion

        #region Game state and ready flags

        /// <summary>The host moves every program from the lobby to the game.</summary>
        public void StartGame()
        {
            lock (sync)
            {
                if (!IsHost || SessionState != NetworkSessionState.Lobby)
                    throw new InvalidOperationException("Only the host starts the game, from the lobby.");
                BeginPlaying();
                SendToClients(SystemLinkConnection.Message(SystemLinkMessage.GameStarted), null);
            }
        }

        /// <summary>The host takes every program from the game back to the lobby.</summary>
        public void EndGame()
        {
            lock (sync)
            {
                if (!IsHost || SessionState != NetworkSessionState.Playing)
                    throw new InvalidOperationException("Only the host ends the game, while it is playing.");
                BackToLobby();
                SendToClients(SystemLinkConnection.Message(SystemLinkMessage.GameEnded), null);
            }
        }

        void BeginPlaying()
        {
            SessionState = NetworkSessionState.Playing;
        }

        /// <summary>Back in the lobby nobody is ready until he says so again.</summary>
        void BackToLobby()
        {
            SessionState = NetworkSessionState.Lobby;
            foreach (NetworkGamer gamer in AllGamers)
                gamer.isReady = false;
        }

        internal void SetReady(NetworkGamer gamer, bool isReady)
        {
            lock (sync)
            {
                if (!gamer.IsLocal)
                    throw new InvalidOperationException("Only a local gamer's ready flag can be set.");
                gamer.isReady = isReady;
                byte[] message = SystemLinkConnection.Message(SystemLinkMessage.Ready, writer =>
                {
                    writer.Write(gamer.Id);
                    writer.Write(isReady);
                });
                if (IsHost)
                    SendToClients(message, null);
                else
                    SendToHost(message);
            }
        }

        #endregion

        #region Data

        internal void SendData(LocalNetworkGamer sender, PacketWriter data, NetworkGamer recipient)
        {
            byte[] packet = data.TakeData();
            lock (sync)
            {
                if (SessionState == NetworkSessionState.Ended)
                    return;

                if (recipient == null)
                {
                    foreach (LocalNetworkGamer local in LocalGamers)
                        if (local != sender)
                            local.Enqueue(sender, packet);
                }
                else if (recipient is LocalNetworkGamer)
                {
                    ((LocalNetworkGamer)recipient).Enqueue(sender, packet);
                    return;
                }
                if (SessionType == NetworkSessionType.Local)
                    return;

                byte[] message = SystemLinkConnection.Message(SystemLinkMessage.Data, writer =>
                {
                    writer.Write(sender.Id);
                    writer.Write(recipient == null ? AllGamersId : recipient.Id);
                    writer.Write(packet);
                });
                if (!IsHost)
                    SendToHost(message);
                else if (recipient == null)
                    SendToClients(message, null);
                else if (recipient.connection != null)
                    recipient.connection.Send(message);
            }
        }

        void SendToClients(byte[] message, SystemLinkConnection except)
        {
            foreach (SystemLinkConnection connection in connections)
                if (connection.joined && connection != except)
                    connection.Send(message);
        }

        void SendToHost(byte[] message)
        {
            if (connections.Count > 0)
                connections[0].Send(message);
        }

        #endregion

        #region Gamers

        public NetworkGamer FindGamerById(byte gamerId)
        {
            foreach (NetworkGamer gamer in AllGamers)
                if (gamer.Id == gamerId)
                    return gamer;
            return null;
        }

        /// <summary>The lowest id nobody in the session has.</summary>
        byte FreeId()
        {
            byte id = 0;
            while (FindGamerById(id) != null)
                id++;
            return id;
        }

        void AddGamer(NetworkGamer gamer)
        {
            SetGamers(new List<NetworkGamer>(AllGamers) { gamer });
            if (gamer.IsHost)
                Host = gamer;
            pendingEvents.Add(() => GamerJoined?.Invoke(this, new GamerJoinedEventArgs { Gamer = gamer }));
        }

        void RemoveGamer(NetworkGamer gamer)
        {
            SetGamers(AllGamers.Where(other => other != gamer).ToList());
            pendingEvents.Add(() => GamerLeft?.Invoke(this, new GamerLeftEventArgs { Gamer = gamer }));
        }

        void SetGamers(List<NetworkGamer> gamers)
        {
            AllGamers = new GamerCollection<NetworkGamer>(gamers);
            // This stub replaces both collections on every join or leave. A reference kept from
            // earlier therefore does not see later changes, where XNA's collections are those of
            // the live session.
            LocalGamers = new GamerCollection<LocalNetworkGamer>(gamers.OfType<LocalNetworkGamer>().ToList());
        }

        #endregion

        #region Connections and ending

        void AcceptConnections(object state)
        {
            TcpListener listening = (TcpListener)state;
            try
            {
                while (true)
                {
                    SystemLinkConnection connection = new SystemLinkConnection(listening.AcceptTcpClient());
                    lock (sync)
                    {
                        if (IsDisposed)
                        {
                            connection.Close();
                            return;
                        }
                        connections.Add(connection);
                    }
                    connection.StartReading(inbox);
                }
            }
            catch (Exception)
            {
                // The listener was stopped: the session is over.
            }
        }

        /// <summary>The session is gone for this program: SessionEnded tells why.</summary>
        void End(NetworkSessionEndReason reason)
        {
            // A client whose host leaves gets SessionEnded in this stub. There is no host
            // migration or AllowHostMigration setting as in XNA.
            SessionState = NetworkSessionState.Ended;
            foreach (SystemLinkConnection connection in connections)
                connection.Close();
            connections.Clear();
            pendingEvents.Add(() => SessionEnded?.Invoke(this, new NetworkSessionEndedEventArgs { EndReason = reason }));
        }

        /// <summary>Leaves the session. The host's leaving ends it for everyone; a client's leaving
        /// takes its gamers out of it.</summary>
        public void Dispose()
        {
            lock (sync)
            {
                if (IsDisposed)
                    return;
                IsDisposed = true;
                SessionState = NetworkSessionState.Ended;
                if (listener != null)
                    listener.Stop();
                foreach (SystemLinkConnection connection in connections)
                {
                    if (IsHost)
                    {
                        if (connection.joined)
                            connection.Send(SystemLinkConnection.Message(SystemLinkMessage.SessionEnded));
                        connection.Finish();
                    }
                    else
                        connection.Close();
                }
                connections.Clear();
                pendingEvents.Clear();
            }
        }

        #endregion
    }
}
