using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace PelteLio
{
    /// <summary>
    /// A tree placed from the vegetation map. Only its trunk collides; the crown is drawn
    /// alpha blended, so the trees are sorted back to front from the camera before drawing.
    /// </summary>
    public class Tree : Building, IComparable<Tree>
    {
        /// <summary>
        /// The camera the trees are sorted from; set before Array.Sort.
        /// </summary>
        public static Vector3 cameraPosition;

        public Tree(Vector3 position, Vector3 rotation, float scale)
            : base(position, rotation, scale)
        {
            CreateBoundingBoxes();
        }

        /// <summary>
        /// The trunk in model units (1.2 wide, 14 high from the foot), moved into world space
        /// with world. It is both the root box and the "wall" that stops players and bullets.
        /// </summary>
        public override void CreateBoundingBoxes()
        {
            boundingBoxesList = new List<CustomBoundingBox>(2);

            BoundingBox trunk = new BoundingBox(Vector3.Transform(new Vector3(-0.6f, 0.0f, -0.6f), world),
                                                Vector3.Transform(new Vector3(0.6f, 14.0f, 0.6f), world));

            boundingBoxesList.Add(new CustomBoundingBox("tree", trunk));
            boundingBoxesList.Add(new CustomBoundingBox("wall", trunk));
        }

        /// <summary>
        /// The tree farther from cameraPosition comes first.
        /// </summary>
        public int CompareTo(Tree other)
        {
            float distance = Vector3.DistanceSquared(world.Translation, cameraPosition);
            float otherDistance = Vector3.DistanceSquared(other.world.Translation, cameraPosition);

            return otherDistance.CompareTo(distance);
        }
    }
}
