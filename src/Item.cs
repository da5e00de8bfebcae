using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace PelteLio
{
	/// <summary>
	/// A base class for all 3D objects that the player can pickup and 
	/// use as weapons or just for fun. Inherits from Structure.
	/// On this level all items will have their own CreateBoundingSpheres method 
	/// since the bounding spheres are quite unique for every object.
	/// </summary>
	public abstract class Item : Structure
	{
		/// <summary>
		/// This list stays null until CreateBoundingSpheres runs, so every derived constructor
		/// should call it, as Barrel does.
		/// </summary>
		public List<BoundingSphere> boundingSpheres;
		
		// Abstract Method. The derived classes will all implement their own CreateBoundingSpheres
		public abstract void CreateBoundingSpheres();

		//Constructor
		public Item(
			Vector3 position,
			Vector3 rotation,
			float scale) : base(position, rotation, scale)
		{
		}

	} // End Item.cs
} // End Namespace
