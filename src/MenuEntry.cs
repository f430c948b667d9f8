using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Blockhead
{
    /// <summary>
    /// One row of a MenuScreen: a line of text that pulses while selected and raises Selected
    /// when chosen.
    /// </summary>
    class MenuEntry
    {
        #region Fields

        /// <summary>
        /// The text shown.
        /// </summary>
        protected string text;

        /// <summary>
        /// Goes from 0 to 1 while the entry is selected and back while it is not, so the pulse
        /// fades in and out.
        /// </summary>
        protected float selectionFade;

        /// <summary>
        /// Where the entry is drawn; set by the MenuScreen each frame.
        /// </summary>
        protected Vector2 position;

        /// <summary>
        /// Static rows are skipped when the selection moves.
        /// </summary>
        protected MENUENTRYTYPE entryType = MENUENTRYTYPE.Interactive;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the text shown.
        /// </summary>
        public string Text
        {
            get { return text; }
            set { text = value; }
        }

        /// <summary>
        /// Gets or sets where the entry is drawn.
        /// </summary>
        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }

        /// <summary>
        /// Gets whether the entry can be selected.
        /// </summary>
        public MENUENTRYTYPE EntryType
        {
            get { return entryType; }
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised when the entry is chosen, with the player who chose it.
        /// </summary>
        public event EventHandler<PlayerIndexEventArgs> Selected;

        /// <summary>
        /// Raises the Selected event.
        /// </summary>
        public void OnSelectEntry(PlayerIndex playerIndex)
        {
            if (Selected != null)
            {
                Selected(this, new PlayerIndexEventArgs(playerIndex));
            }
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Constructs an entry with the given text.
        /// </summary>
        public MenuEntry(string text)
        {
            this.text = text;
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Moves the selection fade toward 1 while selected and toward 0 otherwise.
        /// </summary>
        public virtual void Update(MenuScreen screen, bool isSelected, GameTime gameTime)
        {
            float fadeSpeed = (float)gameTime.ElapsedGameTime.TotalSeconds * 4;

            if (isSelected)
            {
                selectionFade = Math.Min(selectionFade + fadeSpeed, 1);
            }
            else
            {
                selectionFade = Math.Max(selectionFade - fadeSpeed, 0);
            }
        }

        /// <summary>
        /// Draws the entry: yellow and pulsing while selected, white otherwise. The screen's
        /// SpriteBatch is already begun.
        /// </summary>
        public virtual void Draw(MenuScreen screen, bool isSelected, GameTime gameTime)
        {
            Color color = isSelected ? Color.Yellow : Color.White;

            DrawText(screen, text, position, color, gameTime);
        }

        /// <summary>
        /// Draws a string at the given place with the selection pulse and the screen's fade.
        /// </summary>
        protected void DrawText(MenuScreen screen, string value, Vector2 place, Color color,
                                GameTime gameTime)
        {
            double time = gameTime.TotalGameTime.TotalSeconds;
            float pulsate = (float)Math.Sin(time * 6) + 1;
            float scale = 1 + pulsate * 0.05f * selectionFade;

            color *= screen.TransitionAlpha;

            SpriteFont font = screen.ScreenManager.Font;
            Vector2 origin = new Vector2(0, font.LineSpacing / 2);

            screen.ScreenManager.SpriteBatch.DrawString(font, value, place, color, 0,
                                                         origin, scale, SpriteEffects.None, 0);
        }

        /// <summary>
        /// The height the entry takes in the menu.
        /// </summary>
        public int GetHeight(MenuScreen screen)
        {
            return screen.ScreenManager.Font.LineSpacing;
        }

        #endregion
    }
}
