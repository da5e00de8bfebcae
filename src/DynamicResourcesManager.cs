/*
 * Keeps the local player's bullets. It adds one whenever the left mouse button or the right
 * gamepad trigger is held and the shot timer has run out, moves every bullet in Update, and drops
 * bullets that leave a fixed box around the origin. Each shot also arms a muzzle effect, which
 * Draw shows until its timer falls below zero. BulletCollisionOnClient casts each bullet as a ray
 * against the map's buildings and the player's bounding spheres, and removes bullets that hit
 * either.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using System;
using System.Collections.Generic;

namespace PelteLio
{
    public class DynamicResourcesManager
    {
        private List<Bullet> bullets;

        public bool isShooting;

        private GraphicsDevice myGraphicsDevice;

        private NetworkSession networkSession;

        /// <summary>
        /// Sets the least number of milliseconds between two shots while the trigger stays held.
        /// </summary>
        private int shotDelay = 100;

        private int shotCountdown = 0;

        private int shotEffectTime = 1000;

        /// <summary>
        /// A negative value means no effect is shown, and each shot resets it to shotEffectTime.
        /// </summary>
        private int shotEffectCounter = -1;

        private ShotParticles shotEffects;

        public DynamicResourcesManager(ContentManager content, GraphicsDevice graphicsDevice, NetworkSession networkSession)
        {
            myGraphicsDevice = graphicsDevice;
            this.networkSession = networkSession;
            bullets = new List<Bullet>(300);
            shotEffects = new ShotParticles(content, graphicsDevice);
        }

        public void Update(GameTime gameTime, IMap currentMap)
        {
            foreach (Bullet current in bullets)
            {
                current.UpdateBullet(gameTime);
            }
            CollisionWithStaticObjects(currentMap);
        }

        public void Draw(GameTime gameTime, Matrix view, Matrix projection)
        {
            if (shotEffectCounter >= 0)
            {
                shotEffects.DrawShotEffect(gameTime, view, projection);
                // This timer only counts down during Draw calls.
                shotEffectCounter -= gameTime.ElapsedGameTime.Milliseconds;
            }
        }

        public void FireBullets(GameTime gameTime, Vector3 position, Vector3 direction, Vector3 lookUpDown, bool isDead, bool hasGameEnded, PlayerIndex playerIndex)
        {
            if (Mouse.GetState().LeftButton == ButtonState.Pressed || GamePad.GetState(playerIndex).IsButtonDown(Buttons.RightTrigger))
            {
                // The countdown is reset rather than decremented on a firing frame. With 16 ms
                // frames it runs 100, 84, … 4, then -12, so a held trigger fires every eighth
                // frame.
                if (shotCountdown <= 0 && !isDead && !hasGameEnded)
                {
                    bullets.Add(new Bullet(position, direction + lookUpDown, 200f));
                    shotEffectCounter = shotEffectTime;
                    shotEffects.AddParticles(1, position, (direction + lookUpDown) * 200f);
                    shotCountdown = shotDelay;
                    isShooting = true;
                }
                else
                {
                    shotCountdown -= gameTime.ElapsedGameTime.Milliseconds;
                }
            }
            else
            {
                // Time keeps counting down while the trigger is released, so the first press after
                // a pause fires at once.
                shotCountdown -= gameTime.ElapsedGameTime.Milliseconds;
                isShooting = false;
            }
        }

        public void CollisionWithStaticObjects(IMap currentMap)
        {
            // From the end, so a removal does not move the next bullet into the index just seen.
            for (int index = bullets.Count - 1; index >= 0; index--)
            {
                // Bullets beyond ±5000 on Y, or beyond ±8000 on X or Z, are removed.
                if (bullets[index].bulletPosition.Y > 5000f || bullets[index].bulletPosition.Y < -5000f)
                {
                    bullets.RemoveAt(index);
                }
                else if (bullets[index].bulletPosition.Z > 8000f || bullets[index].bulletPosition.Z < -8000f)
                {
                    bullets.RemoveAt(index);
                }
                else if (bullets[index].bulletPosition.X > 8000f || bullets[index].bulletPosition.X < -8000f)
                {
                    bullets.RemoveAt(index);
                }
            }
        }

        public bool BulletCollisionOnClient(LocalNetworkGamer localGamer, PlayerProfile player, IMap currentMap)
        {
            bool result = false;
            if (!player.isDead)
            {
                for (int index = bullets.Count - 1; index >= 0; index--)
                {
                    bool hit = false;
                    Vector3 position = bullets[index].bulletPosition;
                    Vector3 direction = bullets[index].bulletDirection;
                    // The direction is normalized so that building and sphere distances use the
                    // same world units and can be compared.
                    direction.Normalize();
                    float? buildingDistance = currentMap.CollisionWithBuildings(new Ray(position, direction));
                    foreach (BoundingSphere boundingSphere in player.soldier.boundingSpheres)
                    {
                        float? sphereDistance = boundingSphere.Intersects(new Ray(position, direction));
                        // A lifted comparison with a null operand is false, so a sphere the ray
                        // misses never counts as a hit.
                        if (sphereDistance < buildingDistance)
                        {
                            result = hit = true;
                            bullets.RemoveAt(index);
                            // Breaks out after the removal so the same index cannot be removed
                            // twice.
                            break;
                        }
                    }
                    // A bullet whose forward ray meets any building is removed even if it never
                    // reached the player.
                    if (!hit && buildingDistance < float.MaxValue)
                    {
                        bullets.RemoveAt(index);
                    }
                }
            }
            // Returns true if at least one bullet hit the player, and the loop still checks every
            // remaining bullet.
            return result;
        }
    }
}
