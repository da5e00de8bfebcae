/*
 * Builds a box mesh between two corner points as six quads, four vertices each, every corner
 * taking each coordinate from either minPoint or maxPoint. Each quad is queued through the base
 * class's AddIndex and AddVertex as two triangles, with texture coordinates scaled by
 * texCoordScale. The constructor then passes the device to InitializeTexturePrimitive.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Primitives3D
{
	/// <summary>
	/// Has no fields of its own; all geometry goes to the base class from the constructor.
	/// </summary>
	public class CubePrimitive : GeometricPrimitive
	{
		/// <summary>
		/// Example: minPoint (0,0,0) and maxPoint (1,2,3) give the back-face corners (0,0,3),
		/// (0,2,3), (1,2,3) and (1,0,3).
		/// </summary>
		public CubePrimitive(
			GraphicsDevice graphicsDevice,
			Vector3 minPoint, Vector3 maxPoint,
			float texCoordScale)
		{
			// Create the back face.
            Vector3 one = new Vector3(minPoint.X, minPoint.Y, maxPoint.Z);
            // All four corners of this face share Z = maxPoint.Z.
            Vector3 two = new Vector3(minPoint.X, maxPoint.Y, maxPoint.Z);
            Vector3 three = new Vector3(maxPoint.X, maxPoint.Y, maxPoint.Z);
            Vector3 four = new Vector3(maxPoint.X, minPoint.Y, maxPoint.Z);

			// Indices 0 to 3 name the four vertices added just below; both triangles use corners 0
			// and 2, so the quad is split along that diagonal.
			AddIndex(0); AddIndex(1); AddIndex(2);
			AddIndex(0); AddIndex(2); AddIndex(3);
			// Texture coordinates run from 0 to texCoordScale, e.g. a scale of 3 gives (0,3),
			// (0,0), (3,0) and (3,3) for the four corners.
			AddVertex(one, new Vector3(0, 1, 0), new Vector2(0, 1) * texCoordScale);
			AddVertex(two, new Vector3(0, 1, 0), new Vector2(0, 0) * texCoordScale);
			AddVertex(three, new Vector3(0, 1, 0), new Vector2(1, 0) * texCoordScale);
			AddVertex(four, new Vector3(0, 1, 0), new Vector2(1, 1) * texCoordScale);

			// Create the front face.
            one = new Vector3(maxPoint.X, minPoint.Y, minPoint.Z);
            two = new Vector3(maxPoint.X, maxPoint.Y, minPoint.Z);
            three = new Vector3(minPoint.X, maxPoint.Y, minPoint.Z);
            four = new Vector3(minPoint.X, minPoint.Y, minPoint.Z);


			// Each face's indices start at four times the number of faces built before it, here 4
			// to 7, so reordering the face blocks means renumbering every later index.
			AddIndex(4); AddIndex(5); AddIndex(6);
			AddIndex(4); AddIndex(6); AddIndex(7);
			AddVertex(one, new Vector3(0, 1, 0), new Vector2(0, 1) * texCoordScale);
			AddVertex(two, new Vector3(0, 1, 0), new Vector2(0, 0) * texCoordScale);
			AddVertex(three, new Vector3(0, 1, 0), new Vector2(1, 0) * texCoordScale);
			AddVertex(four, new Vector3(0, 1, 0), new Vector2(1, 1) * texCoordScale);

			// Create the top face.
            one = new Vector3(minPoint.X, minPoint.Y, minPoint.Z);
            two = new Vector3(minPoint.X, maxPoint.Y, minPoint.Z);
            three = new Vector3(minPoint.X, maxPoint.Y, maxPoint.Z);
            four = new Vector3(minPoint.X, minPoint.Y, maxPoint.Z);


			AddIndex(8); AddIndex(9); AddIndex(10);
			AddIndex(8); AddIndex(10); AddIndex(11);
			AddVertex(one, new Vector3(0, 1, 0), new Vector2(0, 1) * texCoordScale);
			AddVertex(two, new Vector3(0, 1, 0), new Vector2(0, 0) * texCoordScale);
			AddVertex(three, new Vector3(0, 1, 0), new Vector2(1, 0) * texCoordScale);
			AddVertex(four, new Vector3(0, 1, 0), new Vector2(1, 1) * texCoordScale);

			// Create the bottom face.
            one = new Vector3(maxPoint.X, maxPoint.Y, maxPoint.Z);
            two = new Vector3(maxPoint.X, maxPoint.Y, minPoint.Z);
            three = new Vector3(maxPoint.X, minPoint.Y, minPoint.Z);
            four = new Vector3(maxPoint.X, minPoint.Y, maxPoint.Z);


			AddIndex(12); AddIndex(13); AddIndex(14);
			AddIndex(12); AddIndex(14); AddIndex(15);
			// This face starts its texture coordinates at (0,0) instead of (0,1), so its texture
			// runs around the corners in a different order from the other faces.
			AddVertex(one, new Vector3(1, 0, 0), new Vector2(0, 0) * texCoordScale);
			AddVertex(two, new Vector3(1, 0, 0), new Vector2(1, 0) * texCoordScale);
			AddVertex(three, new Vector3(1, 0, 0), new Vector2(1, 1) * texCoordScale);
			AddVertex(four, new Vector3(1, 0, 0), new Vector2(0, 1) * texCoordScale);

			// Create the left face.
            one = new Vector3(minPoint.X, maxPoint.Y, maxPoint.Z);
            two = new Vector3(minPoint.X, maxPoint.Y, minPoint.Z);
            three = new Vector3(maxPoint.X, maxPoint.Y, minPoint.Z);
            four = new Vector3(maxPoint.X, maxPoint.Y, maxPoint.Z);
			AddIndex(16); AddIndex(17); AddIndex(18);
			AddIndex(16); AddIndex(18); AddIndex(19);
			AddVertex(one, new Vector3(0, 1, 0), new Vector2(0, 1) * texCoordScale);
			AddVertex(two, new Vector3(0, 1, 0), new Vector2(0, 0) * texCoordScale);
			AddVertex(three, new Vector3(0, 1, 0), new Vector2(1, 0) * texCoordScale);
			AddVertex(four, new Vector3(0, 1, 0), new Vector2(1, 1) * texCoordScale);

			// Create the right face.
            one = new Vector3(minPoint.X, minPoint.Y, maxPoint.Z);
            two = new Vector3(maxPoint.X, minPoint.Y, maxPoint.Z);
            three = new Vector3(maxPoint.X, minPoint.Y, minPoint.Z);
            four = new Vector3(minPoint.X, minPoint.Y, minPoint.Z);

			AddIndex(20); AddIndex(21); AddIndex(22);
			AddIndex(20); AddIndex(22); AddIndex(23);
			AddVertex(one, new Vector3(0, 1, 0), new Vector2(0, 1) * texCoordScale);
			AddVertex(two, new Vector3(0, 1, 0), new Vector2(0, 0) * texCoordScale);
			AddVertex(three, new Vector3(0, 1, 0), new Vector2(1, 0) * texCoordScale);
			AddVertex(four, new Vector3(0, 1, 0), new Vector2(1, 1) * texCoordScale);

			// Runs only after all 24 vertices and 36 indices have been queued.
			InitializeTexturePrimitive(graphicsDevice);
		}
	}
}
