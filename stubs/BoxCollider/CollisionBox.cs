// Stand-in for the BoxCollider library's CollisionBox: an axis-aligned box that rays can hit,
// written from its callers in src/ (NPC.cs, Player.cs), because the original library cannot be had.
using System;
using Microsoft.Xna.Framework;

namespace BoxCollider
{
    /// <summary>
    /// An axis-aligned box given by its two corners.
    /// </summary>
    public class CollisionBox
    {
        #region Fields

        /// <summary>
        /// The corner with the smallest coordinates.
        /// </summary>
        public Vector3 min;

        /// <summary>
        /// The corner with the largest coordinates.
        /// </summary>
        public Vector3 max;

        #endregion

        #region Initialization

        /// <summary>
        /// Creates the box spanning min to max.
        /// </summary>
        public CollisionBox(Vector3 min, Vector3 max)
        {
            this.min = min;
            this.max = max;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The middle of the box; setting it moves the box and keeps its size.
        /// </summary>
        public Vector3 Center
        {
            get { return (min + max) * 0.5f; }
            set
            {
                Vector3 half = (max - min) * 0.5f;
                min = value - half;
                max = value + half;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Casts the ray from origin along direction (any length; the ray goes on past it).
        /// Returns -1 on a miss, otherwise the face the ray enters by: 0 = min X, 1 = max X,
        /// 2 = min Y, 3 = max Y, 4 = min Z, 5 = max Z. On a hit distance is set to the world
        /// distance from origin to the entry point and hitDistance to the distance to the exit
        /// point. A ray starting inside the box reports the face it leaves by, with distance 0.
        /// </summary>
        public int RayIntersect(Vector3 origin, Vector3 direction, ref float distance, ref float hitDistance)
        {
            float length = direction.Length();
            if (length == 0f)
            {
                return -1;
            }
            Vector3 dir = direction / length;

            float tNear = float.NegativeInfinity;
            float tFar = float.PositiveInfinity;
            int nearFace = -1;
            int farFace = -1;

            for (int axis = 0; axis < 3; axis++)
            {
                float o = Component(origin, axis);
                float d = Component(dir, axis);
                float lo = Component(min, axis);
                float hi = Component(max, axis);

                if (d == 0f)
                {
                    // Parallel to this pair of faces: it misses unless it runs between them.
                    if (o < lo || o > hi)
                    {
                        return -1;
                    }
                    continue;
                }

                float t1 = (lo - o) / d;
                float t2 = (hi - o) / d;
                int face1 = axis * 2;
                int face2 = axis * 2 + 1;
                if (t1 > t2)
                {
                    float t = t1; t1 = t2; t2 = t;
                    int f = face1; face1 = face2; face2 = f;
                }
                if (t1 > tNear)
                {
                    tNear = t1;
                    nearFace = face1;
                }
                if (t2 < tFar)
                {
                    tFar = t2;
                    farFace = face2;
                }
            }

            if (tNear > tFar || tFar < 0f)
            {
                return -1;
            }

            hitDistance = tFar;
            if (tNear < 0f)
            {
                distance = 0f;
                return farFace;
            }
            distance = tNear;
            return nearFace;
        }

        private static float Component(Vector3 v, int axis)
        {
            return axis == 0 ? v.X : (axis == 1 ? v.Y : v.Z);
        }

        #endregion
    }
}
