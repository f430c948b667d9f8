using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Blockhead.Tests
{
    /// <summary>
    /// One game window (under Xvfb where there is no display) shared by every test that needs a
    /// GraphicsDevice or the content the build writes to Content/.
    /// </summary>
    public class GraphicsFixture : IDisposable
    {
        public Game Game { get; private set; }

        public GraphicsFixture()
        {
            Game = new Game();
            new GraphicsDeviceManager(Game) { PreferredBackBufferWidth = 1280, PreferredBackBufferHeight = 720 };
            Game.Content.RootDirectory = "Content";
            Game.RunOneFrame();
        }

        public GraphicsDevice GraphicsDevice
        {
            get { return Game.GraphicsDevice; }
        }

        public void Dispose()
        {
            Game.Dispose();
        }
    }

    [CollectionDefinition("Graphics")]
    public class GraphicsCollection : ICollectionFixture<GraphicsFixture>
    {
    }
}
