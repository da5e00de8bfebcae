/*
 * Runs the deathmatch rules by tracking the highest kill count across all networked players. It
 * holds back the kill-based ending during a start-up delay, and ends the match when that count
 * reaches the target or the game clock runs out. It also draws the HUD text and routes respawn and
 * end-of-game screens to their deathmatch forms.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
using Audio3D;

namespace PelteLio
{
    public class DeathMatchModeLogic : GameModeLogic
    {
        public int totalNumberOfKills;

        /// <summary>
        /// Shown on the HUD as the leader, and reset to this text on every check during the
        /// start-up delay.
        /// </summary>
        public string winningPlayer = "All players";
        public int maxKills = 0;
        /// <summary>
        /// Milliseconds of start-up delay, counted down by CheckIfGameHasEnded.
        /// </summary>
        public int latencyTime = 5000;

        public DeathMatchModeLogic(NetworkSession networkSession, ContentManager content, GraphicsDevice graphicsDevice, SpriteBatch spriteBatch)
            : base(networkSession, content, graphicsDevice, spriteBatch)
        {
            // The kill target for the match, read once at construction.
            totalNumberOfKills = Program.maxKills;
        }
        
        public override Vector3 GetStartPosition(PlayerProfile playerProfile)
        {
            return playerProfile.getDeathMatchStartPosition();
        }
        /// <summary>
        /// The scan uses strict greater-than, so on a tie the first gamer found keeps the lead. If
        /// every player has zero kills, the winner text stays as it was. At 60 frames per second
        /// about 16 ms comes off latencyTime per call, so maxKills starts tracking after roughly
        /// 300 calls.
        /// </summary>
        public override void CheckIfGameHasEnded(GameTime gameTime, IMap currentMap)
        {
            //init
            int tempCounter = 0;


            //check all players in the network
            foreach (NetworkGamer networkGamer in networkSession.AllGamers)
            {
                //first we get all gamers
                NetworkPlayerProfile networkPlayer = networkGamer.Tag as NetworkPlayerProfile;

                //update total number of kills
                if (networkPlayer.numberOfKills > tempCounter)
                {
                    tempCounter = networkPlayer.numberOfKills;
                    winningPlayer = networkPlayer.playerName;
                }

            }

            if (latencyTime <= 0)
            {
                maxKills = tempCounter;
            }

            else
            {
                // Milliseconds is only the millisecond part of the elapsed time, which equals the
                // whole value for frames under one second.
                latencyTime -= gameTime.ElapsedGameTime.Milliseconds;
                winningPlayer = "All players";
            }

               
            //check if we end the game
            if (maxKills >= totalNumberOfKills || totalGameTime <= 0)
            {
                    // Nothing here sets the flag back to false.
                    hasGameEnded=true;
            }            
        }

        public override void CalculateNumberOfKills(PlayerProfile networkPlayer, Camera gameCamera)
        {
            // Counts the kill on the local camera; the player argument is not read.
            gameCamera.numberOfKills += 1;
        }

        public override void DrawSpecific2D(Viewport viewPort, Camera gameCamera, IMap currentMap, float scaleBarrel)
        {
            #region Init
            //init
            int left = viewPort.TitleSafeArea.Left;
            int right = viewPort.TitleSafeArea.Right;
            int top = viewPort.TitleSafeArea.Top;
            int bottom = viewPort.TitleSafeArea.Bottom;

            string gameMode      = "Deathmatch";
            string endText = maxKills.ToString() + "/" + totalNumberOfKills + " kills by " + winningPlayer;
            string playerKills = "Kills: " + gameCamera.numberOfKills.ToString();

            #endregion Init

            spriteBatch.DrawString(gameFont, gameMode, new Vector2(left + 10, top), textColor, 0, Vector2.Zero, textScale, SpriteEffects.None, 0);
            spriteBatch.DrawString(gameFont, playerKills, new Vector2(left + 10, top + 30), textColor, 0, Vector2.Zero, textScale, SpriteEffects.None, 0);
            // Right-aligned inside the title-safe area: with right 1200, a measured width of 200
            // and textScale 0.5, x is 1200 - 100 - 10 = 1090.
            spriteBatch.DrawString(gameFont, endText , new Vector2(right - gameFont.MeasureString(endText).X * textScale - 10, top), textColor, 0, Vector2.Zero, textScale, SpriteEffects.None, 0);
        }

        /// <summary>
        /// Useless in this mode
        /// </summary> 
        public override void UpdateServerBarrels(NetworkPlayerProfile player, IMap currentMap, AudioManager audioManager)
        {
            return ;
        }
        
        public override void GetBackToGame(SpawnScreen spawnScreen)
        {
            spawnScreen.GetBackToDeathMatch();
        }

        public override void AddEndGameScreen(ScreenManager screenManager)
        {
            screenManager.AddScreen(new EndGameScreen(this.networkSession), null);
        }
    }
}
