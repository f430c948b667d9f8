// Stand-in for the CustomModelAnimation library's content reader: reads the ModelData that the
// content build writes as a Model's Tag (reader name "CustomModelAnimation.ModelDataReader, Blockhead").
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace CustomModelAnimation
{
    /// <summary>
    /// Reads ModelData: the rigid clip table, then the root clip table. A table is an int32 count
    /// and per entry a string key and a clip; a clip is its duration in ticks (int64), an int32
    /// keyframe count and per keyframe the bone (int32), time in ticks (int64) and 16 floats
    /// (M11, M12, ... M44).
    /// </summary>
    public class ModelDataReader : ContentTypeReader<ModelData>
    {
        #region Reading

        /// <summary>
        /// Reads one ModelData.
        /// </summary>
        protected override ModelData Read(ContentReader input, ModelData existingInstance)
        {
            Dictionary<string, ModelAnimationClip> modelClips = ReadClips(input);
            Dictionary<string, ModelAnimationClip> rootClips = ReadClips(input);
            return new ModelData(modelClips, rootClips);
        }

        static Dictionary<string, ModelAnimationClip> ReadClips(ContentReader input)
        {
            int count = input.ReadInt32();
            Dictionary<string, ModelAnimationClip> clips = new Dictionary<string, ModelAnimationClip>(count);
            for (int i = 0; i < count; i++)
            {
                string key = input.ReadString();
                clips[key] = ReadClip(input);
            }
            return clips;
        }

        static ModelAnimationClip ReadClip(ContentReader input)
        {
            TimeSpan duration = TimeSpan.FromTicks(input.ReadInt64());
            int count = input.ReadInt32();
            List<Keyframe> keyframes = new List<Keyframe>(count);
            for (int i = 0; i < count; i++)
            {
                int bone = input.ReadInt32();
                TimeSpan time = TimeSpan.FromTicks(input.ReadInt64());
                float[] m = new float[16];
                for (int j = 0; j < 16; j++)
                {
                    m[j] = input.ReadSingle();
                }
                Matrix transform = new Matrix(m[0], m[1], m[2], m[3], m[4], m[5], m[6], m[7],
                    m[8], m[9], m[10], m[11], m[12], m[13], m[14], m[15]);
                keyframes.Add(new Keyframe(bone, time, transform));
            }
            return new ModelAnimationClip(duration, keyframes);
        }

        #endregion
    }
}
