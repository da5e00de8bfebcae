#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
#endregion

namespace PelteLio
{
    /// <summary>
    /// Класс оружия
    /// </summary>
    public class Weapon
    {
        Model weapon;
        
      
        /// <summary>
        /// Конструктор
        /// </summary>
        public Weapon(ContentManager content)
        {
           weapon=content.Load<Model>("Models/SoldierResources/weapon");
        }

        /// <summary>
        /// Рисование пулемета
        /// </summary>
        public void DrawWeapon(Matrix view, Matrix projection)
        {
            // Inverting the view gives the camera's world matrix, whose translation is the camera
            // position.
            Matrix cameraMatrix = Matrix.Invert(view);

            // The camera's Right is passed as the forward direction. The (1, -7, 2) offset is
            // turned with the camera, so it is in camera axes (right, up, back) and the weapon
            // keeps its place in the view whichever way the camera looks.
            Matrix cannonWorld = Matrix.CreateScale(0.4f) *  Matrix.CreateWorld(cameraMatrix.Translation,
                                                           cameraMatrix.Right,
                                                           cameraMatrix.Up) * Matrix.CreateTranslation(Vector3.TransformNormal(new Vector3(1, -7, 2), cameraMatrix));

            // Draw the model.
            foreach (ModelMesh mesh in weapon.Meshes)
            {
                
                // Every effect must be a BasicEffect, because foreach casts each one and throws
                // otherwise.
                foreach (BasicEffect effect in mesh.Effects)
                {
                   
                        effect.World = cannonWorld;
                        effect.View = view;
                        effect.Projection = projection;

                        effect.EnableDefaultLighting();
                    
                }
                mesh.Draw();
                
            }
        }

      
      
    }
}
