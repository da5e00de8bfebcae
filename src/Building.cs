/*
 * Abstract base for structures that carry labelled collision boxes, which each subclass fills in
 * CreateBoundingBoxes.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace PelteLio
{
    public abstract class Building : Structure
    {
        public List<CustomBoundingBox> boundingBoxesList;

        public Building(Vector3 position, Vector3 rotation, float scale)
            : base(position, rotation, scale)
        {
        }

        public abstract void CreateBoundingBoxes();
    }
}
