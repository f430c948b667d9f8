/*
 * Builds the main menu and wires each entry to a handler that pushes another screen, starts
 * gameplay, opens the marketplace or asks whether to quit. It also starts a background thread that
 * manages the unlock entry. Starting survival and unlocking both need the selecting controller's
 * profile to be signed in to Live; otherwise a message box is shown. While the game reports trial
 * mode, the thread keeps the unlock entry just above Exit, and once trial mode ends it removes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace Blockhead
{
    /// <summary>
    /// The main menu screen is the first thing displayed when the game starts up.
    /// </summary>
    class MainMenuScreen : MenuScreen
    {


        #region Initialization
        /// <summary>
        /// Runs CheckTrialModeStatus. Because IsBackground is set, the process can exit without
        /// waiting for this thread.
        /// </summary>
        Thread statusThread;



        /// <summary>
        /// Constructor fills in the menu contents.
        /// </summary>
        public MainMenuScreen()            
            : base("Quarantined")
        {

            // Unlock is created but not added here; the status thread inserts it while in trial
            // mode.
            unlockMenuEntry = new MenuEntry("Unlock Full Game");
            exitMenuEntry = new MenuEntry("Exit");

            // Create our menu entries.
            MenuEntry classicSurvivalMenuEntry = new MenuEntry("Start Survival");
            MenuEntry optionsMenuEntry = new MenuEntry("Options");
            MenuEntry controlsMenuEntry = new MenuEntry("Controls");
            MenuEntry tutorialsMenuEntry = new MenuEntry("Tutorial");
            MenuEntry creditsMenuEntry = new MenuEntry("Credits");

            // Hook up menu event handlers.
            classicSurvivalMenuEntry.Selected += PlayClassicModeMenuEntrySelected;
            optionsMenuEntry.Selected += OptionsMenuEntrySelected;            
            controlsMenuEntry.Selected += ControlsMenuEntrySelected;
            tutorialsMenuEntry.Selected += TutorialMenuEntrySelected;
            creditsMenuEntry.Selected += CreditsMenuEntrySelected;
            unlockMenuEntry.Selected += UnlockMenuEntrySelected;
            // Exit reuses OnCancel, so choosing Exit and pressing cancel both lead to the same
            // confirmation box.
            exitMenuEntry.Selected += OnCancel;


            // Add entries to the menu.
            MenuEntries.Add(classicSurvivalMenuEntry);
            MenuEntries.Add(optionsMenuEntry);
            MenuEntries.Add(controlsMenuEntry);
            MenuEntries.Add(tutorialsMenuEntry);
            MenuEntries.Add(creditsMenuEntry);
            MenuEntries.Add(exitMenuEntry);

           

            statusThread = new Thread(CheckTrialModeStatus);
            statusThread.IsBackground = true;
            statusThread.Start();
        }

        /// <summary>
        /// Kept as fields so the status thread can find and reorder these two entries.
        /// </summary>
        MenuEntry unlockMenuEntry;
        MenuEntry exitMenuEntry;
        #endregion

        #region Handle Input


        /// <summary>
        /// Event handler for when the Play Game menu entry is selected.
        /// </summary>
        void PlayClassicModeMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Gameplay starts only for a controller whose profile is present and signed in to
            // Live; a controller with no signed-in profile gives null here.
            if (Gamer.SignedInGamers[e.PlayerIndex] == null ||
                !Gamer.SignedInGamers[e.PlayerIndex].IsSignedInToLive)
            {
                ScreenManager.AddScreen(new MessageBoxScreen("Please sign into an active Live user profile"), e.PlayerIndex);
            }
            else
            {
                // The new gameplay screen takes the difficulty and X/Y inversion values returned
                // by GetDifficulty, GetInvertX and GetInvertY at the moment of selection.
                LoadingScreen.Load(ScreenManager, true, e.PlayerIndex, new ClassicGameplayScreen(GetDifficulty(), GetInvertX(), GetInvertY()));
            }
        }

        void OptionsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new OptionsMenuScreen(), e.PlayerIndex);
        }
        void ControlsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new ControlsMenuScreen(), e.PlayerIndex);
        }
        void TutorialMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new TutorialMenuScreen(), e.PlayerIndex);
        }

        void CreditsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new CreditsMenuScreen(), e.PlayerIndex);
        }
        void UnlockMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Outside trial mode, selecting Unlock does nothing.
            if (Guide.IsTrialMode == true)
            {
                // go to marketplace when signed in
                if (Gamer.SignedInGamers[e.PlayerIndex] == null ||
                !Gamer.SignedInGamers[e.PlayerIndex].IsSignedInToLive)
                {
                    ScreenManager.AddScreen(new MessageBoxScreen("Please sign into an active Live user profile"), e.PlayerIndex);
                }
                else
                {
                    Guide.ShowMarketplace(e.PlayerIndex);
                }
            }
        }
        void CheckTrialModeStatus()
        {
            while (Guide.IsTrialMode)
            {

                // If Unlock is missing, Exit is taken out and re-added after it, so the list
                // always ends with Unlock, then Exit.
                if (MenuEntries.Contains(unlockMenuEntry) == false)
                {
                    MenuEntries.Remove(exitMenuEntry);
                    MenuEntries.Add(unlockMenuEntry);
                    MenuEntries.Add(exitMenuEntry);
                }
            }
            // Reached once trial mode ends: removes Unlock and leaves Exit as the last entry.
            MenuEntries.Remove(unlockMenuEntry);
        }
        /// <summary>
        /// When the user cancels the main menu, ask if theyre sure they want to exit, and respond accordingly.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            const string message = "Are You Sure You Want to Quit?";

            MessageBoxScreen confirmExitMessageBox = new MessageBoxScreen(message);

            confirmExitMessageBox.Accepted += ConfirmExitMessageBoxAccepted;

            ScreenManager.AddScreen(confirmExitMessageBox, playerIndex);
        }


        /// <summary>
        /// Event handler for when the user selects ok on the "are you sure
        /// you want to exit" message box.
        /// </summary>
        void ConfirmExitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            // Exits the whole game, not just this screen.
            ScreenManager.Game.Exit();
        }

        #endregion
    }
}
