#region Using Statements
using System;
using Microsoft.Xna.Framework;
#endregion

namespace PelteLio
{
    /// <summary>
    /// The heights and normals of a terrain, read from the terrain model's Tag. The grid is
    /// centred on the origin, one sample every cellSize units along X and Z; between samples the
    /// height and normal are interpolated from the four surrounding samples.
    /// </summary>
    public class HeightMapInfo
    {
        #region Fields

        private float terrainCellSize;
        private float[,] heights;
        private Vector3[,] normals;

        /// <summary>World position of sample [0, 0].</summary>
        private Vector3 heightmapPosition;

        private float heightmapWidth;
        private float heightmapHeight;

        #endregion

        public HeightMapInfo(float[,] heights, Vector3[,] normals, float terrainCellSize)
        {
            if (heights == null)
                throw new ArgumentNullException("heights");
            if (normals == null)
                throw new ArgumentNullException("normals");

            this.terrainCellSize = terrainCellSize;
            this.heights = heights;
            this.normals = normals;

            heightmapWidth = (heights.GetLength(0) - 1) * terrainCellSize;
            heightmapHeight = (heights.GetLength(1) - 1) * terrainCellSize;

            heightmapPosition.X = -(heights.GetLength(0) - 1) / 2 * terrainCellSize;
            heightmapPosition.Z = -(heights.GetLength(1) - 1) / 2 * terrainCellSize;
        }

        /// <summary>
        /// Whether a point lies over the terrain.
        /// </summary>
        public bool IsOnHeightmap(Vector3 position)
        {
            Vector3 positionOnHeightmap = position - heightmapPosition;

            return (positionOnHeightmap.X > 0 &&
                    positionOnHeightmap.X < heightmapWidth &&
                    positionOnHeightmap.Z > 0 &&
                    positionOnHeightmap.Z < heightmapHeight);
        }

        public void GetHeight(Vector3 position, out float height)
        {
            Vector3 normal;
            GetHeightAndNormal(position, out height, out normal);
        }

        /// <summary>
        /// Height and normal of the terrain under a point that lies over it.
        /// </summary>
        public void GetHeightAndNormal(Vector3 position, out float height, out Vector3 normal)
        {
            Vector3 positionOnHeightmap = position - heightmapPosition;

            int left = (int)positionOnHeightmap.X / (int)terrainCellSize;
            int top = (int)positionOnHeightmap.Z / (int)terrainCellSize;

            // Stay inside the grid, so a point on the far edge uses the last cell.
            left = Math.Max(0, Math.Min(left, heights.GetLength(0) - 2));
            top = Math.Max(0, Math.Min(top, heights.GetLength(1) - 2));

            float xNormalized = (positionOnHeightmap.X % terrainCellSize) / terrainCellSize;
            float zNormalized = (positionOnHeightmap.Z % terrainCellSize) / terrainCellSize;

            float topHeight = MathHelper.Lerp(heights[left, top], heights[left + 1, top], xNormalized);
            float bottomHeight = MathHelper.Lerp(heights[left, top + 1], heights[left + 1, top + 1], xNormalized);
            height = MathHelper.Lerp(topHeight, bottomHeight, zNormalized);

            Vector3 topNormal = Vector3.Lerp(normals[left, top], normals[left + 1, top], xNormalized);
            Vector3 bottomNormal = Vector3.Lerp(normals[left, top + 1], normals[left + 1, top + 1], xNormalized);
            normal = Vector3.Lerp(topNormal, bottomNormal, zNormalized);
            normal.Normalize();
        }
    }
}
