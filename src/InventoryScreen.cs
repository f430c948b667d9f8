/*
 * Shows a popup, dimmed over the screens beneath it, listing the player's money, six material
 * counts and the names of the primary and secondary weapons. Every value is read once from the
 * Player in the constructor and stored in a MenuLine, and Draw reads only those MenuLines, never
 * the Player. So the figures do not change while the screen is open. Draw renders a backdrop panel
 * and then each line's background and two text columns, and HandleInput closes the screen on the
 * cancel input after raising Cancelled.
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
    /// Popup screen that displays the player's funds, materials and weapons
    /// </summary>
    class InventoryScreen : GameScreen
    {
        /// <summary>
        /// Lines in drawing order. Draw walks this list, so a line whose field is set but which is
        /// not added here is never drawn.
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

        Texture2D gradientTexture;

        /// <summary>
        /// Raised with the index of the player who cancelled, just before the screen exits.
        /// </summary>
        public event EventHandler<PlayerIndexEventArgs> Cancelled;

        public InventoryScreen(ContentManager content, SpriteFont gamefont, Player player, Viewport viewport)
        {
            //Initialize a menu line object for each label/current state combo
            fundLine = new MenuLine(content, gamefont, "Funds", player.Money, viewport, 0);
            menuLines = new List<MenuLine>();
            menuLines.Add(fundLine);

            // The material lines take 2 to 7 as the last MenuLine argument, so the value 1 is
            // skipped after the funds line at 0.
            woodLine = new MenuLine(content, gamefont, "Wood", player.inventory.Wood, viewport, 2);
            menuLines.Add(woodLine);

            ironLine = new MenuLine(content, gamefont, "Iron", player.inventory.Iron, viewport, 3);
            menuLines.Add(ironLine);

            plasticLine = new MenuLine(content, gamefont, "Plastic", player.inventory.Plastic, viewport, 4);
            menuLines.Add(plasticLine);

            glassLine = new MenuLine(content, gamefont, "Glass", player.inventory.Glass, viewport, 5);
            menuLines.Add(glassLine);

            rubberLine = new MenuLine(content, gamefont, "Rubber", player.inventory.Rubber, viewport, 6);
            menuLines.Add(rubberLine);

            gunpowderLine = new MenuLine(content, gamefont, "Gunpowder", player.inventory.Gunpowder, viewport, 7);
            menuLines.Add(gunpowderLine);

            // A weapon slot that is null shows "None". The value 8 is skipped, so the two weapon
            // lines take 9 and 10.
            primaryWeaponLine = new MenuLine(content, gamefont, "Primary Weapon:", player.activeWeapon == null ? "None" : player.activeWeapon.weaponName.ToString(), viewport, 9);
            menuLines.Add(primaryWeaponLine);

            secondaryWeaponLine = new MenuLine(content, gamefont, "Secondary Weapon:", player.secondaryWeapon == null ? "None" : player.secondaryWeapon.weaponName.ToString(), viewport, 10);
            menuLines.Add(secondaryWeaponLine);

            // Marked as a popup. The 0.2 second transitions set how fast TransitionAlpha rises and
            // falls, and Draw scales every colour by it.
            IsPopup = true;

            TransitionOnTime = TimeSpan.FromSeconds(0.2);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);
        }

        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;
            // The texture is loaded from the game's shared ContentManager, not from the one passed
            // to the constructor.
            gradientTexture = content.Load<Texture2D>("Textures\\InventoryScreen");
        }

        /// <summary>
        /// Responds to user input, cancelling the inventory screen.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;
            
            // ControllingPlayer limits whose cancel input is checked, and playerIndex reports the
            // player who pressed it.
            if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                if (Cancelled != null)
                    Cancelled(this, new PlayerIndexEventArgs(playerIndex));

                // Exit the inventory screen.
                ExitScreen();
            }
        }


        /// <summary>
        /// Draws the inventory screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;

            // Darkens the screens behind the popup, reaching two thirds opacity once the popup has
            // fully transitioned on.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2f / 3);

            //Window Size
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);

            Vector2 cancelTextPos = new Vector2(viewportSize.X / 2, viewportSize.Y * 2 / 3 - 64);
            cancelTextPos.X -= font.MeasureString("B - Cancel").X / 2;
            Color blackGlass = Color.White * TransitionAlpha;

            // The panel covers the middle three fifths of the width and four sixths of the height,
            // padded by 32 pixels left and right and 16 top and bottom. At 1280x720 it sits at x
            // 224, y 104 and is 832 by 512.
            Rectangle gradientRect = new Rectangle(
                (int)(viewportSize.X * 1 / 5) - 32,
                (int)(viewportSize.Y * 1 / 6) - 16,
                (int)(viewportSize.X * 3 / 5) +64,
                (int)(viewportSize.Y * 4 / 6) + 32);

            spriteBatch.Begin();

            spriteBatch.Draw(gradientTexture, gradientRect, blackGlass);
            
            foreach (MenuLine menuLine in menuLines)
            {
                blackGlass = Color.LightGoldenrodYellow * TransitionAlpha;

                spriteBatch.Draw(menuLine.textBackgroundTexture, menuLine.textBackgroundRect, blackGlass);

                // Text is green when check is set and red otherwise, but inventoryLine overrides
                // both with white.
                if (menuLine.check == true)
                {
                    blackGlass = Color.Green * TransitionAlpha;
                }

                else
                {
                    blackGlass = Color.Red * TransitionAlpha;
                }

                if (menuLine.inventoryLine == true)
                {
                    blackGlass = Color.White * TransitionAlpha;
                }

                spriteBatch.DrawString(font, menuLine.text1, menuLine.text1Pos, blackGlass);
                // The second column is right-aligned: its measured width is subtracted, so the
                // text ends at text2Pos.X.
                spriteBatch.DrawString(font, menuLine.text2, new Vector2(menuLine.text2Pos.X - font.MeasureString(menuLine.text2).X, menuLine.text2Pos.Y), blackGlass);
            }
            
            blackGlass = Color.White * TransitionAlpha;

            // The position uses integer division on the viewport size, e.g. (213, 617) at
            // 1280x720.
            spriteBatch.DrawString(font, "B - Cancel", new Vector2(viewport.Width / 6, viewport.Height * 6 / 7), blackGlass);
            spriteBatch.End();
        }
    }
}
