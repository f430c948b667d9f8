// Stand-in for the CustomModelAnimation library's model data: the rigid and root animation clips
// that a model's content carries in Model.Tag.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace CustomModelAnimation
{
    /// <summary>
    /// The animation clips of one model, by clip name (the game asks for "Take 001").
    /// </summary>
    public class ModelData
    {
        #region Properties

        /// <summary>
        /// Rigid clips: keyframes move single bones.
        /// </summary>
        public Dictionary<string, ModelAnimationClip> ModelAnimationClips { get; private set; }

        /// <summary>
        /// Root clips: keyframes move the whole model.
        /// </summary>
        public Dictionary<string, ModelAnimationClip> RootAnimationClips { get; private set; }

        #endregion

        #region Initialization

        /// <summary>
        /// Creates the data from its two clip tables.
        /// </summary>
        public ModelData(Dictionary<string, ModelAnimationClip> modelAnimationClips,
            Dictionary<string, ModelAnimationClip> rootAnimationClips)
        {
            ModelAnimationClips = modelAnimationClips;
            RootAnimationClips = rootAnimationClips;
        }

        #endregion
    }

    /// <summary>
    /// One animation: its length and its keyframes.
    /// </summary>
    public class ModelAnimationClip
    {
        #region Properties

        /// <summary>
        /// Length of the clip.
        /// </summary>
        public TimeSpan Duration { get; private set; }

        /// <summary>
        /// Keyframes of every bone, in any order.
        /// </summary>
        public List<Keyframe> Keyframes { get; private set; }

        #endregion

        #region Initialization

        /// <summary>
        /// Creates a clip.
        /// </summary>
        public ModelAnimationClip(TimeSpan duration, List<Keyframe> keyframes)
        {
            Duration = duration;
            Keyframes = keyframes;
        }

        #endregion
    }

    /// <summary>
    /// The absolute transform of one bone at one time.
    /// </summary>
    public class Keyframe
    {
        #region Properties

        /// <summary>
        /// Index of the bone this keyframe moves.
        /// </summary>
        public int Bone { get; private set; }

        /// <summary>
        /// Time from the start of the clip.
        /// </summary>
        public TimeSpan Time { get; private set; }

        /// <summary>
        /// The bone's absolute transform at Time.
        /// </summary>
        public Matrix Transform { get; private set; }

        #endregion

        #region Initialization

        /// <summary>
        /// Creates a keyframe.
        /// </summary>
        public Keyframe(int bone, TimeSpan time, Matrix transform)
        {
            Bone = bone;
            Time = time;
            Transform = transform;
        }

        #endregion
    }
}
