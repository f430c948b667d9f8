/*
 * Holds the text, positions, background texture and rectangle for one two-column row of a menu
 * panel. Each constructor lays out the row from the viewport and a row index. The first compares a
 * current value with a required one to set check, while the inventory constructors show a single
 * value and fix check at true.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Blockhead
{
    //definition for MenuLine
    public class MenuLine
    {
        #region Fields

        public string text1;
        public Vector2 text1Pos;
        public string text2;
        public Vector2 text2Pos;
        public Texture2D textBackgroundTexture;
        public Rectangle textBackgroundRect;
        /// <summary>
        /// True when the row is satisfied; InsufficientFundScreen draws unsatisfied rows in red.
        /// </summary>
        public bool check;
        /// <summary>
        /// Set only by the inventory constructors.
        /// </summary>
        public bool inventoryLine;

        #endregion

        //MenuLine constructor
        //string text = text to display, number = your current value to display, outof = maximum value
        public MenuLine(ContentManager content, SpriteFont font, string text1, int number, int outof, Viewport viewport, int line)
        {
            this.text1 = text1;
            // Shown as "number / outof", e.g. "1200 / 1500".
            this.text2 = number.ToString() + " / " + outof.ToString();

            // Padding around the text for the background. Row anchors use integer division: text1
            // at a quarter of the width, text2 at three quarters, and y = height/5 + line *
            // height/18. For 1920x1080 and row 2 that gives (480, 336) and (1440, 336).
            int boundaryY = 8;
            int boundaryX = 32;

            // A row is satisfied once the current value reaches the requirement; equal counts
            // pass.
            if (number >= outof)
                check = true;
            else
                check = false;

            ///////////////text 1///////////////
            text1Pos = new Vector2((viewport.Width / 4), viewport.Height / 5 + line * (viewport.Height / 18));

            ///////////////text 2///////////////
            text2Pos = new Vector2((viewport.Width * 3 / 4), viewport.Height / 5 + line * (viewport.Height / 18));

            ///////////////line image///////////////
            textBackgroundTexture = content.Load<Texture2D>("Textures/Menuline");
            // The background runs from 32 px left of text1 to 32 px right of text2's anchor, and
            // from 8 px above the row to 8 px below the text height. For 1920x1080 at row 2 that
            // is x 448, y 328, width 1024.
            textBackgroundRect = new Rectangle((int)(this.text1Pos.X - boundaryX), (int)(this.text1Pos.Y - boundaryY), (int)(this.text2Pos.X - this.text1Pos.X + 2 * boundaryX), (int)(this.text2Pos.Y - this.text1Pos.Y + 2 * boundaryY + font.MeasureString(text2).Y));
        }


        //for inventory menuline
        public MenuLine(ContentManager content, SpriteFont font, string text1, int number, Viewport viewport, int line)
        {
            this.text1 = text1;
            // Inventory rows show a single count with no requirement to compare against, so check
            // is fixed at true.
            this.text2 = number.ToString();

            int boundaryY = 8;
            int boundaryX = 32;

            check = true;
            inventoryLine = true;
            ///////////////text 1///////////////
            text1Pos = new Vector2((viewport.Width / 4), viewport.Height / 5 + line * (viewport.Height / 18));

            ///////////////text 2///////////////
            text2Pos = new Vector2((viewport.Width * 3 / 4), viewport.Height / 5 + line * (viewport.Height / 18));

            ///////////////line image///////////////
            textBackgroundTexture = content.Load<Texture2D>("Textures/Menuline");
            textBackgroundRect = new Rectangle((int)(this.text1Pos.X - boundaryX), (int)(this.text1Pos.Y - boundaryY), (int)(this.text2Pos.X - this.text1Pos.X + 2 * boundaryX), (int)(this.text2Pos.Y - this.text1Pos.Y + 2 * boundaryY + font.MeasureString(text2).Y));
        }

        //for inventory menuline
        public MenuLine(ContentManager content, SpriteFont font, string text1, string number, Viewport viewport, int line)
        {
            this.text1 = text1;
            // Same layout as the count constructor, but the right column shows caller-supplied
            // text.
            this.text2 = number;

            int boundaryY = 8;
            int boundaryX = 32;

            check = true;
            inventoryLine = true;
            ///////////////text 1///////////////
            text1Pos = new Vector2((viewport.Width / 4), viewport.Height / 5 + line * (viewport.Height / 18));

            ///////////////text 2///////////////
            text2Pos = new Vector2((viewport.Width * 3 / 4), viewport.Height / 5 + line * (viewport.Height / 18));

            ///////////////line image///////////////
            textBackgroundTexture = content.Load<Texture2D>("Textures/Menuline");
            textBackgroundRect = new Rectangle((int)(this.text1Pos.X - boundaryX), (int)(this.text1Pos.Y - boundaryY), (int)(this.text2Pos.X - this.text1Pos.X + 2 * boundaryX), (int)(this.text2Pos.Y - this.text1Pos.Y + 2 * boundaryY + font.MeasureString(text2).Y));
        }
    }
}
