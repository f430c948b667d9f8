// Replacement for the content pipeline's audio importers and processors (which fail on Linux):
// writes silent SoundEffect .xnb files and Song .xnb files naming a silent .ogg made by ffmpeg.
using System;
using System.Diagnostics;
using System.IO;

namespace ContentBuilder
{
    /// <summary>
    /// Writes the game's sounds and songs, all silence.
    /// </summary>
    public static class AudioBuilder
    {
        #region Sound effects

        /// <summary>
        /// Writes a SoundEffect .xnb (SoundEffectReader layout): a PCM WAVEFORMATEX (mono, 16 bit,
        /// 22050 Hz), a tenth of a second of silent samples, loop start and length, duration.
        /// </summary>
        public static void SaveSoundEffect(string path)
        {
            const int rate = 22050, samples = rate / 10;
            XnbWriter.Save(path, w => w.WriteObject("Microsoft.Xna.Framework.Content.SoundEffectReader", x =>
            {
                x.Write(18);
                x.Write((short)1);
                x.Write((short)1);
                x.Write(rate);
                x.Write(rate * 2);
                x.Write((short)2);
                x.Write((short)16);
                x.Write((short)0);
                x.Write(samples * 2);
                x.Write(new byte[samples * 2]);
                x.Write(0);
                x.Write(samples);
                x.Write(samples * 1000 / rate);
            }));
        }

        #endregion

        #region Songs

        /// <summary>
        /// Writes a Song .xnb (SongReader layout: the audio file's name relative to the .xnb's
        /// folder, then the duration as an Int32 object) and a one second silent .ogg beside it.
        /// </summary>
        public static void SaveSong(string path)
        {
            string ogg = Path.ChangeExtension(path, ".ogg");
            Directory.CreateDirectory(Path.GetDirectoryName(ogg));
            MakeSilentOgg(ogg);
            XnbWriter.Save(path, w => w.WriteObject("Microsoft.Xna.Framework.Content.SongReader", x =>
            {
                x.Write(Path.GetFileName(ogg));
                x.WriteObject("Microsoft.Xna.Framework.Content.Int32Reader", d => d.Write(1000));
            }));
        }

        static void MakeSilentOgg(string path)
        {
            ProcessStartInfo start = new ProcessStartInfo("ffmpeg");
            foreach (string arg in new[] { "-y", "-loglevel", "error", "-f", "lavfi", "-i", "anullsrc=r=22050:cl=mono",
                "-t", "1", "-c:a", "libvorbis", path })
            {
                start.ArgumentList.Add(arg);
            }
            Process process;
            try
            {
                process = Process.Start(start);
            }
            catch (Exception e)
            {
                throw new InvalidOperationException("ffmpeg is needed to make the songs' .ogg files (Debian package ffmpeg): " + e.Message, e);
            }
            process.WaitForExit();
            if (process.ExitCode != 0 || !File.Exists(path))
            {
                throw new InvalidOperationException("ffmpeg failed (exit code " + process.ExitCode + ") making " + path);
            }
        }

        #endregion
    }
}
