/*
 * Tests animation playback with a hand-built two-bone clip and with zombie NPCs loaded through the
 * shared fixture's content manager. The clip checks RigidAnimationPlayer's time sorting, its
 * interpolation and its single Completed event. The zombie checks a repeating running clip,
 * completion of the death clip and the chase. Time advances only through Step, because
 * ClipPlayer.Update reads just the elapsed time.
 */
using System;
using System.Collections.Generic;
using CustomModelAnimation;
using Microsoft.Xna.Framework;
using Xunit;

namespace Blockhead.Tests
{
    /// <summary>
    /// The rigid animation player, and an NPC playing its running and death clips from the built
    /// content and chasing the player.
    /// </summary>
    [Collection("Graphics")]
    public class AnimationTests
    {
        readonly GraphicsFixture fixture;

        public AnimationTests(GraphicsFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// Final pose of bone 0. Rotation comes before translation, so the matrix decomposes into a
        /// quarter turn and a (10, 0, 0) translation that Interpolate can blend separately.
        /// </summary>
        static readonly Matrix End = Matrix.CreateRotationY(MathHelper.PiOver2) * Matrix.CreateTranslation(10, 0, 0);

        /// <summary>One second: bone 0 turns a quarter about Y while moving 10 along X; bone 1 has no keyframes.</summary>
        static ModelAnimationClip Clip()
        {
            // The later keyframe is listed first, so the halfway pose is right only if the player
            // sorts each track by time.
            return new ModelAnimationClip(TimeSpan.FromSeconds(1), new List<Keyframe>
            {
                new Keyframe(0, TimeSpan.FromSeconds(1), End),
                new Keyframe(0, TimeSpan.Zero, Matrix.Identity),
            });
        }

        static GameTime Step(double seconds)
        {
            // Total time stays zero, since ClipPlayer.Update advances by the elapsed time alone.
            return new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(seconds));
        }

        static void AssertNear(Matrix expected, Matrix actual)
        {
            float[] e = Matrix.ToFloatArray(expected), a = Matrix.ToFloatArray(actual);
            for (int i = 0; i < 16; i++)
            {
                // Slerp and the rebuilt matrices carry float rounding, so each element is compared
                // within 1e-4 rather than exactly.
                Assert.True(Math.Abs(e[i] - a[i]) < 1e-4f, "element " + i + ": " + e[i] + " != " + a[i]);
            }
        }

        [Fact]
        public void RigidPlayer_InterpolatesHalfway_CompletesOnceAtTheEnd_AndHoldsThePose()
        {
            RigidAnimationPlayer player = new RigidAnimationPlayer(2);
            int completed = 0;
            player.Completed += (sender, e) => completed++;
            player.StartClip(Clip());

            player.Update(Step(0.5));
            // At 0.5 s the neighbours are the 0 s and 1 s keyframes, with amount 0.5. Scale stays
            // 1, the rotation slerps to an eighth turn and the translation lerps to 5.
            AssertNear(Matrix.CreateRotationY(MathHelper.PiOver4) * Matrix.CreateTranslation(5, 0, 0), player.GetBoneTransforms()[0]);
            // Bone 1 has no track, so Sample sets it to exactly Identity.
            Assert.Equal(Matrix.Identity, player.GetBoneTransforms()[1]);
            Assert.Equal(0, completed);

            // 0.5 + 0.6 = 1.1 s passes the 1 s duration, so the time clamps to the end and
            // Completed fires. The second 0.6 s finds the clip finished and does nothing, so the
            // count stays at 1.
            player.Update(Step(0.6));
            player.Update(Step(0.6));
            Assert.Equal(1, completed);
            AssertNear(End, player.GetBoneTransforms()[0]);
        }

        [Fact]
        public void Zombie_RunsWhileAlive_AndItsDeathClipCompletes()
        {
            NPC npc = new NPC(fixture.Game.Content, fixture.GraphicsDevice.Viewport, null,
                @"Models\NPC\Zombie\ZombieNew", @"Models\NPC\Zombie\ZombieDyingNew", NPCTYPE.Zombie,
                new Vector3(0, 250, 0), Vector3.Zero, 0, 100, 500, 600, 4, 1050, 100);
            npc.npcState = NPCSTATE.Running;
            Vector3 player = new Vector3(100000, 250, 0);
            GameTime frame = Step(1.0 / 30);

            // Two seconds is more than three of the 0.6 s running clips: it keeps restarting.
            Matrix[] start = (Matrix[])npc.rigidPlayer.GetBoneTransforms().Clone();
            // start holds a copy because GetBoneTransforms returns the array the player rewrites
            // in place. Compared against that live array, bone 2 would never differ.
            bool moved = false;
            for (int i = 0; i < 60; i++)
            {
                npc.Update(frame, null, player);
                moved |= npc.rigidPlayer.GetBoneTransforms()[2] != start[2];
            }
            Assert.True(moved);
            Assert.True(npc.playingRigidAnimation);

            // The 1 s death clip: not complete after 0.9 s, complete after 1.1 s.
            npc.AdjustHealth(-1000);
            for (int i = 0; i < 27; i++)
            {
                npc.Update(frame, null, player);
            }
            Assert.False(npc.deathAnimationComplete);
            for (int i = 0; i < 6; i++)
            {
                npc.Update(frame, null, player);
            }
            Assert.True(npc.deathAnimationComplete);
            Assert.Equal(NPCSTATE.Dead, npc.npcState);
        }

        [Fact]
        public void Zombie_ChasesThePlayer_AndStopsAtItsMinimumDistance()
        {
            NPC npc = new NPC(fixture.Game.Content, fixture.GraphicsDevice.Viewport, null,
                @"Models\NPC\Zombie\ZombieNew", @"Models\NPC\Zombie\ZombieDyingNew", NPCTYPE.Zombie,
                new Vector3(0, 250, 0), Vector3.Zero, 0, 100, 500, 600, 4, 1050, 100);
            Vector3 player = new Vector3(2000, 380, 0);      // the eye of a player on the ground

            // 35 units a frame covers the 1500 to the minimum distance in about 43 frames.
            for (int i = 0; i < 120; i++)
            {
                // The 120 frames run well past the roughly 43 needed, so the distance check also
                // shows that the zombie holds at its minimum distance after arriving.
                npc.Update(Step(1.0 / 30), null, player);
            }
            Assert.InRange(Vector3.Distance(player, npc.modelPosition), 460f, 500f);
        }
    }
}
