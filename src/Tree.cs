using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace PelteLio
{
    // SKELETON
    public class Tree : Building, IComparable<Tree>
    {
        public static Vector3 cameraPosition;

        public Tree(Vector3 position, Vector3 rotation, float scale)
            : base(position, rotation, scale)
        {
        }

        public override void CreateBoundingBoxes()
        {
        }

        public int CompareTo(Tree other)
        {
            return 0;
        }
    }
}
