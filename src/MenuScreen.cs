using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Blockhead
{
    /// <summary>
    /// A screen with a title and a list of entries: up and down move the selection (wrapping and
    /// skipping static rows), select raises the selected entry's Selected event, cancel calls
    /// OnCancel. It also keeps the options chosen on the Options screen for the next game.
    /// </summary>
    abstract class MenuScreen : GameScreen
    {
        #region Fields

        List<MenuEntry> menuEntries = new List<MenuEntry>();
        int selectedEntry = 0;
        string menuTitle;

        /// <summary>
        /// The options are static so they outlive the Options screen and reach whichever menu
        /// starts the next game.
        /// </summary>
        static int difficulty;
        static int invertX;
        static int invertY;

        #endregion

        #region Properties

        /// <summary>
        /// The entries, top first. The main menu's trial-status thread edits this list, so it is
        /// read with index loops.
        /// </summary>
        protected IList<MenuEntry> MenuEntries
        {
            get { return menuEntries; }
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Constructs a menu with the given title.
        /// </summary>
        public MenuScreen(string menuTitle)
        {
            this.menuTitle = menuTitle;

            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        #endregion

        #region Options

        /// <summary>
        /// The chosen difficulty: 0 Easy, 1 Medium, 2 Hard.
        /// </summary>
        protected static int GetDifficulty()
        {
            return difficulty;
        }

        /// <summary>
        /// Stores the chosen difficulty: 0 Easy, 1 Medium, 2 Hard.
        /// </summary>
        protected static void SetDifficulty(int value)
        {
            difficulty = value;
        }

        /// <summary>
        /// 1 if horizontal look is inverted, 0 if not.
        /// </summary>
        protected static int GetInvertX()
        {
            return invertX;
        }

        /// <summary>
        /// Stores whether horizontal look is inverted (1) or not (0).
        /// </summary>
        protected static void SetInvertX(int value)
        {
            invertX = value;
        }

        /// <summary>
        /// 1 if vertical look is inverted, 0 if not.
        /// </summary>
        protected static int GetInvertY()
        {
            return invertY;
        }

        /// <summary>
        /// Stores whether vertical look is inverted (1) or not (0).
        /// </summary>
        protected static void SetInvertY(int value)
        {
            invertY = value;
        }

        #endregion

        #region Handle Input

        /// <summary>
        /// Moves the selection, or selects or cancels.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            SkipStaticEntries();

            if (input.IsMenuUp(ControllingPlayer))
            {
                MoveSelection(-1);
            }

            if (input.IsMenuDown(ControllingPlayer))
            {
                MoveSelection(1);
            }

            PlayerIndex playerIndex;

            if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
            {
                if (selectedEntry < menuEntries.Count)
                {
                    menuEntries[selectedEntry].OnSelectEntry(playerIndex);
                }
            }
            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                OnCancel(playerIndex);
            }
        }

        /// <summary>
        /// Steps the selection by one row in the given direction, wrapping at the ends and
        /// passing over static rows.
        /// </summary>
        void MoveSelection(int step)
        {
            int count = menuEntries.Count;

            for (int i = 0; i < count; i++)
            {
                selectedEntry = ((selectedEntry + step) % count + count) % count;

                if (menuEntries[selectedEntry].EntryType != MENUENTRYTYPE.Static)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Moves the selection off a static row (the menu may start on one) or back inside the
        /// list if it shrank.
        /// </summary>
        void SkipStaticEntries()
        {
            if (menuEntries.Count == 0)
            {
                return;
            }

            if (selectedEntry >= menuEntries.Count)
            {
                selectedEntry = 0;
            }

            if (menuEntries[selectedEntry].EntryType == MENUENTRYTYPE.Static)
            {
                MoveSelection(1);
            }
        }

        /// <summary>
        /// Called when the player cancels the menu; closes it.
        /// </summary>
        protected virtual void OnCancel(PlayerIndex playerIndex)
        {
            ExitScreen();
        }

        /// <summary>
        /// Lets an entry's Selected event (Back, Done, Exit...) cancel the menu.
        /// </summary>
        protected void OnCancel(object sender, PlayerIndexEventArgs e)
        {
            OnCancel(e.PlayerIndex);
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Updates the entries' selection fades.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                    bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            SkipStaticEntries();

            for (int i = 0; i < menuEntries.Count; i++)
            {
                bool isSelected = IsActive && (i == selectedEntry);

                menuEntries[i].Update(this, isSelected, gameTime);
            }
        }

        /// <summary>
        /// Draws the title and the entries, which slide in from the left and out to the right as
        /// the screen fades.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;

            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);

            // Entries are left-aligned so the cost and damage columns of the store rows line up.
            Vector2 position = new Vector2(viewport.Width / 10, 175);

            if (ScreenState == ScreenState.TransitionOn)
            {
                position.X -= transitionOffset * 256;
            }
            else
            {
                position.X += transitionOffset * 512;
            }

            spriteBatch.Begin();

            for (int i = 0; i < menuEntries.Count; i++)
            {
                MenuEntry menuEntry = menuEntries[i];

                menuEntry.Position = position;
                menuEntry.Draw(this, IsActive && (i == selectedEntry), gameTime);

                position.Y += menuEntry.GetHeight(this);
            }

            // The title is centred near the top and slides up as the screen fades.
            Vector2 titlePosition = new Vector2(viewport.Width / 2, 80);
            Vector2 titleOrigin = font.MeasureString(menuTitle) / 2;
            Color titleColor = new Color(192, 192, 192) * TransitionAlpha;

            titlePosition.Y -= transitionOffset * 100;

            spriteBatch.DrawString(font, menuTitle, titlePosition, titleColor, 0,
                                   titleOrigin, 1.25f, SpriteEffects.None, 0);

            spriteBatch.End();
        }

        #endregion
    }
}
