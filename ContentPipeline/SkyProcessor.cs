// Sky processor: from a sky texture (.bmp) builds SkyContent, a closed cylinder of unit radius
// around the origin (texture wrapped once round it, v = 0 at the top) and the texture, written
// by SkyWriter for PelteLio.SkyReader.
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;
using Microsoft.Xna.Framework.Content.Pipeline.Processors;
#endregion

namespace PelteLio.ContentPipeline
{
    [ContentProcessor(DisplayName = "Sky Processor - PelteLio")]
    public class SkyProcessor : ContentProcessor<TextureContent, SkyContent>
    {
        const int Segments = 32;
        const float Top = 1;
        const float Bottom = -1;

        public override SkyContent Process(TextureContent input, ContentProcessorContext context)
        {
            MeshBuilder builder = MeshBuilder.StartMesh("sky");

            // Ring positions: top i, bottom Segments + i; then the two cap centres.
            for (int i = 0; i < Segments; i++)
            {
                float angle = MathHelper.TwoPi * i / Segments;
                builder.CreatePosition((float)Math.Cos(angle), Top, (float)Math.Sin(angle));
            }
            for (int i = 0; i < Segments; i++)
            {
                float angle = MathHelper.TwoPi * i / Segments;
                builder.CreatePosition((float)Math.Cos(angle), Bottom, (float)Math.Sin(angle));
            }
            int topCentre = builder.CreatePosition(0, Top, 0);
            int bottomCentre = builder.CreatePosition(0, Bottom, 0);

            builder.SetMaterial(new BasicMaterialContent());
            int texCoord = builder.CreateVertexChannel<Vector2>(VertexChannelNames.TextureCoordinate(0));

            for (int i = 0; i < Segments; i++)
            {
                int next = (i + 1) % Segments;
                float u0 = (float)i / Segments;
                float u1 = (float)(i + 1) / Segments;

                // Side, seen from inside (the sky is drawn without culling anyway).
                AddTriangle(builder, texCoord, i, new Vector2(u0, 0), next, new Vector2(u1, 0), Segments + i, new Vector2(u0, 1));
                AddTriangle(builder, texCoord, next, new Vector2(u1, 0), Segments + next, new Vector2(u1, 1), Segments + i, new Vector2(u0, 1));

                // Caps take the texture's top and bottom rows.
                AddTriangle(builder, texCoord, topCentre, new Vector2(u0, 0), next, new Vector2(u1, 0), i, new Vector2(u0, 0));
                AddTriangle(builder, texCoord, bottomCentre, new Vector2(u0, 1), Segments + i, new Vector2(u0, 1), Segments + next, new Vector2(u1, 1));
            }

            SkyContent sky = new SkyContent();
            sky.Model = context.Convert<MeshContent, ModelContent>(builder.FinishMesh(), "ModelProcessor");
            sky.Texture = context.Convert<TextureContent, TextureContent>(input, "TextureProcessor");
            return sky;
        }

        static void AddTriangle(MeshBuilder builder, int texCoord, int a, Vector2 uvA, int b, Vector2 uvB, int c, Vector2 uvC)
        {
            builder.SetVertexChannelData(texCoord, uvA);
            builder.AddTriangleVertex(a);
            builder.SetVertexChannelData(texCoord, uvB);
            builder.AddTriangleVertex(b);
            builder.SetVertexChannelData(texCoord, uvC);
            builder.AddTriangleVertex(c);
        }
    }
}
