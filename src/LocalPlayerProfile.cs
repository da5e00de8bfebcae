using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Audio3D;

namespace PelteLio
{
    /// <summary>
    /// A player of the split-screen game. Its soldier, sounds and muzzle flashes follow its own
    /// camera, as NetworkPlayerProfile's follow the data received over the network; it also keeps
    /// the player's viewport, shots and blood effect.
    /// </summary>
    public class LocalPlayerProfile : PlayerProfile
    {
        #region Fields

        public Camera playerCamera;
        public DynamicResourcesManager playerShots;
        public Viewport playerViewPort;

        public BloodParticles bloodEffects;
        /// <summary>
        /// Milliseconds the blood effect still draws; negative means none.
        /// </summary>
        public int bloodEffectCounter = -1;
        public int bloodEffectTime = 5000;
        public Vector3 bloodEffectStartPosition;

        public string killedByGamerTag;

        /// <summary>
        /// Facing of the soldier, taken from the camera.
        /// </summary>
        Vector3 direction;

        /// <summary>
        /// Minimum milliseconds between fire sounds, so at most about ten per second.
        /// </summary>
        int shotDelay = 100;
        int shotCountdown = 0;

        #endregion

        #region Initialization

        public LocalPlayerProfile(ContentManager content, byte gamerId, string gamerName, bool attacker, GraphicsDevice graphicsDevice, Camera camera, Viewport viewport)
            : base(content, gamerId, gamerName, attacker, graphicsDevice)
        {
            playerCamera = camera;
            playerViewPort = viewport;
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Puts the soldier where the camera's player model stands, with its turn and its walk or
        /// stand clip, and plays its footsteps and fire sounds.
        /// </summary>
        public override void UpdatePlayerProfile(GameTime gameTime, AudioManager audioManager)
        {
            Soldier model = playerCamera.playerModel;

            if (!isDead)
            {
                soldier.UpdateSimpleSoldier(gameTime, model.position, model.rotationQuaternion, model.clipNumber);

                direction = playerCamera.cameraDirection;
                Position = model.position;
                Forward = direction;
                Up = Vector3.Up;
                Velocity = direction * playerCamera.cameraSpeed;

                // Footsteps play only while clip 1 ("Take 001") is running.
                if (model.clipNumber == 1)
                {
                    if (walkCountdown <= 0)
                    {
                        // Alternates between "footstep0" and "footstep1" on successive steps.
                        audioManager.Play3DSound("footstep" + walkSoundIndex, false, this);
                        walkSoundIndex = 1 - walkSoundIndex;
                        walkCountdown = walkDelay;
                    }
                    else
                    {
                        walkCountdown -= gameTime.ElapsedGameTime.Milliseconds;
                    }
                }

                if (shotCountdown <= 0)
                {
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
                soldier.UpdateDeadSoldier(gameTime, model.position, model.rotationQuaternion);
            }
        }

        /// <summary>
        /// Shows this player's muzzle flashes to another player's camera.
        /// </summary>
        public override void DrawShotEffect(GameTime gameTime, Matrix view, Matrix projection)
        {
            enemyShotParticles.UpdateEnemyShotEffect(gameTime);

            if (!isDead)
            {
                if (isShooting)
                {
                    // The muzzle point is 57.5 units above the feet and 40 units ahead along the
                    // facing.
                    Vector3 weaponPosition = playerCamera.playerModel.position + new Vector3(0, 57.5f, 0) + direction * 40;
                    enemyShotParticles.AddParticles(1, weaponPosition, direction);
                }

                enemyShotParticles.DrawEnemyShotEffect(gameTime, view, projection);
            }
        }

        #endregion
    }
}
