/*
 * Holds one player's game state (id, name, team flag, kills, collected barrels, wounded, dead and
 * shooting flags, respawn timer) with the animated SimpleSoldier and shot particles that show it.
 * It also acts as a 3D audio emitter through Position, Forward, Up and Velocity.
 * UpdatePlayerProfile and DrawShotEffect are empty virtual methods that subclasses override.
 * Shared behaviour covers the respawn countdown, soldier drawing, and a name tag drawn only when
 * the camera ray hits the soldier before any building. It also covers ordering by kill count and
 * random start positions for each game mode.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;


using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using Audio3D;

namespace PelteLio
{
    public class PlayerProfile : IComparable<PlayerProfile>, IAudioEmitter
    {

        public byte playerId;
        public string playerName;

        public SimpleSoldier soldier;
        public bool isAttacking;


        public EnemyShotParticles enemyShotParticles;


        public bool isDead = false;

        public short numberOfKills = 0;

        public bool isWounded = false;

        public bool isShooting = false;

        public byte collectedBarrels = 0;

        // time in milliseconds until spawn after death
        public int spawnCountDown = 10000;

        /// <summary>
        /// Milliseconds between footstep sounds, with the running countdown and the alternating 0/1
        /// sound index that subclasses use with it.
        /// </summary>
        protected int walkDelay = 470;
        protected int walkCountdown = 0;
        protected int walkSoundIndex = 0;

        // Position property.
        private Vector3 position;
        public Vector3 Position
        {
            get { return position; }
            set { position = value; }
        }

        // Forward property.
        private Vector3 forward;
        public Vector3 Forward
        {
            get { return forward; }
            set { forward = value; }
        }

        // Up property.
        private Vector3 up;
        public Vector3 Up
        {
            get { return up; }
            set { up = value; }
        }
        // Velocity property.
        public Vector3 Velocity { get; protected set; }

        public PlayerProfile(ContentManager content, byte gamerId, string gamerName, bool attacker, GraphicsDevice graphicsDevice)
        {
            playerId = gamerId;
            playerName = gamerName;
            isAttacking = attacker;

            // Attackers get the "Black" soldier model and everyone else the "Red" one; the soldier
            // starts at (0, 8000, 0) until its first update.
            string color;
            if (isAttacking)
            {
                color = "Black";
            }
            else
            {
                color = "Red";
            }
            soldier = new SimpleSoldier(content, new Vector3(0, 8000, 0), new Vector3(0, 0, 0), color);
            enemyShotParticles = new EnemyShotParticles(content, graphicsDevice);
        }

        public virtual void UpdatePlayerProfile(GameTime gameTime, AudioManager audioManager)
        {


        }

        public virtual void UpdateSpawnTime(GameTime gameTime)
        {
            if (isDead)
            {
                // Example: starting from 10000 ms at 16 ms per frame, the player revives after 625
                // dead frames.
                spawnCountDown -= gameTime.ElapsedGameTime.Milliseconds;
            }

            // Reviving clears both the dead and wounded flags and restores the full 10000 ms for
            // the next death.
            if (spawnCountDown <= 0)
            {
                isDead = false;
                isWounded = false;
                spawnCountDown = 10000;
            }
        }

        public virtual void DrawPlayerProfile(Matrix view, Matrix projection)
        {

            soldier.DrawSimpleSoldier(view, projection);

        }

        public virtual void DrawShotEffect(GameTime gameTime, Matrix view, Matrix projection)
        {


        }

        public virtual void DrawGamerTag(Viewport viewPort, Matrix view, Matrix projection, SpriteBatch spriteBatch, SpriteFont font, Vector3 cameraPosition, Vector3 cameraDirection, IMap currentMap)
        {
            float scale = 0;
            Vector2 gamerTagPostion = Vector2.Zero;

            // Only the soldier's second collision sphere is tested; it holds a real position only
            // after the soldier has been updated at least once.
            BoundingSphere bs = soldier.boundingSpheres[1];

            Color c = Color.White;
            if (isAttacking)
                c = Color.Black;

            Vector3 directionNormalized = cameraDirection;

            directionNormalized.Normalize();
            float? collisionDistance = bs.Intersects(new Ray(cameraPosition, directionNormalized));

            // The tag is drawn only if the camera ray hits the sphere and the building hit
            // distance is not nearer, so a building in front hides the tag.
            if (collisionDistance.HasValue && (currentMap.CollisionWithBuildings(new Ray(cameraPosition, directionNormalized)) >= collisionDistance))
            {
                // The anchor is the sphere centre raised 10 units, projected to screen space.
                Vector3 soldierBottomScreenPosition = viewPort.Project(bs.Center + new Vector3(0f, 10f, 0f), projection, view, Matrix.Identity);
                gamerTagPostion.X = soldierBottomScreenPosition.X;
                gamerTagPostion.Y = soldierBottomScreenPosition.Y;
                // get scale: calculate box and see where it is on screen

                BoundingBox box = BoundingBox.CreateFromSphere(bs);
                float max = 0;
                Vector3[] boxCorners = box.GetCorners();
                foreach (Vector3 corner in boxCorners)
                {
                    Vector3 projectedCorner = viewPort.Project(corner, projection, view, Matrix.Identity);
                    float distance = Vector3.Distance(projectedCorner, soldierBottomScreenPosition);
                    if (distance > max)
                        max = distance;
                }

                // The scale grows with on-screen size: the farthest of the sphere's eight
                // bounding-box corners from the anchor, in pixels, divided by 120, so a 240-pixel
                // reach draws the name at scale 2.
                scale = max / 120;
                // Projected coordinates include the viewport offset, which is subtracted here; the
                // origin at half the measured text centres the name on the anchor.
                spriteBatch.DrawString(font, playerName,
                    new Vector2(gamerTagPostion.X - viewPort.X, gamerTagPostion.Y - viewPort.Y), c,
                    0, font.MeasureString(playerName) / 2, scale,
                    SpriteEffects.None, 0);
            }
        }


        public virtual int CompareTo(PlayerProfile other)
        {
            // The operands are swapped so sorting runs by kills descending: a player with 5 kills
            // sorts before one with 3, and equal counts compare as 0.
            return other.numberOfKills.CompareTo(numberOfKills);
        }


        public virtual Vector3 getAssaultStartPosition()
        {
            Vector3 startPosition = new Vector3(0, 0, 0);

            Random r = new Random();
            int xPos = 0, zPos = 0;

            // red/ground
            if (!isAttacking)
            {
                // NextDouble is in [0,1), so x lies in [-5900, 5900) and defenders get z in [3000,
                // 5900); the int cast truncates toward zero. With 0.5, x = 0 and z = 4450.
                xPos = (int)(r.NextDouble() * 11800 - 5900);
                zPos = (int)(r.NextDouble() * 2900 + 3000);
                startPosition = new Vector3(xPos, 0, zPos);
            }
            // black/air
            if (isAttacking)
            {
                xPos = (int)(r.NextDouble() * 11800 - 5900);
                // Attackers mirror this on the other side, with z in (-5900, -3000]; 0.5 gives
                // -4450.
                zPos = (int)(r.NextDouble() * -2900 - 3000);
                startPosition = new Vector3(xPos, 0, zPos);
            }

            return startPosition;
        }

        public virtual Vector3 getDeathMatchStartPosition()
        {
            Vector3 startPosition = new Vector3(0, 0, 0);

            Random r = new Random();
            int xPos = 0, zPos = 0;

            xPos = (int)(r.NextDouble() * 11800 - 5900);
            // Deathmatch uses the whole square, both x and z in [-5900, 5900), with y always 0.
            zPos = (int)(r.NextDouble() * 11800 - 5900);
            startPosition = new Vector3(xPos, 0, zPos);

            return startPosition;
        }
    }
}
