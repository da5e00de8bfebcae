using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;

namespace PelteLio
{
    // SKELETON: to be written.
    public class LocalPlayerProfile : PlayerProfile
    {
        public Camera playerCamera;
        public DynamicResourcesManager playerShots;
        public Viewport playerViewPort;
        public BloodParticles bloodEffects;
        public int bloodEffectCounter;
        public int bloodEffectTime;
        public Vector3 bloodEffectStartPosition;
        public string killedByGamerTag;
        public LocalPlayerProfile(ContentManager content, byte gamerId, string gamerName, bool attacker, GraphicsDevice graphicsDevice, Camera camera, Viewport viewport)
            : base(content, gamerId, gamerName, attacker, graphicsDevice) { }
    }
}
