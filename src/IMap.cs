using Audio3D;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelteLio
{
	//Interface class for maps so that it will be easy to create maps of several types.
	abstract public class IMap : IAudioEmitter
	{
		//holds the matrix that is used when drawing the map
		public Matrix worldMatrix;
		//the model represinting the map
		public Model mapModel;
		//sky that the map uses
		public Sky sky;
		//Water that the map uses
		public Water water;
		//the model used for barrels
		public Model barrelModel;
		//model for trees
		public Model treeModel;
		//model for grass
		public Model grassModel;
		//heightmap data for the map
		public HeightMapInfo heightMapInfo;

		//textures for the map, used for multitexturing
		public Texture2D grassTexture;
		public Texture2D sandTexture;
		public Texture2D rockTexture;
		public Texture2D roadTexture;
		public Texture2D floorTexture;
		public Texture2D wallTexture;
		public Texture2D roofTexture;
		//minimap. Black pixels are considered as colliosion
		public Texture2D minimap;
		//list of all buildings in the map
		public List<Building> buildings;
		//how many of the initial buildings are actually buildings, may be more if trees exist in the list as well
		public int numberOfBuildings;
		//all the trees in the map
		public Tree[] trees;
		//how many barrels are left on the level
		public byte numberOfBarrels;
		//array with barrels in the map
		public Item[] items;
		//all the grass in the map
		public List<Vegetation> grass;
		//the vegetation map that is used for positioning all trees and grass
		public Texture2D vegetationMap;
		//the data obtained from colorHeightData, or the vegetationmap
		public float[,] colorHeightData;
		//efect used for drawing this model
		public Effect graphicEffect;
		//used content manager
        public ContentManager content;
		//used graphics device
        public GraphicsDevice graphicsDevice;
		//random object that can be used for whatever
		public Random rnd;

		//the private fields for defining Position, Forward, Up and Velcoty in worldspace
		private Vector3 position;
		private Vector3 forward;
		private Vector3 up;
		private Vector3 velocity;

		//abstract update that all subclasses are required to implement to update their specific data
		public abstract void Update(GameTime gameTime);
		//abstract draw that all subclasses are required to implement to draw themselves in a specific way
		public abstract void Draw(GameTime gameTime, Matrix view, Matrix projection, Matrix viewProj, Vector3 cameraPosition);

		//property for getting and setting position
		public Vector3 Position
		{
			get { return position; }
			set { position = value; }
		}
		//property for getting and setting the forward vector
		public Vector3 Forward
		{
			get { return forward; }
			set { forward = value; }
		}
		//property for gettings and setting the up vector
		public Vector3 Up
		{
			get { return up; }
			set { up = value; }
		}
		//property for getting and setting the velocity
		//velocity is protected set so that derived classes may set them, but the outside world may not
		public Vector3 Velocity
		{
			get { return velocity; }
			protected set { velocity = value; }
		}

		#region constructors

		public IMap(ContentManager contentManager, GraphicsDevice graphicsDevice, Vector3 position)
		{
			this.worldMatrix = Matrix.CreateTranslation(position);
            this.content = contentManager;
            this.graphicsDevice = graphicsDevice;
			this.rnd = new Random();
		}
		#endregion

		#region methods
		/// <summary>
		/// gets the heightvalues for the pixels in the vegetationmap and puts it in colorheightdata
		/// </summary>
		public void LoadVegetationHeights()
		{
			// The vegetation map must be exactly 129 by 129 pixels; GetData throws if the texture
			// holds a different pixel count.
			colorHeightData = new float[129, 129];

			// 16641 is 129 * 129, one Color per vegetation map pixel.
			Color[] data = new Color[16641];
			vegetationMap.GetData<Color>(data);

			// Pixels are stored row by row, so pixel (w, h) sits at index w + h * 129; only the
			// red channel is kept as the placement code.
			for (int w = 0; w < 129; w++)
				for (int h = 0; h < 129; h++)
					colorHeightData[w, h] = data[w + (h * 129)].R;
		}

		/// <summary>
		/// Adds vegetation to the map according to the vegetation list created by LoadVegetationHeights
		/// Adds to the grass-list and the buildings list
		/// </summary>
		public void AddVegetation()
		{
			float randomX;
			float posY = 0f;

			// The outer ring of the map (index 0 and 128) is skipped, so nothing is placed on the
			// border.
			for (int w = 1; w < 128; w++)
				for (int h = 1; h < 128; h++)
				{
					// Cell (w, h) maps to world units centred on the map: w = 1 gives (1 - 64.5) *
					// 100 = -6350, w = 127 gives 6250.
					heightMapInfo.GetHeight(new Vector3((w - 64.5f) * 100, 0, (h - 64.5f) * 100), out posY);
					// Red 255 marks a grass cell and red 160 a tree cell; any other value places
					// nothing.
					if (colorHeightData[w, h] == 255)
					{
						//add three pieces of grass in a line
						randomX = (float)((rnd.NextDouble() * 100.0) - (100.0 / 2.0));
						grass.Add(new Vegetation(new Vector3((w - 64.5f) * 100 + randomX, posY, (h - 64.5f) * 100), new Vector3(MathHelper.ToRadians(-90), 0, 0), 1f));
						randomX = (float)((rnd.NextDouble() * 100.0) - (100.0 / 2.0));
						// The three blades step 33 units along Z, all at the height sampled for
						// the cell corner.
						grass.Add(new Vegetation(new Vector3((w - 64.5f) * 100 + randomX, posY, (h - 64.5f) * 100 - 33f), new Vector3(MathHelper.ToRadians(-90), 0, 0), 1f));
						randomX = (float)((rnd.NextDouble() * 100.0) - (100.0 / 2.0));
						grass.Add(new Vegetation(new Vector3((w - 64.5f) * 100 + randomX, posY, (h - 64.5f) * 100 - 33f*2f), new Vector3(MathHelper.ToRadians(-90), 0, 0), 1f));
					}
					else if (colorHeightData[w, h] == 160)
					{
						//a tree
						buildings.Add(new Tree(new Vector3((w - 64.5f) * 100, posY, (h - 64.5f) * 100), new Vector3(0,0,0), 15f));
					}
				}

			grass.TrimExcess();
			buildings.TrimExcess();

			//copies the trees to the tree-list so that there is a quick way of accessing only the trees
			trees = new Tree[buildings.Count - numberOfBuildings];
			// The trees array shares Tree references with the buildings list; sorting it later
			// leaves the buildings list order untouched.
			buildings.CopyTo(numberOfBuildings, trees, 0, buildings.Count - numberOfBuildings);
		}

		//Draw method for the terrain
		public void DrawTerrain(Matrix view, Matrix projection)
		{
			// State is reset here because tree and grass drawing switch to alpha blending,
			// read-only depth and no culling.
			graphicsDevice.BlendState = BlendState.Opaque;
            graphicsDevice.DepthStencilState = DepthStencilState.Default;
			graphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;

			//draws the model's meshes
			foreach(ModelMesh mesh in mapModel.Meshes)
			{
				graphicEffect.CurrentTechnique = graphicEffect.Techniques["MultiTextured"];
				graphicEffect.Parameters["xView"].SetValue(view);
				graphicEffect.Parameters["xProjection"].SetValue(projection);
				graphicEffect.Parameters["xWorld"].SetValue(worldMatrix);
				// The shader's xTexture0 to xTexture3 slots take road, sand, grass and rock in
				// that order; changing it swaps the terrain layers.
				graphicEffect.Parameters["xTexture0"].SetValue(roadTexture);
				graphicEffect.Parameters["xTexture1"].SetValue(sandTexture);
				graphicEffect.Parameters["xTexture2"].SetValue(grassTexture);
				graphicEffect.Parameters["xTexture3"].SetValue(rockTexture);
				graphicEffect.Parameters["xLightDirection"].SetValue(new Vector3(0.25f, -1, -0.25f));
				graphicEffect.Parameters["xAmbient"].SetValue(0.1f);

				foreach (ModelMeshPart meshPart in mesh.MeshParts)
					meshPart.Effect = graphicEffect;

				foreach (EffectPass pass in graphicEffect.CurrentTechnique.Passes)
					pass.Apply();

				mesh.Draw();
			}
		}

		//drawmethod for trees
		public void DrawTrees(Matrix view, Matrix projection, Vector3 cameraPosition)
		{
			// Depth is read but not written so overlapping transparent leaves blend instead of
			// hiding each other.
			graphicsDevice.DepthStencilState = DepthStencilState.DepthRead;
			graphicsDevice.BlendState = BlendState.AlphaBlend;
			graphicsDevice.RasterizerState = RasterizerState.CullNone;

			// Tree.cameraPosition is static and is set before the sort, so the sort order depends
			// on it.
			Tree.cameraPosition = cameraPosition;

			// Trees are sorted every frame because alpha blended geometry needs a consistent back
			// to front order as the camera moves.
			Array.Sort<Tree>(trees);

			int w;

			foreach (ModelMesh mesh in treeModel.Meshes)
			{
				foreach (ModelMeshPart meshPart in mesh.MeshParts)
				{
					graphicsDevice.SetVertexBuffer(meshPart.VertexBuffer, meshPart.VertexOffset);
					graphicsDevice.Indices = meshPart.IndexBuffer;

					Effect effect = meshPart.Effect;

					effect.CurrentTechnique = effect.Techniques["NoInstancing"];
					effect.Parameters["View"].SetValue(view);
					effect.Parameters["Projection"].SetValue(projection);

					EffectParameter worldParameter = effect.Parameters["World"];
					// Each tree is a separate draw call with its own world matrix; the
					// NoInstancing technique is used for every tree.
					for (w = 0; w < trees.Length; w++)
					{
						worldParameter.SetValue(trees[w].world);

						foreach (EffectPass pass in effect.CurrentTechnique.Passes)
						{
							pass.Apply();

							graphicsDevice.DrawIndexedPrimitives(
								PrimitiveType.TriangleList,
								0,
								0,
								meshPart.NumVertices,
								meshPart.StartIndex,
								meshPart.PrimitiveCount);
						}
					}
				}
			}

			// State is restored so later opaque drawing gets depth writes and back face culling
			// again.
			graphicsDevice.BlendState = BlendState.Opaque;
            graphicsDevice.DepthStencilState = DepthStencilState.Default;
			graphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;
		}

		public void DrawGrass(Matrix view, Matrix projection, GameTime gameTime)
		{
			graphicsDevice.DepthStencilState = DepthStencilState.DepthRead;
			graphicsDevice.BlendState = BlendState.AlphaBlend;
			graphicsDevice.RasterizerState = RasterizerState.CullNone;

			float time = 0;
			// Without a GameTime the wind time stays 0, so grass is drawn unswayed.
			if (gameTime != null)
				time = (float)gameTime.TotalGameTime.TotalSeconds * 0.333f;

			int w;

			foreach (ModelMesh mesh in grassModel.Meshes)
			{
				foreach (ModelMeshPart meshPart in mesh.MeshParts)
				{
					graphicsDevice.SetVertexBuffer(meshPart.VertexBuffer, meshPart.VertexOffset);
					graphicsDevice.Indices = meshPart.IndexBuffer;

					Effect effect = meshPart.Effect;

					effect.CurrentTechnique = effect.Techniques["NoInstancing"];
					effect.Parameters["View"].SetValue(view);
					effect.Parameters["Projection"].SetValue(projection);
					effect.Parameters["WindTime"].SetValue(time);

					EffectParameter worldParameter = effect.Parameters["World"];
					for (w = 0; w<grass.Count; w++)
					{
						worldParameter.SetValue(grass[w].world);

						foreach (EffectPass pass in effect.CurrentTechnique.Passes)
						{
							pass.Apply();

							graphicsDevice.DrawIndexedPrimitives(
								PrimitiveType.TriangleList,
								0,
								0,
								meshPart.NumVertices,
								meshPart.StartIndex,
								meshPart.PrimitiveCount);
						}
					}
				}
			}

			graphicsDevice.BlendState = BlendState.Opaque;
            graphicsDevice.DepthStencilState = DepthStencilState.Default;
			graphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;
		}

		//drawmethod for barrels
		public void DrawItems(Matrix view, Matrix projection)
		{
			int w;

			foreach (ModelMesh mesh in barrelModel.Meshes)
			{
				foreach (ModelMeshPart meshPart in mesh.MeshParts)
				{
					graphicsDevice.SetVertexBuffer(meshPart.VertexBuffer, meshPart.VertexOffset);
					graphicsDevice.Indices = meshPart.IndexBuffer;

					Effect effect = meshPart.Effect;

					effect.CurrentTechnique = effect.Techniques["NoInstancing"];
					effect.Parameters["View"].SetValue(view);
					effect.Parameters["Projection"].SetValue(projection);

					EffectParameter worldParameter = effect.Parameters["World"];
					// Collected barrels are set to null rather than removed, so indices stay
					// stable for network removal messages.
					for (w = 0; w < items.Length; w++)
					{
						if (items[w] != null)
						{
							worldParameter.SetValue(items[w].world);

							foreach (EffectPass pass in effect.CurrentTechnique.Passes)
							{
								pass.Apply();

								graphicsDevice.DrawIndexedPrimitives(
									PrimitiveType.TriangleList,
									0,
									0,
									meshPart.NumVertices,
									meshPart.StartIndex,
									meshPart.PrimitiveCount);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// checks collision with all buildings
		/// </summary>
		/// <param name="boundingBox">the bouningBox to check for intersection</param>
		/// <returns>the custombounding box that was hit or null if nothing was hit</returns>
		public CustomBoundingBox CollisionWithBuildings(BoundingBox boundingBox)
		{
			// With no hit a "none" box with a zero size box comes back, never null.
			CustomBoundingBox returnBox = new CustomBoundingBox("none", new BoundingBox(Vector3.Zero, Vector3.Zero));

			//go through all the buildings
			foreach (Building build in buildings)
			{
				//see if the boundingbox at index 0 intersects the box
				if (build.boundingBoxesList[0].boundingBox.Intersects(boundingBox))
				{
					//go through all other bounding boxes
					for (int w = 1; w < build.boundingBoxesList.Count; w++)
					{
						if (build.boundingBoxesList[w].boundingBox.Intersects(boundingBox))
						{
							// The break only leaves this building's loop, so a later building that
							// also intersects overwrites the result.
							returnBox = build.boundingBoxesList[w];
							break;
						}
					}
				}
			}
			return returnBox;
		}

		/// <summary>
		/// chekcs the collision with all buildings
		/// </summary>
		/// <param name="ray">the ray to check for intersection</param>
		/// <returns>the intersection distance, null if no intersection</returns>
		public float? CollisionWithBuildings(Ray ray)
		{
			// With no hit float.MaxValue comes back, not null, so callers compare against a
			// distance rather than test for null.
			float? returnDistance = float.MaxValue;
			//go through all buildings
			foreach (Building build in buildings)
			{
				//check intersection with the root bounding box
				float? dist1 = build.boundingBoxesList[0].boundingBox.Intersects(ray);
				if (dist1 != null)
				{
					//go through all other boxes and see if there is an intersection
					for(int w=1; w<build.boundingBoxesList.Count; w++)
					{
						float? dist = build.boundingBoxesList[w].boundingBox.Intersects(ray);
						if (dist != null)
						{
							// The smallest distance across all inner boxes of all buildings is
							// kept, giving the nearest hit.
							if (dist < returnDistance)
								returnDistance = dist;
						}
					}
				}
			}
			return returnDistance;
		}

		/// <summary>
		/// checks the collision between barrels and the player
		/// </summary>
		/// <param name="player">the local player</param>
		/// <param name="audioManager">the audioManager to play a sound from</param>
		/// <returns>returns 100 if no collision, a byte from the index otherwise</returns>
		public byte CollisionCheckItemOnServer(PlayerProfile player, AudioManager audioManager)
		{
			//only remporary, used for deciding if the index collided is correct or not
			//if it is not correct and a collision is detected it is 100
			byte whichIsRemoved = 100;
			if (player.isAttacking == true)
			{
				//go through all the barrels
				for (int w = 0; w<items.Length; w++)
				{
					if (items[w] != null)
					{
						//get the bounding spheres from the player for the attack
						foreach (BoundingSphere sphere in player.soldier.boundingSpheres)
						{
							//if we have collision
							if (sphere.Intersects(items[w].boundingSpheres[0]))
							{
								//increase barrels collected and set the barrels position so that it "disappears"
								player.collectedBarrels++;
								// The map itself is the audio emitter, so it is moved to the
								// barrel before the sound plays to place the 3D sound there.
								Position = items[w].boundingSpheres[0].Center;
								Forward = Vector3.Zero;
								Up = Vector3.Up;
								Velocity = Vector3.Zero;
								//play sound
								audioManager.Play3DSound("barrelCollection", false, this);
								items[w] = null;
								numberOfBarrels--;
								// The returned index is what is sent to other players so they
								// remove the same barrel.
								whichIsRemoved = (byte)w;
								// One barrel a call, so each index reaches the others; another
								// barrel under the attack is collected on the next call.
								return whichIsRemoved;
							}
						}
					}
				}
			}
			return whichIsRemoved;
		}

		/// <summary>
		/// see if there is collision in the clients mesh
		/// </summary>
		/// <param name="player">the local player</param>
		/// <param name="audioManager">the audioManager to get the sound from</param>
		public void CollisionCheckItemSplitScreen(LocalPlayerProfile player, AudioManager audioManager)
		{
			if (player.isAttacking == true)
			{
				//go through all barrels
				for (int w = 0; w < items.Length; w++)
				{
					if (items[w] != null)
					{
						//get bounding spheres from attacks
						foreach (BoundingSphere sphere in player.soldier.boundingSpheres)
						{
							//see if the attack sphere collides with the barrel
							if (sphere.Intersects(items[w].boundingSpheres[0]))
							{
								//increase the barrel count, set the barrels position, play the sound and remove the barrel.
								player.collectedBarrels++;
								Position = items[w].boundingSpheres[0].Center;
								Forward = Vector3.Zero;
								Up = Vector3.Up;
								Velocity = Vector3.Zero;
								audioManager.Play3DSound("barrelCollection", false, this);
								items[w] = null;
								numberOfBarrels--;
								break;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// checks if a barrel is supposed to be removed and removes it in this case
		/// used on split mode clients
		/// </summary>
		/// <param name="itemToRemove">the item index that needs to be removed, 100 if no removal is needed</param>
		/// <param name="audioManager">the audioManager to get the sound from</param>
		public void CheckForItemToRemove(byte itemToRemove, AudioManager audioManager)
		{
			// The bounds check makes 100 or any other out-of-range index a no-op, and the null
			// check keeps a barrel already removed from counting twice.
			if (itemToRemove < items.Length && items[itemToRemove] != null)
			{
				Position = items[itemToRemove].boundingSpheres[0].Center;
				Forward = Vector3.Zero;
				Up = Vector3.Up;
				Velocity = Vector3.Zero;
				audioManager.Play3DSound("barrelCollection", false, this);
				items[itemToRemove] = null;
				numberOfBarrels--;
			}
		}
		#endregion
	}
}
