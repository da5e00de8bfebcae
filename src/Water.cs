/*
 * Renders a flat, animated water surface. The constructor sets the sun, color and wave values,
 * then Initialize builds a row-major grid mesh in GPU buffers through GenTriGrid. LoadContent then
 * loads the textures and the Water effect and sets its constant parameters once. Update scrolls
 * two wave-map offsets each frame, and Draw sends those offsets, the camera position and the
 * combined matrix to the effect before drawing every pass of its current technique.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
namespace PelteLio
{
    public class Water
    {
        /// <summary>
        /// Width and Height count vertices, not cells, so the defaults give a 64 by 64 cell grid;
        /// only Initialize reads them.
        /// </summary>
        public int Width = 65;
        public int Height = 65;
        /// <summary>
        /// Distance between neighbouring vertices on both X and Z; with 64 cells this makes the
        /// grid 19200 units across.
        /// </summary>
        public float CellSpacing = 300.0f;

        ContentManager myContentManager;
        GraphicsDevice myGraphicsDevice;

        VertexBuffer mVertexBuffer;
        IndexBuffer mIndexBuffer;

        Effect mEffect;
        /// <summary>
        /// Built from the constructor's position; LoadContent sends it to the effect once, while
        /// Draw multiplies it into WorldViewProj each frame.
        /// </summary>
        public Matrix World;

        public Texture2D refractionMap;   // Include sandfloor
        public Texture2D reflectionMap;   // Include skybox

        Texture mWaveMap0;
        Texture mWaveMap1;

        // For water bumps: Pure XNA example
        public Vector2 WaveMapOffset0;
        /// <summary>
        /// Texture-space scroll amounts for the two wave maps, advanced by Update and sent to the
        /// effect in every Draw.
        /// </summary>
        public Vector2 WaveMapOffset1;

        public Vector2 WaveMapVelocity0;
        public Vector2 WaveMapVelocity1;
        /// <summary>
        /// Sent to the effect as TexScale only in LoadContent, so later changes do not reach the
        /// shader.
        /// </summary>
        public float WaveMapScale = 2.0f;

        // For water color
        public Vector4 WaterColor;

        // For sun reflection
        public Vector4 SunColor;
        /// <summary>
        /// Like the color and factor values around it, this is read only in LoadContent, where it
        /// is normalized, so its length does not matter.
        /// </summary>
        public Vector3 SunDirection;
        public float SunFactor;
        public float SunPower;

        private int mNumVertices;
        private int mNumTris;

        public Water(ContentManager myContentManager, GraphicsDevice myGraphicsDevice, Vector3 position)
        {

            this.myContentManager = myContentManager;
            this.myGraphicsDevice = myGraphicsDevice;

            WaveMapVelocity0 = new Vector2(0.01f, 0.01f);
            WaveMapVelocity1 = new Vector2(-0.01f, 0.01f);
            WaterColor = new Vector4(0.737f, 0.831f, 0.901f, 1.0f);

            // For sun reflection
            SunColor = new Vector4(1.0f, 0.8f, 0.4f, 1.0f);
            SunDirection = new Vector3(-5.6f, -1.0f, -20.5f);
            SunFactor = 6.0f;
            SunPower = 250.0f;

            World = Matrix.CreateTranslation(position);

            

            // Both must run before Draw, which uses the buffers and the effect they create.
            Initialize();
            LoadContent();
        }




        public void Initialize()
        {
            // For the default 65 by 65 grid this gives 4225 vertices and 64 * 64 * 2 = 8192
            // triangles.
            mNumVertices = Width * Height;
            mNumTris = (Width - 1) * (Height - 1) * 2;

            // Build vertex buffer
            VertexPositionTexture[] verts = new VertexPositionTexture[mNumVertices];

            Vector3[] tri_verts;
            int[] indices;

            GenTriGrid(Height, Width,
                CellSpacing, CellSpacing, Vector3.Zero, out tri_verts, out indices);

            // Set the position and texture coordinates
            for (int i = 0; i < Height; i++)
            {
                for (int j = 0; j < Width; j++)
                {
                    int index = i * Width + j;
                    verts[index].Position = tri_verts[index];
                    // Coordinates run from 0 to (n-1)/n, so with 65 columns the last column gets
                    // 64/65 rather than 1.
                    verts[index].TextureCoordinate =
                        new Vector2((float)j / Width, (float)i / Height);
                }
            }

            // A second call replaces the buffers of the first.
            if (mVertexBuffer != null) mVertexBuffer.Dispose();
            if (mIndexBuffer != null) mIndexBuffer.Dispose();

            mVertexBuffer = new VertexBuffer(myGraphicsDevice,
                VertexPositionTexture.VertexDeclaration, verts.Length,
                BufferUsage.None);
            mVertexBuffer.SetData(verts);

            mIndexBuffer = new IndexBuffer(myGraphicsDevice,
                IndexElementSize.ThirtyTwoBits, indices.Length, BufferUsage.None);

            mIndexBuffer.SetData(indices);
        }

        protected void LoadContent()
        {
            mWaveMap0 = myContentManager.Load<Texture2D>("Textures/wave0");
            mWaveMap1 = myContentManager.Load<Texture2D>("Textures/wave1");

            refractionMap = myContentManager.Load<Texture2D>("Textures/sandRefraction");
            reflectionMap = myContentManager.Load<Texture2D>("Textures/skyReflection");

            mEffect = myContentManager.Load<Effect>("Effects/Water");
            if (mEffect != null)
            {
                mEffect.CurrentTechnique = mEffect.Techniques["WaterTech"];

                // Only values that do not change are set here; offsets and matrices that change
                // per frame are set in Draw.
                mEffect.Parameters["WaveMap0"].SetValue(mWaveMap0);
                mEffect.Parameters["WaveMap1"].SetValue(mWaveMap1);
                mEffect.Parameters["TexScale"].SetValue(WaveMapScale);   // specify the number of times the textures maps are repeated per grid

                mEffect.Parameters["WaterColor"].SetValue(WaterColor);
                mEffect.Parameters["SunColor"].SetValue(SunColor);
                mEffect.Parameters["SunDirection"].SetValue(Vector3.Normalize(SunDirection));
                mEffect.Parameters["SunFactor"].SetValue(SunFactor);
                mEffect.Parameters["SunPower"].SetValue(SunPower);

                mEffect.Parameters["World"].SetValue(World);

                mEffect.Parameters["ReflectMap"].SetValue(reflectionMap);
                mEffect.Parameters["RefractMap"].SetValue(refractionMap);
            }
        }

        public void Update(GameTime gameTime)
        {

            // Update water maps
            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;
            // At the default speed of 0.01 per second an offset component reaches 1.0 after about
            // 100 seconds and is then set back to 0, not to the leftover fraction.
            WaveMapOffset0 += WaveMapVelocity0 * dt;
            WaveMapOffset1 += WaveMapVelocity1 * dt;

            if (WaveMapOffset0.X >= 1.0f || WaveMapOffset0.X <= -1.0f)
                WaveMapOffset0.X = 0.0f;
            if (WaveMapOffset1.X >= 1.0f || WaveMapOffset1.X <= -1.0f)
                WaveMapOffset1.X = 0.0f;
            if (WaveMapOffset0.Y >= 1.0f || WaveMapOffset0.Y <= -1.0f)
                WaveMapOffset0.Y = 0.0f;
            if (WaveMapOffset1.Y >= 1.0f || WaveMapOffset1.Y <= -1.0f)
                WaveMapOffset1.Y = 0.0f;
        }

        public void Draw(GameTime gameTime, Vector3 cameraPosition, Matrix viewProj)
        {
            // Culling is off so the surface shows from above and below; the end of Draw sets
            // counter-clockwise culling back rather than the state that was active before.
            myGraphicsDevice.RasterizerState = RasterizerState.CullNone;

            // Set effect parameters
            mEffect.Parameters["WaveMapOffset0"].SetValue(WaveMapOffset0);
            mEffect.Parameters["WaveMapOffset1"].SetValue(WaveMapOffset1);

            mEffect.Parameters["WorldViewProj"].SetValue(World * viewProj);

            mEffect.Parameters["EyePos"].SetValue(cameraPosition);

            // First set the vertex and index buffer
            myGraphicsDevice.SetVertexBuffer(mVertexBuffer);
            myGraphicsDevice.Indices = mIndexBuffer;

            // Loop over every pass and draw the mesh
            foreach (EffectPass pass in mEffect.CurrentTechnique.Passes)
            {
                pass.Apply();

                // Draws mNumTris triangles from the index buffer, with vertex indices allowed from
                // 0 to mNumVertices - 1.
                myGraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList,
                    0, 0, mNumVertices, 0, mNumTris);
            }

            myGraphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;
        }

        private void GenTriGrid(int numVertRows, int numVertCols, float dx, float dz,
            Vector3 center, out Vector3[] verts, out int[] indices)
        {
            int numVertices = numVertRows * numVertCols;

            int numCellRows = numVertRows - 1;
            int numCellCols = numVertCols - 1;

            int numTris = numCellRows * numCellCols * 2;

            // Example with 65 by 65 vertices and 300 spacing: width and depth are 19200, so X runs
            // from -9600 to 9600 and Z from 9600 down to -9600 as rows advance.
            float width = (float)numCellCols * dx;
            float depth = (float)numCellRows * dz;

            verts = new Vector3[numVertices];

            float xOffset = -width * 0.5f;
            float zOffset = depth * 0.5f;

            int k = 0;
            for (float i = 0.0f; i < numVertRows; i++)
            {
                for (float j = 0.0f; j < numVertCols; j++)
                {
                    verts[k] = new Vector3(0.0f, 0.0f, 0.0f);

                    verts[k].X = j * dx + xOffset;
                    verts[k].Z = -i * dz + zOffset;
                    verts[k].Y = 0.0f;

                    // Initialize passes Vector3.Zero, so this translation leaves the vertices in
                    // place; placement in the world comes from World instead.
                    Matrix T = Matrix.CreateTranslation(center);

                    verts[k] = Vector3.Transform(verts[k], T);

                    ++k; // Next vertex
                }
            }

            indices = new int[numTris * 3];

            k = 0;
            for (int i = 0; i < numCellRows; i++)
            {
                for (int j = 0; j < numCellCols; j++)
                {
                    // Each cell becomes two triangles sharing its diagonal; for cell (0,0) with 65
                    // columns these are vertices 0, 1, 65 and 65, 1, 66.
                    indices[k] = i * numVertCols + j;
                    indices[k + 1] = i * numVertCols + j + 1;
                    indices[k + 2] = (i + 1) * numVertCols + j;

                    indices[k + 3] = (i + 1) * numVertCols + j;
                    indices[k + 4] = i * numVertCols + j + 1;
                    indices[k + 5] = (i + 1) * numVertCols + j + 1;

                    k += 6; // next quad
                }
            }


        }

    }
}
