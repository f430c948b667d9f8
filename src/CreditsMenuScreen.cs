using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Blockhead
{
    /// <summary>
    /// Popup screen that shows the citations image over a background panel and closes when the
    /// menu-cancel input is given.
    /// </summary>
    class CreditsMenuScreen : GameScreen
    {
        #region Fields

        Texture2D gradientTexture;
        Texture2D citationsTexture;

        #endregion

        #region Events
        /// <summary>
        /// Event raised when the credits gets cancelled.
        /// </summary>
        public event EventHandler<PlayerIndexEventArgs> Cancelled;

        #endregion

        #region Initialization


        /// <summary>
        /// Constructor.
        /// </summary>
        public CreditsMenuScreen()
        {
            #region
            // As a popup, the screen underneath keeps drawing, which is why Draw darkens the back
            // buffer first.
            IsPopup = true;

            TransitionOnTime = TimeSpan.FromSeconds(0.2);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);
            #endregion
            
        }


        /// <summary>
        /// Load graphics content for the credits menu.
        /// </summary>
        public override void LoadContent()
        {
            #region
            ContentManager content = ScreenManager.Game.Content;

            gradientTexture = content.Load<Texture2D>("Textures\\InventoryScreen");
            citationsTexture = content.Load<Texture2D>("Textures\\citations");
            #endregion
        }


        #endregion

        #region Handle Input


        /// <summary>
        /// Responds to user input, changing the selected entry and accepting
        /// or cancelling the menu.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;

            // We pass in our ControllingPlayer, which may either be null (to
            // accept input from any player) or a specific index. If we pass a null
            // controlling player, the InputState helper returns to us which player
            // actually provided the input. We pass that through to our Cancelled
            // event, so it can tell which player triggered the event.
            if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                // Raise Cancelled before ExitScreen so listeners see the screen while it is still
                // active; the null check covers the case with no subscribers.
                if (Cancelled != null)
                    Cancelled(this, new PlayerIndexEventArgs(playerIndex));

                ExitScreen();
            }

           
        }


        #endregion

        #region Draw


        /// <summary>
        /// Draws the credits menu.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // The screen is a popup, so the screen behind it keeps
            // animating. Because of this, we fade the background out so it
            // doesn't distract from the text.

            //graphics stuff
            SpriteBatch spriteBatch = this.ScreenManager.SpriteBatch;
            SpriteFont font = this.ScreenManager.Font;
            // The darkening follows the transition, up to 3/4 at full alpha, so the game behind
            // stays faintly visible.
            this.ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 3.0f / 4.0f);
            Viewport viewport = this.ScreenManager.GraphicsDevice.Viewport;
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);
            Vector2 position = new Vector2(viewportSize.X / 2.0f, viewportSize.Y * 2.0f / 3.0f - 64);
            position.X -= font.MeasureString("B - Cancel").X / 2.0f;
            // Central 3/5 of the width by 4/6 of the height, grown by 32 px on every side; at
            // 1280x720 this gives x=224, y=88, w=832, h=544.
            Rectangle background = new Rectangle((int)(viewportSize.X * (1.0f/5)) - 32, (int)(viewportSize.Y * (1.0f / 6)) - 32, (int)(viewportSize.X * (3.0f / 5)) + 64, (int)(viewportSize.Y * (4.0f / 6)) + 64);
            Color textColor = Color.White * TransitionAlpha;

            spriteBatch.Begin();
            // Both textures fill the same rectangle, so the citations image must be drawn second
            // to sit on top of the panel.
            spriteBatch.Draw(gradientTexture, background, textColor);
            spriteBatch.Draw(citationsTexture, background, textColor);


            textColor = Color.White * TransitionAlpha;


            // The integer division truncates, so at 1280x720 the hint lands at (213, 617).
            spriteBatch.DrawString(font, "B - Cancel", new Vector2(viewport.Width / 6, viewport.Height * 6 / 7), textColor);

            spriteBatch.End();
        }


        #endregion
    }
}
