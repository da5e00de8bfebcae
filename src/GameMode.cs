namespace PelteLio
{
    /// <summary>
    /// Values of Program.gameMode that the maps compare against.
    /// </summary>
    public static class GameMode
    {
        /// <summary>Assault: the mode played for barrels.</summary>
        public const byte ASSAULT = 0;
    }
}
