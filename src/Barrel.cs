/*
 * A pickup item whose collision shape is a single radius-2 sphere at its model origin.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace PelteLio
{
	public class Barrel : Item
	{
		//Constructor
		public Barrel(
			Vector3 position,
			Vector3 rotation,
			float scale)
			: base(position, rotation, scale)
		{
			CreateBoundingSpheres();
		}

		public override void CreateBoundingSpheres()
		{
			boundingSpheres = new List<BoundingSphere>(1);
			BoundingSphere mySphere = 
				new BoundingSphere(new Vector3(0.0f, 0.0f, 0.0f), 2.0f);
			// Transformed by world when called, so later changes to world leave the sphere behind
			// until this runs again.
			boundingSpheres.Add(mySphere.Transform(world));
		}

	} // End Barrel.cs
} // End Namespace
