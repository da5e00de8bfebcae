#region Using statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;
#endregion

namespace PelteLio
{
    /// <summary>
    /// The pause menu comes up over the match. Without a session it resumes or quits to the main
    /// menu; in a session the host may return everyone to the lobby or end the session, and a
    /// client may leave the session.
    /// </summary>
    class PauseMenuScreen : MenuScreen
    {
        #region Fields

        NetworkSession networkSession;

        #endregion

        #region Initialization


        /// <summary>
        /// Constructor; a null session means a single-player match.
        /// </summary>
        public PauseMenuScreen(NetworkSession networkSession)
            : base(Resources.Paused)
        {
            this.networkSession = networkSession;

            // The match stays drawn beneath this menu.
            IsPopup = true;

            // Resume simply closes the popup.
            MenuEntry resumeGameMenuEntry = new MenuEntry(Resources.ResumeGame);
            resumeGameMenuEntry.Selected += OnCancel;
            MenuEntries.Add(resumeGameMenuEntry);

            if (networkSession == null)
            {
                MenuEntry quitGameMenuEntry = new MenuEntry(Resources.QuitGame);
                quitGameMenuEntry.Selected += QuitGameMenuEntrySelected;
                MenuEntries.Add(quitGameMenuEntry);
            }
            else if (networkSession.IsHost)
            {
                MenuEntry returnToLobbyMenuEntry = new MenuEntry(Resources.ReturnToLobby);
                MenuEntry endSessionMenuEntry = new MenuEntry(Resources.EndSession);

                returnToLobbyMenuEntry.Selected += ReturnToLobbyMenuEntrySelected;
                endSessionMenuEntry.Selected += LeaveSessionMenuEntrySelected;

                MenuEntries.Add(returnToLobbyMenuEntry);
                MenuEntries.Add(endSessionMenuEntry);
            }
            else
            {
                MenuEntry leaveSessionMenuEntry = new MenuEntry(Resources.LeaveSession);
                leaveSessionMenuEntry.Selected += LeaveSessionMenuEntrySelected;
                MenuEntries.Add(leaveSessionMenuEntry);
            }
        }


        #endregion

        #region Handle Input


        /// <summary>
        /// Leaves the single-player match for the background and the main menu.
        /// </summary>
        void QuitGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            LoadingScreen.Load(ScreenManager, false, null, new BackgroundScreen(), new MainMenuScreen());
        }


        /// <summary>
        /// The host ends the game; the match screens of every machine then go back to the lobby.
        /// </summary>
        void ReturnToLobbyMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            if (networkSession.SessionState == NetworkSessionState.Playing)
                networkSession.EndGame();

            ExitScreen();
        }


        /// <summary>
        /// Ends the session (host) or leaves it (client) and goes back to the main menu.
        /// </summary>
        void LeaveSessionMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            networkSession.Dispose();

            // Removing a service that is not registered does nothing.
            ScreenManager.Game.Services.RemoveService(typeof(NetworkSession));

            LoadingScreen.Load(ScreenManager, false, null, new BackgroundScreen(), new MainMenuScreen());
        }


        #endregion

        #region Draw


        /// <summary>
        /// Darkens the match beneath before drawing the menu.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            base.Draw(gameTime);
        }


        #endregion
    }
}
