#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PelteLio;
#endregion

namespace Primitives3D
{
    /// <summary>
    /// Base class for textured primitives. A subclass adds its vertices and indices, then calls
    /// InitializeTexturePrimitive to build the device buffers. DrawTextureVerts draws the shape
    /// once per building of one type, at that building's world matrix.
    /// </summary>
    public abstract class GeometricPrimitive
    {
        #region Fields

        private List<VertexPositionNormalTexture> vertices = new List<VertexPositionNormalTexture>();
        private List<ushort> indices = new List<ushort>();

        private VertexBuffer vertexBuffer;
        private IndexBuffer indexBuffer;
        private BasicEffect basicEffect;

        #endregion

        #region Initialization

        protected void AddVertex(Vector3 position, Vector3 normal, Vector2 textureCoordinate)
        {
            vertices.Add(new VertexPositionNormalTexture(position, normal, textureCoordinate));
        }

        protected void AddIndex(int index)
        {
            if (index > ushort.MaxValue)
                throw new ArgumentOutOfRangeException("index");

            indices.Add((ushort)index);
        }

        public int VertexCount
        {
            get { return vertices.Count; }
        }

        public int IndexCount
        {
            get { return indices.Count; }
        }

        protected void InitializeTexturePrimitive(GraphicsDevice graphicsDevice)
        {
            vertexBuffer = new VertexBuffer(graphicsDevice, typeof(VertexPositionNormalTexture),
                                            vertices.Count, BufferUsage.None);
            vertexBuffer.SetData(vertices.ToArray());

            indexBuffer = new IndexBuffer(graphicsDevice, IndexElementSize.SixteenBits, indices.Count, BufferUsage.None);
            indexBuffer.SetData(indices.ToArray());

            basicEffect = new BasicEffect(graphicsDevice);
            basicEffect.EnableDefaultLighting();
            basicEffect.PreferPerPixelLighting = false;
            basicEffect.TextureEnabled = true;
        }

        #endregion

        #region Draw

        /// <summary>
        /// Draws the primitive, textured and lit, at the world matrix of each building whose type
        /// is named typeName among the first count buildings of the list.
        /// </summary>
        public void DrawTextureVerts(List<Building> buildings, string typeName, int count,
                                     Matrix view, Matrix projection, Texture2D texture)
        {
            GraphicsDevice graphicsDevice = basicEffect.GraphicsDevice;

            graphicsDevice.SetVertexBuffer(vertexBuffer);
            graphicsDevice.Indices = indexBuffer;

            basicEffect.View = view;
            basicEffect.Projection = projection;
            basicEffect.Texture = texture;

            // The maps pass their building count: the buildings come first in the list, the
            // trees after them are never looked at.
            for (int i = 0; i < count && i < buildings.Count; i++)
            {
                if (buildings[i].GetType().Name != typeName)
                    continue;

                basicEffect.World = buildings[i].world;
                foreach (EffectPass pass in basicEffect.CurrentTechnique.Passes)
                {
                    pass.Apply();
                    graphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, indices.Count / 3);
                }
            }
        }

        #endregion
    }
}
