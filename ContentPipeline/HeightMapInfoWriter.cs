// Writes HeightMapInfoContent in the order PelteLio.HeightMapInfoReader (src/Game1.cs) reads it:
// cell size, width, height, every height, then every normal, x outer and y inner.
#region Using Statements
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;
#endregion

namespace PelteLio.ContentPipeline
{
    [ContentTypeWriter]
    public class HeightMapInfoWriter : ContentTypeWriter<HeightMapInfoContent>
    {
        /// <summary>
        /// Normals are read with the bounds of Heights, so both arrays must have the same size; a
        /// 2×3 map writes 6 floats, then 6 normals.
        /// </summary>
        protected override void Write(ContentWriter output, HeightMapInfoContent value)
        {
            // Dimension 0 runs along world X and dimension 1 along world Z, matching the [x, y]
            // indexing of Heights.
            int width = value.Heights.GetLength(0);
            int height = value.Heights.GetLength(1);

            output.Write(value.CellSize);
            output.Write(width);
            output.Write(height);

            for (int x = 0; x < width; x++)
                for (int y = 0; y < height; y++)
                    output.Write(value.Heights[x, y]);

            for (int x = 0; x < width; x++)
                for (int y = 0; y < height; y++)
                    output.Write(value.Normals[x, y]);
        }

        /// <summary>
        /// Each string gives a type name and, after the comma, its assembly; renaming the reader,
        /// the runtime type or the game assembly means changing these strings too.
        /// </summary>
        public override string GetRuntimeReader(TargetPlatform targetPlatform)
        {
            return "PelteLio.HeightMapInfoReader, PelteLio";
        }

        public override string GetRuntimeType(TargetPlatform targetPlatform)
        {
            return "PelteLio.HeightMapInfo, PelteLio";
        }
    }
}
