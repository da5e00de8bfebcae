using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace PelteLio
{
    /// <summary>
    /// The local player's muzzle flash: short yellow puffs that fly along the shot.
    /// </summary>
    public class ShotParticles : ParticleSystem
    {
        public ShotParticles(ContentManager content, GraphicsDevice graphicsDevice)
            : base(content, graphicsDevice, "Textures/particle", 100)
        {
            duration = 0.25f;
            startSize = 2.0f;
            endSize = 6.0f;
            color = new Color(255, 200, 60);
            blendState = BlendState.Additive;
        }

        /// <summary>
        /// Adds count puffs moving with velocity; position is the eye, so they start 25 units
        /// ahead of it, at the muzzle.
        /// </summary>
        public void AddParticles(int count, Vector3 position, Vector3 velocity)
        {
            Vector3 muzzle = position + Vector3.Normalize(velocity) * 25.0f;

            for (int i = 0; i < count; i++)
                AddParticle(muzzle, velocity + RandomVector() * 10.0f);
        }

        public void DrawShotEffect(GameTime gameTime, Matrix view, Matrix projection)
        {
            UpdateParticles(gameTime);
            DrawParticles(view, projection);
        }
    }
}
