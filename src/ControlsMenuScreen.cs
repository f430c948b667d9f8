/*
 * Shows a popup that draws a controls picture over a background panel and closes when the menu
 * cancel input arrives, first raising Cancelled with the index of the player who pressed it.
 * LoadContent must run before Draw because it loads both textures. Fading in and fading out each
 * take 0.2 seconds, and Draw scales every colour and the backdrop dimming by TransitionAlpha.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;

namespace Blockhead
{
    class ControlsMenuScreen : GameScreen
    {
        #region Fields
        Texture2D gradientTexture;
        Texture2D controlsTexture;

        #endregion

        #region Events

        /// <summary>
        /// Event raised when the menu is cancelled.
        /// </summary>
        public event EventHandler<PlayerIndexEventArgs> Cancelled;

        #endregion

        #region Initialization


        /// <summary>
        /// Constructs the options screen.
        /// </summary>
        public ControlsMenuScreen()
        {
            IsPopup = true;

            TransitionOnTime = TimeSpan.FromSeconds(0.2);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);
        }

        /// <summary>
        /// Load graphics content for the menu.
        /// </summary>
        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;
            gradientTexture = content.Load<Texture2D>("Textures\\InventoryScreen");
            controlsTexture = content.Load<Texture2D>("Textures\\Controls");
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

            // Cancel when the cancel button is pressed.
            if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                // Raising the event with no subscribers would throw a NullReferenceException, so
                // it is only invoked when a handler is attached.
                if (Cancelled != null)
                {
                    Cancelled(this, new PlayerIndexEventArgs(playerIndex));
                }

                // Handlers are called before ExitScreen starts the 0.2 second transition off.
                ExitScreen();

            }
        }
        #endregion
        #region Draw
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;
            // Dims whatever lies behind by up to three quarters: at TransitionAlpha 1 the fade
            // amount is 0.75, and at 0.5 it is 0.375.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 3.0f / 4.0f);


            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);
            Vector2 textPos = new Vector2(viewportSize.X / 2.0f, viewportSize.Y * 2f / 3f - 64);
            textPos.X -= font.MeasureString("B - Cancel").X / 2.0f;

            // Spans the middle three fifths of the width and four sixths of the height, grown by
            // 32 pixels on each side; at 1280 by 720 this gives x 224, y 88, width 832 and height
            // 544.
            Rectangle positionRec = new Rectangle((int)(viewportSize.X * 1f / 5f) - 32, (int)(viewportSize.Y * 1f / 6f) - 32,
                (int)(viewportSize.X * 3f / 5f) + 64, (int)(viewportSize.Y * 4f / 6f) + 64);

            Color color = Color.White * TransitionAlpha;
            spriteBatch.Begin();
            // Both textures fill the same rectangle, so the panel is drawn first and the controls
            // picture lies on top of it.
            spriteBatch.Draw(gradientTexture, positionRec, color);
            spriteBatch.Draw(controlsTexture, positionRec, color);
            color = Color.White * TransitionAlpha;
            // The label sits at a sixth of the width and six sevenths of the height, computed with
            // integer division before conversion to floats.
            spriteBatch.DrawString(font, "B - Cancel", new Vector2(viewport.Width / 6, viewport.Height * 6 / 7), color);
            spriteBatch.End();
        }

        #endregion
    }
}
