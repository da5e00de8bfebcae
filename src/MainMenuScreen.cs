#region Using statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;
#endregion

namespace PelteLio
{
    /// <summary>
    /// The main menu is the first thing shown over the background screen. It leads to the
    /// single-player match, the split-screen lobby, System Link, the settings and the options,
    /// or ends the program.
    /// </summary>
    class MainMenuScreen : MenuScreen
    {
        #region Initialization


        /// <summary>
        /// Constructor fills in the menu contents.
        /// </summary>
        public MainMenuScreen()
            : base(Resources.MainMenu)
        {
            // Create our menu entries.
            MenuEntry singlePlayerMenuEntry = new MenuEntry(Resources.SinglePlayer);
            MenuEntry splitScreenMenuEntry = new MenuEntry(Resources.SplitScreenGame);
            MenuEntry systemLinkMenuEntry = new MenuEntry(Resources.SystemLink);
            MenuEntry settingsMenuEntry = new MenuEntry(Resources.Settings);
            MenuEntry optionsMenuEntry = new MenuEntry(Resources.Options);
            MenuEntry exitMenuEntry = new MenuEntry(Resources.Exit);

            // Hook up menu event handlers.
            singlePlayerMenuEntry.Selected += SinglePlayerMenuEntrySelected;
            splitScreenMenuEntry.Selected += SplitScreenMenuEntrySelected;
            systemLinkMenuEntry.Selected += SystemLinkMenuEntrySelected;
            settingsMenuEntry.Selected += SettingsMenuEntrySelected;
            optionsMenuEntry.Selected += OptionsMenuEntrySelected;
            // Exit ends the program the same way as backing out of this menu.
            exitMenuEntry.Selected += OnCancel;

            // Add entries to the menu.
            MenuEntries.Add(singlePlayerMenuEntry);
            MenuEntries.Add(splitScreenMenuEntry);
            MenuEntries.Add(systemLinkMenuEntry);
            MenuEntries.Add(settingsMenuEntry);
            MenuEntries.Add(optionsMenuEntry);
            MenuEntries.Add(exitMenuEntry);
        }


        #endregion

        #region Handle Input


        /// <summary>
        /// Starts a match without a network session, controlled by the player who chose it.
        /// </summary>
        void SinglePlayerMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            LoadingScreen.Load(ScreenManager, true, e.PlayerIndex, new NetworkGameScreen(null));
        }


        /// <summary>
        /// Creates a local session for up to four players on this machine and opens its lobby.
        /// </summary>
        void SplitScreenMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            try
            {
                NetworkSession session = NetworkSession.Create(NetworkSessionType.Local, 4, 4);

                ScreenManager.AddScreen(new SplitScreenLobby(session), null);
            }
            catch (NetworkException exception)
            {
                IMessageDisplay messageDisplay = (IMessageDisplay)ScreenManager.Game.Services.GetService(typeof(IMessageDisplay));

                messageDisplay.ShowMessage(exception.Message);
            }
        }


        /// <summary>
        /// Opens the menu that creates or finds a System Link session.
        /// </summary>
        void SystemLinkMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new CreateOrFindSessionScreen(), e.PlayerIndex);
        }


        void SettingsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new NetworkSettingsScreen(), e.PlayerIndex);
        }


        void OptionsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new OptionScreen(), e.PlayerIndex);
        }


        /// <summary>
        /// Backing out of the main menu ends the program.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            ScreenManager.Game.Exit();
        }


        #endregion
    }
}
