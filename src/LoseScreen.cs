/*
 * A game over menu with Quit and Retry entries. On its first update it also pushes a
 * StatsMenuScreen carrying the wave, kill, resource, difficulty and early-quit values given to the
 * constructor. Quit asks for confirmation in a MessageBoxScreen and, once that is accepted, loads
 * the main menu with its background. Retry loads a new ClassicGameplayScreen.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Blockhead
{
    class LoseScreen : MenuScreen
    {
        #region Fields
        MenuEntry QuitMenuEntry;
        MenuEntry RetryMenuEntry;

        int waveReached;
        int zombiesKilled;
        int resourcesCollected;

        PlayerIndex? controllingPlayer;

        int difficulty;

        /// <summary>
        /// Ensures the stats screen is added once, on the first Update, rather than every frame.
        /// </summary>
        bool statShown = false;
        bool earlyQuit = false;
        #endregion

        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public LoseScreen(int waveReached, int zombiesKilled, int resourcsCollected, PlayerIndex? controllingPlayer, int difficulty, bool earlyQuit) : base("Game Over")
        {
            // Quit is added first, so it is listed above Retry.
            QuitMenuEntry = new MenuEntry("Quit");
            RetryMenuEntry = new MenuEntry("Retry");

            // Hook up menu event handlers
            QuitMenuEntry.Selected += OnCancel;
            RetryMenuEntry.Selected += RetryMenuEntrySelected;

            // Add entries to the menu
            MenuEntries.Add(QuitMenuEntry);
            MenuEntries.Add(RetryMenuEntry);

            this.waveReached = waveReached;
            this.zombiesKilled = zombiesKilled;
            resourcesCollected = resourcsCollected;
            this.controllingPlayer = controllingPlayer;

            this.difficulty = difficulty;
            this.earlyQuit = earlyQuit;
        }

        #endregion

        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            if (!(statShown))
            {
                statShown = true;
                ScreenManager.AddScreen(new StatsMenuScreen(waveReached, zombiesKilled, resourcesCollected, difficulty, earlyQuit), controllingPlayer);
                
            }

            // coveredByOtherScreen is always passed as false, whatever the caller reports, even
            // while the stats screen sits on top.
            base.Update(gameTime, otherScreenHasFocus, false);
        }
        /// <summary>
        /// Event handler for when the Retry menu entry is selected.
        /// </summary>
        void RetryMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // The difficulty and inversion settings come from GetDifficulty, GetInvertX and
            // GetInvertY, not from the difficulty field stored by this screen.
            LoadingScreen.Load(ScreenManager, true, e.PlayerIndex,
                               new ClassicGameplayScreen(GetDifficulty(), GetInvertX(), GetInvertY()));
        }

        
        /// <summary>
        /// When the user cancels the menu, ask if they want to quit.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            const string message = "Are You Sure You Want to Quit?";

            MessageBoxScreen confirmQuitMessageBox = new MessageBoxScreen(message);

            confirmQuitMessageBox.Accepted += ConfirmQuitMessageBoxAccepted;

            ScreenManager.AddScreen(confirmQuitMessageBox, playerIndex);
        }


        /// <summary>
        /// Event handler for when the user selects ok on the "are you sure
        /// you want to quit" message box.
        /// </summary>
        void ConfirmQuitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            // Loads the main menu and its background with no controlling player, passing false
            // where Retry passes true.
            LoadingScreen.Load(ScreenManager, false, null, new GameScreen[]
            {
            new BackgroundScreen(BACKGROUNDTYPE.MainMenu, true), new MainMenuScreen()
            });
        }
    }
}
