/*
 * Tests the screen stack, the menus built on it, and the per-player input state. StartTests runs a
 * complete game of its own. ScreenFrameworkTests uses the shared game of the "Graphics" fixture
 * and drives screens through the ScreenDriver helpers, which press keys, find the top screen and
 * read private fields. Tests that change static options or the game's exit flags reset them in
 * finally blocks, because later tests in the collection use the same game.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;
using static Blockhead.Tests.ScreenDriver;

namespace Blockhead.Tests
{
    /// <summary>
    /// The game's start, as Program.Main does it, in a window of its own. It runs outside the
    /// collection that shares one game, so the two games never run at once, and the tests there
    /// that buy the game cannot stop this main menu's trial thread.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void Start_ShowsTheMainMenuOverItsBackground_UnlockJustAboveExit()
        {
            using (GameStateManagementGame game = new GameStateManagementGame())
            {
                // The virtual game pad component is added before any frame runs.
                game.Components.Add(new VirtualGamePad(game));
                game.RunOneFrame();
                game.RunOneFrame();
                GameScreen[] screens = game.Components.OfType<ScreenManager>().Single().GetScreens();

                Assert.Equal(2, screens.Length);
                Assert.IsType<BackgroundScreen>(screens[0]);
                IList<MenuEntry> entries = Entries(Assert.IsType<MainMenuScreen>(screens[1]));
                // The main menu reaches its seven entries only some time after start, so the test
                // polls for up to 5000 ms instead of checking once.
                Assert.True(SpinWait.SpinUntil(() => entries.Count == 7, 5000));
                Assert.Equal(new[] { "Start Survival", "Options", "Controls", "Tutorial", "Credits", "Unlock Full Game", "Exit" },
                             entries.Select(e => e.Text).ToArray());

                // The backdrop drifts a hundredth of a pixel an update, turning back at its bounds.
                List<Rectangle> drift = new List<Rectangle>();
                // At a hundredth of a pixel per update, 10000 updates cover 100 pixels of travel.
                // That is enough to reach -40 on Y after 4000 updates and -50 on X after 5000, and
                // then head back.
                for (int i = 0; i < 10000; i++)
                {
                    screens[0].Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1.0 / 60)), false, true);
                    drift.Add((Rectangle)Field(screens[0], "fullscreen"));
                }
                Assert.Equal(new[] { -50, -40 }, new[] { drift.Min(r => r.X), drift.Min(r => r.Y) });
                // The last X being above -50 shows the backdrop turned back after reaching its
                // bound instead of stopping there.
                Assert.True(drift.All(r => r.X <= 0 && r.Y <= 0) && drift.Last().X > -50);
            }
        }
    }

    /// <summary>
    /// The screen framework and its menus, driven by hand-set input.
    /// </summary>
    [Collection("Graphics")]
    public class ScreenFrameworkTests
    {
        readonly GraphicsFixture fixture;
        /// <summary>
        /// One second of elapsed time per update, enough for an exiting screen to leave the stack
        /// within a single manager update.
        /// </summary>
        static readonly GameTime OneSecond = new GameTime(TimeSpan.FromSeconds(10), TimeSpan.FromSeconds(1));

        public ScreenFrameworkTests(GraphicsFixture fixture)
        {
            this.fixture = fixture;
        }

        #region Helpers

        /// <summary>
        /// A menu that records the text of each entry whose Selected event fires, in the order they
        /// fired.
        /// </summary>
        class TestMenu : MenuScreen
        {
            public List<string> Chosen = new List<string>();

            public TestMenu(params MenuEntry[] entries) : base("Test")
            {
                foreach (MenuEntry entry in entries)
                {
                    entry.Selected += (sender, e) => Chosen.Add(((MenuEntry)sender).Text);
                    MenuEntries.Add(entry);
                }
            }
        }

        /// <summary>
        /// A screen that counts its input and draw calls and keeps the covered flag from its latest
        /// update.
        /// </summary>
        class RecordingScreen : GameScreen
        {
            public int Inputs, Draws;
            public bool Covered;

            public RecordingScreen(bool popup) { IsPopup = popup; }
            public override void HandleInput(InputState input) { Inputs++; }
            public override void Draw(GameTime gameTime) { Draws++; }
            public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
            {
                Covered = coveredByOtherScreen;
                base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            }
        }

        #endregion

        [Fact]
        public void Selection_StartsOnFirstSelectable_WrapsAndSkipsStaticRows()
        {
            // The leading header and the row between A and B are static, so selection must skip
            // them in both directions.
            TestMenu menu = new TestMenu(new StaticMenuEntry("Header", "", ""), new MenuEntry("A"),
                                         new StaticMenuEntry("Row", "$1", ""), new MenuEntry("B"));

            // The first Enter picks A, which shows the start position skipped the header. Down
            // from A skips the static row to B. Down from B wraps past the header back to A, and
            // Up from A wraps to B.
            Press(menu, Keys.Enter);
            Press(menu, Keys.Down);
            Press(menu, Keys.Enter);
            Press(menu, Keys.Down);
            Press(menu, Keys.Enter);
            Press(menu, Keys.Up);
            Press(menu, Keys.Enter);

            Assert.Equal(new[] { "A", "B", "A", "B" }, menu.Chosen);
        }

        [Fact]
        public void Options_CycleAndToggle_AndTheNextGameGetsThem()
        {
            try
            {
                ScreenManager manager;
                MainMenuScreen main = OpenMainMenu(fixture.Game, out manager);

                // The main menu starts on Start Survival, so one Down reaches Options.
                Press(main, Keys.Down);
                Press(main, Keys.Enter);
                OptionsMenuScreen options = Assert.IsType<OptionsMenuScreen>(Top(manager));
                Press(options, Keys.Enter);          // Difficulty: Easy -> Medium
                Press(options, Keys.Down);
                Press(options, Keys.Enter);          // Invert Horizontal: Yes
                Press(options, Keys.Down);
                Press(options, Keys.Enter);          // Invert Vertical: Yes
                Press(options, Keys.Escape);
                Assert.True(options.IsExiting);

                Press(main, Keys.Up);
                Press(main, Keys.Enter);             // Start Survival
                LoadingScreen loading = Assert.IsType<LoadingScreen>(Top(manager));
                // The gameplay screen is read from the loading screen's queue, before it has ever
                // run.
                object game = ((GameScreen[])Field(loading, "screensToLoad"))[0];

                Assert.IsType<ClassicGameplayScreen>(game);
                Assert.Equal(2, Field(game, "currentDifficulty"));   // Medium (1), plus one
                Assert.True((bool)Field(game, "InvertX"));
                Assert.True((bool)Field(game, "InvertY"));
            }
            finally
            {
                // Back to Easy, No, No: the options are static and outlive this test.
                foreach (string name in new[] { "difficulty", "invertX", "invertY" })
                {
                    // Both MenuScreen and OptionsMenuScreen hold static copies of the options, so
                    // both sets are zeroed.
                    typeof(MenuScreen).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
                }
                foreach (string name in new[] { "currentDifficulty", "currentInvertX", "currentInvertY" })
                {
                    typeof(OptionsMenuScreen).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
                }
            }
        }

        [Fact]
        public void ControlsTutorialCredits_OpenFromTheMenu_AndCloseOnCancel()
        {
            ScreenManager manager;
            MainMenuScreen main = OpenMainMenu(fixture.Game, out manager);
            Type[] panels = { typeof(ControlsMenuScreen), typeof(TutorialMenuScreen), typeof(CreditsMenuScreen) };

            // One Down reaches Options. Each pass then moves one further, to Controls, Tutorial
            // and Credits in turn, because main keeps its selection while a panel is open.
            Press(main, Keys.Down);
            foreach (Type panel in panels)
            {
                Press(main, Keys.Down);
                Press(main, Keys.Enter);
                Assert.IsType(panel, Top(manager));

                Press(Top(manager), Keys.Escape);
                // A single update lets the cancelled panel leave the stack, after which main must
                // be on top again.
                manager.Update(OneSecond);
                Assert.Same(main, Top(manager));
            }
        }

        [Fact]
        public void Tutorial_AShowsTheNextSlide_AndTheFirstAgainAfterTheFifth()
        {
            ScreenManager manager;
            MainMenuScreen main = OpenMainMenu(fixture.Game, out manager);
            // Three Downs from Start Survival land on Tutorial.
            Press(main, Keys.Down);
            Press(main, Keys.Down);
            Press(main, Keys.Down);
            Press(main, Keys.Enter);
            TutorialMenuScreen tutorial = Assert.IsType<TutorialMenuScreen>(Top(manager));

            List<int> slides = new List<int> { (int)Field(tutorial, "currentTexture") };
            // Five A presses step through slides 1 to 4 and then wrap to 0.
            for (int i = 0; i < 5; i++)
            {
                tutorial.HandleInput(Pad(Buttons.A));
                slides.Add((int)Field(tutorial, "currentTexture"));
            }

            Assert.Equal(new[] { 0, 1, 2, 3, 4, 0 }, slides);
        }

        [Fact]
        public void Exit_AsksFirst_CancelReturns_AcceptEndsTheGame()
        {
            ScreenManager manager;
            MainMenuScreen main = OpenMainMenu(fixture.Game, out manager);
            // The Game base class's private exit flag is read through reflection, because the test
            // must not actually close the shared game.
            FieldInfo shouldExit = typeof(Game).GetField("_shouldExit", BindingFlags.NonPublic | BindingFlags.Instance);

            Press(main, Keys.Up);                // wraps from Start Survival to Exit
            Press(main, Keys.Enter);
            GameScreen box = Assert.IsType<MessageBoxScreen>(Top(manager));
            Assert.StartsWith("Are You Sure You Want to Quit?", (string)Field(box, "message"));
            Press(box, Keys.Escape);
            Assert.True(box.IsExiting);
            Assert.False((bool)shouldExit.GetValue(fixture.Game));

            // Main still has Exit selected, so Enter opens a new confirmation box.
            Press(main, Keys.Enter);
            box = Assert.IsType<MessageBoxScreen>(Top(manager));
            try
            {
                Press(box, Keys.Enter);
                Assert.True((bool)shouldExit.GetValue(fixture.Game));
            }
            finally
            {
                // Both flags are cleared so the shared game keeps updating and drawing for later
                // tests.
                shouldExit.SetValue(fixture.Game, false);
                typeof(Game).GetField("_suppressDraw", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(fixture.Game, false);
            }
        }

        [Fact]
        public void Manager_GivesInputToTopOnly_PopupsLeaveScreensBelowVisible()
        {
            // A fresh manager on the shared game, so screens from other tests do not interfere.
            ScreenManager manager = new ScreenManager(fixture.Game);
            RecordingScreen bottom = new RecordingScreen(false);
            RecordingScreen popup = new RecordingScreen(true);
            manager.AddScreen(bottom, null);
            manager.AddScreen(popup, null);

            manager.Update(OneSecond);
            manager.Draw(OneSecond);
            // Only the top screen gets input. The bottom screen is not covered because the screen
            // above it is a popup, so both are drawn.
            Assert.Equal(new[] { 0, 1 }, new[] { bottom.Inputs, popup.Inputs });
            Assert.False(bottom.Covered);
            Assert.Equal(new[] { 1, 1 }, new[] { bottom.Draws, popup.Draws });

            RecordingScreen top = new RecordingScreen(false);
            manager.AddScreen(top, null);
            manager.Update(OneSecond);
            manager.Draw(OneSecond);
            // The counts are cumulative. Once a non-popup screen is added on top, only it gets
            // input, and neither screen below is drawn in the second pass.
            Assert.Equal(new[] { 0, 1, 1 }, new[] { bottom.Inputs, popup.Inputs, top.Inputs });
            Assert.True(bottom.Covered && popup.Covered);
            Assert.Equal(new[] { 1, 1, 1 }, new[] { bottom.Draws, popup.Draws, top.Draws });
        }

        [Fact]
        public void Input_PadFromAnyPlayerIsReported_HeldIsNotNew_BackCancelsButDoesNotPause()
        {
            InputState input = new InputState();
            // Slot 2 is PlayerIndex.Three, holding A and Back at once.
            input.CurrentGamePadStates[2] = new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0, Buttons.A | Buttons.Back);
            PlayerIndex who;

            // A null player asks about every pad, and the out value names the pad that matched.
            Assert.True(input.IsMenuSelect(null, out who));
            Assert.Equal(PlayerIndex.Three, who);
            Assert.False(input.IsMenuSelect(PlayerIndex.One, out who));
            Assert.True(input.IsMenuCancel(PlayerIndex.Three, out who));
            Assert.False(input.IsPauseGame(PlayerIndex.Three));

            // With the last state equal to the current one, A is held rather than newly pressed,
            // so it no longer counts as a select.
            input.LastGamePadStates[2] = input.CurrentGamePadStates[2];
            Assert.False(input.IsMenuSelect(null, out who));
        }
    }
}
