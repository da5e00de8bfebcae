/*
 * Implements the assault rules on top of GameModeLogic: attackers win by emptying the map of
 * barrels, and defenders win if the base class's totalGameTime runs out first. CheckIfGameHasEnded
 * records the winner in winningTeam, which AddEndGameScreen later passes to the end screen. On the
 * host, UpdateServerBarrels asks the map for a collected barrel on each call and broadcasts its
 * index. DrawSpecific2D draws the team label, the kill and barrel counters, and a minimap marker
 * for each non-null map item.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Audio3D;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;

namespace PelteLio
{
    public class AssaultModeLogic : GameModeLogic
    {
        public Texture2D alertSign;
        /// <summary>
        /// Null until CheckIfGameHasEnded sees the end; AddEndGameScreen passes it on as it is.
        /// </summary>
        public string winningTeam;

        public AssaultModeLogic(NetworkSession networkSession, ContentManager content, GraphicsDevice graphicsDevice, SpriteBatch spriteBatch) : base(networkSession, content, graphicsDevice, spriteBatch) 
        {
            alertSign = content.Load<Texture2D>("Textures/alert");
        }

        public override Vector3 GetStartPosition(PlayerProfile playerProfile)
        {
            return playerProfile.getAssaultStartPosition();
        }



        /// <summary>
        /// Barrels are tested first, so if the last barrel goes in the same frame the time runs
        /// out, the attackers win; the &lt;= 0 test also catches a timer that has already passed
        /// below zero.
        /// </summary>
        public override void CheckIfGameHasEnded(GameTime gameTime, IMap currentMap)
        {
            if (currentMap.numberOfBarrels == 0 || totalGameTime <= 0)
            {
                hasGameEnded = true;
                if (currentMap.numberOfBarrels == 0)
                    winningTeam = "Attackers";
                else
                    winningTeam = "Defenders";
            }
        }


        /// <summary>
        /// When networkPlayer is on the other side from this camera's player the count rises by
        /// one; when both share the same isAttacking value it falls by one, so numberOfKills can go
        /// below zero.
        /// </summary>
        public override void CalculateNumberOfKills(PlayerProfile networkPlayer, Camera gameCamera)
        {
            if (networkPlayer.isAttacking != gameCamera.isAttacking)
            {
                gameCamera.numberOfKills++;
            }
            else
            {
                gameCamera.numberOfKills--;
            }
        }

        /// <summary>
        /// Used to draw textures in 2D. Textures that are exclusively for this mode.
        /// </summary>
        /// <param name="viewPort"></param>
        /// <param name="gameCamera"></param>
        public override void DrawSpecific2D(Viewport viewPort, Camera gameCamera, IMap currentMap, float scaleBarrel)
        {
            // fonts
            int fontLeft = viewPort.TitleSafeArea.Left;
            int fontRight = viewPort.TitleSafeArea.Right;
            int fontTop = viewPort.TitleSafeArea.Top;
            int fontBottom = viewPort.TitleSafeArea.Bottom;

            string modeName = "Attacking team";
            if (!gameCamera.isAttacking)
                modeName = "Defending team";

            // With five kills and two collected barrels this reads "Kills: 5 (2)".
            string killsCounter = "Kills: " + gameCamera.numberOfKills.ToString() + " (" + gameCamera.collectedBarrels.ToString() + ")";

            string barrelCounter = currentMap.numberOfBarrels + " barrels left";

            spriteBatch.DrawString(gameFont, modeName, new Vector2(fontLeft + 10, fontTop), textColor, 0, Vector2.Zero, textScale, SpriteEffects.None, 0);
            spriteBatch.DrawString(gameFont, killsCounter, new Vector2(fontLeft + 10, fontTop + 30), textColor, 0, Vector2.Zero, textScale, SpriteEffects.None, 0);
            // Right-aligns the counter: the measured width is multiplied by textScale to match the
            // drawn size, and the text ends 10 pixels inside the title-safe right edge.
            spriteBatch.DrawString(gameFont, barrelCounter, new Vector2(fontRight - gameFont.MeasureString(barrelCounter).X * textScale - 10, fontTop), textColor, 0, Vector2.Zero, textScale, SpriteEffects.None, 0);


            // Draw alert for every barrel on map
            for (int i = 0; i < currentMap.items.Length; i++)
            {
                if (currentMap.items[i] != null)
                {
                    // World X and Z are divided by 100 and truncated toward zero for the minimap,
                    // using only the first bounding sphere; a centre at (3250, y, -1580) gives
                    // alertX 32 and alertZ -15.
                    int alertX = (int)(currentMap.items[i].boundingSpheres[0].Center.X / 100);
                    int alertZ = (int)(currentMap.items[i].boundingSpheres[0].Center.Z / 100);

                    // The marker sits at the safe left edge plus 74 plus alertX, and the safe
                    // bottom minus 75 plus alertZ; alertX 32 and alertZ -15 give (left + 106,
                    // bottom - 90). The point (8, 8) is the pivot that scaleBarrel scales around.
                    spriteBatch.Draw(alertSign, new Vector2(fontLeft + 10 + alertX + 64, fontBottom - 139 + alertZ + 64), null, Color.White, 0, new Vector2(8, 8), scaleBarrel, SpriteEffects.None, 0);
                }
            }

 
        }

        /// <summary>
        /// Update the collected barrels of a player. Used in assault mode.
        /// </summary>
        /// <param name="player"></param>
        /// <param name="currentMap"></param>
        /// <param name="audioManager"></param>
        public override void UpdateServerBarrels(NetworkPlayerProfile player, IMap currentMap, AudioManager audioManager)
        {
            byte collectedBarrelIndex = currentMap.CollisionCheckItemOnServer(player, audioManager);

            // Only an index other than 100 is broadcast, so each call sends at most one barrel.
            if (collectedBarrelIndex != 100)
            {
                // Create a packet and transmit to all clients
                byte packetType = (byte)PacketType.Barrels;


                // The packet is two bytes, the Barrels type and then the index, in that order.
                packetWriter.Write(packetType);
                packetWriter.Write(collectedBarrelIndex);

                // The cast throws unless the host gamer is local, so this runs only on the hosting
                // machine; SendData without a recipient sends to every gamer in the session.
                LocalNetworkGamer server = (LocalNetworkGamer)networkSession.Host;
                server.SendData(packetWriter, SendDataOptions.Reliable);
            }
        }


        public override void GetBackToGame(SpawnScreen spawnScreen)
        {
                spawnScreen.GetBackToAssaultGame();
        }

        public override void AddEndGameScreen(ScreenManager screenManager)
        {
            screenManager.AddScreen(new EndGameScreen(networkSession, winningTeam), null);
        }



    }



}
