/*
 * Builds a flat textured quad for the GeometricPrimitive base class: four corners spanning
 * minPoint to maxPoint in X and Y at depth maxPoint.Z, two indexed triangles, and texture
 * coordinates scaled for tiling. The collected data then goes to InitializeTexturePrimitive.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Primitives3D
{
    /// <summary>
    /// A textured plane composed of two equal sized triangles with the same
    /// plane dimensions of X x Y.
    /// </summary>
    public class PlanePrimitive : GeometricPrimitive
    {
        public PlanePrimitive(GraphicsDevice graphicsDevice, Vector3 minPoint, Vector3 maxPoint, float texCoordScale) : base()
        {
            Vector3 topLeft = new Vector3(minPoint.X, minPoint.Y, maxPoint.Z);
            Vector3 topRight = new Vector3(minPoint.X, maxPoint.Y, maxPoint.Z);
            Vector3 bottomRight = new Vector3(maxPoint.X, maxPoint.Y, maxPoint.Z);
            Vector3 bottomLeft = new Vector3(maxPoint.X, minPoint.Y, maxPoint.Z);

            // Triangle 1.
            AddIndex(0);
            AddIndex(1);
            AddIndex(2);

            // Triangle 2.
            AddIndex(0);
            // Both triangles share vertices 0 and 2, the topLeft–bottomRight diagonal; index
            // numbers follow the order of the AddVertex calls below.
            AddIndex(2);
            AddIndex(3);

            // Add the vertices.
            Vector3 normal = new Vector3(0, 1, 0);
            // With texCoordScale 3, the coordinates run from 0 to 3, letting the texture repeat
            // three times along each edge.
            AddVertex(topLeft, normal, new Vector2(0,  1) * texCoordScale);
            AddVertex(topRight, normal, new Vector2(0,  0) * texCoordScale);
            AddVertex(bottomRight, normal, new Vector2(1,  0) * texCoordScale);
            AddVertex(bottomLeft, normal, new Vector2(1,  1) * texCoordScale);

            InitializeTexturePrimitive(graphicsDevice);
        }
    }
}
