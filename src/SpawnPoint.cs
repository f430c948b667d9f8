using System;
using Microsoft.Xna.Framework;

namespace Blockhead
{
    // Stores zombie spawn point data
    class SpawnPoint
    {
        public Vector3 Position;     // 3D position of spawning trigger
        public int? Index;           // Optional index of zombie type override

        public SpawnPoint(Vector3 position, int? index)
        {
            Position = position;
            Index = index;
        }

        /// <summary>
        /// Raycast intersection check against a terrain object. Terrain is modeled as a trimesh.
        /// </summary>
        /// <param name="start">Starting position of the raycast</param>
        /// <param name="end">Ending position of the raycast</param>
        /// <param name="terrain">Collision mesh of the terrain</param>
        /// <returns>True if the ray hits the terrain between start and end</returns>
        public static bool RayIntersectTerrain(Vector3 start, Vector3 end,
            BoxCollider.CollisionMesh terrain)
        {
            float fraction;
            Vector3 hitNormal, hitPt;

            bool interesect = terrain.PointIntersect(start, end, out fraction, out hitNormal, out hitPt);

            // The hit counts only if it lies within the segment; fraction is compared against the
            // straight start-to-end distance.
            if (interesect == false || fraction > (Vector3.Distance(start, end)))
            {
                return false;
            }
            else
            {
                return true;
            }        
        }

        /// <summary>
        /// Horizontal distance ignoring height; for example (0,5,0) to (3,9,4) gives 5.
        /// </summary>
        public static float XZDistance(Vector3 start, Vector3 end)
        {
            return (float)Math.Sqrt((Math.Pow(end.X - start.X, 2.0) + (Math.Pow(end.Z - start.Z, 2.0))));
        }
    }
}
