// Replacement for MonoGame's content builder (MGCB), which cannot build this game's content on
// Linux: writes every asset the game loads, as .xnb files MonoGame's ContentManager reads.
using System;
using System.IO;

namespace ContentBuilder
{
    /// <summary>
    /// ContentBuilder &lt;repoRoot&gt; &lt;outputContentDir&gt;: writes the fonts, textures, sounds,
    /// songs, effects and models into the output folder (paths with forward slashes; MonoGame
    /// turns the game's backslashes into them).
    /// </summary>
    public static class Program
    {
        #region Assets

        /// <summary>
        /// Every sound effect the game loads (the pickup and wave sounds and each weapon's shot,
        /// hit and reload sound).
        /// </summary>
        static readonly string[] soundEffects =
        {
            "gameSounds/music/Wave_sound", "gameSounds/other/pickup",
            "gameSounds/aablShot", "gameSounds/at12Shot", "gameSounds/atec50Shot", "gameSounds/atec70Shot",
            "gameSounds/boltshotShot", "gameSounds/deagleShot", "gameSounds/dualPistolasShot",
            "gameSounds/eliminatorShot", "gameSounds/g18Shot", "gameSounds/ironrainShot",
            "gameSounds/nailgunShot", "gameSounds/prosecutorShot", "gameSounds/vectorShot",
            "gameSounds/batHit", "gameSounds/knifeHit", "gameSounds/meleeMiss",
            "gameSounds/other/aablreload", "gameSounds/other/at12reload", "gameSounds/other/boltShotreload",
            "gameSounds/other/deaglereload", "gameSounds/other/eliminatorreload",
            "gameSounds/other/ironrainreload", "gameSounds/other/prosecutorreload",
        };

        /// <summary>
        /// Every song the game plays.
        /// </summary>
        static readonly string[] songs =
        {
            "Sounds/Quarantine_Menu1", "gameSounds/music/homeSong", "gameSounds/music/natureMask",
        };

        /// <summary>
        /// The effects, compiled by EffectBuilder from content/Effects.
        /// </summary>
        static readonly string[] effects = { "CartoonEffect", "PostprocessEffect" };

        #endregion

        #region Entry point

        /// <summary>
        /// Builds the content; exits 1 with the reason on stderr when an asset cannot be made.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: ContentBuilder <repoRoot> <outputContentDir>");
                return 2;
            }
            try
            {
                Build(Path.GetFullPath(args[0]), Path.GetFullPath(args[1]));
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("ContentBuilder: error: " + e.Message);
                Console.Error.WriteLine(e);
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Writes every asset into outputDir.
        /// </summary>
        public static void Build(string repoRoot, string outputDir)
        {
            Directory.CreateDirectory(outputDir);

            new TrueTypeFont(TrueTypeFont.DefaultPath, 30).SaveSpriteFont(outputDir + "/gamefont.xnb");
            TrueTypeFont menuFont = new TrueTypeFont(TrueTypeFont.DefaultPath, 36);
            menuFont.SaveSpriteFont(outputDir + "/menufont.xnb");

            TextureBuilder.BuildAll(outputDir, menuFont);

            foreach (string sound in soundEffects)
            {
                AudioBuilder.SaveSoundEffect(outputDir + "/" + sound + ".xnb");
            }
            foreach (string song in songs)
            {
                AudioBuilder.SaveSong(outputDir + "/" + song + ".xnb");
            }

            string effectsDirectory = Path.Combine(repoRoot, "content", "Effects");
            foreach (string name in effects)
            {
                byte[] mgfx = EffectBuilder.Build(effectsDirectory, name);
                XnbWriter.Save(outputDir + "/Effects/" + name + ".xnb", w => w.WriteObject("Microsoft.Xna.Framework.Content.EffectReader", x =>
                {
                    x.Write(mgfx.Length);
                    x.Write(mgfx);
                }));
            }

            ModelBuilder.BuildAll(outputDir, effectsDirectory);
        }

        #endregion
    }
}
