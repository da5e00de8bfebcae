/*
 * Describes one barrack in two forms: twelve labelled collision boxes placed in world space, and a
 * static set of eleven cube primitives in model coordinates. The constructor builds the boxes once
 * from the inherited world matrix. CreateCubes needs no instance. Its cubes follow the same wall
 * layout as the boxes, but it drops the enclosing "building" box and uses slightly different
 * floor, wall and roof heights.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using SkinnedModelLibrary;
using Microsoft.Xna.Framework.Graphics.PackedVector;
namespace PelteLio
{
    public class Barack : Building
    {
        public Barack(Vector3 position, Vector3 rotation, float scale)
            : base(position, rotation, scale)
        {
            // The boxes are computed here and stored, so if world changes later they keep the old
            // placement until CreateBoundingBoxes runs again.
            CreateBoundingBoxes();
        }


        /// <summary>
        /// Each box comes from two opposite model-space corners, both transformed by world.
        /// CreateFromPoints takes their per-axis minimum and maximum, so every box is axis-aligned
        /// in world space. The first box, labelled building, encloses the whole structure: x -220
        /// to 220, y -40 to 130, z -110 to 120.
        /// </summary>
        public override void CreateBoundingBoxes() 
        {
            // Replaces any earlier list, and the twelve boxes below fill its capacity. The front
            // wall at z 90 to 110 has a gap between x -140 and -50. The back wall at z -110 to -90
            // leaves openings at heights 40 to 80 on both sides of a post at x -20 to 20.
            boundingBoxesList = new List<CustomBoundingBox>(12);

            //cube 1
            boundingBoxesList.Add(new CustomBoundingBox("building", BoundingBox.CreateFromPoints(new[] { Vector3.Transform(new Vector3(-220, -40, -110), world), Vector3.Transform(new Vector3(220, 130, 120),world) })));
            //cube 2
            boundingBoxesList.Add(new CustomBoundingBox("wall", BoundingBox.CreateFromPoints(new[] { Vector3.Transform(new Vector3(-210, -40, 90), world), Vector3.Transform(new Vector3(-140, 110, 110), world) })));
            //cube 3
            boundingBoxesList.Add(new CustomBoundingBox("wall", BoundingBox.CreateFromPoints(new[] { Vector3.Transform(new Vector3(-50, -40, 90), world), Vector3.Transform(new Vector3(210, 110, 110), world) })));
            //cube 4
            boundingBoxesList.Add(new CustomBoundingBox("wall", BoundingBox.CreateFromPoints(new[] { Vector3.Transform(new Vector3(190, -40, -90), world), Vector3.Transform(new Vector3(210, 110, 90), world) })));
            //cube 5
            boundingBoxesList.Add(new CustomBoundingBox("wall", BoundingBox.CreateFromPoints(new[] { Vector3.Transform(new Vector3(-210, -40, -90), world), Vector3.Transform(new Vector3(-190, 110, 90), world) })));
            //cube 6
            boundingBoxesList.Add(new CustomBoundingBox("wall", BoundingBox.CreateFromPoints(new[] { Vector3.Transform(new Vector3(-210, -40, -110), world), Vector3.Transform(new Vector3(-150, 110, -90), world) })));
            //cube 7
            boundingBoxesList.Add(new CustomBoundingBox("wall", BoundingBox.CreateFromPoints(new[] { Vector3.Transform(new Vector3(-150, -40, -110), world), Vector3.Transform(new Vector3(150, 40, -90), world) })));
            //cube 8
            boundingBoxesList.Add(new CustomBoundingBox("wall", BoundingBox.CreateFromPoints(new[] { Vector3.Transform(new Vector3(-20, 40, -110), world), Vector3.Transform(new Vector3(20, 80, -90), world) })));
            //cube 9
            boundingBoxesList.Add(new CustomBoundingBox("wall", BoundingBox.CreateFromPoints(new[] { Vector3.Transform(new Vector3(-150, 80, -110), world), Vector3.Transform(new Vector3(150, 110, -90), world) })));
            //cube 10
            boundingBoxesList.Add(new CustomBoundingBox("wall", BoundingBox.CreateFromPoints(new[] { Vector3.Transform(new Vector3(150, -40, -110), world), Vector3.Transform(new Vector3(210, 110, -90), world) })));
      
          
            //cube 11
            boundingBoxesList.Add(new CustomBoundingBox("roof", BoundingBox.CreateFromPoints(new[] { Vector3.Transform(new Vector3(-220, 110, -120), world), Vector3.Transform(new Vector3(220, 130, 120), world) })));

            //cube 12
            boundingBoxesList.Add(new CustomBoundingBox("floor", BoundingBox.CreateFromPoints(new[] { Vector3.Transform(new Vector3(-200, -40, -100), world), Vector3.Transform(new Vector3(200, 0, 100), world) })));
        }

        //used to determine how many cubePrimitives the body has
        public static List<Primitives3D.CubePrimitive> CreateCubes(GraphicsDevice graphicsDevice)
        {
            // Floor comes first, then roof, then the wall pieces in the same order as the wall
            // boxes. No world transform is applied, so nothing here places the cubes in the world.
            List<Primitives3D.CubePrimitive> cubeList = new List<Primitives3D.CubePrimitive>(11);

            // One texture-coordinate scale is shared by every cube.
            float texCoordScale = 1f;

            //cube 1
            cubeList.Add(new Primitives3D.CubePrimitive(graphicsDevice, new Vector3(-200, -60, -100), new Vector3(200, 0, 100), texCoordScale));
            //cube 2
            cubeList.Add(new Primitives3D.CubePrimitive(graphicsDevice, new Vector3(-220, 110, -120), new Vector3(220, 140, 120), texCoordScale));
            //cube 3
            cubeList.Add(new Primitives3D.CubePrimitive(graphicsDevice, new Vector3(-210, -20, 90), new Vector3(-140, 110, 110), texCoordScale));
            //cube 4
            cubeList.Add(new Primitives3D.CubePrimitive(graphicsDevice, new Vector3(-50, -20, 90), new Vector3(210, 110, 110), texCoordScale));
            //cube 5
            cubeList.Add(new Primitives3D.CubePrimitive(graphicsDevice, new Vector3(190, -20, -90), new Vector3(210, 110, 90), texCoordScale));
            //cube 6
            cubeList.Add(new Primitives3D.CubePrimitive(graphicsDevice, new Vector3(-210, -20, -90), new Vector3(-190, 110, 90), texCoordScale));
            //cube 7
            cubeList.Add(new Primitives3D.CubePrimitive(graphicsDevice, new Vector3(-210, -20, -110), new Vector3(-150, 110, -90), texCoordScale));

            //cube 8
            cubeList.Add(new Primitives3D.CubePrimitive(graphicsDevice, new Vector3(-150, -20, -110), new Vector3(150, 40, -90), texCoordScale));
            //cube 9
            cubeList.Add(new Primitives3D.CubePrimitive(graphicsDevice, new Vector3(-20, 40, -110), new Vector3(20, 80, -90), texCoordScale));
            //cube 10
            cubeList.Add(new Primitives3D.CubePrimitive(graphicsDevice, new Vector3(-150, 80, -110), new Vector3(150, 110, -90), texCoordScale));
           
            //cube 11
            cubeList.Add(new Primitives3D.CubePrimitive(graphicsDevice, new Vector3(150, -20, -110), new Vector3(210, 110, -90), texCoordScale));



            // Each call builds a new list of new primitives, and the class caches none of them.
            return cubeList;
        }




    }
}
