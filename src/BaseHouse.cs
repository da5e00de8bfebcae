/*
 * Builds a house's collision volumes and the cube meshes that draw it. Both are set out in the
 * house's own local coordinates. The constructor hands position, rotation and scale to Building
 * and then builds the boxes from the inherited world matrix, so each box sits where the house is
 * placed. CreateCubes is static and takes no placement, so its cubes stay in local units and
 * whatever draws them has to place them. The two lists use the same layout, but the walls start
 * lower in the boxes (-80) than in the cubes (-60).
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Primitives3D;

namespace PelteLio
{
    /// <summary>
    /// A Building whose shape is fixed: every size and offset is a constant in local units, and
    /// only the placement passed to the constructor changes per instance.
    /// </summary>
    public class BaseHouse : Building
    {
        /// <param name="position"></param>
        /// <param name="rotation"></param>
        /// <param name="scale"></param>
        public BaseHouse(Vector3 position, Vector3 rotation, float scale) : base(position, rotation, scale)
        {
            // This reads the inherited world field, so it runs after the base constructor has
            // taken position, rotation and scale. A later change to the placement leaves the boxes
            // where they were until this is called again.
            CreateBoundingBoxes();
        }

        /// <summary>
        /// Replaces boundingBoxesList with sixteen boxes, each tagged "building", "wall", "roof" or
        /// "floor". The first box wraps the whole house from (-310,-150,-310) to (320,200,425), so
        /// its far z edge reaches the bottom stair step at 425. The other boxes split the house
        /// into walls with a window gap, a roof slab, a floor slab and five steps.
        /// </summary>
        public override void CreateBoundingBoxes()
        {
            // Create a new list for collision boxes
            boundingBoxesList = new List<CustomBoundingBox>(17);

            // After a rotation the transformed corners may not stay in min/max order, so each box
            // is made from the two points rather than taking them as min and max.
            Matrix worldMatrix = world;

            // Building box
            boundingBoxesList.Add(
                new CustomBoundingBox("building",
                    BoundingBox.CreateFromPoints(new[] { Vector3.Transform(new Vector3(-310.0f, -150.0f, -310.0f), worldMatrix),
                    Vector3.Transform(new Vector3(320.0f, 200.0f, 425.0f), worldMatrix) })));
            
            // Left wall
            boundingBoxesList.Add(
                new CustomBoundingBox("wall",
                    BoundingBox.CreateFromPoints(new[] { Vector3.Transform(new Vector3(-310.0f, -80.0f, 290.0f), worldMatrix),
                    Vector3.Transform(new Vector3(110.0f, 150.0f, 310.0f), worldMatrix) })));

            // Front wall
            boundingBoxesList.Add(
                new CustomBoundingBox("wall",
                    BoundingBox.CreateFromPoints(new[] { Vector3.Transform(new Vector3(250.0f, -80.0f, 290.0f), worldMatrix),
                    Vector3.Transform(new Vector3(310.0f, 150.0f, 310.0f), worldMatrix) })));

            // Right wall
            boundingBoxesList.Add(
                new CustomBoundingBox("wall",
                    BoundingBox.CreateFromPoints(new[] { Vector3.Transform(new Vector3(290.0f, -80.0f, -290.0f), worldMatrix),
                    Vector3.Transform(new Vector3(310.0f, 150.0f, 290.0f), worldMatrix) })));

            // Back wall left
            boundingBoxesList.Add(
                new CustomBoundingBox("wall",
                    BoundingBox.CreateFromPoints(new[] { Vector3.Transform(new Vector3(-310.0f, -80.0f, -290.0f), worldMatrix),
                    Vector3.Transform(new Vector3(-290.0f, 150.0f, 290.0f), worldMatrix) })));

            // Back wall right
            boundingBoxesList.Add(
                new CustomBoundingBox("wall",
                    BoundingBox.CreateFromPoints(new[] { Vector3.Transform(new Vector3(-310.0f, -80.0f, -310.0f), worldMatrix),
                    Vector3.Transform(new Vector3(-150.0f, 150.0f, -290.0f), worldMatrix) })));

            // Back wall lower
            boundingBoxesList.Add(
                new CustomBoundingBox("wall",
                    BoundingBox.CreateFromPoints(new[] { Vector3.Transform(new Vector3(-150.0f, -80.0f, -310.0f), worldMatrix),
                    Vector3.Transform(new Vector3(150.0f, 40.0f, -290.0f), worldMatrix) })));

            // Window lower
            boundingBoxesList.Add(
                new CustomBoundingBox("wall",
                    BoundingBox.CreateFromPoints(new[] { Vector3.Transform(new Vector3(-50.0f, 40.0f, -310.0f), worldMatrix),
                    Vector3.Transform(new Vector3(50.0f, 120.0f, -290.0f), worldMatrix) })));

            // Window upper
            boundingBoxesList.Add(
                new CustomBoundingBox("wall",
                    BoundingBox.CreateFromPoints(new[] { Vector3.Transform(new Vector3(-150.0f, 120.0f, -310.0f), worldMatrix),
                    Vector3.Transform(new Vector3(150.0f, 150.0f, -290.0f), worldMatrix) })));

            // Back wall
            boundingBoxesList.Add(
                new CustomBoundingBox("wall",
                    BoundingBox.CreateFromPoints(new[] { Vector3.Transform(new Vector3(150.0f, -80.0f, -310.0f), worldMatrix),
                    Vector3.Transform(new Vector3(310.0f, 150.0f, -290.0f), worldMatrix) })));

            // Roof box
            boundingBoxesList.Add(
                new CustomBoundingBox("roof",
                    BoundingBox.CreateFromPoints(new[] { Vector3.Transform(new Vector3(-320.0f, 150.0f, -320.0f), worldMatrix),
                    Vector3.Transform(new Vector3(320.0f, 200.0f, 320.0f), worldMatrix) })));

            // Floor
            boundingBoxesList.Add(
                new CustomBoundingBox("floor",
                    BoundingBox.CreateFromPoints(new[] { Vector3.Transform(new Vector3(-300.0f, -150.0f, -300.0f), worldMatrix),
                    Vector3.Transform(new Vector3(300.0f, 0.0f, 300.0f), worldMatrix) })));

            // Stairs
            boundingBoxesList.Add(
                new CustomBoundingBox("floor",
                    BoundingBox.CreateFromPoints(new[] { Vector3.Transform(new Vector3(110.0f, -50.0f, 300.0f), worldMatrix),
                    Vector3.Transform(new Vector3(250.0f, -25.0f, 325.0f), worldMatrix) })));

            // The steps are listed from top to bottom. Each is 140 wide (x 110 to 250) and 25
            // high, and each one down reaches 25 further in z. The top step goes from z 300 to 325
            // at y -50 to -25. This one goes to 350 at y -75 to -50, and the bottom step goes to
            // 425 at y -150 to -125.
            boundingBoxesList.Add(
                new CustomBoundingBox("floor",
                    BoundingBox.CreateFromPoints(new[] { Vector3.Transform(new Vector3(110.0f, -75.0f, 300.0f), worldMatrix),
                    Vector3.Transform(new Vector3(250.0f, -50.0f, 350.0f), worldMatrix) })));

            // This is the third step down. Its top face at y -75 is the bottom face of the step
            // above it.
            boundingBoxesList.Add(
                new CustomBoundingBox("floor",
                    BoundingBox.CreateFromPoints(new[] { Vector3.Transform(new Vector3(110.0f, -100.0f, 300.0f), worldMatrix),
                    Vector3.Transform(new Vector3(250.0f, -75.0f, 375.0f), worldMatrix) })));

            // This is the fourth step down, reaching z 400.
            boundingBoxesList.Add(
                new CustomBoundingBox("floor",
                    BoundingBox.CreateFromPoints(new[] { Vector3.Transform(new Vector3(110.0f, -125.0f, 300.0f), worldMatrix),
                    Vector3.Transform(new Vector3(250.0f, -100.0f, 400.0f), worldMatrix) })));

            // This is the bottom step. Its bottom at y -150 lies level with the bottom of the
            // floor slab and the building box.
            boundingBoxesList.Add(
                new CustomBoundingBox("floor",
                    BoundingBox.CreateFromPoints(new[] { Vector3.Transform(new Vector3(110.0f, -150.0f, 300.0f), worldMatrix),
                    Vector3.Transform(new Vector3(250.0f, -125.0f, 425.0f), worldMatrix) })));
        }

        /// <param name="graphicsDevice"></param>
        /// <returns></returns>
        public static List<CubePrimitive> CreateCubes(GraphicsDevice graphicsDevice)
        {
            // The list is sized for the sixteen cubes added below. They are added in this order:
            // the floor, five stair steps, the roof, and then nine wall pieces. Anything that
            // picks a texture by list index depends on this order.
            List<CubePrimitive> cubesList = new List<CubePrimitive>(16);

            // No world transform is applied here, so at a scale of 1 the cubes keep the same local
            // corners that CreateBoundingBoxes transforms.
            float scale = 1.0f;

            // Floor
            cubesList.Add(new CubePrimitive(graphicsDevice,
                new Vector3(-300.0f, -150.0f, -300.0f), new Vector3(300.0f, 0.0f, 300.0f), scale));

            // Stairs
            cubesList.Add(new CubePrimitive(graphicsDevice,
                new Vector3(110.0f, -150.0f, 300.0f), new Vector3(250.0f, -125.0f, 425.0f), scale));

            // The stair cubes go from the bottom step up, which is the reverse of the box order.
            // Here the second step ends at z 400 and y -100.
            cubesList.Add(new CubePrimitive(graphicsDevice,
                new Vector3(110.0f, -125.0f, 300.0f), new Vector3(250.0f, -100.0f, 400.0f), scale));

            // This is the third step, ending at z 375 with its top at y -75.
            cubesList.Add(new CubePrimitive(graphicsDevice,
                new Vector3(110.0f, -100.0f, 300.0f), new Vector3(250.0f, -75.0f, 375.0f), scale));

            // This is the fourth step, ending at z 350.
            cubesList.Add(new CubePrimitive(graphicsDevice,
                new Vector3(110.0f, -75.0f, 300.0f), new Vector3(250.0f, -50.0f, 350.0f), scale));

            // This is the top step, from z 300 to 325 at y -50 to -25. It is followed by the roof
            // and the wall cubes.
            cubesList.Add(new CubePrimitive(graphicsDevice,
                new Vector3(110.0f, -50.0f, 300.0f), new Vector3(250.0f, -25.0f, 325.0f), scale));


            // Roof
            cubesList.Add(new CubePrimitive(graphicsDevice,
                new Vector3(-320.0f, 150.0f, -320.0f), new Vector3(320.0f, 200.0f, 320.0f), scale));

            // Left Wall
            cubesList.Add(new CubePrimitive(graphicsDevice,
                new Vector3(-310.0f, -60.0f, 290.0f), new Vector3(110.0f, 150.0f, 310.0f), scale));

            // Front Wall
            cubesList.Add(new CubePrimitive(graphicsDevice,
                new Vector3(250.0f, -60.0f, 290.0f), new Vector3(310.0f, 150.0f, 310.0f), scale));

            // Right Wall
            cubesList.Add(new CubePrimitive(graphicsDevice,
                new Vector3(290.0f, -60.0f, -290.0f), new Vector3(310.0f, 150.0f, 290.0f), scale));

            // Back Wall Left
            cubesList.Add(new CubePrimitive(graphicsDevice,
                new Vector3(-310.0f, -60.0f, -290.0f), new Vector3(-290.0f, 150.0f, 290.0f), scale));

            // Back Wall Right
            cubesList.Add(new CubePrimitive(graphicsDevice,
                new Vector3(-310.0f, -60.0f, -310.0f), new Vector3(-150.0f, 150.0f, -290.0f), scale));

            // Back Wall Lower
            cubesList.Add(new CubePrimitive(graphicsDevice,
                new Vector3(-150.0f, -60.0f, -310.0f), new Vector3(150.0f, 40.0f, -290.0f), scale));

            // Back Wall Window Lower
            cubesList.Add(new CubePrimitive(graphicsDevice,
                new Vector3(-50.0f, 40.0f, -310.0f), new Vector3(50.0f, 120.0f, -290.0f), scale));

            // Back Wall Window Upper
            cubesList.Add(new CubePrimitive(graphicsDevice,
                new Vector3(-150.0f, 120.0f, -310.0f), new Vector3(150.0f, 150.0f, -290.0f), scale));

            // Back Wall
            cubesList.Add(new CubePrimitive(graphicsDevice,
                new Vector3(150.0f, -60.0f, -310.0f), new Vector3(310.0f, 150.0f, -290.0f), scale));

            // The cubes come back in local coordinates. The caller places them when it draws them.
            return cubesList;
        }
    }
}
