using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PelteLio.GameDebugTools
{
    /// <summary>
    /// Shares a SpriteBatch, a font and a 1x1 white texture with debug components; they find it
    /// through the game services.
    /// </summary>
    public class DebugManager : DrawableGameComponent
    {
        private string debugFont;

        public SpriteBatch SpriteBatch { get; private set; }

        public Texture2D WhiteTexture { get; private set; }

        public SpriteFont DebugFont { get; private set; }

        public DebugManager(Game game, string debugFont)
            : base(game)
        {
            // Registered in the constructor so other components can get it during their own
            // initialization; only one DebugManager can be registered per Game.
            this.Game.Services.AddService(typeof(DebugManager), this); //adding manager as service for other components.
            this.debugFont = debugFont;
            // Does no update or draw of its own; it only supplies resources.
            this.Enabled = false; //disabling this component..it will be enabled if debug mode is set.
            this.Visible = false; //not to render me.. I will render could be number of components...
        }

        protected override void LoadContent()
        {
            this.SpriteBatch = new SpriteBatch(GraphicsDevice);
            this.DebugFont = this.Game.Content.Load<SpriteFont>(this.debugFont);

            // A 1x1 white pixel can be stretched and tinted to draw solid rectangles and lines.
            this.WhiteTexture = new Texture2D(this.GraphicsDevice, 1, 1);
            Color[] whiteTextureData = new Color[] { Color.White };
            this.WhiteTexture.SetData(whiteTextureData);

            base.LoadContent();
        }
    }
}
