using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Primitives3D;

namespace PelteLio
{
    /// <summary>
    /// Map 2 class.
    /// </summary>
    public class Fortrest : IMap
    {
        // Primitives, no model
        private List<CubePrimitive> cubeFortrestList;
        /// <summary>
        /// Shared cube geometry for every cross wall on this map; each one is drawn at the
        /// positions kept in the buildings list.
        /// </summary>
        private List<CubePrimitive> cubeCrossWallList;

        /// <summary>
        /// The Constructor for Map 2.
        /// </summary>
        /// <param name="content"></param>
        /// <param name="graphicsDevice"></param>
        public Fortrest(ContentManager content, GraphicsDevice graphicsDevice) : 
            base(content, graphicsDevice, Vector3.Zero)
        {
            // Must match the five barrel slots filled in the Assault block of LoadContent.
            numberOfBarrels = 5; // Set number of barrels used this game
            buildings = new List<Building>(100); // Create buildings list
            // Counts the buildings added in LoadContent: one fortress and two cross walls, 1 + 2 =
            // 3.
            numberOfBuildings = 3;
            // Outside Assault these slots stay null.
            items = new Item[numberOfBarrels]; // Create items list
            // Create vegetation list: grass, small grass, trees
            grass = new List<Vegetation>(400);

            // Needs content and graphicsDevice, which the base constructor stores.
            LoadContent();
        }

        private void LoadContent()
        {
            // Load height map
            mapModel = content.Load<Model>("Maps/Fortrest/fortrestHeightMap");

            // Load sky
            sky = content.Load<Sky>("Maps/CommonResources/sky");

            // Load water
            water = new Water(content, graphicsDevice, new Vector3(0.0f, -560.0f, 0.0f));

            // Load barrel model
            barrelModel = content.Load<Model>("Models/Barrels/Barrel");

            // Load tree model
            treeModel = content.Load<Model>("Models/Trees/Bleech_Bald_01");

            // Load vegetation models
            grassModel = content.Load<Model>("Models/Grass/grass_v3");

            // Terrain height data comes from the model Tag; without it nothing later in loading
            // can be placed.
            heightMapInfo = mapModel.Tag as HeightMapInfo; // Store height map info
            if (heightMapInfo == null)
            {
                string message = "The terrain model did not have a HeightMapInfo " +
                    "object attached. Are you sure you are using the " +
                    "TerrainProcessor?";
                // Thrown before the vegetation and buildings, which both depend on the height map.
                throw new InvalidOperationException(message);
            }

            // Load vegetation map
            vegetationMap = content.Load<Texture2D>("Maps/Fortrest/fortrestVegetationMap");

            // Vegetation heights are sampled from the height map checked above.
            LoadVegetationHeights(); // Load grass, small grass, and trees heights

            // Load effect
            graphicEffect = content.Load<Effect>("Effects/TerrainEffect");

            // Load textures
            sandTexture = content.Load<Texture2D>("Textures/yellow-sand");
            // The terrain textures load in a different order than in Valley; the fields they fill
            // are what matters.
            grassTexture = content.Load<Texture2D>("Textures/dry-grass");
            roadTexture = content.Load<Texture2D>("Textures/dirtRoad");
            rockTexture = content.Load<Texture2D>("Textures/white-rock");

            floorTexture = content.Load<Texture2D>("Models/House/cementFloor");
            // The fortress walls and the cross walls share this texture, see DrawPrimitivesHouses.
            wallTexture = content.Load<Texture2D>("Textures/stone-wall");
            // The roof uses a wall texture; this only sets which image the roof cubes get.
            roofTexture = content.Load<Texture2D>("Models/House/wall");

            // Load minimap
            minimap = content.Load<Texture2D>("Maps/Fortrest/fortrestMinimap");

            // The fortress height is fixed by hand, while the cross walls below sample the terrain
            // and sit 5 units lower.
            buildings.Add(new FortrestBuilding(new Vector3(-400.0f, -310.0f, 3800.0f), new Vector3(0, 0, 0), 1.0f));

            float height = 0.0f;
            // Only X and Z are used for the height lookup.
            heightMapInfo.GetHeight(new Vector3(-3400.0f, 0.0f, -800.0f), out height);
            buildings.Add(new CrossWalls(new Vector3(-3400.0f, height - 5.0f, -800.0f), new Vector3(0, 0, 0), 1f));

            heightMapInfo.GetHeight(new Vector3(3100.0f, 0.0f, -500.0f), out height);
            buildings.Add(new CrossWalls(new Vector3(3100.0f, height - 5.0f, -500.0f), new Vector3(0, 0, 0), 1f));

            // Add gras and trees
            AddVegetation();

            // Set the position of the items only for an Assault game
            if (Program.gameMode == GameMode.ASSAULT)
            {
                // Four barrels form a 100 by 100 square near the fortress at (-400, 3800), and the
                // fifth sits 250 units higher at the fortress centre.
                items[0] = new Barrel(new Vector3(-250.0f, -260.0f, 3750.0f), new Vector3(0, 0, 0), 35.0f);
                items[1] = new Barrel(new Vector3(-150.0f, -260.0f, 3750.0f), new Vector3(0, 0, 0), 35.0f);
                items[2] = new Barrel(new Vector3(-250.0f, -260.0f, 3850.0f), new Vector3(0, 0, 0), 35.0f);
                items[3] = new Barrel(new Vector3(-150.0f, -260.0f, 3850.0f), new Vector3(0, 0, 0), 35.0f);
                items[4] = new Barrel(new Vector3(-400.0f, -60.0f, 3800.0f), new Vector3(0, 0, 0), 35.0f);
            }

            // Cube order sets the texture ranges used in DrawPrimitivesHouses.
            cubeFortrestList = FortrestBuilding.CreateCubes(graphicsDevice);
            cubeCrossWallList = CrossWalls.CreateCubes(graphicsDevice);
        }

        /// <summary>
        /// This is called when the map should update itself.
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Update(GameTime gameTime)
        {
            // Update the water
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

            // Items are only created in Assault.
            if (Program.gameMode == GameMode.ASSAULT)
                DrawItems(view, projection);
        }

        // Draw texture primitives objects
        private void DrawPrimitivesHouses(Matrix view, Matrix projection)
        {
            // The texture ranges follow the cube order: indices 0-8 get floor, 9-10 get roof and
            // 11 and up get wall.
            for (int i = 0; i < cubeFortrestList.Count; i++)
            {
                // If FortrestBuilding.CreateCubes changes its order or count, these ranges must
                // change with it.
                if (i < 9) // Floor primitive
                    cubeFortrestList[i].DrawTextureVerts(buildings, "FortrestBuilding", 1, view, projection, floorTexture);
                else if (i >= 9 && i < 11) // Roof primitive
                    cubeFortrestList[i].DrawTextureVerts(buildings, "FortrestBuilding", 1, view, projection, roofTexture);
                else // Wall primitives
                    cubeFortrestList[i].DrawTextureVerts(buildings, "FortrestBuilding", 1, view, projection, wallTexture);

            }

            for (int i = 0; i < cubeCrossWallList.Count; i++)
                cubeCrossWallList[i].DrawTextureVerts(buildings, "CrossWalls", numberOfBuildings, view, projection, wallTexture);
        }
    }
}
