using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Blockhead
{
    /// <summary>
    /// A menu row that cannot be selected and shows a name, a cost and a damage column spaced 500
    /// pixels apart.
    /// </summary>
    class StaticMenuEntry : MenuEntry
    {
        #region CostAndDamage
        string cost;
        string damage;
        /// <summary>
        /// Gets or sets the cost of the sword.
        /// </summary>
        public string Cost
        {
            get { return cost; }
            set { cost = value; }
        }
        /// <summary>
        /// Gets or sets the damage of the sword.
        /// </summary>
        public string Damage
        {
            get { return damage; }
            set { damage = value; }
        }
       #endregion

        Vector2 displace = new Vector2(500, 0);

        public StaticMenuEntry(string text, string cost, string damage) : base(text)
        {
            entryType = MENUENTRYTYPE.Static;
            this.cost = cost;
            this.damage = damage;
        }
        /// <summary>
        /// Replaces the text shown in the cost column.
        /// </summary>
        public void AdjustPlayerMoneyAmount(string newAmount)
        {
            cost = newAmount;
        }

        /// <summary>
        /// Updates the fade.
        /// </summary>
        public override void Update(MenuScreen screen, bool isSelected, GameTime gameTime)
        {
            // Keeping the fade at zero makes the scale below stay at 1, so the row never pulses.
            selectionFade = 0.0f;
        }

        /// <summary>
        /// Draws the static menu entry.
        /// </summary>
        /// <param name="screen">The screen for this menu entry.</param>
        /// <param name="isSelected">Checks to see if it is selected or not.</param>
        /// <param name="gameTime">Gets the total game time.</param>
        public override void Draw(MenuScreen screen, bool isSelected, GameTime gameTime)
        {
            Color color = Color.LightGray;

            // Calls the gametime so the menu options can pulsate.
            double time = gameTime.TotalGameTime.TotalSeconds;
            float pulsate = (float)Math.Sin(time * 6) + 10;
            float scale = 1 + pulsate * 0.05f * selectionFade;

            // The text of the selectable menu options will appear gray.
            color *= screen.TransitionAlpha;

            // Draws the string of the menu options.
            ScreenManager screenManager = screen.ScreenManager;
            SpriteBatch spriteBatch = screenManager.SpriteBatch;
            SpriteFont font = screenManager.Font;
            Vector2 origin = new Vector2(0, font.LineSpacing / 2);

            spriteBatch.DrawString(font, text, position, color, 0,
                origin, scale, SpriteEffects.None, 0);
            // An empty string hides that column, so rows without a cost or damage value show only
            // the name.
            if (cost != "")
            {
                spriteBatch.DrawString(font, cost, position + displace, color, 0,
                    origin, scale, SpriteEffects.None, 0);
            }
            if (damage != "")
            {
                spriteBatch.DrawString(font, damage, position + (displace * 2), color, 0,
                    origin, scale, SpriteEffects.None, 0);
            }
        }
    }
}
