using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Blockhead
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class GameStateManagementGame : Game
    {
        private static readonly string[] preloadAssets = new string[] { "gradient" };


        public GraphicsDeviceManager graphics;

        ScreenManager screenManager;


        public GameStateManagementGame()
        {
            // The gamer services component is needed for Guide and Gamer.SignedInGamers, which the
            // main menu queries.
            Components.Add(new GamerServicesComponent(this));

            Content.RootDirectory = "Content";
            graphics = new GraphicsDeviceManager(this);
            // This only requests a 1080p back buffer. Screens read the actual size from the
            // Viewport rather than assuming it.
            graphics.PreferredBackBufferWidth = 1920;
            graphics.PreferredBackBufferHeight = 1080;

            screenManager = new ScreenManager(this);

            Components.Add(screenManager);

            // Activate the first screens.
            screenManager.AddScreen(new BackgroundScreen(BACKGROUNDTYPE.MainMenu, true), null);
            screenManager.AddScreen(new MainMenuScreen(), null);

                        
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            graphics.GraphicsDevice.Clear(Color.Black);

            // The real drawing happens inside the screen manager component.
            base.Draw(gameTime);
        }

        /// <summary>
        /// Preload some commonly used assets, so we will later be able to
        /// display them without the load time causing any lag.
        /// </summary>
        protected override void LoadContent()
        {
            foreach (var asset in preloadAssets)
            {
                // Loading through the shared Content caches the asset, so later Load calls with
                // the same name reuse it without a load delay.
                Content.Load<object>(asset);
            }
        }
    }
}
