/*
 * Builds a fortress's collision boxes and matching drawable cubes. The fortress is a walled square
 * about 1620 units across, with ground and upper floor slabs and a stair of stacked slabs between
 * them. It also has two crossing inner walls, outer walls with one low opening on each z-facing
 * side, and battlement blocks along every wall top. The constructor hands the placement to the
 * base class and then builds the tagged box list, which moves local corners through the inherited
 * world value. The static cube builder repeats the same local coordinates, minus the
 * whole-building box, without any transform. A coordinate changed in one list has to be changed in
 * the other.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Primitives3D;

namespace PelteLio {
    /// <summary>
    /// En fästning.
    /// </summary>
    public class FortrestBuilding : Building {
        /// <summary>
        /// The base(...) call finishes before this body runs, so CreateBoundingBoxes reads the
        /// inherited world value only after the base constructor has received this position,
        /// rotation and scale. Nothing in this class rebuilds the boxes afterwards, so they match
        /// the placement as it was at construction.
        /// </summary>
        public FortrestBuilding(Vector3 position, Vector3 rotation, float scale) : base(position, rotation, scale) {
            CreateBoundingBoxes();
        }

        /// <summary>
        /// Creates the bounding boxes of the building. For the fortress, there are 44 bounding boxes, one for each plate.
        /// </summary>
        public override void CreateBoundingBoxes() {
            // A new list replaces any earlier one, so a repeat call rebuilds the boxes instead of
            // appending to them. The capacity of 44 matches the adds below: 1 building box, 10
            // walls, 24 battlement blocks and 9 floor slabs.
            boundingBoxesList = new List<CustomBoundingBox>(44);

            // Each box transforms two opposite local corners and lets BoundingBox.CreateFromPoints
            // take the componentwise minimum and maximum. Corner order therefore does not matter
            // after the transform: if the matrix turned local x into world -x, corners at x -810
            // and 810 would swap sides and Min and Max would still be correct. The first entry,
            // tagged building, covers x and z from -810 to 810 and y from 0 to 330.
            Matrix worldMatrix = world;     // To not evaluate the world method for every bounding box
            // The different bounding boxes of the building
            boundingBoxesList.Add(new CustomBoundingBox("building", BoundingBox.CreateFromPoints(new[] { Vector3.Transform(new Vector3(-810, 0, -810), worldMatrix),
                                                                          Vector3.Transform(new Vector3(810, 330, 810), worldMatrix) })));
            // Inner walls run from y 50, the top of the ground slab, to y 225, the underside of
            // the upper floor. This one is 20 thick at x 200 to 220 and 1000 long in z, from -500
            // to 500.
            boundingBoxesList.Add(new CustomBoundingBox("wall", BoundingBox.CreateFromPoints(new[] { Vector3.Transform(new Vector3(200, 50, -500), worldMatrix),
                                                                          Vector3.Transform(new Vector3(220, 225, 500), worldMatrix) })));
            // The second inner wall is 20 thick around z 0 and 1200 long in x. It crosses the
            // first wall in the square x 200 to 220, z -10 to 10.
            boundingBoxesList.Add(new CustomBoundingBox("wall", BoundingBox.CreateFromPoints(new[] { Vector3.Transform(new Vector3(-600, 50, -10), worldMatrix),
                                                                          Vector3.Transform(new Vector3(600, 225, 10), worldMatrix) })));
            // Outer walls are 20 thick, lying between ±790 and ±810, and rise from y 20 to 290.
            // The side at z -810 to -790 is split into three pieces: this one covers x 100 to 810,
            // the next is raised, and the third covers x -810 to -100.
            boundingBoxesList.Add(new CustomBoundingBox("wall", BoundingBox.CreateFromPoints(new[] { Vector3.Transform(new Vector3(100, 20, -810), worldMatrix),
                                                                          Vector3.Transform(new Vector3(810, 290, -790), worldMatrix) })));
            // This block only starts at y 200, leaving an opening from x -100 to 100 between the
            // wall pieces before and after it.
            boundingBoxesList.Add(new CustomBoundingBox("wall", BoundingBox.CreateFromPoints(new[] { Vector3.Transform(new Vector3(-100, 200, -810), worldMatrix),
                                                                          Vector3.Transform(new Vector3(100, 290, -790), worldMatrix) })));
            // The third piece of the z -810 side ends at x -100, where the raised piece begins.
            boundingBoxesList.Add(new CustomBoundingBox("wall", BoundingBox.CreateFromPoints(new[] { Vector3.Transform(new Vector3(-810, 20, -810), worldMatrix),
                                                                          Vector3.Transform(new Vector3(-100, 290, -790), worldMatrix) })));
            // The side at x 790 to 810 spans z only from -790 to 790, because the two z-facing
            // walls already reach x ±810 and fill the corners.
            boundingBoxesList.Add(new CustomBoundingBox("wall", BoundingBox.CreateFromPoints(new[] { Vector3.Transform(new Vector3(790, 20, -790), worldMatrix),
                                                                          Vector3.Transform(new Vector3(810, 290, 790), worldMatrix) })));
            // Mirror of the previous wall at x -810 to -790, with the same z range for the same
            // corner reason.
            boundingBoxesList.Add(new CustomBoundingBox("wall", BoundingBox.CreateFromPoints(new[] { Vector3.Transform(new Vector3(-810, 20, -790), worldMatrix),
                                                                          Vector3.Transform(new Vector3(-790, 290, 790), worldMatrix) })));
             // The side at z 790 to 810 is split like the opposite one, but its raised piece sits
             // at x -600 to -500. This piece fills x -810 to -600 at full height.
             boundingBoxesList.Add(new CustomBoundingBox("wall", BoundingBox.CreateFromPoints(new[] { Vector3.Transform(new Vector3(-810, 20, 790), worldMatrix),
                                                                          Vector3.Transform(new Vector3(-600, 290, 810), worldMatrix) })));
             // Starting at y 200 leaves a 100 wide opening at x -600 to -500 between y 20 and 200.
             // The opening on the opposite side is 200 wide.
             boundingBoxesList.Add(new CustomBoundingBox("wall", BoundingBox.CreateFromPoints(new[] { Vector3.Transform(new Vector3(-600, 200, 790), worldMatrix),
                                                                          Vector3.Transform(new Vector3(-500, 290, 810), worldMatrix) })));
            // Closes the rest of this side, from x -500 to 810.
            boundingBoxesList.Add(new CustomBoundingBox("wall", BoundingBox.CreateFromPoints(new[] { Vector3.Transform(new Vector3(-500, 20, 790), worldMatrix),
                                                                          Vector3.Transform(new Vector3(810, 290, 810), worldMatrix) })));
            // Battlement blocks sit from y 290 to 340, each 100 long and 20 thick. Along x they
            // cover 710 to 810, 410 to 510, 110 to 210, -210 to -110, -510 to -410 and -810 to
            // -710. That leaves gaps of 200, except -110 to 110 in the middle, which is 220.
            boundingBoxesList.Add(new CustomBoundingBox("wall", BoundingBox.CreateFromPoints(new[] { Vector3.Transform(new Vector3(710, 290, -810), worldMatrix),
                                                                          Vector3.Transform(new Vector3(810, 340, -790), worldMatrix) })));
             boundingBoxesList.Add(new CustomBoundingBox("wall", BoundingBox.CreateFromPoints(new[] { Vector3.Transform(new Vector3(410, 290, -810), worldMatrix),
                                                                          Vector3.Transform(new Vector3(510, 340, -790), worldMatrix) })));
             boundingBoxesList.Add(new CustomBoundingBox("wall", BoundingBox.CreateFromPoints(new[] { Vector3.Transform(new Vector3(110, 290, -810), worldMatrix),
                                                                          Vector3.Transform(new Vector3(210, 340, -790), worldMatrix) })));

             // This block mirrors the one at x 110 to 210 across x 0, so the pattern is symmetric.
             boundingBoxesList.Add(new CustomBoundingBox("wall", BoundingBox.CreateFromPoints(new[] { Vector3.Transform(new Vector3(-210, 290, -810), worldMatrix),
                                                                          Vector3.Transform(new Vector3(-110, 340, -790), worldMatrix) })));

             boundingBoxesList.Add(new CustomBoundingBox("wall", BoundingBox.CreateFromPoints(new[] { Vector3.Transform(new Vector3(-510, 290, -810), worldMatrix),
                                                                          Vector3.Transform(new Vector3(-410, 340, -790), worldMatrix) })));

             // This corner block reaches x -810 itself, which is why the blocks on the x-facing
             // sides below begin at z ±790.
             boundingBoxesList.Add(new CustomBoundingBox("wall", BoundingBox.CreateFromPoints(new[] { Vector3.Transform(new Vector3(-810, 290, -810), worldMatrix),
                                                                          Vector3.Transform(new Vector3(-710, 340, -790), worldMatrix) })));
            // Blocks on the x 790 to 810 side use the same z positions as the x positions above.
            // The two end blocks, -790 to -710 and 710 to 790, are only 80 long because the 20 by
            // 20 corner is already taken by a z-facing block. Together these form an L that is 100
            // long on each side.
            boundingBoxesList.Add(new CustomBoundingBox("wall", BoundingBox.CreateFromPoints(new[] { Vector3.Transform(new Vector3(790, 290, -790), worldMatrix),
                                                                          Vector3.Transform(new Vector3(810, 340, -710), worldMatrix) })));
             boundingBoxesList.Add(new CustomBoundingBox("wall", BoundingBox.CreateFromPoints(new[] { Vector3.Transform(new Vector3(790, 290, -510), worldMatrix),
                                                                          Vector3.Transform(new Vector3(810, 340, -410), worldMatrix) })));
             boundingBoxesList.Add(new CustomBoundingBox("wall", BoundingBox.CreateFromPoints(new[] { Vector3.Transform(new Vector3(790, 290, -210), worldMatrix),
                                                                          Vector3.Transform(new Vector3(810, 340, -110), worldMatrix) })));
             // The gap before this block runs from z -110 to 110, the wider 220 middle gap.
             boundingBoxesList.Add(new CustomBoundingBox("wall", BoundingBox.CreateFromPoints(new[] { Vector3.Transform(new Vector3(790, 290, 110), worldMatrix),
                                                                          Vector3.Transform(new Vector3(810, 340, 210), worldMatrix) })));
             boundingBoxesList.Add(new CustomBoundingBox("wall", BoundingBox.CreateFromPoints(new[] { Vector3.Transform(new Vector3(790, 290, 410), worldMatrix),
                                                                          Vector3.Transform(new Vector3(810, 340, 510), worldMatrix) })));
             boundingBoxesList.Add(new CustomBoundingBox("wall", BoundingBox.CreateFromPoints(new[] { Vector3.Transform(new Vector3(790, 290, 710), worldMatrix),
                                                                          Vector3.Transform(new Vector3(810, 340, 790), worldMatrix) })));
             // The x -810 to -790 side repeats the pattern of the x 790 to 810 side, including the
             // 80 long end blocks.
             boundingBoxesList.Add(new CustomBoundingBox("wall", BoundingBox.CreateFromPoints(new[] { Vector3.Transform(new Vector3(-810, 290, -790), worldMatrix),
                                                                          Vector3.Transform(new Vector3(-790, 340, -710), worldMatrix) })));
             boundingBoxesList.Add(new CustomBoundingBox("wall", BoundingBox.CreateFromPoints(new[] { Vector3.Transform(new Vector3(-810, 290, -510), worldMatrix),
                                                                          Vector3.Transform(new Vector3(-790, 340, -410), worldMatrix) })));
             boundingBoxesList.Add(new CustomBoundingBox("wall", BoundingBox.CreateFromPoints(new[] { Vector3.Transform(new Vector3(-810, 290, -210), worldMatrix),
                                                                          Vector3.Transform(new Vector3(-790, 340, -110), worldMatrix) })));
             boundingBoxesList.Add(new CustomBoundingBox("wall", BoundingBox.CreateFromPoints(new[] { Vector3.Transform(new Vector3(-810, 290, 110), worldMatrix),
                                                                          Vector3.Transform(new Vector3(-790, 340, 210), worldMatrix) })));
             boundingBoxesList.Add(new CustomBoundingBox("wall", BoundingBox.CreateFromPoints(new[] { Vector3.Transform(new Vector3(-810, 290, 410), worldMatrix),
                                                                          Vector3.Transform(new Vector3(-790, 340, 510), worldMatrix) })));
             boundingBoxesList.Add(new CustomBoundingBox("wall", BoundingBox.CreateFromPoints(new[] { Vector3.Transform(new Vector3(-810, 290, 710), worldMatrix),
                                                                          Vector3.Transform(new Vector3(-790, 340, 790), worldMatrix) })));
             // Blocks on the z 790 to 810 side repeat the x positions of the z -810 side.
             boundingBoxesList.Add(new CustomBoundingBox("wall", BoundingBox.CreateFromPoints(new[] { Vector3.Transform(new Vector3(710, 290, 790), worldMatrix),
                                                                          Vector3.Transform(new Vector3(810, 340, 810), worldMatrix) })));
             boundingBoxesList.Add(new CustomBoundingBox("wall", BoundingBox.CreateFromPoints(new[] { Vector3.Transform(new Vector3(410, 290, 790), worldMatrix),
                                                                          Vector3.Transform(new Vector3(510, 340, 810), worldMatrix) })));
             boundingBoxesList.Add(new CustomBoundingBox("wall", BoundingBox.CreateFromPoints(new[] { Vector3.Transform(new Vector3(110, 290, 790), worldMatrix),
                                                                          Vector3.Transform(new Vector3(210, 340, 810), worldMatrix) })));
             boundingBoxesList.Add(new CustomBoundingBox("wall", BoundingBox.CreateFromPoints(new[] { Vector3.Transform(new Vector3(-210, 290, 790), worldMatrix),
                                                                          Vector3.Transform(new Vector3(-110, 340, 810), worldMatrix) })));
             boundingBoxesList.Add(new CustomBoundingBox("wall", BoundingBox.CreateFromPoints(new[] { Vector3.Transform(new Vector3(-510, 290, 790), worldMatrix),
                                                                          Vector3.Transform(new Vector3(-410, 340, 810), worldMatrix) })));
             // This corner block pairs with the 80 long block at z 710 to 790 on the x -810 side
             // to close the last corner.
             boundingBoxesList.Add(new CustomBoundingBox("wall", BoundingBox.CreateFromPoints(new[] { Vector3.Transform(new Vector3(-810, 290, 790), worldMatrix),
                                                                          Vector3.Transform(new Vector3(-710, 340, 810), worldMatrix) })));


             // Floor slabs are 25 thick. The upper floor at y 225 to 250 covers x and z from -800
             // to 800 except z 640 to 800, which is left to the stair. Its edges at ±800 reach 10
             // into the outer walls, which begin at ±790.
             boundingBoxesList.Add(new CustomBoundingBox("floor", BoundingBox.CreateFromPoints(new[] { Vector3.Transform(new Vector3(-800, 225, -800), worldMatrix),
                                                                          Vector3.Transform(new Vector3(800, 250, 640), worldMatrix) })));
             // The stair is built as stacked slabs, listed from the top layer down. Each layer is
             // 25 high and starts 50 further toward -x than the one above it, and every layer ends
             // at x 790 and spans z 640 to 790. This top layer, y 200 to 225, starts at x 700, so
             // its top is level with the underside of the upper floor.
             boundingBoxesList.Add(new CustomBoundingBox("floor", BoundingBox.CreateFromPoints(new[] { Vector3.Transform(new Vector3(700, 200, 640), worldMatrix),
                                                                         Vector3.Transform(new Vector3(790, 225, 790), worldMatrix) })));
             boundingBoxesList.Add(new CustomBoundingBox("floor", BoundingBox.CreateFromPoints(new[] { Vector3.Transform(new Vector3(650, 175, 640), worldMatrix),
                                                                          Vector3.Transform(new Vector3(790, 200, 790), worldMatrix) })));
             // The exposed tread of each layer is the part not under the layer above. For this
             // layer, y 150 to 175 from x 600, the tread is x 600 to 650.
             boundingBoxesList.Add(new CustomBoundingBox("floor", BoundingBox.CreateFromPoints(new[] { Vector3.Transform(new Vector3(600, 150, 640), worldMatrix),
                                                                         Vector3.Transform(new Vector3(790, 175, 790), worldMatrix) })));

             boundingBoxesList.Add(new CustomBoundingBox("floor", BoundingBox.CreateFromPoints(new[] { Vector3.Transform(new Vector3(550, 125, 640), worldMatrix),
                                                                         Vector3.Transform(new Vector3(790, 150, 790), worldMatrix) })));

             // Climbing means moving toward +x: this tread at y 125 lies at x 500 to 550, and the
             // next one up at y 150 lies at x 550 to 600.
             boundingBoxesList.Add(new CustomBoundingBox("floor", BoundingBox.CreateFromPoints(new[] { Vector3.Transform(new Vector3(500, 100, 640), worldMatrix),
                                                                          Vector3.Transform(new Vector3(790, 125, 790), worldMatrix) })));

                boundingBoxesList.Add(new CustomBoundingBox("floor", BoundingBox.CreateFromPoints(new[] { Vector3.Transform(new Vector3(450, 75, 640), worldMatrix),
                                                                         Vector3.Transform(new Vector3(790, 100, 790), worldMatrix) })));

                // The lowest step, y 50 to 75 from x 400, rests on the ground slab's top at y 50.
                // Its tread is x 400 to 450.
                boundingBoxesList.Add(new CustomBoundingBox("floor", BoundingBox.CreateFromPoints(new[] { Vector3.Transform(new Vector3(400, 50, 640), worldMatrix),
                                                                         Vector3.Transform(new Vector3(790, 75, 790), worldMatrix) })));

                // The ground slab covers y 0 to 50 over x and z from -800 to 800. The outer walls
                // begin at y 20, so walls and slab overlap by 30 in y. Added last, this slab is
                // box 43.
                boundingBoxesList.Add(new CustomBoundingBox("floor", BoundingBox.CreateFromPoints(new[] { Vector3.Transform(new Vector3(-800, 0, -800), worldMatrix),
                                                                         Vector3.Transform(new Vector3(800, 50, 800), worldMatrix) })));
        }

        /// <summary>
        /// Creates the cube geometries for the bounding boxes when active.
        /// </summary>
        public static List<CubePrimitive> CreateCubes(GraphicsDevice graphicsDevice) {
            // The capacity of 43 is the 44 boxes minus the building box, which gets no cube. The
            // corners use the same local coordinates as the boxes but are not transformed, since a
            // static method has no world value to apply. Floors come first in reverse box order,
            // so floor cube j matches box 43 - j: cube 1, the step from x 400, is box 42. Wall and
            // battlement cube k matches box k - 8: cube 9, the inner wall at x 200, is box 1.
            List<CubePrimitive> cubePrimitives = new List<CubePrimitive>(43);
            // One value is shared by all 43 cubes and passed unchanged to each CubePrimitive.
            float texCoordScale = 1;
            // Ground floor, the last collision box.
            cubePrimitives.Add(new CubePrimitive(graphicsDevice, new Vector3(-800, 0, -800), new Vector3(800, 50, 800), texCoordScale));

            // Stair layers follow from the bottom up, the reverse of the box list. Each is 25 high
            // and starts 50 further along x than the layer below.
            cubePrimitives.Add(new CubePrimitive(graphicsDevice, new Vector3(400, 50, 640), new Vector3(790, 75, 790), texCoordScale));

            cubePrimitives.Add(new CubePrimitive(graphicsDevice, new Vector3(450, 75, 640), new Vector3(790, 100, 790), texCoordScale));

            cubePrimitives.Add(new CubePrimitive(graphicsDevice, new Vector3(500, 100, 640), new Vector3(790, 125, 790), texCoordScale));

            cubePrimitives.Add(new CubePrimitive(graphicsDevice, new Vector3(550, 125, 640), new Vector3(790, 150, 790), texCoordScale));

            cubePrimitives.Add(new CubePrimitive(graphicsDevice, new Vector3(600, 150, 640), new Vector3(790, 175, 790), texCoordScale));

            cubePrimitives.Add(new CubePrimitive(graphicsDevice, new Vector3(650, 175, 640), new Vector3(790, 200, 790), texCoordScale));

            cubePrimitives.Add(new CubePrimitive(graphicsDevice, new Vector3(700, 200, 640), new Vector3(790, 225, 790), texCoordScale));

            // The upper floor is the last slab, cube 8, matching box 35.
            cubePrimitives.Add(new CubePrimitive(graphicsDevice, new Vector3(-800, 225, -800), new Vector3(800, 250, 640), texCoordScale));

            // Inner walls, then outer walls, matching the wall boxes.
            cubePrimitives.Add(new CubePrimitive(graphicsDevice, new Vector3(200, 50, -500), new Vector3(220, 225, 500), texCoordScale));

            cubePrimitives.Add(new CubePrimitive(graphicsDevice, new Vector3(-600, 50, -10), new Vector3(600, 225, 10), texCoordScale));

            // From here on the outer wall pieces keep box order, so this cube 11 is box 3.
            cubePrimitives.Add(new CubePrimitive(graphicsDevice, new Vector3(100, 20, -810), new Vector3(810, 290, -790), texCoordScale));

            // Like its box, this piece starts at y 200, so the drawn cubes also show the opening
            // at x -100 to 100.
            cubePrimitives.Add(new CubePrimitive(graphicsDevice, new Vector3(-100, 200, -810), new Vector3(100, 290, -790), texCoordScale));

            cubePrimitives.Add(new CubePrimitive(graphicsDevice, new Vector3(-810, 20, -810), new Vector3(-100, 290, -790), texCoordScale));

            cubePrimitives.Add(new CubePrimitive(graphicsDevice, new Vector3(790, 20, -790), new Vector3(810, 290, 790), texCoordScale));

            cubePrimitives.Add(new CubePrimitive(graphicsDevice, new Vector3(-810, 20, -790), new Vector3(-790, 290, 790), texCoordScale));

            cubePrimitives.Add(new CubePrimitive(graphicsDevice, new Vector3(-810, 20, 790), new Vector3(-600, 290, 810), texCoordScale));

            // The raised piece at x -600 to -500 keeps the narrower opening on the z 790 side
            // visible.
            cubePrimitives.Add(new CubePrimitive(graphicsDevice, new Vector3(-600, 200, 790), new Vector3(-500, 290, 810), texCoordScale));

            cubePrimitives.Add(new CubePrimitive(graphicsDevice, new Vector3(-500, 20, 790), new Vector3(810, 290, 810), texCoordScale));

            // Battlement blocks in the same order as their boxes.
            cubePrimitives.Add(new CubePrimitive(graphicsDevice, new Vector3(710, 290, -810), new Vector3(810, 340, -790), texCoordScale));

            cubePrimitives.Add(new CubePrimitive(graphicsDevice, new Vector3(410, 290, -810), new Vector3(510, 340, -790), texCoordScale));

            cubePrimitives.Add(new CubePrimitive(graphicsDevice, new Vector3(110, 290, -810), new Vector3(210, 340, -790), texCoordScale));

            cubePrimitives.Add(new CubePrimitive(graphicsDevice, new Vector3(-210, 290, -810), new Vector3(-110, 340, -790), texCoordScale));

            cubePrimitives.Add(new CubePrimitive(graphicsDevice, new Vector3(-510, 290, -810), new Vector3(-410, 340, -790), texCoordScale));

            cubePrimitives.Add(new CubePrimitive(graphicsDevice, new Vector3(-810, 290, -810), new Vector3(-710, 340, -790), texCoordScale));

            // Side blocks start at cube 25, which is box 17. Moving any block means editing both
            // lists at the matching positions.
            cubePrimitives.Add(new CubePrimitive(graphicsDevice, new Vector3(790, 290, -790), new Vector3(810, 340, -710), texCoordScale));

            cubePrimitives.Add(new CubePrimitive(graphicsDevice, new Vector3(790, 290, -510), new Vector3(810, 340, -410), texCoordScale));

            cubePrimitives.Add(new CubePrimitive(graphicsDevice, new Vector3(790, 290, -210), new Vector3(810, 340, -110), texCoordScale));

            cubePrimitives.Add(new CubePrimitive(graphicsDevice, new Vector3(790, 290, 110), new Vector3(810, 340, 210), texCoordScale));

            cubePrimitives.Add(new CubePrimitive(graphicsDevice, new Vector3(790, 290, 410), new Vector3(810, 340, 510), texCoordScale));

            cubePrimitives.Add(new CubePrimitive(graphicsDevice, new Vector3(790, 290, 710), new Vector3(810, 340, 790), texCoordScale));

            cubePrimitives.Add(new CubePrimitive(graphicsDevice, new Vector3(-810, 290, -790), new Vector3(-790, 340, -710), texCoordScale));

            cubePrimitives.Add(new CubePrimitive(graphicsDevice, new Vector3(-810, 290, -510), new Vector3(-790, 340, -410), texCoordScale));

            cubePrimitives.Add(new CubePrimitive(graphicsDevice, new Vector3(-810, 290, -210), new Vector3(-790, 340, -110), texCoordScale));

            cubePrimitives.Add(new CubePrimitive(graphicsDevice, new Vector3(-810, 290, 110), new Vector3(-790, 340, 210), texCoordScale));

            cubePrimitives.Add(new CubePrimitive(graphicsDevice, new Vector3(-810, 290, 410), new Vector3(-790, 340, 510), texCoordScale));

            cubePrimitives.Add(new CubePrimitive(graphicsDevice, new Vector3(-810, 290, 710), new Vector3(-790, 340, 790), texCoordScale));

            // The last six cubes, 37 to 42, are the z 790 to 810 blocks, matching boxes 29 to 34.
            cubePrimitives.Add(new CubePrimitive(graphicsDevice, new Vector3(710, 290, 790), new Vector3(810, 340, 810), texCoordScale));

            cubePrimitives.Add(new CubePrimitive(graphicsDevice, new Vector3(410, 290, 790), new Vector3(510, 340, 810), texCoordScale));

            cubePrimitives.Add(new CubePrimitive(graphicsDevice, new Vector3(110, 290, 790), new Vector3(210, 340, 810), texCoordScale));

            cubePrimitives.Add(new CubePrimitive(graphicsDevice, new Vector3(-210, 290, 790), new Vector3(-110, 340, 810), texCoordScale));

            cubePrimitives.Add(new CubePrimitive(graphicsDevice, new Vector3(-510, 290, 790), new Vector3(-410, 340, 810), texCoordScale));

            cubePrimitives.Add(new CubePrimitive(graphicsDevice, new Vector3(-810, 290, 790), new Vector3(-710, 340, 810), texCoordScale));

            // Each call returns a new list with new primitives for the given device. Nothing here
            // keeps a reference to them.
            return cubePrimitives;
        }
    }
}
