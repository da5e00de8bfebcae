#region Using statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;
#endregion

namespace PelteLio
{
    /// <summary>
    /// The System Link menu: creates a session and opens its lobby, or finds the sessions on the
    /// network and lists them. It also sets up a session that was created or joined for the rest
    /// of its life (EnterSession) and turns network errors into their messages (ShowError).
    /// </summary>
    class CreateOrFindSessionScreen : MenuScreen
    {
        #region Fields

        /// <summary>
        /// One gamer per program; a session holds up to eight programs.
        /// </summary>
        public const int maxLocalGamers = 1;
        public const int maxGamers = 8;

        #endregion

        #region Initialization


        /// <summary>
        /// Constructor.
        /// </summary>
        public CreateOrFindSessionScreen() : base(Resources.SystemLink)
        {
            // Create our menu entries.
            MenuEntry createSession = new MenuEntry(Resources.CreateSession);
            MenuEntry findSessions = new MenuEntry(Resources.FindSessions);
            MenuEntry back = new MenuEntry(Resources.Back);

            // Hook up menu event handlers.
            createSession.Selected += CreateSessionMenuEntrySelected;
            findSessions.Selected += FindSessionsMenuEntrySelected;
            back.Selected += OnCancel;

            // Add entries to the menu.
            MenuEntries.Add(createSession);
            MenuEntries.Add(findSessions);
            MenuEntries.Add(back);
        }


        #endregion

        #region Handle Input


        /// <summary>
        /// Creates a System Link session with this program as its host and opens its lobby.
        /// </summary>
        void CreateSessionMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            try
            {
                NetworkSession networkSession = NetworkSession.Create(NetworkSessionType.SystemLink,
                                                                      maxLocalGamers, maxGamers);

                EnterSession(ScreenManager, networkSession);
            }
            catch (Exception exception)
            {
                ShowError(ScreenManager, exception);
            }
        }


        /// <summary>
        /// Starts looking for sessions; the busy screen shows until the search is over.
        /// </summary>
        void FindSessionsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            try
            {
                IAsyncResult asyncResult = NetworkSession.BeginFind(NetworkSessionType.SystemLink,
                                                                    maxLocalGamers, null, null);

                NetworkBusyScreen busyScreen = new NetworkBusyScreen(asyncResult);
                busyScreen.OperationCompleted += FindSessionsOperationCompleted;
                ScreenManager.AddScreen(busyScreen, ControllingPlayer);
            }
            catch (Exception exception)
            {
                ShowError(ScreenManager, exception);
            }
        }


        /// <summary>
        /// Lists the sessions found, or shows why the search failed and stays on this menu.
        /// </summary>
        void FindSessionsOperationCompleted(object sender, OperationCompletedEventArgs e)
        {
            try
            {
                AvailableNetworkSessionCollection availableSessions = NetworkSession.EndFind(e.AsyncResult);

                ScreenManager.AddScreen(new AvailableSessionsScreen(availableSessions), ControllingPlayer);
            }
            catch (Exception exception)
            {
                ShowError(ScreenManager, exception);
            }
        }


        #endregion

        #region Session set up


        /// <summary>
        /// Makes a created or joined session the game's NetworkSession service, hooks the events
        /// that matter for as long as it lives and opens its lobby. Gamers joining or leaving and
        /// the end of the session show their message; the end of a game while a match screen
        /// runs takes this program back to the lobby (the host returning everyone from the pause
        /// menu).
        /// </summary>
        public static void EnterSession(ScreenManager screenManager, NetworkSession networkSession)
        {
            screenManager.Game.Services.AddService(typeof(NetworkSession), networkSession);

            IMessageDisplay messageDisplay = (IMessageDisplay)screenManager.Game.Services.GetService(typeof(IMessageDisplay));

            // Local gamers join with the session itself, so only the others are announced.
            networkSession.GamerJoined += (sender, e) =>
            {
                if (!e.Gamer.IsLocal)
                    messageDisplay.ShowMessage(Resources.MessageGamerJoined, e.Gamer.Gamertag);
            };

            networkSession.GamerLeft += (sender, e) =>
            {
                if (!e.Gamer.IsLocal)
                    messageDisplay.ShowMessage(Resources.MessageGamerLeft, e.Gamer.Gamertag);
            };

            // Only the others see the session end; the lobby or the match screen then sees the
            // Ended state and takes the player to the main menu.
            string hostGamertag = networkSession.Host.Gamertag;
            string localGamertag = networkSession.LocalGamers[0].Gamertag;

            networkSession.SessionEnded += (sender, e) =>
            {
                switch (e.EndReason)
                {
                    case NetworkSessionEndReason.HostEndedSession:
                        messageDisplay.ShowMessage(Resources.ErrorHostEndedSession);
                        break;
                    case NetworkSessionEndReason.RemovedByHost:
                        messageDisplay.ShowMessage(Resources.ErrorRemovedByHost, localGamertag);
                        break;
                    case NetworkSessionEndReason.ClientSignedOut:
                        messageDisplay.ShowMessage(Resources.ErrorGamerPrivilege, localGamertag);
                        break;
                    default:
                        messageDisplay.ShowMessage(Resources.ErrorDisconnected, hostGamertag);
                        break;
                }
            };

            LoadingScreen.Load(screenManager, false, null, new BackgroundScreen(), new LobbyScreen(networkSession));
        }


        /// <summary>
        /// Shows the message of a failed network operation.
        /// </summary>
        public static void ShowError(ScreenManager screenManager, Exception exception)
        {
            IMessageDisplay messageDisplay = (IMessageDisplay)screenManager.Game.Services.GetService(typeof(IMessageDisplay));

            messageDisplay.ShowMessage(GetErrorMessage(exception));
        }


        public static string GetErrorMessage(Exception exception)
        {
            NetworkSessionJoinException joinException = exception as NetworkSessionJoinException;

            if (joinException != null)
            {
                switch (joinException.JoinError)
                {
                    case NetworkSessionJoinError.SessionFull:
                        return Resources.ErrorSessionFull;
                    case NetworkSessionJoinError.SessionNotFound:
                        return Resources.ErrorSessionNotFound;
                    case NetworkSessionJoinError.SessionNotJoinable:
                        return Resources.ErrorSessionNotJoinable;
                }
            }

            if (exception is NetworkException)
                return Resources.ErrorNetwork;

            return Resources.ErrorUnknown;
        }


        #endregion
    }
}
