/*
 * Draws one full-screen menu backdrop that drifts slowly back and forth behind other screens, and
 * closes itself once nothing covers it. The constructor records which kind of backdrop to show and
 * whether the pause happened outdoors. LoadContent then loads all three textures and picks one
 * from those two settings; for the main menu it also starts a looping song, which UnloadContent
 * stops. Update moves a fractional position each frame, copies its whole part into the drawing
 * rectangle and reverses direction at the edges. Draw stretches the chosen texture over that
 * rectangle, darkened by the transition value.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion

namespace Blockhead
{
    enum BACKGROUNDTYPE { MainMenu, Pause, Store }
    class BackgroundScreen : GameScreen
    {
        ContentManager content;
        Texture2D backgroundTexture, indoorTexture, outdoorTexture, storemenuTexture;
        Viewport viewport;
        Rectangle fullscreen;

        Random r = new Random();

        BACKGROUNDTYPE backgroundType;
        bool isOutside;
        Song menuSong;

        /// <summary>
        /// Per-update step of the drift. Update subtracts it from position and flips the sign of a
        /// component when that component passes a bound, so the backdrop swings back and forth
        /// instead of sliding away.
        /// </summary>
        Vector2 move = new Vector2(.01f, .01f);
        /// <summary>
        /// The drifting position kept in fractions of a pixel; the rectangle takes its whole part.
        /// </summary>
        Vector2 position;

        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public BackgroundScreen(BACKGROUNDTYPE type, bool outside)
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
            backgroundType = type;
            isOutside = outside;
        }

        public override void LoadContent()
        {
            // Reuses the manager if LoadContent runs again, so the one Unload call in
            // UnloadContent frees everything this screen loaded.
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            indoorTexture = content.Load<Texture2D>("MenuBackgrounds\\menuInsideBackground");
            outdoorTexture = content.Load<Texture2D>("MenuBackgrounds\\menuOutsideBackground");
            storemenuTexture = content.Load<Texture2D>("MenuBackgrounds\\storeBackground");

            if (backgroundType == BACKGROUNDTYPE.MainMenu)
            {
                menuSong = content.Load<Song>("Sounds\\Quarantine_Menu1");
                MediaPlayer.Play(menuSong);
                MediaPlayer.Volume = 0.3f;
                MediaPlayer.IsRepeating = true;
            }

            switch (backgroundType)
            {
                case BACKGROUNDTYPE.MainMenu:
                    // Next(100) returns 0 to 99, so values 0-49 pick the indoor texture and 50-99
                    // the outdoor one, an even chance.
                    int rnd = r.Next(100);
                    if (rnd < 50)
                        backgroundTexture = indoorTexture;
                    else
                        backgroundTexture = outdoorTexture;
                    break;
                case BACKGROUNDTYPE.Pause:
                    if (isOutside)
                        backgroundTexture = outdoorTexture;
                    else
                        backgroundTexture = indoorTexture;
                    break;
                case BACKGROUNDTYPE.Store:
                    backgroundTexture = storemenuTexture;
                    break;
                default:
                    // Reached only when the type holds a value outside the three named ones, for
                    // example an integer cast to the enum.
                    throw new Exception();
            }

            viewport = ScreenManager.GraphicsDevice.Viewport;
            // The rectangle is 50 pixels larger than the viewport each way, so shifting it left by
            // up to 50 and up by up to 40 still covers the whole screen.
            fullscreen = new Rectangle(0, 0, viewport.Width + 50, viewport.Height + 50);
        }

        public override void UnloadContent()
        {
            // Only the main menu started the song, so only it stops the player; a pause or store
            // backdrop leaves the music alone.
            if (backgroundType == BACKGROUNDTYPE.MainMenu)
            {
                MediaPlayer.Stop();
            }
            content.Unload();
        }
        #endregion

        #region Update and Draw
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // While another screen lies above, the backdrop stays; the first update with nothing
            // on top makes it exit.
            if (!coveredByOtherScreen)
            {
                ExitScreen();
            }
            
            // Example: from zero, position.X falls by 0.01 a frame, and truncation toward zero
            // keeps the rectangle at 0 for about the first 100 frames, then -1. It reaches -51
            // after about 5,100 frames, where the check below clamps it to -50 and reverses the
            // step.
            position -= move;
            fullscreen.X = (int)position.X;
            fullscreen.Y = (int)position.Y;

            int maxPos = 0;
            int minPos = -50;

            int maxHeight = 0;
            int minHeight = -40;

            if (fullscreen.X > maxPos)
            {
                move.X *= -1;
                fullscreen.X = maxPos;
            }
            else if (fullscreen.X < minPos)
            {
                move.X *= -1;
                fullscreen.X = minPos;
            }

            if (fullscreen.Y > maxHeight)
            {
                move.Y *= -1;
                fullscreen.Y = maxHeight;
            }
            else if (fullscreen.Y < minHeight)
            {
                move.Y *= -1;
                fullscreen.Y = minHeight;
            }

            // Passes false instead of the real covered flag, so the base update always hears that
            // this screen is uncovered.
            base.Update(gameTime, otherScreenHasFocus, false);
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            spriteBatch.Begin();
            spriteBatch.Draw(backgroundTexture, fullscreen,
                             new Color(TransitionAlpha, TransitionAlpha, TransitionAlpha));
            spriteBatch.End();
        }
        #endregion
    }
}
