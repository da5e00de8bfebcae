using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace PelteLio
{
    /// <summary>
    /// A set of particles that age, move and fade out, drawn as textured billboards facing the
    /// camera with a BasicEffect. The derived systems set how long a particle lives, its size,
    /// colour, gravity and blending, and how particles are added.
    /// </summary>
    public abstract class ParticleSystem
    {
        #region Fields

        private struct Particle
        {
            public Vector3 position;
            public Vector3 velocity;
            public float age;
        }

        private Particle[] particles;

        /// <summary>
        /// The live particles are the first particleCount slots of the array.
        /// </summary>
        private int particleCount;

        private GraphicsDevice graphicsDevice;
        private BasicEffect basicEffect;
        private VertexPositionColorTexture[] vertices;
        private short[] indices;

        /// <summary>Seconds a particle lives.</summary>
        protected float duration = 1.0f;

        /// <summary>Billboard size in world units at birth and at death.</summary>
        protected float startSize = 1.0f;
        protected float endSize = 1.0f;

        protected Color color = Color.White;

        /// <summary>Added to every particle's velocity each second.</summary>
        protected Vector3 gravity = Vector3.Zero;

        protected BlendState blendState = BlendState.AlphaBlend;

        protected Random random = new Random();

        #endregion

        #region Initialization

        /// <param name="textureName">The particle texture, white where the colour shows.</param>
        /// <param name="maxParticles">Particles added when this many are alive are dropped.</param>
        protected ParticleSystem(ContentManager content, GraphicsDevice graphicsDevice, string textureName, int maxParticles)
        {
            this.graphicsDevice = graphicsDevice;
            particles = new Particle[maxParticles];
            vertices = new VertexPositionColorTexture[maxParticles * 4];

            // Two triangles per particle over its four corners.
            indices = new short[maxParticles * 6];
            for (int i = 0; i < maxParticles; i++)
            {
                indices[i * 6 + 0] = (short)(i * 4 + 0);
                indices[i * 6 + 1] = (short)(i * 4 + 1);
                indices[i * 6 + 2] = (short)(i * 4 + 2);
                indices[i * 6 + 3] = (short)(i * 4 + 0);
                indices[i * 6 + 4] = (short)(i * 4 + 2);
                indices[i * 6 + 5] = (short)(i * 4 + 3);
            }

            basicEffect = new BasicEffect(graphicsDevice);
            basicEffect.TextureEnabled = true;
            basicEffect.VertexColorEnabled = true;
            basicEffect.Texture = content.Load<Texture2D>(textureName);
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// The number of live particles.
        /// </summary>
        public int ParticleCount
        {
            get { return particleCount; }
        }

        public void AddParticle(Vector3 position, Vector3 velocity)
        {
            if (particleCount == particles.Length)
                return;

            particles[particleCount].position = position;
            particles[particleCount].velocity = velocity;
            particles[particleCount].age = 0;
            particleCount++;
        }

        /// <summary>
        /// Ages and moves every particle; those older than duration are removed.
        /// </summary>
        protected void UpdateParticles(GameTime gameTime)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            for (int i = 0; i < particleCount; i++)
            {
                particles[i].age += elapsed;

                if (particles[i].age >= duration)
                {
                    // The last live particle takes the slot, so the same slot is looked at again.
                    particles[i] = particles[particleCount - 1];
                    particleCount--;
                    i--;
                }
                else
                {
                    particles[i].velocity += gravity * elapsed;
                    particles[i].position += particles[i].velocity * elapsed;
                }
            }
        }

        /// <summary>
        /// Draws every live particle as a square facing the camera, growing from startSize to
        /// endSize while its colour fades to nothing.
        /// </summary>
        protected void DrawParticles(Matrix view, Matrix projection)
        {
            if (particleCount == 0)
                return;

            Matrix cameraWorld = Matrix.Invert(view);
            Vector3 right = cameraWorld.Right;
            Vector3 up = cameraWorld.Up;

            for (int i = 0; i < particleCount; i++)
            {
                float life = particles[i].age / duration;
                float halfSize = MathHelper.Lerp(startSize, endSize, life) / 2;
                // The textures are premultiplied, so scaling every channel fades the particle.
                Color fadedColor = color * (1 - life);
                Vector3 center = particles[i].position;

                vertices[i * 4 + 0] = new VertexPositionColorTexture(center + (-right + up) * halfSize, fadedColor, new Vector2(0, 0));
                vertices[i * 4 + 1] = new VertexPositionColorTexture(center + (right + up) * halfSize, fadedColor, new Vector2(1, 0));
                vertices[i * 4 + 2] = new VertexPositionColorTexture(center + (right - up) * halfSize, fadedColor, new Vector2(1, 1));
                vertices[i * 4 + 3] = new VertexPositionColorTexture(center + (-right - up) * halfSize, fadedColor, new Vector2(0, 1));
            }

            // Particles are tested against the depth buffer but do not write it, so they do not
            // hide each other.
            graphicsDevice.BlendState = blendState;
            graphicsDevice.DepthStencilState = DepthStencilState.DepthRead;
            graphicsDevice.RasterizerState = RasterizerState.CullNone;

            basicEffect.World = Matrix.Identity;
            basicEffect.View = view;
            basicEffect.Projection = projection;

            foreach (EffectPass pass in basicEffect.CurrentTechnique.Passes)
            {
                pass.Apply();
                graphicsDevice.DrawUserIndexedPrimitives(PrimitiveType.TriangleList,
                    vertices, 0, particleCount * 4, indices, 0, particleCount * 2);
            }

            graphicsDevice.BlendState = BlendState.Opaque;
            graphicsDevice.DepthStencilState = DepthStencilState.Default;
            graphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;
        }

        /// <summary>
        /// A random vector with each component between -1 and 1.
        /// </summary>
        protected Vector3 RandomVector()
        {
            return new Vector3((float)random.NextDouble() * 2 - 1,
                               (float)random.NextDouble() * 2 - 1,
                               (float)random.NextDouble() * 2 - 1);
        }

        #endregion
    }
}
