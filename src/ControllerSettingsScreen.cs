#region Using statements
using Microsoft.Xna.Framework;
#endregion

namespace PelteLio
{
    /// <summary>
    /// Lets the player who opened it invert the horizontal and vertical look axes. The values
    /// are kept in Program.invertedAxisX and Program.invertedAxisY, which Camera reads.
    /// </summary>
    class ControllerSettingsScreen : MenuScreen
    {
        #region Fields

        PlayerIndex player;

        MenuEntry invertedAxisXMenuEntry;
        MenuEntry invertedAxisYMenuEntry;

        #endregion

        #region Initialization


        /// <summary>
        /// Constructor for the settings of the given player.
        /// </summary>
        public ControllerSettingsScreen(PlayerIndex player)
            : base(Resources.ControllerSettings)
        {
            this.player = player;

            // Create our menu entries; their text is set below.
            invertedAxisXMenuEntry = new MenuEntry(string.Empty);
            invertedAxisYMenuEntry = new MenuEntry(string.Empty);
            MenuEntry back = new MenuEntry(Resources.Back);

            SetMenuEntryText();

            // Hook up menu event handlers.
            invertedAxisXMenuEntry.Selected += InvertedAxisXMenuEntrySelected;
            invertedAxisYMenuEntry.Selected += InvertedAxisYMenuEntrySelected;
            back.Selected += OnCancel;

            // Add entries to the menu.
            MenuEntries.Add(invertedAxisXMenuEntry);
            MenuEntries.Add(invertedAxisYMenuEntry);
            MenuEntries.Add(back);
        }


        #endregion

        #region Handle Input


        void SetMenuEntryText()
        {
            invertedAxisXMenuEntry.Text = "Invert X axis: " + (Program.invertedAxisX[(int)player] ? "on" : "off");
            invertedAxisYMenuEntry.Text = "Invert Y axis: " + (Program.invertedAxisY[(int)player] ? "on" : "off");
        }


        void InvertedAxisXMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            Program.invertedAxisX[(int)player] = !Program.invertedAxisX[(int)player];
            SetMenuEntryText();
        }


        void InvertedAxisYMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            Program.invertedAxisY[(int)player] = !Program.invertedAxisY[(int)player];
            SetMenuEntryText();
        }


        #endregion
    }
}
