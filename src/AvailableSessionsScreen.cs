#region Using statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;
#endregion

namespace PelteLio
{
    /// <summary>
    /// Lists the System Link sessions that a search found; selecting one joins it and opens its
    /// lobby. A failed join shows its error and goes back to the System Link menu.
    /// </summary>
    class AvailableSessionsScreen : MenuScreen
    {
        #region Fields

        private AvailableNetworkSessionCollection availableSessions;

        #endregion

        #region Initialization


        /// <summary>
        /// Constructor: one entry per session, or a "No Sessions Found" entry that does nothing,
        /// then Back.
        /// </summary>
        public AvailableSessionsScreen(AvailableNetworkSessionCollection availableSessions)
            : base(Resources.FindSessions)
        {
            this.availableSessions = availableSessions;

            foreach (AvailableNetworkSession availableSession in availableSessions)
            {
                // For example "Join Player 1 (1/8)": the gamers in it out of all its slots.
                MenuEntry sessionEntry = new MenuEntry(string.Format(Resources.JoinSession,
                    availableSession.HostGamertag, availableSession.CurrentGamerCount,
                    availableSession.CurrentGamerCount + availableSession.OpenPublicGamerSlots));

                sessionEntry.Selected += (sender, e) => JoinSession(availableSession);
                MenuEntries.Add(sessionEntry);
            }

            if (availableSessions.Count == 0)
                MenuEntries.Add(new MenuEntry(Resources.NoSessionsFound));

            MenuEntry back = new MenuEntry(Resources.Back);
            back.Selected += OnCancel;
            MenuEntries.Add(back);
        }


        public override void UnloadContent()
        {
            availableSessions.Dispose();
        }


        #endregion

        #region Handle Input


        /// <summary>
        /// Starts joining a session; the busy screen shows until the join is over.
        /// </summary>
        void JoinSession(AvailableNetworkSession availableSession)
        {
            try
            {
                IAsyncResult asyncResult = NetworkSession.BeginJoin(availableSession, null, null);

                NetworkBusyScreen busyScreen = new NetworkBusyScreen(asyncResult);
                busyScreen.OperationCompleted += JoinSessionOperationCompleted;
                ScreenManager.AddScreen(busyScreen, ControllingPlayer);
            }
            catch (Exception exception)
            {
                CreateOrFindSessionScreen.ShowError(ScreenManager, exception);
                ExitScreen();
            }
        }


        void JoinSessionOperationCompleted(object sender, OperationCompletedEventArgs e)
        {
            try
            {
                NetworkSession networkSession = NetworkSession.EndJoin(e.AsyncResult);

                CreateOrFindSessionScreen.EnterSession(ScreenManager, networkSession);
            }
            catch (Exception exception)
            {
                // The list may be out of date, so the player goes back to search again.
                CreateOrFindSessionScreen.ShowError(ScreenManager, exception);
                ExitScreen();
            }
        }


        #endregion
    }
}
