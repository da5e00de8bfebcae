using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Primitives3D;

namespace PelteLio
{
    /// <summary>
    /// Map 1 class.
    /// </summary>
    public class Valley : IMap
    {
        // Primitives, no model
        private List<CubePrimitive> cubeHouseList;
        /// <summary>
        /// Built once per map and reused for every building of the same type, so the cube geometry
        /// is in local space and placement comes from the buildings list at draw time.
        /// </summary>
        private List<CubePrimitive> cubeCrossWallList;

        // Textures
        private Texture2D stoneTexture;
        /// <summary>
        /// The Constructor for Map 1.
        /// </summary>
        /// <param name="content"></param>
        /// <param name="graphicsDevice"></param>
        public Valley(ContentManager content, GraphicsDevice graphicsDevice)
            : base(content, graphicsDevice, Vector3.Zero)
        {
            // Must match the number of barrels placed in the Assault block of LoadContent, since
            // items is sized from it and each slot is filled by index.
            numberOfBarrels = 5; // Set number of barrels used this game
            buildings = new List<Building>(100); // Create buildings list
            // Passed to the draw calls along with the type name; it counts all buildings in the
            // list, houses plus cross walls, here 5 + 6 = 11.
            numberOfBuildings = 11;
            // Outside Assault the slots stay null, so anything reading items has to go through
            // the same game mode check as Draw.
            items = new Item[numberOfBarrels]; // Create items list
            // Create vegetation list: grass, small grass, trees
            grass = new List<Vegetation>(400);

            // Runs inside the constructor, so every field set above must already exist; the list
            // capacities and array size are used by LoadContent.
            LoadContent();
        }

        private void LoadContent()
        {
            // Load height map
            mapModel = content.Load<Model>("Maps/Valley/valleyHeightMap");

            // Load sky
            sky = content.Load<Sky>("Maps/CommonResources/sky");

            // Load water
            water = new Water(content, graphicsDevice, new Vector3(0.0f, -300.0f, 0.0f));

            // Load barrel model
            barrelModel = content.Load<Model>("Models/Barrels/Barrel");

            // Load tree models
            treeModel = content.Load<Model>("Models/Trees/Oak_Bald_06");

            // Load vegetation models
            grassModel = content.Load<Model>("Models/Grass/grass_v4");

            // The terrain processor attaches height data to the model Tag; without it no building
            // or vegetation height below can be looked up, so loading stops here.
            heightMapInfo = mapModel.Tag as HeightMapInfo; // Store height map info
            if (heightMapInfo == null)
            {
                string message = "The terrain model did not have a HeightMapInfo " +
                    "object attached. Are you sure you are using the " +
                    "TerrainProcessor?";
                throw new InvalidOperationException(message);
            }

            // Load vegetation map
            vegetationMap = content.Load<Texture2D>("Maps/Valley/valleyVegetationMap");

            // Has to follow the heightMapInfo check because vegetation heights are sampled from
            // the height map.
            LoadVegetationHeights(); // Load grass, small grass, and trees heights

            // Load effect
            graphicEffect = content.Load<Effect>("Effects/TerrainEffect");

            // Load textures
            roadTexture = content.Load<Texture2D>("Textures/road");
            sandTexture = content.Load<Texture2D>("Textures/sandRefraction");
            grassTexture = content.Load<Texture2D>("Textures/grass");
            rockTexture = content.Load<Texture2D>("Textures/rock");

            floorTexture = content.Load<Texture2D>("Models/House/cementFloor");
            wallTexture = content.Load<Texture2D>("Models/House/bricks");
            roofTexture = content.Load<Texture2D>("Models/House/roof");
            stoneTexture = content.Load<Texture2D>("Textures/stone-wall");

            // Load minimap
            minimap = content.Load<Texture2D>("Maps/Valley/valleyMinimap");

            // House heights are fixed by hand and not sampled from the terrain, so reshaping the
            // height map means adjusting these Y values.
            buildings.Add(new House(new Vector3(-500.0f, -150.0f, 800.0f), new Vector3(0, 0, 0), 0.4f));
            buildings.Add(new House(new Vector3(-500.0f, -215.0f, -110.0f), new Vector3(0, 0, 0), 0.4f));
            buildings.Add(new House(new Vector3(1100.0f, -180.0f, 500.0f), new Vector3(0, 0, 0), 0.4f));
            buildings.Add(new House(new Vector3(1100.0f, -170.0f, -150.0f), new Vector3(0, 0, 0), 0.4f));
            buildings.Add(new House(new Vector3(300.0f, -140.0f, -800.0f), new Vector3(0, 0, 0), 0.4f));

            // Cross walls sit on the sampled terrain height minus 5 units, so their base is sunk
            // slightly into the ground; the Y passed into GetHeight does not affect the result.
            float height = 0.0f;
            heightMapInfo.GetHeight(new Vector3(-3400.0f, -180.0f, -3400.0f), out height);
            buildings.Add(new CrossWalls(new Vector3(-3400.0f, height - 5.0f, -3400.0f), new Vector3(0, 0, 0), 1f));

            heightMapInfo.GetHeight(new Vector3(3700.0f, 0.0f, -3300.0f), out height);
            buildings.Add(new CrossWalls(new Vector3(3700.0f, height - 5.0f, -3300.0f), new Vector3(0, 0, 0), 1f));

            heightMapInfo.GetHeight(new Vector3(-3000.0f, 0.0f, 3300.0f), out height);
            buildings.Add(new CrossWalls(new Vector3(-3000.0f, height - 5.0f, 3300.0f), new Vector3(0, 0, 0), 1f));

            heightMapInfo.GetHeight(new Vector3(3500.0f, 0.0f, 3600.0f), out height);
            buildings.Add(new CrossWalls(new Vector3(3500.0f, height - 5.0f, 3600.0f), new Vector3(0, 0, 0), 1f));

            heightMapInfo.GetHeight(new Vector3(5200.0f, 0.0f, -200.0f), out height);
            buildings.Add(new CrossWalls(new Vector3(5200.0f, height - 5.0f, -200.0f), new Vector3(0, 0, 0), 1f));

            heightMapInfo.GetHeight(new Vector3(4500.0f, 0.0f, -1500.0f), out height);
            buildings.Add(new CrossWalls(new Vector3(4500.0f, height - 5.0f, -1500.0f), new Vector3(0, 0, 0), 1f));


            // Add gras and trees
            AddVegetation();

            // Set the position of the items only for an Assault game
            if (Program.gameMode == GameMode.ASSAULT)
            {
                // Each barrel sits 150 units along X from a house at the same height, with a 20
                // unit Z offset, so moving a house means moving its barrel too.
                items[0] = new Barrel(new Vector3(-650.0f, -150.0f, 820.0f), new Vector3(0, 0, 0), 35.0f);
                items[1] = new Barrel(new Vector3(-650.0f, -215.0f, -90.0f), new Vector3(0, 0, 0), 35.0f);
                items[2] = new Barrel(new Vector3(950.0f, -180.0f, 520.0f), new Vector3(0, 0, 0), 35.0f);
                items[3] = new Barrel(new Vector3(950.0f, -170.0f, -130.0f), new Vector3(0, 0, 0), 35.0f);
                items[4] = new Barrel(new Vector3(150.0f, -140.0f, -780.0f), new Vector3(0, 0, 0), 35.0f);                
            }

            // Built after the buildings list so the cube sets match the building types already
            // added.
            cubeHouseList = House.CreateCubes(graphicsDevice);
            cubeCrossWallList = CrossWalls.CreateCubes(graphicsDevice);
        }

        /// <summary>
        /// This is called when the map should update itself.
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Update(GameTime gameTime)
        {
            // Update water
            water.Update(gameTime);
        }

        /// <summary>
        /// This is called when the map should draw itself.
        /// </summary>
        /// <param name="gameTime"></param>
        /// <param name="view"></param>
        /// <param name="projection"></param>
        /// <param name="cameraPosition"></param>
        public override void Draw(GameTime gameTime, Matrix view, Matrix projection, Matrix viewProj, Vector3 cameraPosition)
        {
            // Draw terrain
            DrawTerrain(view, projection);
         
            // Draw primitives houses
            DrawPrimitivesHouses(view, projection);

            // Draw water
            water.Draw(gameTime, cameraPosition, viewProj);

            // Draw skybox
            sky.Draw(view, projection);


            // Items only exist in Assault, so drawing them in other modes would hit null slots.
            if (Program.gameMode == GameMode.ASSAULT)
                DrawItems(view, projection);
        }

        // Draw texture primitives objects
        private void DrawPrimitivesHouses(Matrix view, Matrix projection)
        {
            // The texture depends on the cube's index, so the order returned by House.CreateCubes
            // sets which cube gets floor, roof or wall.
            for (int i = 0; i < cubeHouseList.Count; i++)
            {
                // Index 0 gets floor and index 1 gets roof; if the cube order ever changes, these
                // indices must change with it.
                if (i == 0)  // House floor primitive
                    cubeHouseList[i].DrawTextureVerts(buildings,"House", 5, view, projection, floorTexture);
                else if (i == 1) // House roof primitive
                    cubeHouseList[i].DrawTextureVerts(buildings,"House", 5, view, projection, roofTexture);
                else // House wall primitives
                    cubeHouseList[i].DrawTextureVerts(buildings,"House", 5, view, projection, wallTexture);

            }

            for (int i = 0; i < cubeCrossWallList.Count; i++)
                cubeCrossWallList[i].DrawTextureVerts(buildings, "CrossWalls", numberOfBuildings, view, projection, stoneTexture);
        }
    }
}
