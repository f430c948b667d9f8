// Replacement for the content pipeline's font description processor: rasterizes a TrueType font
// (DejaVu Sans from Debian's fonts-dejavu-core) into a SpriteFont .xnb, and draws names on the
// placeholder pictures.
using System;
using System.Collections.Generic;
using System.IO;
using StbTrueTypeSharp;

namespace ContentBuilder
{
    /// <summary>
    /// The printable ASCII glyphs of one TrueType font at one pixel height.
    /// </summary>
    public unsafe class TrueTypeFont
    {
        #region Fields

        /// <summary>
        /// The TrueType font every sprite font is made from.
        /// </summary>
        public const string DefaultPath = "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf";

        const char First = ' ', Last = '~';

        class Glyph
        {
            public char Character;
            public int Width, Height, OffsetX, OffsetY, Advance;
            public byte[] Coverage;
            public int AtlasX, AtlasY;
        }

        readonly List<Glyph> glyphs = new List<Glyph>();
        readonly int lineSpacing;

        #endregion

        #region Initialization

        /// <summary>
        /// Rasterizes ' ' to '~' of the font file at the given pixel height.
        /// </summary>
        public TrueTypeFont(string fontPath, float pixelHeight)
        {
            if (!File.Exists(fontPath))
            {
                throw new FileNotFoundException("TrueType font not found (Debian package fonts-dejavu-core): " + fontPath);
            }
            StbTrueType.stbtt_fontinfo info = StbTrueType.CreateFont(File.ReadAllBytes(fontPath), 0);
            float scale = StbTrueType.stbtt_ScaleForPixelHeight(info, pixelHeight);
            int ascent, descent, lineGap;
            StbTrueType.stbtt_GetFontVMetrics(info, &ascent, &descent, &lineGap);
            int baseline = (int)Math.Ceiling(ascent * scale);
            lineSpacing = (int)Math.Ceiling((ascent - descent + lineGap) * scale);

            for (char c = First; c <= Last; c++)
            {
                int advance, bearing, w, h, x0, y0;
                StbTrueType.stbtt_GetCodepointHMetrics(info, c, &advance, &bearing);
                byte* bitmap = StbTrueType.stbtt_GetCodepointBitmap(info, scale, scale, c, &w, &h, &x0, &y0);
                Glyph glyph = new Glyph
                {
                    Character = c,
                    Width = Math.Max(w, 1),
                    Height = Math.Max(h, 1),
                    OffsetX = x0,
                    OffsetY = baseline + y0,
                    Advance = (int)Math.Round(advance * scale),
                };
                glyph.Coverage = new byte[glyph.Width * glyph.Height];
                for (int i = 0; i < w * h; i++)
                {
                    glyph.Coverage[i] = bitmap[i];
                }
                if (bitmap != null)
                {
                    StbTrueType.stbtt_FreeBitmap(bitmap, null);
                }
                glyphs.Add(glyph);
            }
        }

        #endregion

        #region Sprite font

        /// <summary>
        /// Writes the glyphs as a SpriteFont .xnb (SpriteFontReader layout: texture, glyph
        /// rectangles, cropping, characters, line spacing, spacing, kerning, default character).
        /// </summary>
        public void SaveSpriteFont(string path)
        {
            Image atlas = PackAtlas();
            const string rectangle = "Microsoft.Xna.Framework.Content.ListReader`1[[Microsoft.Xna.Framework.Rectangle, Microsoft.Xna.Framework, Version=4.0.0.0, Culture=neutral, PublicKeyToken=842cf8be1de50553]]";
            const string character = "Microsoft.Xna.Framework.Content.ListReader`1[[System.Char, mscorlib, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089]]";
            const string vector = "Microsoft.Xna.Framework.Content.ListReader`1[[Microsoft.Xna.Framework.Vector3, Microsoft.Xna.Framework, Version=4.0.0.0, Culture=neutral, PublicKeyToken=842cf8be1de50553]]";

            XnbWriter.Save(path, w => w.WriteObject("Microsoft.Xna.Framework.Content.SpriteFontReader", x =>
            {
                // The list readers look up their element readers in the file's reader table.
                x.AddReader("Microsoft.Xna.Framework.Content.RectangleReader");
                x.AddReader("Microsoft.Xna.Framework.Content.CharReader");
                x.AddReader("Microsoft.Xna.Framework.Content.Vector3Reader");

                x.WriteObject("Microsoft.Xna.Framework.Content.Texture2DReader", t =>
                {
                    t.Write(0);
                    t.Write(atlas.Width);
                    t.Write(atlas.Height);
                    t.Write(1);
                    t.Write(atlas.Pixels.Length);
                    t.Write(atlas.Pixels);
                });
                x.WriteObject(rectangle, l =>
                {
                    l.Write(glyphs.Count);
                    foreach (Glyph g in glyphs)
                    {
                        WriteRectangle(l, g.AtlasX, g.AtlasY, g.Width, g.Height);
                    }
                });
                // Cropping: where the glyph's picture sits in its cell (the bearing comes from kerning).
                x.WriteObject(rectangle, l =>
                {
                    l.Write(glyphs.Count);
                    foreach (Glyph g in glyphs)
                    {
                        WriteRectangle(l, 0, g.OffsetY, g.Width, lineSpacing);
                    }
                });
                x.WriteObject(character, l =>
                {
                    l.Write(glyphs.Count);
                    foreach (Glyph g in glyphs)
                    {
                        l.Write(g.Character);
                    }
                });
                x.Write(lineSpacing);
                x.Write(0f);
                // Kerning: left bearing, glyph width, right bearing.
                x.WriteObject(vector, l =>
                {
                    l.Write(glyphs.Count);
                    foreach (Glyph g in glyphs)
                    {
                        l.Write((float)g.OffsetX);
                        l.Write((float)g.Width);
                        l.Write((float)(g.Advance - g.OffsetX - g.Width));
                    }
                });
                x.Write(true);
                x.Write('?');
            }));
        }

        static void WriteRectangle(XnbWriter w, int x, int y, int width, int height)
        {
            w.Write(x);
            w.Write(y);
            w.Write(width);
            w.Write(height);
        }

        /// <summary>
        /// Places the glyphs in rows on a 256 pixel wide texture, one pixel apart, in white with
        /// the coverage as (premultiplied) alpha.
        /// </summary>
        Image PackAtlas()
        {
            const int width = 256;
            int x = 1, y = 1, rowHeight = 0;
            foreach (Glyph g in glyphs)
            {
                if (x + g.Width + 1 > width)
                {
                    x = 1;
                    y += rowHeight + 1;
                    rowHeight = 0;
                }
                g.AtlasX = x;
                g.AtlasY = y;
                x += g.Width + 1;
                rowHeight = Math.Max(rowHeight, g.Height);
            }
            Image atlas = new Image(width, y + rowHeight + 1);
            foreach (Glyph g in glyphs)
            {
                for (int row = 0; row < g.Height; row++)
                {
                    for (int col = 0; col < g.Width; col++)
                    {
                        atlas.Blend(g.AtlasX + col, g.AtlasY + row, 1f, 1f, 1f, g.Coverage[row * g.Width + col] / 255f);
                    }
                }
            }
            return atlas;
        }

        #endregion

        #region Text on pictures

        /// <summary>
        /// Draws a line of white text on an image, centred on centreX, its top at top.
        /// </summary>
        public void DrawText(Image image, string text, int centreX, int top)
        {
            int width = 0;
            foreach (char c in text)
            {
                width += Find(c).Advance;
            }
            int pen = centreX - width / 2;
            foreach (char c in text)
            {
                Glyph g = Find(c);
                for (int row = 0; row < g.Height; row++)
                {
                    for (int col = 0; col < g.Width; col++)
                    {
                        image.Blend(pen + g.OffsetX + col, top + g.OffsetY + row, 1f, 1f, 1f, g.Coverage[row * g.Width + col] / 255f);
                    }
                }
                pen += g.Advance;
            }
        }

        Glyph Find(char c)
        {
            return glyphs[(c >= First && c <= Last ? c : '?') - First];
        }

        #endregion
    }
}
