/*
 * Drives the main menu through ScreenDriver helpers to check the Unlock Full Game entry, both in
 * trial mode and after a test turns trial mode off. Input is built by hand as InputState frames
 * and passed to the menu's HandleInput. Each test then checks the top screen or the entry list.
 * The second test changes the static Guide.IsTrialMode, which the shared game also sees, so it
 * restores it before returning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;
using static Blockhead.Tests.ScreenDriver;

namespace Blockhead.Tests
{
    /// <summary>
    /// Unlock Full Game under the GamerServices stand-in: the game stays in trial; only a test
    /// setting Guide.IsTrialMode reaches the full-game branch.
    /// </summary>
    [Collection("Graphics")]
    public class TrialTests
    {
        readonly GraphicsFixture fixture;

        public TrialTests(GraphicsFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>Moves up from Start Survival past Exit to Unlock and selects it with A on the player's pad.</summary>
        static void SelectUnlock(MainMenuScreen main, PlayerIndex player)
        {
            InputState input = new InputState();
            input.CurrentKeyboardStates[0] = new KeyboardState(Keys.Up);
            main.HandleInput(input);
            main.HandleInput(input);
            // A fresh InputState means Up is no longer pressed when A is read, and A goes into the
            // pad slot indexed by the chosen player.
            input = new InputState();
            input.CurrentGamePadStates[(int)player] = new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0, Buttons.A);
            main.HandleInput(input);
        }

        [Fact]
        public void UnlockFullGame_OpensNoStore_AndOtherPlayersMustSignIn()
        {
            ScreenManager manager;
            MainMenuScreen main = OpenMainMenu(fixture.Game, out manager);
            SelectUnlock(main, PlayerIndex.One);
            // Player One's choice leaves the same main menu on top with the entry still listed, so
            // no other screen was pushed.
            Assert.Same(main, manager.GetScreens().Last());
            Assert.Contains("Unlock Full Game", Entries(main).Select(e => e.Text));

            SelectUnlock(OpenMainMenu(fixture.Game, out manager), PlayerIndex.Two);
            GameScreen box = Assert.IsType<MessageBoxScreen>(manager.GetScreens().Last());
            // Field reads the box's message field by name.
            string message = (string)Field(box, "message");
            Assert.StartsWith("Please sign into an active Live user profile", message);
        }

        [Fact]
        public void FullGame_SetByTheTest_DropsUnlockFromTheMainMenu()
        {
            ScreenManager manager;
            MainMenuScreen main = OpenMainMenu(fixture.Game, out manager);
            try
            {
                Guide.IsTrialMode = false;
                // The entries are polled for up to 5000 ms instead of being read at once, and six
                // entries remain once Unlock is gone.
                Assert.True(SpinWait.SpinUntil(() => Entries(main).Count == 6, 5000));
                Assert.DoesNotContain("Unlock Full Game", Entries(main).Select(e => e.Text));
            }
            finally
            {
                // Restores trial mode even if an assertion failed, so later tests in the Graphics
                // collection start in trial.
                Guide.IsTrialMode = true;
            }
        }
    }
}
