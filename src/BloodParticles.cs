using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace PelteLio
{
    /// <summary>
    /// Dark red drops that burst out of a hit soldier and fall.
    /// </summary>
    public class BloodParticles : ParticleSystem
    {
        public BloodParticles(ContentManager content, GraphicsDevice graphicsDevice)
            : base(content, graphicsDevice, "Textures/particle", 400)
        {
            duration = 1.5f;
            startSize = 2.0f;
            endSize = 5.0f;
            color = new Color(140, 0, 0);
            gravity = new Vector3(0, -60.0f, 0);
        }

        /// <summary>
        /// Adds count drops at position, each thrown in a random direction and a little upwards.
        /// </summary>
        public void AddParticles(int count, Vector3 position)
        {
            for (int i = 0; i < count; i++)
                AddParticle(position, RandomVector() * 40.0f + new Vector3(0, 20.0f, 0));
        }

        public void DrawBloodEffect(GameTime gameTime, Matrix view, Matrix projection)
        {
            UpdateParticles(gameTime);
            DrawParticles(view, projection);
        }
    }
}
