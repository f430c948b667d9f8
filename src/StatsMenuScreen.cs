/*
 * Shows a darkened popup with end-of-game statistics and a total score that counts up over
 * successive draws. The constructor stores the figures and halves the difficulty. Draw picks the
 * difficulty label from that halved value and scales the score by countDif, which it steps toward
 * the difficulty on each frame. HandleInput closes the screen on cancel, first raising Cancelled
 * and, for an early quit in trial mode, adding a message box screen.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
namespace Blockhead
{
    /// <summary>
    /// Popup screen that shows the player's statistics and total score
    /// at the end of a game.
    /// </summary>
    class StatsMenuScreen : GameScreen
    {
        #region Texture Fields
        Texture2D gradientTexture;
        #endregion

        #region Statistics fields
        int zombiesKilled;
        int waveReached;
        int resourcesCollected;
        /// <summary>
        /// Holds the constructor's difficulty divided by two; it serves as both the label threshold
        /// and the score multiplier.
        /// </summary>
        float difficulty;
        /// <summary>
        /// The score multiplier shown so far: it starts at 0 and climbs to difficulty in Draw,
        /// which makes the displayed total count up.
        /// </summary>
        float countDif;
        #endregion

        #region Events

        /// <summary>
        /// Event raised when the menu is cancelled.
        /// </summary>
        public event EventHandler<PlayerIndexEventArgs> Cancelled;
        #endregion

        #region Initialization
        /// <summary>
        /// Constructor.
        /// </summary>
        public StatsMenuScreen(int waveReached, int zombiesKilled, int resourcesCollected, int difficulty, bool quitEarly)
        {
            this.waveReached = waveReached;
            this.zombiesKilled = zombiesKilled;
            this.resourcesCollected = resourcesCollected;
            // Float division halves the level: 1 gives 0.5 (shown as Easy), 2 gives 1.0 (Medium)
            // and 3 gives 1.5 (Hard).
            this.difficulty = (float)difficulty / 2;
            IsPopup = true;

            TransitionOnTime = TimeSpan.FromSeconds(0.2);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);
            this.quitEarly = quitEarly;
        }

        /// <summary>
        /// Load graphics content for the menu.
        /// </summary>
        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;

            // texture for the background color
            gradientTexture  = content.Load<Texture2D>("Textures\\InventoryScreen");
        }
        #endregion
        #region Handle Input

        /// <summary>
        /// Responds to user input, changing the selected entry and accepting
        /// or cancelling the menu.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            // Cancel Button or B Button for the Exit button
                PlayerIndex playerIndex;
                if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
                {
                    if (Cancelled != null)
                        Cancelled(this, new PlayerIndexEventArgs(playerIndex));
                    // Only an early quit during trial mode adds the unlock message, and Cancelled
                    // has already been raised for every cancel.
                    if(quitEarly && Guide.IsTrialMode)
                    {
                        ScreenManager.AddScreen(new MessageBoxScreen("Unlock full game to keep playing after Wave 8"), ControllingPlayer);
                    }
                    ExitScreen();
                }
        }
        #endregion

        #region Draw

        bool quitEarly;

        /// <summary>
        /// Draws the menu.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Determines the positioning of the image elements
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;

            // Dims whatever is drawn behind this popup to three quarters of the current transition
            // alpha.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 3 / 4);

            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);
            Vector2 position = new Vector2(viewportSize.X / 2,
                                        viewportSize.Y * 2 / 3 - 64);
            position.X -= font.MeasureString("B - Cancel").X / 2;

            // Rectangle for the background
            Rectangle titlePlacement = new Rectangle((int)(viewportSize.X * 1 / 5) - 32, (int)(viewportSize.Y * 1 / 5) - 32, (int)(viewportSize.X * 3 / 5) + 64, (int)(viewportSize.Y * 3 / 5) + 64);

            // The text and the background fade in and out with the screen transition.
            Color color = Color.White * TransitionAlpha;

            spriteBatch.Begin();
            // Usual spritebatch code that Draws the background
            string diff = "";
            // The three checks cover every halved value, so diff is never left empty; exactly 1.0,
            // from an input of 2, is the only value labelled Medium.
            if(difficulty < 1)
            {
                diff = "Easy";
            }
            if(difficulty == 1)
            {
                diff = "Medium";
            }
            if(difficulty > 1)
            {
                diff = "Hard";
            }
            // titlePlacement covers the middle three fifths of the viewport, grown by 32 pixels on
            // each side: at 1280x720 it starts at (224, 112) and is 832x496.
            spriteBatch.Draw(gradientTexture, titlePlacement, color);
                // Draws the actual statistics stored for the player
                spriteBatch.DrawString(font, "Wave Reached: " + waveReached,
                                               new Vector2(viewportSize.X * 1 / 4,
                                               (viewportSize.Y * 1 / 5)),
                                               color);
                // Rows step down by a thirtieth of the viewport height; at 720 pixels tall they
                // sit at y 144, 168, 192 and 216, and the score row skips a slot to 264.
                spriteBatch.DrawString(font, "Lurkers Killed: " + zombiesKilled,
                                               new Vector2(viewportSize.X * 1 / 4,
                                               (viewportSize.Y * 1 / 5) + (viewportSize.Y * 1 / 30)),
                                               color);
                spriteBatch.DrawString(font, "Resources Collected: " + resourcesCollected,
                                              new Vector2(viewportSize.X * 1 / 4,
                                              (viewportSize.Y * 1 / 5) + (viewportSize.Y * 2 / 30)),
                                              color);
                spriteBatch.DrawString(font, "Difficulty: " + diff,
                                                new Vector2(viewportSize.X * 1 / 4,
                                                            (viewportSize.Y * 1 / 5) + (viewportSize.Y * 3 / 30)),
                                                            color);
                // The total is wave*1000 + kills*100 + resources*10, scaled and truncated to int:
                // wave 5, 20 kills and 30 resources at difficulty 1.0 end at 7300, while a halved
                // difficulty of 0 keeps it at 0.
                spriteBatch.DrawString(font, "Total Score: " + (int)((waveReached * 1000 + zombiesKilled * 100 + resourcesCollected * 10) * countDif),
                                                new Vector2(viewportSize.X * 1 / 4,
                                                            (viewportSize.Y * 1 / 5) + (viewportSize.Y * 5 / 30)),
                                                            color);
                // Each Draw adds 0.007, so reaching 1.0 takes about 143 frames; the else branch
                // snaps any overshoot back to difficulty.
                if (countDif < difficulty)
                {
                    countDif += 0.007f;                   
                }
                else
                {
                    countDif = difficulty;
                }
                color = Color.White * TransitionAlpha;
                // The prompt sits at a sixth of the width and six sevenths of the height, using
                // integer division on the viewport size.
                spriteBatch.DrawString(font, "B - Cancel",
                                               new Vector2(viewport.Width / 6,
                                               viewport.Height * 6 / 7),
                                               color);
            spriteBatch.End();
        }
        #endregion
    }


}
