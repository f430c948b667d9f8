using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Blockhead
{
    /// <summary>
    /// The loading screen that shows between levels
    /// </summary>
    class LoadingScreen : GameScreen
    {
        #region Fields

        /// <summary>
        /// When false, Draw shows nothing, so a quick hop between menus does not flash the loading
        /// text.
        /// </summary>
        bool loadingIsSlow;
        /// <summary>
        /// Set in Draw and acted on in the following Update, so the swap happens one frame after
        /// the screen becomes the only active one.
        /// </summary>
        bool otherScreensAreGone;

        /// <summary>
        /// Entries may be null; they are skipped when the screens are added.
        /// </summary>
        GameScreen[] screensToLoad;

        string[] hints;
        /// <summary>
        /// Index into hints, picked once per loading screen so the hint does not change while it is
        /// shown.
        /// </summary>
        int hint;
        System.Random r = new Random();
        #endregion

        #region Initialization


        /// <summary>
        /// The constructor is private: loading screens should
        /// be activated via the static Load method instead.
        /// </summary>
        private LoadingScreen(ScreenManager screenManager, bool loadingIsSlow,
                              GameScreen[] screensToLoad)
        {
            this.loadingIsSlow = loadingIsSlow;
            this.screensToLoad = screensToLoad;

            TransitionOnTime = TimeSpan.FromSeconds(0.5);

            // The array size must match the number of hints assigned below; r.Next(hints.Length)
            // picks from 0 to Length-1.
            hints = new string[6];

            hints[0] = "Keep an eye on your ammo count; \nyou wouldn't want to have to drop your weapon in the middle of combat.";
            hints[1] = "Watch your back; \nlurkers love to sneak up on you when you're busy mowing down their friends.";
            hints[2] = "Stay protected; \nheal up before leaving for the next wave.";
            hints[3] = "Try new weapons; \nboth the bench and store have great variety in their items.";
            hints[4] = "Feeling your health is too low? \nPurchase a health upgrade at the store.";
            hints[5] = "Resources are ordered by rarity in your inventory; \nWood, Iron, Plastic, Glass, Rubber, Gunpowder";
            // Next's upper bound is exclusive, so with 6 hints the index is 0 to 5.
            hint = r.Next(hints.Length);

        }

        #endregion

        #region Load

        /// <summary>
        /// My version of the load screen because there is no content to load for the level
        /// </summary>
        public static void Load(ScreenManager screenManager, bool loadingIsSlow,
                                        PlayerIndex? controllingPlayer,
                                        params GameScreen[] screensToLoad)
        {
            // Tell all the current screens to transition off.
            foreach (GameScreen screen in screenManager.GetScreens())
                screen.ExitScreen();

            // Create and activate the loading screen.
            LoadingScreen loadingScreen = new LoadingScreen(screenManager,
                                                            loadingIsSlow,
                                                            screensToLoad);

            // Added after every existing screen has been told to exit. Those screens then fade out
            // while this one fades in over the half second.
            screenManager.AddScreen(loadingScreen, controllingPlayer);
        }


        #endregion

        #region Update and Draw

        /// <summary>
        /// Updates the loading screen.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                    bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);


            // If all the previous screens have finished transitioning
            // off, it is time to actually perform the load.
            if (otherScreensAreGone)
            {
                // Removed before the new screens are added, so this screen is gone by the time
                // they take over.
                ScreenManager.RemoveScreen(this);

                foreach (GameScreen screen in screensToLoad)
                {
                    if (screen != null)
                    {
                        // Each new screen gets the same controlling player that was passed to
                        // Load.
                        ScreenManager.AddScreen(screen, ControllingPlayer);
                    }
                }

                // Once the load has finished, we use ResetElapsedTime to tell
                // the game's timing mechanism that we have just finished a very
                // long frame, and that it should not try to catch up.
                ScreenManager.Game.ResetElapsedTime();
            }
        }


        /// <summary>
        /// Draws the loading screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // If we are the only active screen, that means all the previous screens
            // must have finished transitioning off. We check for this in the Draw
            // method, rather than in Update, because it isnt enough to just test
            // ScreenState == TransitionOn: we only want to perform the load right
            // at the end of the transition, at the point it reaches the Active state.
            if ((ScreenState == ScreenState.Active) &&
                (ScreenManager.GetScreens().Length == 1))
            {
                otherScreensAreGone = true;
            }

            // The gameplay screen takes a while to load, so we display a loading
            // message while that is going on, but the menus load very quickly, and
            // it would look silly if we flashed this up for just a fraction of a
            // second while returning from the game to the menus. This parameter
            // tells us how long the loading is going to take, so we know whether
            // to bother drawing the message.
            if (loadingIsSlow)
            {
                SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
                SpriteFont font = ScreenManager.Font;

                Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
                Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);

                Vector2 textSize = font.MeasureString("Loading...");
                Vector2 hintSize = font.MeasureString(hints[hint]);
                // The loading text is centred on both axes. Example: 1280x720 with text measuring
                // 200x40 gives (540, 340).
                Vector2 textPosition = (viewportSize - textSize) / 2;
                // The hint is centred horizontally and sits at 4/5 of the height. Example: in a
                // 1280x720 viewport with a hint 600 wide, it is drawn at (340, 576).
                Vector2 hintPosition = new Vector2((viewportSize.X - hintSize.X)/2, viewportSize.Y * 4/5);
                // Scaling by TransitionAlpha fades the text in with the screen's transition.
                Color color = Color.White * TransitionAlpha;

                // Draw the text.
                spriteBatch.Begin();
                spriteBatch.DrawString(font, "Loading...", textPosition, color);
                spriteBatch.DrawString(font, hints[hint], hintPosition, color);
                spriteBatch.End();
            }
        }


        #endregion
    }
}
