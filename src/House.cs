/*
 * Describes one house both as labelled collision boxes and as cubes to draw. CreateBoundingBoxes
 * moves fixed model-space corners with the inherited world matrix and stores one outer box
 * labelled "house", seven labelled "wall" and one labelled "floor". The Camera's movement code
 * pushes back from "wall" hits, stands the player on "floor", and treats other hits as being
 * inside a building. CreateCubes builds the visible pieces, which mostly follow the same corners.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;


namespace PelteLio
{
    public class House : Building
    {

        /// <summary>
        /// Building of type "house"
        /// </summary>
        /// <param name="position"></param>
        /// <param name="rotation"></param>
        /// <param name="scale"></param>
        public House(Vector3 position, Vector3 rotation, float scale)
            : base(position, rotation, scale)
        {
            // Runs after the base constructor, so the boxes use world as it stands at that point.
            CreateBoundingBoxes();
        }

        // SET INDIVIDUALIZED BOUNDINGS BOXES FOR THIS OBJECT
        public override void CreateBoundingBoxes()
        {
            // Capacity 9 matches the nine boxes added below.
            boundingBoxesList = new List<CustomBoundingBox>(9);

            Matrix matrix = world;
            // Corners are transformed one by one and the box is made from both, so rotations of
            // multiples of 90 degrees give the exact box; other angles would need all eight.
            boundingBoxesList.Add(new CustomBoundingBox("house", BoundingBox.CreateFromPoints(new[] { Vector3.Transform(new Vector3(-576, -32, -320), matrix), Vector3.Transform(new Vector3(320, 320, 320), matrix) })));

            // Walls are 32 units thick and reach height 320, the top of the outer box.
            boundingBoxesList.Add(new CustomBoundingBox("wall", BoundingBox.CreateFromPoints(new[] { Vector3.Transform(new Vector3(-544, -32, -288), matrix), Vector3.Transform(new Vector3(-512, 320, 288), matrix) })));
            boundingBoxesList.Add(new CustomBoundingBox("wall", BoundingBox.CreateFromPoints(new[] { Vector3.Transform(new Vector3(-512, -32, -288), matrix), Vector3.Transform(new Vector3(288, 320, -256), matrix) })));

            // This wall and the next leave a gap along z 224..288 between x -160 and 0.
            boundingBoxesList.Add(new CustomBoundingBox("wall", BoundingBox.CreateFromPoints(new[] { Vector3.Transform(new Vector3(0, -32, 224), matrix), Vector3.Transform(new Vector3(256, 320, 288), matrix) })));
            boundingBoxesList.Add(new CustomBoundingBox("wall", BoundingBox.CreateFromPoints(new[] { Vector3.Transform(new Vector3(-512, -32, 224), matrix), Vector3.Transform(new Vector3(-160, 320, 288), matrix) })));
            // Starts at y 0, the top of the floor, rather than -32 like the other walls.
            boundingBoxesList.Add(new CustomBoundingBox("wall", BoundingBox.CreateFromPoints(new[] { Vector3.Transform(new Vector3(-256, 0, -95), matrix), Vector3.Transform(new Vector3(-224, 320, 260), matrix) })));
            boundingBoxesList.Add(new CustomBoundingBox("wall", BoundingBox.CreateFromPoints(new[] { Vector3.Transform(new Vector3(256, -32, 224), matrix), Vector3.Transform(new Vector3(288, 320, 288), matrix) })));
            // Together with the box above, this leaves a gap in the wall at x 256..288 between z
            // 64 and 224.
            boundingBoxesList.Add(new CustomBoundingBox("wall", BoundingBox.CreateFromPoints(new[] { Vector3.Transform(new Vector3(256, -32, -288), matrix), Vector3.Transform(new Vector3(288, 320, 64), matrix) })));

            // The transformed Max.Y of this box is the height at which the Camera stands the
            // player.
            boundingBoxesList.Add(new CustomBoundingBox("floor", BoundingBox.CreateFromPoints(new[] { Vector3.Transform(new Vector3(-512, -32, -256), matrix), Vector3.Transform(new Vector3(256, 0, 256), matrix) })));
        }

        /// <summary>
        /// Cubes in untransformed model space that draw the house over its boxes; the last argument
        /// scales the texture coordinates.
        /// </summary>
        public static List<Primitives3D.CubePrimitive> CreateCubes(GraphicsDevice graphicsDevice)
        {
            List<Primitives3D.CubePrimitive> cubePrimitives = new List<Primitives3D.CubePrimitive>(9);

            float wallTexCoordScale = 0.2f;

            // The drawn floor reaches 30 units deeper than its collision box, down to -62, with
            // texture scale 1.
            cubePrimitives.Add(new Primitives3D.CubePrimitive(graphicsDevice, new Vector3(-512, -32 - 30, -256), new Vector3(256, 0, 256), 1));

            // The roof slab spans 256 to 340 over the whole outer footprint, so the drawn walls
            // stop at 256 while their collision boxes go up to 320.
            cubePrimitives.Add(new Primitives3D.CubePrimitive(graphicsDevice, new Vector3(-576, 256, -320), new Vector3(320, 320 + 20, 320), 0.5f));

            // This drawn wall spans z -256..256, narrower than its collision box at -288..288.
            cubePrimitives.Add(new Primitives3D.CubePrimitive(graphicsDevice, new Vector3(-544, -32, -256), new Vector3(-512, 256, 256), wallTexCoordScale));
            cubePrimitives.Add(new Primitives3D.CubePrimitive(graphicsDevice, new Vector3(-512, -32, -288), new Vector3(256, 256, -256), wallTexCoordScale));

            cubePrimitives.Add(new Primitives3D.CubePrimitive(graphicsDevice, new Vector3(0, -32, 224), new Vector3(256, 256, 288), wallTexCoordScale));
            cubePrimitives.Add(new Primitives3D.CubePrimitive(graphicsDevice, new Vector3(-512, -32, 224), new Vector3(-160, 256, 288), wallTexCoordScale));
            cubePrimitives.Add(new Primitives3D.CubePrimitive(graphicsDevice, new Vector3(-256, 0, -95), new Vector3(-224, 256, 260), wallTexCoordScale));

            // Drawn only from z 224 to 256, while its collision box runs to 288.
            cubePrimitives.Add(new Primitives3D.CubePrimitive(graphicsDevice, new Vector3(256, -32, 224), new Vector3(288, 256, 256), wallTexCoordScale));
            cubePrimitives.Add(new Primitives3D.CubePrimitive(graphicsDevice, new Vector3(256, -32, -256), new Vector3(288, 256, 64), wallTexCoordScale));

            return cubePrimitives;
        }

    }
}
