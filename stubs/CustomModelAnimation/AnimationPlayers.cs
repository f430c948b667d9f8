// Stand-in for the CustomModelAnimation library's players: RigidAnimationPlayer (per-bone clips)
// and RootAnimationPlayer (whole-model clips), playing a clip once and raising Completed at its end.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace CustomModelAnimation
{
    /// <summary>
    /// Plays one clip once, from a start time at a playback rate. At the end of the clip it holds
    /// the last pose and raises Completed once; it never loops.
    /// </summary>
    public abstract class ClipPlayer
    {
        #region Fields

        ModelAnimationClip currentClip;
        TimeSpan currentTime;
        float rate;
        bool finished;

        #endregion

        #region Events

        /// <summary>
        /// Raised once when the clip reaches its end.
        /// </summary>
        public event EventHandler Completed;

        #endregion

        #region Playback

        /// <summary>
        /// Starts the clip from its beginning at normal speed.
        /// </summary>
        public void StartClip(ModelAnimationClip clip)
        {
            StartClip(clip, 1f, TimeSpan.Zero);
        }

        /// <summary>
        /// Starts (or restarts) the clip from startTime, advancing playbackRate times real time.
        /// </summary>
        public void StartClip(ModelAnimationClip clip, float playbackRate, TimeSpan startTime)
        {
            if (clip != currentClip)
            {
                BuildTracks(clip);
            }
            currentClip = clip;
            rate = playbackRate;
            currentTime = startTime;
            finished = false;
            Sample(currentTime);
        }

        /// <summary>
        /// Advances the clip by the elapsed time; does nothing when no clip plays or it has ended.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            if (currentClip == null || finished)
            {
                return;
            }

            currentTime += TimeSpan.FromTicks((long)(gameTime.ElapsedGameTime.Ticks * (double)rate));
            if (currentTime >= currentClip.Duration)
            {
                currentTime = currentClip.Duration;
                finished = true;
            }
            Sample(currentTime);

            if (finished && Completed != null)
            {
                Completed(this, EventArgs.Empty);
            }
        }

        #endregion

        #region Sampling

        /// <summary>
        /// Splits the clip's keyframes into the tracks Sample reads.
        /// </summary>
        protected abstract void BuildTracks(ModelAnimationClip clip);

        /// <summary>
        /// Sets the pose for the given clip time.
        /// </summary>
        protected abstract void Sample(TimeSpan time);

        /// <summary>
        /// Keyframes sorted by time, keeping clip order for equal times.
        /// </summary>
        protected static List<Keyframe> SortByTime(IEnumerable<Keyframe> keyframes)
        {
            return keyframes.OrderBy(k => k.Time).ToList();
        }

        /// <summary>
        /// The transform of a time-sorted track at the given time: the first keyframe before it,
        /// the last after it, and in between the two neighbouring keyframes interpolated.
        /// </summary>
        protected static Matrix SampleTrack(List<Keyframe> track, TimeSpan time)
        {
            int next = 0;
            while (next < track.Count && track[next].Time <= time)
            {
                next++;
            }
            if (next == 0)
            {
                return track[0].Transform;
            }
            if (next == track.Count)
            {
                return track[next - 1].Transform;
            }

            Keyframe a = track[next - 1];
            Keyframe b = track[next];
            float amount = (float)((time - a.Time).Ticks / (double)(b.Time - a.Time).Ticks);
            return Interpolate(a.Transform, b.Transform, amount);
        }

        /// <summary>
        /// Lerps scale and translation and slerps rotation; matrices that do not decompose are
        /// lerped element by element.
        /// </summary>
        static Matrix Interpolate(Matrix a, Matrix b, float amount)
        {
            Vector3 scaleA, scaleB, translationA, translationB;
            Quaternion rotationA, rotationB;
            if (!a.Decompose(out scaleA, out rotationA, out translationA) ||
                !b.Decompose(out scaleB, out rotationB, out translationB))
            {
                return Matrix.Lerp(a, b, amount);
            }

            return Matrix.CreateScale(Vector3.Lerp(scaleA, scaleB, amount)) *
                Matrix.CreateFromQuaternion(Quaternion.Slerp(rotationA, rotationB, amount)) *
                Matrix.CreateTranslation(Vector3.Lerp(translationA, translationB, amount));
        }

        #endregion
    }

    /// <summary>
    /// Plays a rigid clip: each keyframe is one bone's absolute transform.
    /// </summary>
    public class RigidAnimationPlayer : ClipPlayer
    {
        #region Fields

        readonly Matrix[] boneTransforms;
        List<Keyframe>[] tracks;

        #endregion

        #region Initialization

        /// <summary>
        /// Creates a player for a model with boneCount bones.
        /// </summary>
        public RigidAnimationPlayer(int boneCount)
        {
            boneTransforms = new Matrix[boneCount];
            tracks = new List<Keyframe>[boneCount];
            for (int i = 0; i < boneCount; i++)
            {
                boneTransforms[i] = Matrix.Identity;
            }
        }

        #endregion

        #region Pose

        /// <summary>
        /// One absolute transform per bone at the current time; bones the clip does not move are
        /// Matrix.Identity.
        /// </summary>
        public Matrix[] GetBoneTransforms()
        {
            return boneTransforms;
        }

        /// <inheritdoc />
        protected override void BuildTracks(ModelAnimationClip clip)
        {
            List<Keyframe>[] byBone = new List<Keyframe>[boneTransforms.Length];
            foreach (Keyframe keyframe in clip.Keyframes)
            {
                if (byBone[keyframe.Bone] == null)
                {
                    byBone[keyframe.Bone] = new List<Keyframe>();
                }
                byBone[keyframe.Bone].Add(keyframe);
            }
            for (int i = 0; i < byBone.Length; i++)
            {
                tracks[i] = byBone[i] == null ? null : SortByTime(byBone[i]);
            }
        }

        /// <inheritdoc />
        protected override void Sample(TimeSpan time)
        {
            for (int i = 0; i < tracks.Length; i++)
            {
                boneTransforms[i] = tracks[i] == null ? Matrix.Identity : SampleTrack(tracks[i], time);
            }
        }

        #endregion
    }

    /// <summary>
    /// Plays a root clip: its keyframes are the whole model's transform.
    /// </summary>
    public class RootAnimationPlayer : ClipPlayer
    {
        #region Fields

        List<Keyframe> track;
        Matrix currentTransform = Matrix.Identity;

        #endregion

        #region Pose

        /// <summary>
        /// The whole model's transform at the current time (Matrix.Identity before any clip).
        /// </summary>
        public Matrix GetCurrentTransform()
        {
            return currentTransform;
        }

        /// <inheritdoc />
        protected override void BuildTracks(ModelAnimationClip clip)
        {
            track = SortByTime(clip.Keyframes);
        }

        /// <inheritdoc />
        protected override void Sample(TimeSpan time)
        {
            currentTransform = track.Count == 0 ? Matrix.Identity : SampleTrack(track, time);
        }

        #endregion
    }
}
