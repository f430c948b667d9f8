using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Blockhead
{
    /// <summary>
    /// A store or bench row: a name with cost and damage columns 500 pixels apart (as
    /// StaticMenuEntry lays them out), a weapon bio picture shown while the row is selected, and
    /// a clickable flag that greys the row out when the player cannot buy or build the item.
    /// </summary>
    class StoreMenuEntry : MenuEntry
    {
        #region Fields

        /// <summary>
        /// True when the player can pay for the item; set by CheckIfClickable. Rows never checked
        /// (Weapons, Supplies, Done) stay clickable.
        /// </summary>
        public bool clickable = true;

        string cost;
        string damage;
        Texture2D bioTexture;
        Viewport viewport;

        Vector2 displace = new Vector2(500, 0);

        #endregion

        #region Initialization

        /// <summary>
        /// Constructs the row and loads the bio picture bioTexturePath names ("" for none).
        /// </summary>
        public StoreMenuEntry(string text, ContentManager content, Viewport viewport, string cost,
                              string damage, string bioTexturePath)
            : base(text)
        {
            this.viewport = viewport;
            this.cost = cost;
            this.damage = damage;

            if (bioTexturePath != "")
            {
                bioTexture = content.Load<Texture2D>(bioTexturePath);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Sets clickable: the player has at least the weapon's cost and holds the resources and
        /// weapons it needs to be built (none when itemsReqForBuild is null).
        /// </summary>
        public void CheckIfClickable(Weapon weapon, Player player)
        {
            clickable = player.Money >= weapon.Cost &&
                        (weapon.itemsReqForBuild == null ||
                         Inventory.ContainsRequiredResources(weapon.itemsReqForBuild, player.inventory));
        }

        #endregion

        #region Draw

        /// <summary>
        /// Draws the row (grey when not clickable, yellow when selected) and, while selected, the
        /// bio picture on the right half of the screen.
        /// </summary>
        public override void Draw(MenuScreen screen, bool isSelected, GameTime gameTime)
        {
            Color color;

            if (!clickable)
            {
                color = Color.Gray;
            }
            else if (isSelected)
            {
                color = Color.Yellow;
            }
            else
            {
                color = Color.White;
            }

            DrawText(screen, text, position, color, gameTime);

            if (cost != "")
            {
                DrawText(screen, cost, position + displace, color, gameTime);
            }

            if (damage != "")
            {
                DrawText(screen, damage, position + displace * 2, color, gameTime);
            }

            if (isSelected && bioTexture != null)
            {
                // Fitted, keeping its shape, into the right half between a quarter and seven
                // eighths of the height.
                Rectangle area = new Rectangle(viewport.Width / 2, viewport.Height / 4,
                                               viewport.Width * 2 / 5, viewport.Height * 5 / 8);
                float scale = Math.Min((float)area.Width / bioTexture.Width,
                                       (float)area.Height / bioTexture.Height);

                screen.ScreenManager.SpriteBatch.Draw(bioTexture,
                    new Vector2(area.X, area.Y), null, Color.White * screen.TransitionAlpha, 0,
                    Vector2.Zero, scale, SpriteEffects.None, 0);
            }
        }

        #endregion
    }
}
