using Microsoft.Xna.Framework;

namespace PelteLio
{
    /// <summary>
    /// Shows short messages over the screens (gamers joining or leaving, network errors).
    /// </summary>
    public interface IMessageDisplay : IDrawable, IUpdateable
    {
        void ShowMessage(string message, params object[] parameters);
    }
}
