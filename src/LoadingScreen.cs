/*
 * Shows a transition screen while the game swaps one set of screens for another. Load tells every
 * current screen to exit and adds this screen. Draw notices when it is the only screen left, and
 * the next Update removes it and adds the target screens. For slow loads a worker thread runs
 * across that adding step, drawing a dotted loading message and updating the network session about
 * thirty times a second, then is signalled and joined before Update returns.
 */
using System.Diagnostics;
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using System.Threading;

namespace PelteLio
{
    class LoadingScreen : GameScreen
    {
        #region Fields
        /// <summary>
        /// When false, no thread, device or services are captured and Draw draws nothing.
        /// </summary>
        private bool loadingIsSlow;
        /// <summary>
        /// Set by Draw and acted on by the next Update.
        /// </summary>
        private bool otherScreensAreGone;

        private GameScreen[] screensToLoad;

        private Thread backgroundThread;
        /// <summary>
        /// Stays unsignalled until Update sets it, which ends the worker loop.
        /// </summary>
        private EventWaitHandle backgroundThreadExit;
        private GraphicsDevice graphicsDevice;
        private NetworkSession networkSession;
        private IMessageDisplay messageDisplay;
        /// <summary>
        /// The starting point for the worker thread's game times.
        /// </summary>
        private GameTime loadStartTime;
        private TimeSpan loadAnimationTimer;

        #endregion
        #region Constructor
        /// <summary>
        /// спроба на loading screen пояснення: якщо моель буде дуже складна то можливо потрібно зробити ось це;
        /// </summary>
        private LoadingScreen(ScreenManager screenManager, bool loadingIsSlow,
                              GameScreen[] screensToLoad)
        {
            this.loadingIsSlow = loadingIsSlow;
            this.screensToLoad = screensToLoad;

            // The screen takes half a second to transition on, and its text fades in through
            // TransitionAlpha.
            TransitionOnTime = TimeSpan.FromSeconds(0.5);

            if (loadingIsSlow)
            {
                backgroundThread = new Thread(BackgroundWorkerThread);

                backgroundThreadExit = new ManualResetEvent(false);

                graphicsDevice = screenManager.GraphicsDevice;

                IServiceProvider services = screenManager.Game.Services;

                // Either service may be absent; the cast then gives null and the worker skips that
                // step.
                networkSession = services.GetService(
                                       typeof(NetworkSession))
                                          as NetworkSession;

                messageDisplay = services.GetService(
                                       typeof(IMessageDisplay))
                                          as IMessageDisplay;
            }
        }
        #endregion
        #region Load
        #endregion
        #region Update and Draw
        public static void Load(ScreenManager screenManager, bool loadingIsSlow,
                                PlayerIndex? controllingPlayer,
                                params GameScreen[] screensToLoad)
        {
            // Every existing screen is asked to exit and leaves over its own transition, which is
            // why Draw waits until this is the only screen.
            GameScreen[] screens = screenManager.GetScreens();

            foreach (GameScreen screen in screens)
                screen.ExitScreen();

            LoadingScreen loadingScreen = new LoadingScreen(screenManager,
                                                            loadingIsSlow,
                                                            screensToLoad);

            screenManager.AddScreen(loadingScreen, controllingPlayer);
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                    bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (otherScreensAreGone)
            {
                if (backgroundThread != null)
                {
                    loadStartTime = gameTime;

                    // The thread starts before the screens are added and stops after, so it keeps
                    // drawing and updating the session for the whole adding step.
                    backgroundThread.Start();
                }

                ScreenManager.RemoveScreen(this);

                foreach (GameScreen screen in screensToLoad)
                {
                    // Null entries in screensToLoad are skipped.
                    if (screen != null)
                    {
                        ScreenManager.AddScreen(screen, ControllingPlayer);
                    }
                }

                if (backgroundThread != null)
                {
                    backgroundThreadExit.Set();

                    backgroundThread.Join();
                }

                // Keeps the time spent loading from arriving as one large elapsed step in the next
                // frame.
                ScreenManager.Game.ResetElapsedTime();
            }
        }

        public override void Draw(GameTime gameTime)
        {
            if ((ScreenState == ScreenState.Active) &&
                (ScreenManager.GetScreens().Length == 1))
            {
                otherScreensAreGone = true;
            }

            if (loadingIsSlow)
            {
                SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
                SpriteFont font = ScreenManager.Font;

                string message = Resources.Loading;

                Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
                Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);
                Vector2 textSize = font.MeasureString(message);
                // Centred using the size before the dots are appended, so the base text stays
                // still while the dots grow to its right.
                Vector2 textPosition = (viewportSize - textSize) / 2;

                Color color = Color.White * TransitionAlpha;

                loadAnimationTimer += gameTime.ElapsedGameTime;
                // Runs at five frames per second and wraps at ten: after 1.3 s this gives 6 dots,
                // and the cycle repeats every 2 s.
                int frame = (int)(loadAnimationTimer.TotalSeconds * 5) % 10;
                message += new string('.', frame);

                spriteBatch.Begin();

                spriteBatch.DrawString(font, message, textPosition, color);

                spriteBatch.End();
            }
        }

        #endregion

        #region loading thread

        private void BackgroundWorkerThread()
        {
            const int frameRate = 30;
            // Integer division gives 33 ms per frame.
            const int frameTime = 1000 / frameRate;

            long lastTime = Stopwatch.GetTimestamp();

            // WaitOne returns false when the timeout passes and true once the event is set, so the
            // loop ticks every 33 ms until Update signals exit.
            while (!backgroundThreadExit.WaitOne(frameTime))
            {
                GameTime gameTime = GetGameTime(ref lastTime);

                DrawLoadAnimation(gameTime);

                UpdateNetworkSession();
            }
        }

        private GameTime GetGameTime(ref long lastTime)
        {
            long currentTime = Stopwatch.GetTimestamp();

            long elapsedTicks = currentTime - lastTime;
            lastTime = currentTime;

            // Converts Stopwatch ticks to 100-nanosecond TimeSpan ticks: at a frequency of
            // 3,000,000 per second, 100,000 elapsed ticks give 333,333, about 33 ms.
            TimeSpan elapsedTime = TimeSpan.FromTicks(elapsedTicks * 10000000 / Stopwatch.Frequency);

            // The total is the load start plus only this frame's elapsed time, and Draw reads only
            // the elapsed part.
            return new GameTime(loadStartTime.TotalGameTime + elapsedTime, elapsedTime);
        }

        private void DrawLoadAnimation(GameTime gameTime)
        {
            // The device is also null after an earlier failed frame.
            if ((graphicsDevice == null) || graphicsDevice.IsDisposed)
            {
                return;
            }

            try
            {
                graphicsDevice.Clear(Color.Black);

                Draw(gameTime);

                if (messageDisplay != null)
                {
                    messageDisplay.Update(gameTime);
                    messageDisplay.Draw(gameTime);
                }

                graphicsDevice.Present();
            }
            catch
            {
                // Any failure while drawing turns off drawing for the rest of this load.
                graphicsDevice = null;
            }
        }

        private void UpdateNetworkSession()
        {
            if (networkSession == null || networkSession.SessionState == NetworkSessionState.Ended)
            {
                return;
            }

            try
            {
                networkSession.Update();
            }
            catch
            {
                // Likewise, a failed update stops further session updates.
                networkSession = null;
            }
        }

        #endregion
    }
}
