// Replacement for the content pipeline's texture importer and processor: draws the placeholder
// pictures the game loads (no art is in the repository) and writes them as Texture2D .xnb files.
using System;

namespace ContentBuilder
{
    /// <summary>
    /// An RGBA picture with premultiplied alpha, the form XNA's texture processor hands to SpriteBatch.
    /// </summary>
    public class Image
    {
        #region Fields

        /// <summary>
        /// Size in pixels.
        /// </summary>
        public readonly int Width, Height;

        /// <summary>
        /// Four bytes a pixel (R, G, B, A), row by row from the top.
        /// </summary>
        public readonly byte[] Pixels;

        #endregion

        #region Initialization

        /// <summary>
        /// A clear (fully transparent) image.
        /// </summary>
        public Image(int width, int height)
        {
            Width = width;
            Height = height;
            Pixels = new byte[width * height * 4];
        }

        #endregion

        #region Drawing

        /// <summary>
        /// Blends a colour (components 0..1, not premultiplied) over one pixel; points outside are skipped.
        /// </summary>
        public void Blend(int x, int y, float r, float g, float b, float a)
        {
            if (x < 0 || y < 0 || x >= Width || y >= Height)
            {
                return;
            }
            int i = (y * Width + x) * 4;
            Pixels[i] = ToByte(r * a + Pixels[i] / 255f * (1 - a));
            Pixels[i + 1] = ToByte(g * a + Pixels[i + 1] / 255f * (1 - a));
            Pixels[i + 2] = ToByte(b * a + Pixels[i + 2] / 255f * (1 - a));
            Pixels[i + 3] = ToByte(a + Pixels[i + 3] / 255f * (1 - a));
        }

        /// <summary>
        /// Fills a rectangle with a vertical gradient from the top colour to the bottom colour (RGBA, 0..1).
        /// </summary>
        public void FillGradient(int x, int y, int width, int height, float[] top, float[] bottom)
        {
            for (int row = 0; row < height; row++)
            {
                float t = height > 1 ? row / (float)(height - 1) : 0;
                float r = top[0] + (bottom[0] - top[0]) * t;
                float g = top[1] + (bottom[1] - top[1]) * t;
                float b = top[2] + (bottom[2] - top[2]) * t;
                float a = top[3] + (bottom[3] - top[3]) * t;
                for (int col = 0; col < width; col++)
                {
                    Blend(x + col, y + row, r, g, b, a);
                }
            }
        }

        static byte ToByte(float v)
        {
            return (byte)Math.Clamp((int)Math.Round(v * 255), 0, 255);
        }

        #endregion
    }

    /// <summary>
    /// Draws each placeholder texture and writes it with MonoGame's Texture2DReader layout.
    /// </summary>
    public static class TextureBuilder
    {
        #region Writing

        /// <summary>
        /// Writes an image as a Texture2D .xnb: surface format (Color), width, height, one mip
        /// level with its byte count and pixels.
        /// </summary>
        public static void Save(string path, Image image)
        {
            XnbWriter.Save(path, w => w.WriteObject("Microsoft.Xna.Framework.Content.Texture2DReader", x =>
            {
                x.Write(0);
                x.Write(image.Width);
                x.Write(image.Height);
                x.Write(1);
                x.Write(image.Pixels.Length);
                x.Write(image.Pixels);
            }));
        }

        #endregion

        #region Pictures

        /// <summary>
        /// Writes every texture the game loads under outputDir; font draws the names on the
        /// pictures that carry one.
        /// </summary>
        public static void BuildAll(string outputDir, TrueTypeFont font)
        {
            float[] clear = { 0, 0, 0, 0 };

            // Message box backdrop: dark and mostly opaque, under white text.
            Image image = new Image(256, 128);
            image.FillGradient(0, 0, 256, 128, new[] { 0.15f, 0.18f, 0.25f, 0.9f }, new[] { 0.02f, 0.02f, 0.05f, 0.9f });
            Save(outputDir + "/gradient.xnb", image);

            // Menu backdrops, drawn stretched over the whole screen.
            image = new Image(480, 270);
            image.FillGradient(0, 0, 480, 270, new[] { 0.45f, 0.30f, 0.18f, 1f }, new[] { 0.15f, 0.08f, 0.04f, 1f });
            Save(outputDir + "/MenuBackgrounds/menuInsideBackground.xnb", image);
            image = new Image(480, 270);
            image.FillGradient(0, 0, 480, 160, new[] { 0.35f, 0.55f, 0.80f, 1f }, new[] { 0.70f, 0.80f, 0.90f, 1f });
            image.FillGradient(0, 160, 480, 110, new[] { 0.30f, 0.45f, 0.20f, 1f }, new[] { 0.12f, 0.22f, 0.08f, 1f });
            Save(outputDir + "/MenuBackgrounds/menuOutsideBackground.xnb", image);
            image = new Image(480, 270);
            image.FillGradient(0, 0, 480, 270, new[] { 0.15f, 0.25f, 0.30f, 1f }, new[] { 0.04f, 0.08f, 0.10f, 1f });
            Save(outputDir + "/MenuBackgrounds/storeBackground.xnb", image);

            // Panels behind white text: the inventory, controls, credits, tutorial and stats screens.
            image = new Image(256, 256);
            image.FillGradient(0, 0, 256, 256, new[] { 0.10f, 0.12f, 0.18f, 0.85f }, new[] { 0.03f, 0.03f, 0.06f, 0.85f });
            Save(outputDir + "/Textures/InventoryScreen.xnb", image);

            // Strip behind each inventory or store line.
            image = new Image(256, 32);
            image.FillGradient(0, 0, 256, 32, new[] { 0.30f, 0.30f, 0.35f, 0.6f }, new[] { 0.15f, 0.15f, 0.20f, 0.6f });
            Save(outputDir + "/Textures/Menuline.xnb", image);

            // Death fade: opaque black, drawn with a rising alpha.
            image = new Image(4, 4);
            image.FillGradient(0, 0, 4, 4, new[] { 0f, 0f, 0f, 1f }, new[] { 0f, 0f, 0f, 1f });
            Save(outputDir + "/Textures/BlackFade.xnb", image);

            // Hurt flash: red towards the edges, clear in the middle (tinted by the game's hurt colour).
            image = new Image(128, 72);
            for (int y = 0; y < 72; y++)
            {
                for (int x = 0; x < 128; x++)
                {
                    float dx = (x - 63.5f) / 64f, dy = (y - 35.5f) / 36f;
                    float edge = Math.Clamp((MathF.Sqrt(dx * dx + dy * dy) - 0.5f) * 1.6f, 0f, 1f);
                    image.Blend(x, y, 1f, 0f, 0f, edge);
                }
            }
            Save(outputDir + "/Textures/hurtFade.xnb", image);

            // Crosshair: a white cross with a gap, drawn centred on the screen.
            image = new Image(32, 32);
            for (int i = 0; i < 32; i++)
            {
                if (i < 12 || i > 19)
                {
                    for (int t = 15; t <= 16; t++)
                    {
                        image.Blend(i, t, 1f, 1f, 1f, 0.85f);
                        image.Blend(t, i, 1f, 1f, 1f, 0.85f);
                    }
                }
            }
            Save(outputDir + "/Textures/Crosshair.xnb", image);

            // HUD overlay, drawn centred at its own size (the game's 1920x1080 back buffer): a
            // dark band along the bottom, behind the health, ammo, wave and zombie texts, clear elsewhere.
            image = new Image(1920, 1080);
            image.FillGradient(0, 880, 1920, 200, new[] { 0f, 0f, 0f, 0.15f }, new[] { 0f, 0f, 0f, 0.55f });
            Save(outputDir + "/Textures/HUD.xnb", image);

            // Pictures drawn over a panel: their name is their only mark.
            Save(outputDir + "/Textures/Controls.xnb", Titled(font, "Controls", 512, 288));
            Save(outputDir + "/Textures/citations.xnb", Titled(font, "Credits", 512, 288));
            for (int i = 1; i <= 5; i++)
            {
                Save(outputDir + "/Textures/tutorial/slide" + i + ".xnb", Titled(font, "Tutorial " + i + " of 5", 512, 288));
            }

            // Weapon bios shown by the store and bench lines.
            string[] bios = { "aabl", "atec70", "bat", "combatknife", "dualpistolas", "ironrain", "machete",
                "nailbat", "nailgun", "at12", "atec50", "boltshot", "deagle", "eliminator", "g18", "prosecutor", "vector" };
            foreach (string bio in bios)
            {
                Image panel = new Image(256, 128);
                panel.FillGradient(0, 0, 256, 128, new[] { 0.12f, 0.12f, 0.16f, 0.85f }, new[] { 0.05f, 0.05f, 0.08f, 0.85f });
                font.DrawText(panel, bio.ToUpperInvariant(), 128, 16);
                Save(outputDir + "/WeaponBios/" + bio + "Bio.xnb", panel);
            }
        }

        /// <summary>
        /// A clear picture with its name centred near the top.
        /// </summary>
        static Image Titled(TrueTypeFont font, string name, int width, int height)
        {
            Image image = new Image(width, height);
            font.DrawText(image, name, width / 2, height / 12);
            return image;
        }

        #endregion
    }
}
