// Terrain processor: turns a heightmap .bmp into a Model whose Tag is the height data
// (HeightMapInfoContent, read at run time by PelteLio.HeightMapInfoReader as HeightMapInfo).
// One sample per pixel, CellSize units apart, the grid centred on the origin; the red channel
// gives the height, (red / 255 - 1) * Bumpiness, so terrains lie between -Bumpiness and 0.
//
// Vertex layout (what Effects/TerrainEffect reads), in this order:
//   Position           Vector3   usage Position, index 0
//   Normal             Vector3   usage Normal, index 0
//   TextureCoordinate0 Vector2   usage TextureCoordinate, index 0: tiles once every TextureTiles cells
//   TextureCoordinate1 Vector4   usage TextureCoordinate, index 1: blend weights of xTexture0..3
//                                (x road, y sand, z grass, w rock), summing to 1
// Sand lies below SandHeight, rock on slopes steeper than RockSlope, grass elsewhere; no road.
#region Using Statements
using System;
using System.ComponentModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;
using Microsoft.Xna.Framework.Content.Pipeline.Processors;
#endregion

namespace PelteLio.ContentPipeline
{
    [ContentProcessor(DisplayName = "Terrain Processor - PelteLio")]
    public class TerrainProcessor : ContentProcessor<TextureContent, ModelContent>
    {
        [DefaultValue(100f)]
        public float CellSize { get; set; } = 100f;

        [DefaultValue(1000f)]
        public float Bumpiness { get; set; } = 1000f;

        [DefaultValue(8f)]
        public float TextureTiles { get; set; } = 8f;

        [DefaultValue(-280f)]
        public float SandHeight { get; set; } = -280f;

        /// <summary>Normal Y below which the ground is rock.</summary>
        [DefaultValue(0.85f)]
        public float RockSlope { get; set; } = 0.85f;

        public override ModelContent Process(TextureContent input, ContentProcessorContext context)
        {
            input.ConvertBitmapType(typeof(PixelBitmapContent<Color>));
            PixelBitmapContent<Color> bitmap = (PixelBitmapContent<Color>)input.Faces[0][0];
            int width = bitmap.Width;
            int height = bitmap.Height;

            float[,] heights = new float[width, height];
            for (int x = 0; x < width; x++)
                for (int y = 0; y < height; y++)
                    heights[x, y] = (bitmap.GetPixel(x, y).R / 255f - 1) * Bumpiness;

            Vector3[,] normals = new Vector3[width, height];
            for (int x = 0; x < width; x++)
                for (int y = 0; y < height; y++)
                {
                    float left = heights[Math.Max(x - 1, 0), y];
                    float right = heights[Math.Min(x + 1, width - 1), y];
                    float back = heights[x, Math.Max(y - 1, 0)];
                    float front = heights[x, Math.Min(y + 1, height - 1)];
                    normals[x, y] = Vector3.Normalize(new Vector3(left - right, 2 * CellSize, back - front));
                }

            MeshBuilder builder = MeshBuilder.StartMesh("terrain");
            Vector3 corner = new Vector3(-(width - 1) / 2 * CellSize, 0, -(height - 1) / 2 * CellSize);

            // Positions are numbered y * width + x.
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    builder.CreatePosition(corner + new Vector3(x * CellSize, heights[x, y], y * CellSize));

            builder.SetMaterial(new BasicMaterialContent());
            int normal = builder.CreateVertexChannel<Vector3>(VertexChannelNames.Normal(0));
            int texCoord = builder.CreateVertexChannel<Vector2>(VertexChannelNames.TextureCoordinate(0));
            int weights = builder.CreateVertexChannel<Vector4>(VertexChannelNames.TextureCoordinate(1));

            // Two triangles per cell, clockwise seen from above (XNA's front faces).
            int[] corners = { 0, 0, 1, 0, 0, 1, 1, 0, 1, 1, 0, 1 };
            for (int y = 0; y < height - 1; y++)
                for (int x = 0; x < width - 1; x++)
                    for (int i = 0; i < corners.Length; i += 2)
                    {
                        int vx = x + corners[i];
                        int vy = y + corners[i + 1];
                        builder.SetVertexChannelData(normal, normals[vx, vy]);
                        builder.SetVertexChannelData(texCoord, new Vector2(vx, vy) / TextureTiles);
                        builder.SetVertexChannelData(weights, TextureWeights(heights[vx, vy], normals[vx, vy]));
                        builder.AddTriangleVertex(vy * width + vx);
                    }

            ModelContent model = context.Convert<MeshContent, ModelContent>(builder.FinishMesh(), "ModelProcessor");
            model.Tag = new HeightMapInfoContent(heights, normals, CellSize);
            return model;
        }

        Vector4 TextureWeights(float height, Vector3 normal)
        {
            float sand = MathHelper.Clamp((SandHeight + 40 - height) / 80, 0, 1);
            float rock = MathHelper.Clamp((RockSlope - normal.Y) / 0.1f, 0, 1) * (1 - sand);
            return new Vector4(0, sand, 1 - sand - rock, rock);
        }
    }
}
