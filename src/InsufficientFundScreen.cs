/*
 * Builds and draws a popup that lists each cost of a purchase as a "have / need" row, drawn in red
 * where the player falls short. One constructor takes a weapon and adds a funds row, a row for
 * each nonzero material and a row for each required weapon; the other takes a plain cost and shows
 * funds only. MenuLine objects hold the text, positions and backgrounds, so Draw only darkens the
 * screens below, paints the panel and rows, and shows the cancel hint. Cancelling raises Cancelled
 * and then exits the screen.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Blockhead
{
    /// <summary>
    /// Popup that comes up over the top of the game when the player lacks
    /// the funds or materials for a purchase, listing what is needed.
    /// </summary>
    class InsufficientFundScreen : GameScreen
    {

        /// <summary>
        /// Rows in draw order. Funds is always first, and only requirements the item actually has
        /// are added, so any of the individual line fields below may stay null.
        /// </summary>
        List<MenuLine> menuLines;
        MenuLine fundLine;
        MenuLine woodLine;
        MenuLine ironLine;
        MenuLine glassLine;
        MenuLine plasticLine;
        MenuLine rubberLine;
        MenuLine gunpowderLine;
        MenuLine primaryWeaponLine;
        MenuLine secondaryWeaponLine;

        public event EventHandler<PlayerIndexEventArgs> Cancelled;

        Texture2D gradientTexture;

        //for weapon

        public InsufficientFundScreen(ContentManager content, SpriteFont gamefont, Weapon item, Player player, Viewport viewport)
        {
            // Row index for the next requirement. Starting at 2 leaves row 1 blank between the
            // funds row at row 0 and the material rows.
            int line = 2;

            // Compares the player's money with the weapon's cost. MenuLine marks the row as short
            // when money is below cost, e.g. 1200 / 1500.
            fundLine = new MenuLine(content, gamefont, "Funds", player.Money, item.Cost, viewport, 0);
            menuLines = new List<MenuLine>();
            menuLines.Add(fundLine);

            // With no build requirements the popup shows only the funds row.
            if (item.itemsReqForBuild != null)
            {
                // Each material row is added only for a nonzero requirement and takes the next
                // free row, so rows stay contiguous whatever mix of materials is needed.
                if (item.itemsReqForBuild.Wood != 0)
                {
                    woodLine = new MenuLine(content, gamefont, "Wood", player.inventory.Wood, item.itemsReqForBuild.Wood, viewport, line);
                    line++;
                    menuLines.Add(woodLine);
                }
                if (item.itemsReqForBuild.Iron != 0)
                {
                    ironLine = new MenuLine(content, gamefont, "Iron", player.inventory.Iron, item.itemsReqForBuild.Iron, viewport, line);
                    line++;
                    menuLines.Add(ironLine);
                }
                if (item.itemsReqForBuild.Glass != 0)
                {
                    glassLine = new MenuLine(content, gamefont, "Glass", player.inventory.Glass, item.itemsReqForBuild.Glass, viewport, line);
                    line++;
                    menuLines.Add(glassLine);
                }
                if (item.itemsReqForBuild.Plastic != 0)
                {
                    plasticLine = new MenuLine(content, gamefont, "Plastic", player.inventory.Plastic, item.itemsReqForBuild.Plastic, viewport, line);
                    line++;
                    menuLines.Add(plasticLine);
                }
                if (item.itemsReqForBuild.Rubber != 0)
                {
                    rubberLine = new MenuLine(content, gamefont, "Rubber", player.inventory.Rubber, item.itemsReqForBuild.Rubber, viewport, line);
                    line++;
                    menuLines.Add(rubberLine);
                }
                if (item.itemsReqForBuild.Gunpowder != 0)
                {
                    gunpowderLine = new MenuLine(content, gamefont, "Gunpowder", player.inventory.Gunpowder, item.itemsReqForBuild.Gunpowder, viewport, line);
                    line++;
                    menuLines.Add(gunpowderLine);
                }
                if (item.itemsReqForBuild.Primary != WEAPONNAME.None)
                {
                    // A required weapon shows as 1 needed, with 1 owned if the inventory contains
                    // it and 0 otherwise, so a missing weapon turns its row red.
                    primaryWeaponLine = new MenuLine(content, gamefont, item.itemsReqForBuild.Primary.ToString(), player.inventory.ContainsWeapon(item.itemsReqForBuild.Primary) == true ? 1 : 0, 1, viewport, line);
                    line++;
                    menuLines.Add(primaryWeaponLine);
                }
                if (item.itemsReqForBuild.Secondary != WEAPONNAME.None)
                {
                    secondaryWeaponLine = new MenuLine(content, gamefont, item.itemsReqForBuild.Secondary.ToString(), player.inventory.ContainsWeapon(item.itemsReqForBuild.Secondary) == true ? 1 : 0, 1, viewport, line);
                    line++;
                    menuLines.Add(secondaryWeaponLine);
                }
            }

            // As a popup, the screens beneath are still drawn and are only darkened in Draw.
            IsPopup = true;

            TransitionOnTime = TimeSpan.FromSeconds(0.2);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);
        }

        //for barricade
        public InsufficientFundScreen(ContentManager content, SpriteFont gamefont, int cost, Player player, Viewport viewport)
        {
            // Used where only money is needed: a single funds row at row 0 and no material rows.
            fundLine = new MenuLine(content, gamefont, "Funds", player.Money, cost, viewport, 0);
            menuLines = new List<MenuLine>();
            menuLines.Add(fundLine);
            IsPopup = true;

            TransitionOnTime = TimeSpan.FromSeconds(0.2);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);
        }

        /// <summary>
        /// Loads graphics content for this screen. This uses the shared ContentManager
        /// provided by the Game class, so the content will remain loaded forever.
        /// </summary>
        public override void LoadContent()
        {
            // The panel texture comes from the game's shared ContentManager, while the row
            // textures were loaded through the content manager passed to the constructor.
            ContentManager content = ScreenManager.Game.Content;
            gradientTexture = content.Load<Texture2D>("Textures/InventoryScreen");
        }


        /// <summary>
        /// Responds to user input, cancelling the popup.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;

            // Listeners are notified before ExitScreen is called.
            if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                if (Cancelled != null)
                {
                    Cancelled(this, new PlayerIndexEventArgs(playerIndex));
                }
                ExitScreen();
            }
        }

        // Draws the popup.
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;

            // Darken down any other screens that were drawn beneath the popup.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2f / 3f);

            // Layout is relative to the current viewport. On 1920x1080 the panel rectangle built
            // below starts at (352, 164) and is 1216 wide and 752 tall: the middle three fifths by
            // two thirds, plus a 32/16 pixel border.
            Viewport viewPort = ScreenManager.GraphicsDevice.Viewport;
            Vector2 viewPortSize = new Vector2(viewPort.Width, viewPort.Height);
            Vector2 textPosition = new Vector2(viewPortSize.X / 2, viewPortSize.Y * 2 / 3 - 64);
            textPosition.X -= font.MeasureString("B - Cancel").X / 2;
            // The background includes a border around the text.
            Rectangle backgroundRectangle = new Rectangle((int)(viewPortSize.X * 1f / 5) - 32,
                                                          (int)(viewPortSize.Y * 1f / 6) - 16,
                                                          (int)(viewPortSize.X * 3f / 5) + 64,
                                                          (int)(viewPortSize.Y * 4f / 6) + 32);
            // Every colour is multiplied by TransitionAlpha so the panel, rows and text fade in
            // and out over the 0.2 second transitions.
            Color backgroundColor = Color.White * TransitionAlpha;

            // Draw the background rectangle.
            spriteBatch.Begin();
            spriteBatch.Draw(gradientTexture, backgroundRectangle, backgroundColor);

            foreach (MenuLine menuLine in menuLines)
            {
                //draw menuline backgrounds
                backgroundColor = Color.LightGoldenrodYellow * TransitionAlpha;
                // Row backgrounds use rectangles that MenuLine computed from the viewport passed
                // in at construction, not from the current viewport.
                spriteBatch.Draw(menuLine.textBackgroundTexture, menuLine.textBackgroundRect, backgroundColor);

                // check was set by MenuLine when the owned amount meets the requirement; rows that
                // fall short are drawn red.
                if (menuLine.check == true)
                {
                    backgroundColor = Color.White * TransitionAlpha;
                }
                else
                {
                    backgroundColor = Color.Red * TransitionAlpha;
                }
                //draw text in the box
                spriteBatch.DrawString(font, menuLine.text1, menuLine.text1Pos, backgroundColor);
                // The second column is right-aligned: its measured width is subtracted so the text
                // ends at the three-quarter mark stored in text2Pos.
                spriteBatch.DrawString(font, menuLine.text2, new Vector2(menuLine.text2Pos.X - font.MeasureString(menuLine.text2).X, menuLine.text2Pos.Y), backgroundColor);
            }

            backgroundColor = Color.White * TransitionAlpha;
            // On a 1920x1080 viewport the hint sits at x 320 and y 925 (integer 6480 / 7).
            spriteBatch.DrawString(font, "B - Cancel", new Vector2(viewPort.Width / 6, viewPort.Height * 6 / 7), backgroundColor);

            // SpriteBatch drawing is deferred by default, so everything queued above is actually
            // drawn here.
            spriteBatch.End();
        }
    }
}
