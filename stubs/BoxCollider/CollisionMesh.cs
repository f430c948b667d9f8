// Stand-in for the BoxCollider library's CollisionMesh: the triangles of a model, for segment
// queries, written from its callers in src/ (StaticModel, WeaponSpawner, PathFinder, SpawnPoint,
// Player, CollisionCameraPerson), because the original library cannot be had.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BoxCollider
{
    /// <summary>
    /// The triangles of a model in model space (placed by its bone transforms), sorted into a
    /// uniform grid over X and Z so a segment only tests the triangles of the cells it spans.
    /// </summary>
    public class CollisionMesh
    {
        #region Fields

        // Three corners per triangle, with each triangle's bounds.
        private Vector3[] corners;
        private Vector3[] boundsMin;
        private Vector3[] boundsMax;

        // cells * cells lists of triangle indexes over the mesh's X/Z bounds.
        private int cells;
        private List<int>[] grid;
        private Vector3 gridMin;
        private float cellSizeX;
        private float cellSizeZ;

        // Marks triangles already tested in the current query (a triangle sits in many cells).
        private int[] stamp;
        private int query;

        #endregion

        #region Initialization

        /// <summary>
        /// Reads every triangle of the model's mesh parts from their vertex and index buffers.
        /// subdivision sets the grid: 2^(subdivision + 2) cells along X and along Z.
        /// </summary>
        public CollisionMesh(Model model, int subdivision)
        {
            Matrix[] bones = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(bones);

            List<Vector3> triangles = new List<Vector3>();
            foreach (ModelMesh mesh in model.Meshes)
            {
                Matrix transform = bones[mesh.ParentBone.Index];
                foreach (ModelMeshPart part in mesh.MeshParts)
                {
                    ReadPart(part, transform, triangles);
                }
            }
            corners = triangles.ToArray();
            BuildGrid(1 << (subdivision + 2));
        }

        private static void ReadPart(ModelMeshPart part, Matrix transform, List<Vector3> triangles)
        {
            VertexBuffer vertexBuffer = part.VertexBuffer;
            int stride = vertexBuffer.VertexDeclaration.VertexStride;
            int positionOffset = 0;
            foreach (VertexElement element in vertexBuffer.VertexDeclaration.GetVertexElements())
            {
                if (element.VertexElementUsage == VertexElementUsage.Position && element.UsageIndex == 0)
                {
                    positionOffset = element.Offset;
                }
            }

            byte[] raw = new byte[vertexBuffer.VertexCount * stride];
            vertexBuffer.GetData(raw);

            int indexCount = part.PrimitiveCount * 3;
            int[] indices = new int[indexCount];
            if (part.IndexBuffer.IndexElementSize == IndexElementSize.SixteenBits)
            {
                ushort[] shorts = new ushort[indexCount];
                part.IndexBuffer.GetData(part.StartIndex * 2, shorts, 0, indexCount);
                for (int i = 0; i < indexCount; i++)
                {
                    indices[i] = shorts[i];
                }
            }
            else
            {
                part.IndexBuffer.GetData(part.StartIndex * 4, indices, 0, indexCount);
            }

            for (int i = 0; i < indexCount; i++)
            {
                int at = (part.VertexOffset + indices[i]) * stride + positionOffset;
                Vector3 position = new Vector3(
                    BitConverter.ToSingle(raw, at),
                    BitConverter.ToSingle(raw, at + 4),
                    BitConverter.ToSingle(raw, at + 8));
                triangles.Add(Vector3.Transform(position, transform));
            }
        }

        private void BuildGrid(int cellsPerSide)
        {
            int count = corners.Length / 3;
            boundsMin = new Vector3[count];
            boundsMax = new Vector3[count];
            stamp = new int[count];
            cells = cellsPerSide;
            grid = new List<int>[cells * cells];

            Vector3 meshMin = new Vector3(float.MaxValue);
            Vector3 meshMax = new Vector3(float.MinValue);
            for (int t = 0; t < count; t++)
            {
                boundsMin[t] = Vector3.Min(corners[t * 3], Vector3.Min(corners[t * 3 + 1], corners[t * 3 + 2]));
                boundsMax[t] = Vector3.Max(corners[t * 3], Vector3.Max(corners[t * 3 + 1], corners[t * 3 + 2]));
                meshMin = Vector3.Min(meshMin, boundsMin[t]);
                meshMax = Vector3.Max(meshMax, boundsMax[t]);
            }
            if (count == 0)
            {
                return;
            }
            gridMin = meshMin;
            cellSizeX = Math.Max(meshMax.X - meshMin.X, 1f) / cells;
            cellSizeZ = Math.Max(meshMax.Z - meshMin.Z, 1f) / cells;

            for (int t = 0; t < count; t++)
            {
                int x0, x1, z0, z1;
                CellRange(boundsMin[t], boundsMax[t], out x0, out x1, out z0, out z1);
                for (int z = z0; z <= z1; z++)
                {
                    for (int x = x0; x <= x1; x++)
                    {
                        int cell = z * cells + x;
                        if (grid[cell] == null)
                        {
                            grid[cell] = new List<int>();
                        }
                        grid[cell].Add(t);
                    }
                }
            }
        }

        // The cells covering the X/Z bounds lo..hi, clamped to the grid (empty when outside it).
        private void CellRange(Vector3 lo, Vector3 hi, out int x0, out int x1, out int z0, out int z1)
        {
            x0 = Math.Max(0, Cell(lo.X - gridMin.X, cellSizeX));
            x1 = Math.Min(cells - 1, Cell(hi.X - gridMin.X, cellSizeX));
            z0 = Math.Max(0, Cell(lo.Z - gridMin.Z, cellSizeZ));
            z1 = Math.Min(cells - 1, Cell(hi.Z - gridMin.Z, cellSizeZ));
        }

        // The cell index of an offset from the grid's corner, kept within -1..cells so very long
        // segments cannot overflow the int.
        private int Cell(float offset, float size)
        {
            return (int)Math.Clamp(Math.Floor(offset / size), -1.0, cells);
        }

        #endregion

        #region Queries

        /// <summary>
        /// Finds the nearest triangle (either side) the segment from start to end crosses. On a
        /// hit, distance is the world distance from start to hitPoint and hitNormal the
        /// triangle's unit normal turned towards start. On a miss it returns false, distance is 0,
        /// hitPoint is start and hitNormal is zero.
        /// </summary>
        public bool PointIntersect(Vector3 start, Vector3 end, out float distance, out Vector3 hitPoint, out Vector3 hitNormal)
        {
            distance = 0f;
            hitPoint = start;
            hitNormal = Vector3.Zero;
            if (corners.Length == 0)
            {
                return false;
            }

            Vector3 dir = end - start;
            Vector3 segMin = Vector3.Min(start, end);
            Vector3 segMax = Vector3.Max(start, end);
            float bestT = float.MaxValue;
            int best = -1;
            query++;

            int x0, x1, z0, z1;
            CellRange(segMin, segMax, out x0, out x1, out z0, out z1);
            for (int z = z0; z <= z1; z++)
            {
                for (int x = x0; x <= x1; x++)
                {
                    List<int> list = grid[z * cells + x];
                    if (list == null)
                    {
                        continue;
                    }
                    foreach (int t in list)
                    {
                        if (stamp[t] == query)
                        {
                            continue;
                        }
                        stamp[t] = query;
                        if (boundsMin[t].X > segMax.X || boundsMax[t].X < segMin.X ||
                            boundsMin[t].Y > segMax.Y || boundsMax[t].Y < segMin.Y ||
                            boundsMin[t].Z > segMax.Z || boundsMax[t].Z < segMin.Z)
                        {
                            continue;
                        }
                        float hitT;
                        if (SegmentTriangle(start, dir, t, out hitT) && hitT < bestT)
                        {
                            bestT = hitT;
                            best = t;
                        }
                    }
                }
            }

            if (best < 0)
            {
                return false;
            }
            Vector3 a = corners[best * 3];
            Vector3 normal = Vector3.Normalize(Vector3.Cross(corners[best * 3 + 1] - a, corners[best * 3 + 2] - a));
            if (Vector3.Dot(normal, dir) > 0f)
            {
                normal = -normal;
            }
            distance = bestT * dir.Length();
            hitPoint = start + dir * bestT;
            hitNormal = normal;
            return true;
        }

        // Slack on the barycentric limits, so a segment through an edge shared by two triangles
        // is not lost to rounding.
        private const float Epsilon = 1e-5f;

        // Moller-Trumbore test of start + dir * t (0 <= t <= 1) against triangle t, both sides.
        private bool SegmentTriangle(Vector3 start, Vector3 dir, int triangle, out float t)
        {
            t = 0f;
            Vector3 a = corners[triangle * 3];
            Vector3 edge1 = corners[triangle * 3 + 1] - a;
            Vector3 edge2 = corners[triangle * 3 + 2] - a;
            Vector3 p = Vector3.Cross(dir, edge2);
            float det = Vector3.Dot(edge1, p);
            if (det == 0f)
            {
                return false;
            }
            float inv = 1f / det;
            Vector3 s = start - a;
            float u = Vector3.Dot(s, p) * inv;
            if (u < -Epsilon || u > 1f + Epsilon)
            {
                return false;
            }
            Vector3 q = Vector3.Cross(s, edge1);
            float v = Vector3.Dot(dir, q) * inv;
            if (v < -Epsilon || u + v > 1f + Epsilon)
            {
                return false;
            }
            t = Vector3.Dot(edge2, q) * inv;
            return t >= 0f && t <= 1f;
        }

        #endregion
    }
}
