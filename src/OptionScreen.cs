using Microsoft.Xna.Framework;

namespace PelteLio
{
    /// <summary>
    /// The options screen is brought up over the top of the main menu
    /// screen, and gives the user a chance to configure the game
    /// in various hopefully useful ways.
    /// </summary>
    class OptionScreen : MenuScreen
    {
        #region Initialization


        /// <summary>
        /// Constructor.
        /// </summary>
        public OptionScreen() : base(Resources.Options)
        {
            // Create our menu entries.
            MenuEntry GamePadControl = new MenuEntry(Resources.GamePadControl);
            MenuEntry KeyboardControl = new MenuEntry(Resources.KeyboardControl);
            MenuEntry ControllerSettings = new MenuEntry(Resources.ControllerSettings);
            MenuEntry AboutTheGame = new MenuEntry(Resources.AboutTheGame);
            MenuEntry back = new MenuEntry(Resources.Back);
			
            // Hook up menu event handlers.
            GamePadControl.Selected += GamePadControlMenuEntrySelected;
            KeyboardControl.Selected += KeyboardControlMenuEntrySelected;
            ControllerSettings.Selected += ControllerSettingsMenuEntrySelected;
            AboutTheGame.Selected += AboutTheGameMenuEntrySelected;
            // Back is wired to the same OnCancel handler that cancelling the screen uses.
            back.Selected += OnCancel;
            
            // Add entries to the menu.
            MenuEntries.Add(GamePadControl);
            MenuEntries.Add(KeyboardControl);
            // Entries are shown in the order they are added, which keeps Back last.
            MenuEntries.Add(ControllerSettings);
            MenuEntries.Add(AboutTheGame);
            MenuEntries.Add(back);
        }


		/// <summary>
		/// Event handler for when the your GamePad Control is selected.
		/// (Controller Type)
		/// </summary>
		void GamePadControlMenuEntrySelected(object sender, PlayerIndexEventArgs e)
		{
			// Each sub-screen is added with the index of the player who selected the entry.
			ScreenManager.AddScreen(new GamePadControlScreen(), e.PlayerIndex);
		}

		/// <summary>
		/// Event handler for when the keyboard control is selected.
		/// (Controller Type)
		/// </summary>
		void KeyboardControlMenuEntrySelected(object sender, PlayerIndexEventArgs e)
		{
			ScreenManager.AddScreen(new KeyboardControlScreen(), e.PlayerIndex);
		}

		/// <summary>
		/// Event handler for when the your Controller Settings is selected.
		/// (Controller Settings)
		/// </summary>
		void ControllerSettingsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
		{
			// Unlike the other sub-screens, this one also gets the player index in its
			// constructor.
			ScreenManager.AddScreen(new ControllerSettingsScreen(e.PlayerIndex), e.PlayerIndex);
		}

		void AboutTheGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
		{
			ScreenManager.AddScreen(new AboutTheGameScreen(), e.PlayerIndex);
		}

        #endregion
    }
}
