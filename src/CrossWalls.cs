/*
 * Defines a building made of two walls that cross at the local origin, each 300 units long, 20
 * thick and 140 high. The constructor turns these local extents into world-space collision boxes
 * once, through the world matrix inherited from Building, while CreateCubes builds matching render
 * geometry that stays in local space.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Primitives3D;

namespace PelteLio
{
    public class CrossWalls : Building
    {
        public CrossWalls(Vector3 position, Vector3 rotation, float scale)
                                                  : base(position, rotation, scale)
        {
            // The boxes are computed from world as it stands at construction and are not rebuilt
            // elsewhere in this class.
            CreateBoundingBoxes();

        }

        public override void CreateBoundingBoxes()
        {
            boundingBoxesList = new List<CustomBoundingBox>(3);

            Matrix boxMatrix = world;
            // The outer box covers the whole 300 by 300 footprint. Each box is built from two
            // transformed corners only, so it is axis aligned in world space and spans just those
            // two points.
            boundingBoxesList.Add(new CustomBoundingBox("structure", BoundingBox.CreateFromPoints(new[] { Vector3.Transform(new Vector3(-150.0f, 0, -150.0f), boxMatrix),
                                                                                               Vector3.Transform(new Vector3(150.0f, 140.0f, 150.0f), boxMatrix) })));

            // This wall runs along X and is 20 thick on Z.
            boundingBoxesList.Add(new CustomBoundingBox("wall", BoundingBox.CreateFromPoints(new[] { Vector3.Transform(new Vector3(-150.0f, 0, -10.0f), boxMatrix),
                                                                                               Vector3.Transform(new Vector3(150.0f, 140.0f, 10.0f), boxMatrix) })));

            // This wall runs along Z and crosses the first one at the origin.
            boundingBoxesList.Add(new CustomBoundingBox("wall", BoundingBox.CreateFromPoints(new[] { Vector3.Transform(new Vector3(-10.0f, 0, -150.0f), boxMatrix),
                                                                                               Vector3.Transform(new Vector3(10.0f, 140.0f, 150.0f), boxMatrix) })));
        }

        /// <summary>
        /// Static and built in local coordinates with texture scale 0.6; the cubes match the two
        /// wall boxes but carry no placement of their own.
        /// </summary>
        public static List<CubePrimitive> CreateCubes(GraphicsDevice graphicsDevice)
        {
            List<CubePrimitive> universalCubesList = new List<CubePrimitive>(2);
            float texCoordScale = 0.6f;
            /**Creating visual cubes**/
            universalCubesList.Add(new CubePrimitive(graphicsDevice, new Vector3(-150.0f, 0, -10.0f), new Vector3(150.0f, 140.0f, 10.0f), texCoordScale));

            // These cubes have the same extents as the two wall boxes; there is no cube for the
            // outer structure box.
            universalCubesList.Add(new CubePrimitive(graphicsDevice, new Vector3(-10.0f, 0, -150.0f), new Vector3(10.0f, 140.0f, 150.0f), texCoordScale));

            return universalCubesList;
        }

    }
}
