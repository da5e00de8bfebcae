// The height data of a terrain at build time, stored in the terrain model's Tag and written by
// HeightMapInfoWriter for PelteLio.HeightMapInfoReader.
#region Using Statements
using Microsoft.Xna.Framework;
#endregion

namespace PelteLio.ContentPipeline
{
    public class HeightMapInfoContent
    {
        /// <summary>Heights by [x, y]: x along world X, y along world Z.</summary>
        public float[,] Heights { get; private set; }

        public Vector3[,] Normals { get; private set; }

        public float CellSize { get; private set; }

        public HeightMapInfoContent(float[,] heights, Vector3[,] normals, float cellSize)
        {
            Heights = heights;
            Normals = normals;
            CellSize = cellSize;
        }
    }
}
