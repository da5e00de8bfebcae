using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;
using Xunit;

namespace PelteLio.Tests
{
    /// <summary>System Link sessions between a host and a joiner in this process, over loopback on a
    /// free port, and a local session.</summary>
    public class NetworkStubTests : IDisposable
    {
        readonly List<NetworkSession> sessions = new List<NetworkSession>();

        public NetworkStubTests()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Environment.SetEnvironmentVariable("PELTELIO_SYSTEMLINK_PORT", ((IPEndPoint)probe.LocalEndpoint).Port.ToString());
            probe.Stop();
        }

        public void Dispose()
        {
            foreach (NetworkSession session in sessions)
                session.Dispose();
            Environment.SetEnvironmentVariable("PELTELIO_SYSTEMLINK_PORT", null);
        }

        /// <summary>Updates the sessions until the condition holds; false after five seconds.</summary>
        static bool PumpUntil(Func<bool> condition, params NetworkSession[] pumped)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (clock.ElapsedMilliseconds < 5000)
            {
                foreach (NetworkSession session in pumped)
                    session.Update();
                if (condition())
                    return true;
                System.Threading.Thread.Sleep(5);
            }
            return false;
        }

        NetworkSession Host(int maxGamers = 4)
        {
            NetworkSession host = NetworkSession.Create(NetworkSessionType.SystemLink, 1, maxGamers);
            sessions.Add(host);
            return host;
        }

        AvailableNetworkSessionCollection Find(NetworkSession host)
        {
            IAsyncResult find = NetworkSession.BeginFind(NetworkSessionType.SystemLink, 1, null, null);
            Assert.True(PumpUntil(() => find.IsCompleted, host));
            return NetworkSession.EndFind(find);
        }

        NetworkSession Join(NetworkSession host)
        {
            IAsyncResult join = NetworkSession.BeginJoin(Find(host)[0], null, null);
            Assert.True(PumpUntil(() => join.IsCompleted, host));
            NetworkSession joiner = NetworkSession.EndJoin(join);
            sessions.Add(joiner);
            Assert.True(PumpUntil(() => host.AllGamers.Count == joiner.AllGamers.Count, host, joiner));
            return joiner;
        }

        [Fact]
        public void HostAndJoinerFindJoinAndListEachOther()
        {
            Assert.Empty(NetworkSession.Find(NetworkSessionType.SystemLink, 1));

            NetworkSession host = Host();
            List<NetworkGamer> joinedOnHost = new List<NetworkGamer>();
            host.GamerJoined += (sender, e) => joinedOnHost.Add(e.Gamer);

            AvailableNetworkSession found = Find(host).Single();
            Assert.Equal(host.Host.Gamertag, found.HostGamertag);
            Assert.Equal(1, found.CurrentGamerCount);
            Assert.Equal(3, found.OpenPublicGamerSlots);

            NetworkSession joiner = Join(host);
            Assert.False(joiner.IsHost);
            Assert.Equal(host.AllGamers.Select(g => g.Id), joiner.AllGamers.Select(g => g.Id));
            Assert.Equal(2, joiner.AllGamers.Select(g => g.Id).Distinct().Count());
            Assert.Equal(host.Host.Id, joiner.Host.Id);
            Assert.Equal(joiner.LocalGamers[0].Id, host.AllGamers.Single(g => !g.IsLocal).Id);
            Assert.Equal(host.AllGamers.Select(g => g.Id), joinedOnHost.Select(g => g.Id));
            Assert.Equal(2, Find(host).Single().CurrentGamerCount);
        }

        [Fact]
        public void DataArrivesWithItsSenderInOrder()
        {
            NetworkSession host = Host();
            NetworkSession joiner = Join(host);
            LocalNetworkGamer server = host.LocalGamers[0];
            LocalNetworkGamer client = joiner.LocalGamers[0];
            PacketWriter writer = new PacketWriter();
            PacketReader reader = new PacketReader();
            NetworkGamer sender;

            for (byte i = 0; i < 3; i++)
            {
                writer.Write(i);
                writer.Write(new Vector3(i, 2, 3));
                client.SendData(writer, SendDataOptions.InOrder, joiner.Host);
                Assert.Equal(0, writer.BaseStream.Length);
            }
            Assert.True(PumpUntil(() => server.IsDataAvailable, host));
            for (byte i = 0; i < 3; i++)
            {
                Assert.True(PumpUntil(() => server.IsDataAvailable, host));
                server.ReceiveData(reader, out sender);
                Assert.Equal(client.Id, sender.Id);
                Assert.False(sender.IsLocal);
                Assert.Equal(i, reader.ReadByte());
                Assert.Equal(new Vector3(i, 2, 3), reader.ReadVector3());
            }

            writer.Write(Quaternion.Identity);
            server.SendData(writer, SendDataOptions.Reliable);
            Assert.False(server.IsDataAvailable);
            Assert.True(PumpUntil(() => client.IsDataAvailable, joiner));
            client.ReceiveData(reader, out sender);
            Assert.Same(joiner.Host, sender);
            Assert.Equal(Quaternion.Identity, reader.ReadQuaternion());
        }

        [Fact]
        public void ReadinessStartAndEndOfGameReachTheJoiner()
        {
            NetworkSession host = Host();
            NetworkSession joiner = Join(host);
            int started = 0, ended = 0;
            joiner.GameStarted += (sender, e) => started++;
            joiner.GameEnded += (sender, e) => ended++;

            host.LocalGamers[0].IsReady = true;
            Assert.False(host.IsEveryoneReady);
            joiner.LocalGamers[0].IsReady = true;
            Assert.True(PumpUntil(() => host.IsEveryoneReady && joiner.IsEveryoneReady, host, joiner));
            Assert.Throws<InvalidOperationException>(() => joiner.StartGame());

            host.StartGame();
            Assert.True(PumpUntil(() => started == 1, host, joiner));
            Assert.Equal(NetworkSessionState.Playing, joiner.SessionState);

            host.EndGame();
            Assert.True(PumpUntil(() => ended == 1, host, joiner));
            Assert.Equal(NetworkSessionState.Lobby, joiner.SessionState);
            Assert.False(host.IsEveryoneReady || joiner.AllGamers.Any(g => g.IsReady));
        }

        [Fact]
        public void JoinerLeavingAndHostEndingRaiseTheirEvents()
        {
            NetworkSession host = Host(2);
            NetworkSession first = Join(host);
            NetworkGamer left = null;
            host.GamerLeft += (sender, e) => left = e.Gamer;

            AvailableNetworkSession full = Find(host).Single();
            Assert.Equal(0, full.OpenPublicGamerSlots);
            IAsyncResult join = NetworkSession.BeginJoin(full, null, null);
            Assert.True(PumpUntil(() => join.IsCompleted, host));
            NetworkSessionJoinException error = Assert.Throws<NetworkSessionJoinException>(() => NetworkSession.EndJoin(join));
            Assert.Equal(NetworkSessionJoinError.SessionFull, error.JoinError);

            byte firstId = first.LocalGamers[0].Id;
            first.Dispose();
            Assert.True(PumpUntil(() => left != null, host));
            Assert.Equal(firstId, left.Id);
            Assert.Single(host.AllGamers);

            NetworkSession second = Join(host);
            NetworkSessionEndReason? reason = null;
            second.SessionEnded += (sender, e) => reason = e.EndReason;
            host.Dispose();
            Assert.True(PumpUntil(() => reason != null, second));
            Assert.Equal(NetworkSessionEndReason.HostEndedSession, reason);
            Assert.Equal(NetworkSessionState.Ended, second.SessionState);
            Assert.Empty(NetworkSession.Find(NetworkSessionType.SystemLink, 1));
        }

        [Fact]
        public void LocalSessionHoldsSeveralLocalGamers()
        {
            NetworkSession session = NetworkSession.Create(NetworkSessionType.Local, 4, 4);
            sessions.Add(session);

            Assert.Equal(4, session.LocalGamers.Count);
            Assert.Equal(new[] { PlayerIndex.One, PlayerIndex.Two, PlayerIndex.Three, PlayerIndex.Four },
                         session.LocalGamers.Select(g => g.SignedInGamer.PlayerIndex));
            Assert.Equal(4, session.AllGamers.Select(g => g.Id).Distinct().Count());
            Assert.Same(session.LocalGamers[0], session.Host);

            PacketWriter writer = new PacketWriter();
            writer.Write(true);
            session.LocalGamers[1].SendData(writer, SendDataOptions.Reliable);
            Assert.Equal(new[] { true, false, true, true }, session.LocalGamers.Select(g => g.IsDataAvailable));

            session.LocalGamers[2].IsReady = true;
            session.StartGame();
            session.Update();
            Assert.Equal(NetworkSessionState.Playing, session.SessionState);
            Assert.True(session.LocalGamers[2].IsReady);
        }
    }
}
