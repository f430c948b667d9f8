/*
 * Covers world classes directly, without going through a screen. It checks the ground-plane
 * distance, a weapon spawner's collision shape loaded from its content model, and a camera's shake
 * over time. The camera is only observed through its view matrix: inverting that matrix gives the
 * eye position, which is compared from frame to frame.
 */
using System;
using Microsoft.Xna.Framework;
using Xunit;

namespace Blockhead.Tests
{
    /// <summary>
    /// The public world classes no screen uses: Node's ground-plane distance, WeaponSpawner, and
    /// the general Camera.
    /// </summary>
    [Collection("Graphics")]
    public class WorldTests
    {
        readonly GraphicsFixture fixture;

        public WorldTests(GraphicsFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>The eye the view matrix looks from.</summary>
        static Vector3 Eye(Camera camera)
        {
            // The view matrix maps world to camera space, so its inverse carries the camera's
            // world position in its translation.
            return Matrix.Invert(camera.ViewMatrix).Translation;
        }

        [Fact]
        public void GroundPlaneDistance_IgnoresHeight()
        {
            // dx = 3 and dz = 4 give 5; the heights 5 and 100 play no part. The 4 is decimal
            // precision.
            Assert.Equal(5f, Node.XZDistance(new Vector3(1, 5, 2), new Vector3(4, 100, 6)), 4);
        }

        [Fact]
        public void WeaponSpawner_CollidesWithTheShapeOfItsOwnModel()
        {
            // The resource pickup is boxes of up to 160 x 120 under its origin, from y -200 to -30.
            WeaponSpawner spawner = new WeaponSpawner(fixture.Game.Content, fixture.GraphicsDevice.Viewport, Vector3.Zero,
                                                      @"Models\Level\Farm\Resource_Wood", WEAPONTYPE.Gun);
            float distance;
            Vector3 point, normal;

            // The segment runs straight down from y 500 to -500 through the origin, so it first
            // meets the top face at -30.
            Assert.True(spawner.collision.PointIntersect(new Vector3(0, 500, 0), new Vector3(0, -500, 0), out distance, out point, out normal));
            Assert.Equal(-30f, point.Y, 1);
            // At x = 200 the segment lies outside the model's boxes and hits nothing.
            Assert.False(spawner.collision.PointIntersect(new Vector3(200, 500, 0), new Vector3(200, -500, 0), out distance, out point, out normal));
        }

        [Fact]
        public void Camera_Shake_JoltsTheViewWithinItsMagnitude_ThenStops()
        {
            Camera camera = new Camera(fixture.GraphicsDevice.Viewport, CameraType.FirstPerson) { Position = new Vector3(100, 200, 300) };
            GameTime eighth = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(0.125));
            // One update with no movement settles the eye to the rest position used below.
            camera.Update(Vector3.Zero, 0, 0, eighth);
            Vector3 rest = Eye(camera);

            // Magnitude 20 for 0.5 s, which is four eighth-second updates.
            camera.Shake(20, 0.5f);
            camera.Update(Vector3.Zero, 0, 0, eighth);
            Vector3 jolt = Eye(camera) - rest;
            Assert.NotEqual(Vector3.Zero, jolt);
            Assert.True(Math.Max(Math.Abs(jolt.X), Math.Max(Math.Abs(jolt.Y), Math.Abs(jolt.Z))) <= 20f);
            for (int frame = 0; frame < 2; frame++)
            {
                Vector3 last = Eye(camera);
                camera.Update(Vector3.Zero, 0, 0, eighth);
                // Updates two and three each move the eye again.
                Assert.NotEqual(last, Eye(camera));
            }

            camera.Update(Vector3.Zero, 0, 0, eighth);
            // The fourth update brings the total to 0.5 s, and the eye returns within 0.01 of
            // rest.
            Assert.True(Vector3.Distance(rest, Eye(camera)) < 0.01f);
        }
    }
}
