// Stand-in for the BoxCollider library's CollisionCameraPerson: a first-person camera with a
// collision box that walks on a CollisionMesh, written from its callers in src/ (Player, NPC,
// Weapon and the two gameplay screens), because the original library cannot be had.
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace BoxCollider
{
    /// <summary>
    /// A first-person camera standing on a collision mesh. Its position is the eye; its box
    /// spans from the feet to the eye. The eight numbers after the aspect ratio mean:
    /// 1 half the box's width in X and Z, 2 eye height above the floor, 3 the highest step it
    /// climbs (a wall counts only above it), 4 turn speed in degrees per second at full look input,
    /// 5 near plane distance, 6 walk speed in units per second, 7 gravity in units per second
    /// squared, 8 the fastest it falls in units per second. The far plane is 100000.
    /// </summary>
    public class CollisionCameraPerson
    {
        #region Fields

        /// <summary>
        /// Rotation and position of the eye: Translation is the eye, Forward the view direction.
        /// </summary>
        public Matrix world;

        /// <summary>
        /// The view matrix from the eye along Forward.
        /// </summary>
        public Matrix view;

        /// <summary>
        /// The perspective projection.
        /// </summary>
        public Matrix projection;

        /// <summary>
        /// The view frustum; its Near.Normal points back towards the viewer.
        /// </summary>
        public BoundingFrustum frustum;

        /// <summary>
        /// The collision box, from the feet to the eye.
        /// </summary>
        public CollisionBox box;

        private const float FarPlane = 100000f;

        // Floors whose normal has a Y below this (steeper than about 45 degrees) are walls.
        private const float WalkableNormalY = 0.7f;

        private Vector3 eye;
        private float yaw;
        private float pitch;
        private float fallSpeed;
        private bool onGround;

        private float halfWidth;
        private float eyeHeight;
        private float stepHeight;
        private float turnSpeed;
        private float walkSpeed;
        private float gravity;
        private float maxFallSpeed;

        #endregion

        #region Initialization

        /// <summary>
        /// Places the eye at position looking at lookAt; the numbers are described on the class.
        /// </summary>
        public CollisionCameraPerson(Vector3 position, Vector3 lookAt, float fieldOfView, float aspectRatio,
            float halfWidth, float eyeHeight, float stepHeight, float turnSpeed, float nearPlane,
            float walkSpeed, float gravity, float maxFallSpeed)
        {
            this.halfWidth = halfWidth;
            this.eyeHeight = eyeHeight;
            this.stepHeight = stepHeight;
            this.turnSpeed = MathHelper.ToRadians(turnSpeed);
            this.walkSpeed = walkSpeed;
            this.gravity = gravity;
            this.maxFallSpeed = maxFallSpeed;

            eye = position;
            Vector3 direction = Vector3.Normalize(lookAt - position);
            yaw = (float)Math.Atan2(-direction.X, -direction.Z);
            pitch = (float)Math.Asin(direction.Y);

            projection = Matrix.CreatePerspectiveFieldOfView(fieldOfView, aspectRatio, nearPlane, FarPlane);
            box = new CollisionBox(Vector3.Zero, Vector3.Zero);
            UpdateMatrices();
        }

        #endregion

        #region Update

        /// <summary>
        /// Turns with the right stick and arrow keys (each axis flipped when its invert flag is
        /// set), walks with the left stick and W/A/S/D, stops at walls, climbs steps and slopes,
        /// and falls onto the mesh. With no floor under it at all it keeps its height.
        /// </summary>
        public void Update(TimeSpan elapsed, CollisionMesh mesh, GamePadState pad, KeyboardState keys, bool invertX, bool invertY)
        {
            float seconds = (float)elapsed.TotalSeconds;

            float lookX = pad.ThumbSticks.Right.X + Axis(keys, Keys.Right, Keys.Left);
            float lookY = pad.ThumbSticks.Right.Y + Axis(keys, Keys.Up, Keys.Down);
            if (invertX)
            {
                lookX = -lookX;
            }
            if (invertY)
            {
                lookY = -lookY;
            }
            yaw -= MathHelper.Clamp(lookX, -1f, 1f) * turnSpeed * seconds;
            pitch = MathHelper.Clamp(pitch + MathHelper.Clamp(lookY, -1f, 1f) * turnSpeed * seconds, -1.5f, 1.5f);

            Vector2 move = pad.ThumbSticks.Left + new Vector2(Axis(keys, Keys.D, Keys.A), Axis(keys, Keys.W, Keys.S));
            if (move.Length() > 1f)
            {
                move.Normalize();
            }
            Vector3 forward = new Vector3(-(float)Math.Sin(yaw), 0f, -(float)Math.Cos(yaw));
            Vector3 right = new Vector3((float)Math.Cos(yaw), 0f, -(float)Math.Sin(yaw));
            Vector3 delta = (forward * move.Y + right * move.X) * walkSpeed * seconds;

            Walk(mesh, delta);
            Fall(mesh, seconds);
            UpdateMatrices();
        }

        // +1 when the first key is down, -1 for the second.
        private static float Axis(KeyboardState keys, Keys plus, Keys minus)
        {
            return (keys.IsKeyDown(plus) ? 1f : 0f) - (keys.IsKeyDown(minus) ? 1f : 0f);
        }

        // Moves by delta unless a wall is in the way, else slides along the wall.
        private void Walk(CollisionMesh mesh, Vector3 delta)
        {
            if (delta == Vector3.Zero)
            {
                return;
            }
            Vector3 wall;
            if (FindWall(mesh, delta, out wall))
            {
                delta -= wall * Vector3.Dot(delta, wall);
                if (delta.LengthSquared() < 1e-6f || FindWall(mesh, delta, out wall))
                {
                    return;
                }
            }
            eye += delta;
        }

        // Casts from the box's centre line, at the step height, half way up and at the eye, along
        // delta as far as the box's side; a steep triangle there is a wall (its flat normal out).
        private bool FindWall(CollisionMesh mesh, Vector3 delta, out Vector3 wall)
        {
            wall = Vector3.Zero;
            float feet = eye.Y - eyeHeight;
            Vector3 reach = Vector3.Normalize(delta) * (delta.Length() + halfWidth);
            float[] heights = { feet + stepHeight, (feet + stepHeight + eye.Y) * 0.5f, eye.Y };
            foreach (float height in heights)
            {
                Vector3 start = new Vector3(eye.X, height, eye.Z);
                float distance;
                Vector3 hitPoint, normal;
                if (mesh.PointIntersect(start, start + reach, out distance, out hitPoint, out normal)
                    && Math.Abs(normal.Y) < WalkableNormalY)
                {
                    wall = Vector3.Normalize(new Vector3(normal.X, 0f, normal.Z));
                    return true;
                }
            }
            return false;
        }

        // Finds the floor below the step height and stands on it, or falls towards it.
        private void Fall(CollisionMesh mesh, float seconds)
        {
            float feet = eye.Y - eyeHeight;
            Vector3 start = new Vector3(eye.X, feet + stepHeight, eye.Z);
            float distance;
            Vector3 floor, normal;
            if (!mesh.PointIntersect(start, start - new Vector3(0f, FarPlane, 0f), out distance, out floor, out normal))
            {
                // Nothing below at all: stay at this height rather than fall into the void.
                fallSpeed = 0f;
                onGround = false;
                return;
            }

            // Standing (or just stepped off a slope no deeper than a step): keep to the floor.
            if (feet <= floor.Y || (onGround && feet - floor.Y <= stepHeight))
            {
                feet = floor.Y;
                fallSpeed = 0f;
                onGround = true;
            }
            else
            {
                fallSpeed = Math.Min(fallSpeed + gravity * seconds, maxFallSpeed);
                feet = Math.Max(feet - fallSpeed * seconds, floor.Y);
                onGround = feet == floor.Y;
                if (onGround)
                {
                    fallSpeed = 0f;
                }
            }
            eye.Y = feet + eyeHeight;
        }

        // Rebuilds world, view, frustum and box from the eye and the angles.
        private void UpdateMatrices()
        {
            Matrix rotation = Matrix.CreateFromYawPitchRoll(yaw, pitch, 0f);
            world = rotation * Matrix.CreateTranslation(eye);
            view = Matrix.CreateLookAt(eye, eye + rotation.Forward, Vector3.Up);
            frustum = new BoundingFrustum(view * projection);
            box.min = new Vector3(eye.X - halfWidth, eye.Y - eyeHeight, eye.Z - halfWidth);
            box.max = new Vector3(eye.X + halfWidth, eye.Y, eye.Z + halfWidth);
        }

        #endregion
    }
}
