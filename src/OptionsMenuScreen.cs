using Microsoft.Xna.Framework;

namespace Blockhead
{
    /// <summary>
    /// The options screen is brought up over the top of the main menu
    /// screen, and gives the user a chance to configure the game
    /// in various hopefully useful ways.
    /// </summary>
    class OptionsMenuScreen : MenuScreen
    {
        #region Fields
        /// <summary>
        /// The indexes are static, so the chosen settings outlive this screen and show again the
        /// next time it opens.
        /// </summary>
        static string[] Difficulty = { "Easy", "Medium", "Hard" };
        static int currentDifficulty = 0;

        static string[] Invert = { "No", "Yes" };
        static int currentInvertX = 0;
        static int currentInvertY = 0;

        MenuEntry DifficultyMenuEntry;
        MenuEntry InvertXMenuEntry;
        MenuEntry InvertYMenuEntry;
        #endregion

        #region Initialization


        /// <summary>
        /// Constructor.
        /// </summary>
        public OptionsMenuScreen()
            : base("Options")
        {
            // Create our menu entries.
            DifficultyMenuEntry = new MenuEntry(string.Empty);
            InvertXMenuEntry = new MenuEntry(string.Empty);
            InvertYMenuEntry = new MenuEntry(string.Empty);

            // Must run after the three entries exist, because they are created with empty text.
            SetMenuEntryText();


            MenuEntry back = new MenuEntry("Back");

            // Hook up menu event handlers.
            DifficultyMenuEntry.Selected += DifficultyMenuEntrySelected;
            InvertXMenuEntry.Selected += InvertXMenuEntrySelected;
            InvertYMenuEntry.Selected += InvertYMenuEntrySelected;
            back.Selected += OnCancel;
            // Add entries to the menu.
            MenuEntries.Add(DifficultyMenuEntry);
            MenuEntries.Add(InvertXMenuEntry);
            MenuEntries.Add(InvertYMenuEntry);
            MenuEntries.Add(back);

        }

        /// <summary>
        /// Maps the difficulty index 0..2 to 1..3. For example, Hard (index 2) gives 3.
        /// </summary>
        protected int SpeedFromDifficulty()
        {
            return currentDifficulty + 1;
        }
        #endregion

        #region Handle Input

        /// <summary>
        /// Fills in the text of the menu entries from the current settings.
        /// </summary>
        void SetMenuEntryText()
        {
            DifficultyMenuEntry.Text= "Difficulty: " + Difficulty[currentDifficulty];
            InvertXMenuEntry.Text= "Invert Horizontal: " + Invert[currentInvertX];
            InvertYMenuEntry.Text = "Invert Vertical: " + Invert[currentInvertY];
        }

        void DifficultyMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Cycles Easy, Medium, Hard and wraps back to Easy. The modulo keeps the index inside
            // the array.
            currentDifficulty = (currentDifficulty + 1) % Difficulty.Length;
            SetDifficulty(currentDifficulty);
            SetMenuEntryText();
        }

        void InvertXMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Toggles between No and Yes. The label is rebuilt afterwards so it shows the new
            // value.
            currentInvertX = (currentInvertX + 1) % Invert.Length;
            SetInvertX(currentInvertX);
            SetMenuEntryText();
        }

        /// <summary>
        /// Event handler for when the vertical invert setting is changed.
        /// </summary>
        void InvertYMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            currentInvertY = (currentInvertY + 1) % Invert.Length;
            SetInvertY(currentInvertY);
            SetMenuEntryText();
        }

        void CameraMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            SetMenuEntryText();
        }
        #endregion
    }
}
