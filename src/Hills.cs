using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Primitives3D;

namespace PelteLio
{
    /// <summary>
    /// Map 1 class: hills with base houses and baracks.
    /// </summary>
    public class Hills : IMap
    {
        // Primitives, no model
        private List<CubePrimitive> cubeBaseHouseList;
        private List<CubePrimitive> cubeBarackList;

        // Textures
        private Texture2D barackWallTexture;

        /// <summary>
        /// The Constructor for Map 1.
        /// </summary>
        /// <param name="content"></param>
        /// <param name="graphicsDevice"></param>
        public Hills(ContentManager content, GraphicsDevice graphicsDevice)
            : base(content, graphicsDevice, Vector3.Zero)
        {
            // One barrel in each building, filled by index in LoadContent.
            numberOfBarrels = 5; // Set number of barrels used this game
            buildings = new List<Building>(100); // Create buildings list
            // Three base houses and two baracks, added before the trees.
            numberOfBuildings = 5;
            items = new Item[numberOfBarrels]; // Create items list
            // Create vegetation list: grass, small grass, trees
            grass = new List<Vegetation>(400);

            LoadContent();
        }

        private void LoadContent()
        {
            // Load height map
            mapModel = content.Load<Model>("Maps/Hills/hillsHeightMap");

            // Load sky
            sky = content.Load<Sky>("Maps/CommonResources/sky");

            // Load water
            water = new Water(content, graphicsDevice, new Vector3(0.0f, -400.0f, 0.0f));

            // Load barrel model
            barrelModel = content.Load<Model>("Models/Barrels/Barrel");

            // Load tree model
            treeModel = content.Load<Model>("Models/Trees/Oak_Bald_06");

            // Load vegetation models
            grassModel = content.Load<Model>("Models/Grass/grass_v3");

            heightMapInfo = mapModel.Tag as HeightMapInfo; // Store height map info
            if (heightMapInfo == null)
            {
                string message = "The terrain model did not have a HeightMapInfo " +
                    "object attached. Are you sure you are using the " +
                    "TerrainProcessor?";
                throw new InvalidOperationException(message);
            }

            // Load vegetation map
            vegetationMap = content.Load<Texture2D>("Maps/Hills/hillsVegetationMap");

            LoadVegetationHeights(); // Load grass, small grass, and trees heights

            // Load effect
            graphicEffect = content.Load<Effect>("Effects/TerrainEffect");

            // Load textures
            roadTexture = content.Load<Texture2D>("Textures/dirtRoad");
            sandTexture = content.Load<Texture2D>("Textures/sandRefraction");
            grassTexture = content.Load<Texture2D>("Textures/grass");
            rockTexture = content.Load<Texture2D>("Textures/rock");

            floorTexture = content.Load<Texture2D>("Models/House/cementFloor");
            wallTexture = content.Load<Texture2D>("Models/House/bricks");
            roofTexture = content.Load<Texture2D>("Models/House/roof");
            barackWallTexture = content.Load<Texture2D>("Models/House/wall");

            // Load minimap
            minimap = content.Load<Texture2D>("Maps/Hills/hillsMinimap");

            // A base house stands on its foundation: the floor is 150 units over the ground, as
            // high as its stairs. A barack's floor is 30 units over the ground. The ground is the
            // terrain height under the building's centre.
            float height = 0.0f;
            heightMapInfo.GetHeight(new Vector3(0.0f, 0.0f, -1200.0f), out height);
            buildings.Add(new BaseHouse(new Vector3(0.0f, height + 150.0f, -1200.0f), new Vector3(0, 0, 0), 1f));

            heightMapInfo.GetHeight(new Vector3(-2500.0f, 0.0f, 1500.0f), out height);
            buildings.Add(new BaseHouse(new Vector3(-2500.0f, height + 150.0f, 1500.0f), new Vector3(0, 0, 0), 1f));

            heightMapInfo.GetHeight(new Vector3(2600.0f, 0.0f, 2200.0f), out height);
            buildings.Add(new BaseHouse(new Vector3(2600.0f, height + 150.0f, 2200.0f), new Vector3(0, 0, 0), 1f));

            heightMapInfo.GetHeight(new Vector3(-1400.0f, 0.0f, -2800.0f), out height);
            buildings.Add(new Barack(new Vector3(-1400.0f, height + 30.0f, -2800.0f), new Vector3(0, 0, 0), 1f));

            heightMapInfo.GetHeight(new Vector3(1800.0f, 0.0f, -300.0f), out height);
            buildings.Add(new Barack(new Vector3(1800.0f, height + 30.0f, -300.0f), new Vector3(0, 0, 0), 1f));

            // Add gras and trees
            AddVegetation();

            // Set the position of the items only for an Assault game
            if (Program.gameMode == GameMode.ASSAULT)
            {
                // Each barrel stands on the floor of one building, in the building's order.
                for (int i = 0; i < numberOfBarrels; i++)
                    items[i] = new Barrel(buildings[i].world.Translation + new Vector3(-100.0f, 0.0f, 0.0f), new Vector3(0, 0, 0), 35.0f);
            }

            // Shared by every building of the type; each is drawn at its building's world matrix.
            cubeBaseHouseList = BaseHouse.CreateCubes(graphicsDevice);
            cubeBarackList = Barack.CreateCubes(graphicsDevice);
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

            // Items only exist in Assault.
            if (Program.gameMode == GameMode.ASSAULT)
                DrawItems(view, projection);
        }

        // Draw texture primitives objects
        private void DrawPrimitivesHouses(Matrix view, Matrix projection)
        {
            // BaseHouse.CreateCubes: index 0 is the floor, 1 to 5 the stairs, 6 the roof, then
            // the walls.
            for (int i = 0; i < cubeBaseHouseList.Count; i++)
            {
                if (i < 6) // Floor and stairs primitives
                    cubeBaseHouseList[i].DrawTextureVerts(buildings, "BaseHouse", numberOfBuildings, view, projection, floorTexture);
                else if (i == 6) // Roof primitive
                    cubeBaseHouseList[i].DrawTextureVerts(buildings, "BaseHouse", numberOfBuildings, view, projection, roofTexture);
                else // Wall primitives
                    cubeBaseHouseList[i].DrawTextureVerts(buildings, "BaseHouse", numberOfBuildings, view, projection, wallTexture);
            }

            // Barack.CreateCubes: the floor comes first, then the roof, then the walls.
            for (int i = 0; i < cubeBarackList.Count; i++)
            {
                if (i == 0) // Floor primitive
                    cubeBarackList[i].DrawTextureVerts(buildings, "Barack", numberOfBuildings, view, projection, floorTexture);
                else if (i == 1) // Roof primitive
                    cubeBarackList[i].DrawTextureVerts(buildings, "Barack", numberOfBuildings, view, projection, roofTexture);
                else // Wall primitives
                    cubeBarackList[i].DrawTextureVerts(buildings, "Barack", numberOfBuildings, view, projection, barackWallTexture);
            }
        }
    }
}
