/*
 * Drives a PlayerProfile from public fields set from outside: position, rotation, animation clip
 * number, and the inherited shooting and dead flags. Each update poses the soldier from them,
 * derives the facing and the audio emitter values from the rotation, and plays footstep and
 * gunfire 3D sounds on millisecond countdowns. While the player is dead it poses the lying-down
 * soldier instead and plays no sounds. DrawShotEffect advances the shot particles every call and,
 * while alive and shooting, adds one particle per call at the weapon position.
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
   public class NetworkPlayerProfile : PlayerProfile
    {
        /// <summary>
        /// Selects the soldier animation: 1 plays the "Take 001" clip and triggers footstep sounds,
        /// 2 plays "Take 002"; the constructor sets 2.
        /// </summary>
        public byte clipNumber;
        public Vector3 soldierPosition;
        public Quaternion rotation;
        public Vector3 direction;
        public byte killedByGamerId;

        /// <summary>
        /// Minimum gap in milliseconds between two "fire" sounds; shotCountdown counts down from it
        /// by the frame time.
        /// </summary>
        int shotDelay = 100;
        int shotCountdown = 0;

        public NetworkPlayerProfile(ContentManager content, byte gamerId, string gamerName, bool attacker, GraphicsDevice graphicsDevice)
            : base(content, gamerId, gamerName, attacker, graphicsDevice)
        {
            this.soldierPosition = new Vector3(0, 8000, 0);
            clipNumber = 2;
        }


        public override void UpdatePlayerProfile(GameTime gameTime, AudioManager audioManager)
        {

            if (!isDead)
            {
                soldier.UpdateSimpleSoldier(gameTime, soldierPosition, rotation, clipNumber);

                // forward
                Vector3 forward = Vector3.Transform(new Vector3(0, 0, 10), rotation);
                forward.Normalize();

                // The model's local +Z axis, rotated and negated, gives the facing; an identity
                // rotation yields (0,0,10), normalized to (0,0,1), so direction is (0,0,-1).
                direction = forward * -1;
                // Position, Forward, Up and Velocity are the emitter values this profile offers
                // when it is passed to Play3DSound.
                Position = soldierPosition;
                Forward = direction;

                Up = Vector3.Up;

                Velocity = direction * 4f;


                if (clipNumber == 1)
                {
                    // walk countdown


                    if (walkCountdown <= 0)
                    {
                        string s;
                        // Postfix ++ and -- alternate the sound: at index 0 it plays "footstep0"
                        // and sets 1, and the next step plays "footstep1" and sets 0.
                        if (walkSoundIndex == 0)
                        {
                            s = "footstep" + (walkSoundIndex++);
                        }
                        else
                        {
                            s = "footstep" + (walkSoundIndex--);
                        }
                        audioManager.Play3DSound(s, false, this);
                        walkCountdown = walkDelay;
                    }
                    else
                    {
                        walkCountdown -= gameTime.ElapsedGameTime.Milliseconds;
                    }
                }

                // update shot countdown
                if (shotCountdown <= 0)
                {
                    // A countdown already at or below zero stays there while not shooting, so the
                    // first shot after a pause sounds at once.
                    if (isShooting)
                    {
                        audioManager.Play3DSound("fire", false, this);
                        shotCountdown = shotDelay;
                    }
                }
                else
                {
                    shotCountdown -= gameTime.ElapsedGameTime.Milliseconds;
                }
            }
            else
            {
                soldier.UpdateDeadSoldier(gameTime, soldierPosition, rotation);
            }

        }


        public override void DrawShotEffect(GameTime gameTime, Matrix view, Matrix projection)
        {
            // Existing particles advance on every call, dead or alive; new particles are added and
            // drawn only while alive.
            enemyShotParticles.UpdateEnemyShotEffect(gameTime);

            if (!isDead)
            {
                // if the enemy player is shooting: add a shot effect 
                if (isShooting)
                {
                    // Muzzle point: 57.5 units above soldierPosition and 40 units ahead along the
                    // facing direction.
                    Vector3 weaponPosition = soldierPosition + new Vector3(0, 57.5f, 0) + direction * 40;
                    enemyShotParticles.AddParticles(1, weaponPosition, direction);
                }


                enemyShotParticles.DrawEnemyShotEffect(gameTime, view, projection);

            }
        }
    }
}
