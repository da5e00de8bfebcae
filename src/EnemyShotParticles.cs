using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace PelteLio
{
    /// <summary>
    /// The muzzle flash of another player's weapon, seen from the local camera.
    /// </summary>
    public class EnemyShotParticles : ParticleSystem
    {
        public EnemyShotParticles(ContentManager content, GraphicsDevice graphicsDevice)
            : base(content, graphicsDevice, "Textures/particle", 100)
        {
            duration = 0.25f;
            startSize = 3.0f;
            endSize = 8.0f;
            color = new Color(255, 200, 60);
            blendState = BlendState.Additive;
        }

        /// <summary>
        /// Adds count puffs at the muzzle, flying 200 units a second along direction.
        /// </summary>
        public void AddParticles(int count, Vector3 position, Vector3 direction)
        {
            for (int i = 0; i < count; i++)
                AddParticle(position, direction * 200.0f + RandomVector() * 10.0f);
        }

        public void UpdateEnemyShotEffect(GameTime gameTime)
        {
            UpdateParticles(gameTime);
        }

        public void DrawEnemyShotEffect(GameTime gameTime, Matrix view, Matrix projection)
        {
            DrawParticles(view, projection);
        }
    }
}
