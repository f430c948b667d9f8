/*
 * Shows a darkened popup that pages through five tutorial slide textures drawn over a background
 * panel. LoadContent fills the slide array and resets to the first slide. HandleInput advances the
 * index on each new A press, wrapping after the last slide, and closes the screen on cancel after
 * raising Cancelled. Draw renders the background and then the current slide into the same
 * rectangle.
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
    /// Popup screen that pages through the tutorial slides.
    /// </summary>
    class TutorialMenuScreen : GameScreen
    {

        #region Texture Fields

        Texture2D gradientTexture;

        private int currentTexture;
        private Texture2D[] textures;

        #endregion

        #region Events

        public event EventHandler<PlayerIndexEventArgs> Cancelled;
        #endregion

        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public TutorialMenuScreen()
        {
            IsPopup = true;
            // The five slots must match the five loads in LoadContent and the index limit of 4 in
            // HandleInput, because Draw indexes this array directly.
            textures =  new Texture2D[5];
            TransitionOnTime = TimeSpan.FromSeconds(0.2);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);
        }

        /// <summary>
        /// Load graphics content for the menu.
        /// </summary>
        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;

            // texture for the background color
            gradientTexture = content.Load<Texture2D>("Textures\\InventoryScreen");

            // Tutorial textures
            textures[0]=content.Load<Texture2D>("Textures\\tutorial\\slide1");
            textures[1]= content.Load<Texture2D>("Textures\\tutorial\\slide2");
            textures[2]= content.Load<Texture2D>("Textures\\tutorial\\slide3");
            textures[3]= content.Load<Texture2D>("Textures\\tutorial\\slide4");
            textures[4]= content.Load<Texture2D>("Textures\\tutorial\\slide5");
            // Each load starts the tutorial at the first slide.
            currentTexture = 0;
        }
        #endregion

        #region Interactions With Screen
        /// <summary>
        /// Responds to user input, changing the selected entry and accepting
        /// or cancelling the menu.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            // Cancel Button or B Button for the Exit button
            PlayerIndex playerIndex;
            // Cancel does not return early, so the A check below still runs in the same call.
            if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                if (Cancelled != null)
                    Cancelled(this, new PlayerIndexEventArgs(playerIndex));

                ExitScreen();
            }

            if(input.IsNewButtonPress(Buttons.A, ControllingPlayer, out playerIndex))
            {
                // Indices 0 to 3 advance, and from index 4 an A press wraps back to 0, so this
                // screen leaves only through cancel.
                if(currentTexture < 4)
                {
                    currentTexture++;
                }
                else
                {
                    currentTexture = 0;
                }
            }
        }
        #endregion 

        #region Draw

        /// <summary>
        /// Draws the menu.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;

            // Dims the screens beneath to three quarters of the transition alpha.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 3 / 4);

            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);
            Vector2 position = new Vector2(viewportSize.X / 2,
                                        viewportSize.Y * 2 / 3 - 64);
            position.X -= font.MeasureString("A - Next  B - Exit").X / 2;

            // Rectangle for the background
            Rectangle titlePlacement = new Rectangle((int)(viewportSize.X * 1 / 5) - 32, (int)(viewportSize.Y * 1 / 6) - 32, (int)(viewportSize.X * 3 / 5) + 64, (int)(viewportSize.Y * 4 / 6) + 64);

            Color color = Color.White * TransitionAlpha;

            // The background and the slide share titlePlacement, which is the middle three fifths
            // of the width and four sixths of the height, grown by 32 pixels per side; at 1280x720
            // it starts at (224, 88) and is 832x544, so the slide is stretched to that box over
            // the panel.
            spriteBatch.Begin();

            // Need three drawing operations:
            // Background
            spriteBatch.Draw(gradientTexture, titlePlacement, color);
            // Image Tutorial
            spriteBatch.Draw(textures[currentTexture], titlePlacement, color);

            // A Button, B Button corresponding text
            color = Color.White * TransitionAlpha;
            // The prompt position uses integer division: at 1280x720 it is drawn at (213, 617).
            spriteBatch.DrawString(font, "A - Next  B - Exit",
                                            new Vector2(viewport.Width / 6,
                                            viewport.Height * 6 / 7),
                                            color);
            spriteBatch.End();
        }
        #endregion
    }
}
