/*
 * Describes a projectile that moves in a straight line, advancing by its direction times its speed
 * on each update call.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace PelteLio
{
    public class Bullet
    {
        public Vector3 bulletPosition;

        public Vector3 bulletDirection;

        public float bulletSpeed;

        public Bullet(Vector3 position, Vector3 direction, float speed)
        {
            // Starts one step behind the given position, so the first update lands on it: position
            // (0,0,0), direction (1,0,0) and speed 200 start at (-200,0,0).
            bulletPosition = position - direction * speed;
            bulletDirection = direction;
            bulletSpeed = speed;
        }

        public void UpdateBullet(GameTime gameTime)
        {
            bulletPosition += bulletDirection * bulletSpeed;
        }
    }
}
