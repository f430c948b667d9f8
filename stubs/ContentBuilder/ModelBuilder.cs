// Stand-in for the XNA content pipeline's model importer and ModelProcessor: builds the game's
// placeholder models (boxes and planes with solid-colour textures) straight into MonoGame's .xnb
// Model layout, with the CustomModelAnimation ModelData in Tag for the animated ones.
using System;
using System.Collections.Generic;
using System.IO;

namespace ContentBuilder
{
    /// <summary>
    /// Writes every model the game loads. Vertices are Position, Normal, TextureCoordinate; every
    /// bone transform is identity, so geometry is authored in model space and a keyframe is the
    /// bone's absolute transform. Triangles are wound clockwise seen from their front side (XNA's
    /// front face); the Normal channel holds the front-facing normal.
    /// </summary>
    public static partial class ModelBuilder
    {
        #region Reader names

        const string ModelReader = "Microsoft.Xna.Framework.Content.ModelReader";
        const string StringReader = "Microsoft.Xna.Framework.Content.StringReader";
        const string VertexBufferReader = "Microsoft.Xna.Framework.Content.VertexBufferReader";
        const string IndexBufferReader = "Microsoft.Xna.Framework.Content.IndexBufferReader";
        const string VertexDeclarationReader = "Microsoft.Xna.Framework.Content.VertexDeclarationReader";
        const string BasicEffectReader = "Microsoft.Xna.Framework.Content.BasicEffectReader";
        const string EffectReader = "Microsoft.Xna.Framework.Content.EffectReader";
        const string Texture2DReader = "Microsoft.Xna.Framework.Content.Texture2DReader";
        const string ModelDataReader = "CustomModelAnimation.ModelDataReader, Blockhead";

        #endregion

        #region Types

        /// <summary>
        /// A 3D vector of the builder's own.
        /// </summary>
        struct V
        {
            public float X, Y, Z;

            public V(float x, float y, float z)
            {
                X = x;
                Y = y;
                Z = z;
            }

            public static V operator -(V a, V b)
            {
                return new V(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
            }

            public static V operator -(V a)
            {
                return new V(-a.X, -a.Y, -a.Z);
            }

            public static V Cross(V a, V b)
            {
                return new V(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
            }

            public static float Dot(V a, V b)
            {
                return a.X * b.X + a.Y * b.Y + a.Z * b.Z;
            }

            public float Length()
            {
                return (float)Math.Sqrt(Dot(this, this));
            }

            /// <summary>
            /// Row vector times matrix, as XNA's Vector3.Transform.
            /// </summary>
            public V Transform(float[] m)
            {
                return new V(X * m[0] + Y * m[4] + Z * m[8] + m[12],
                    X * m[1] + Y * m[5] + Z * m[9] + m[13],
                    X * m[2] + Y * m[6] + Z * m[10] + m[14]);
            }

            /// <summary>
            /// Direction times the matrix's rotation part, normalised.
            /// </summary>
            public V TransformNormal(float[] m)
            {
                V v = new V(X * m[0] + Y * m[4] + Z * m[8], X * m[1] + Y * m[5] + Z * m[9], X * m[2] + Y * m[6] + Z * m[10]);
                float l = v.Length();
                return new V(v.X / l, v.Y / l, v.Z / l);
            }
        }

        /// <summary>
        /// One mesh with one part: its bone, texture (null for the billboard effect) and triangles.
        /// </summary>
        class Mesh
        {
            public string Name;
            public int Bone;
            public string Texture;
            public List<float> Vertices = new List<float>();
            public List<int> Indices = new List<int>();
        }

        /// <summary>
        /// Bone 0 is the root; each mesh gets a bone of its own under it.
        /// </summary>
        class ModelDef
        {
            public List<string> Bones = new List<string> { "Root" };
            public List<Mesh> Meshes = new List<Mesh>();
            public List<float[]> Keys;
            public List<int> KeyBones;
            public List<double> KeyTimes;
            public double ClipSeconds;

            public Mesh AddMesh(string name, string texture)
            {
                Bones.Add(name);
                Mesh mesh = new Mesh { Name = name, Bone = Bones.Count - 1, Texture = texture };
                Meshes.Add(mesh);
                return mesh;
            }

            /// <summary>
            /// Gives the model a "Take 001" rigid clip: keyframes at 30 per second for every bone,
            /// pose(bone, t) the absolute transform at t from 0 to 1.
            /// </summary>
            public void SetClip(double seconds, Func<int, double, float[]> pose)
            {
                int frames = Math.Max(2, (int)Math.Round(seconds * 30));
                Keys = new List<float[]>();
                KeyBones = new List<int>();
                KeyTimes = new List<double>();
                ClipSeconds = seconds;
                for (int f = 0; f <= frames; f++)
                {
                    double t = (double)f / frames;
                    for (int b = 0; b < Bones.Count; b++)
                    {
                        Keys.Add(pose(b, t));
                        KeyBones.Add(b);
                        KeyTimes.Add(t * seconds);
                    }
                }
            }
        }

        #endregion

        #region Entry point

        /// <summary>
        /// Writes every model the game loads as outputContentDir/Models/.../Name.xnb, with the
        /// solid-colour textures they use under Models/Textures. The billboard models carry the
        /// effect "BillboardEffect" built from effectsDirectory.
        /// </summary>
        public static void BuildAll(string outputContentDir, string effectsDirectory)
        {
            byte[] billboardEffect = EffectBuilder.Build(effectsDirectory, "BillboardEffect");
            Dictionary<string, ModelDef> models = new Dictionary<string, ModelDef>();

            AddLevels(models);
            AddBillboards(models);
            AddSmallModels(models);
            AddNpcs(models);
            AddWeapons(models);

            HashSet<string> textures = new HashSet<string>();
            foreach (KeyValuePair<string, ModelDef> model in models)
            {
                Save(outputContentDir, model.Key, model.Value, billboardEffect);
                foreach (Mesh mesh in model.Value.Meshes)
                {
                    if (mesh.Texture != null)
                    {
                        textures.Add(mesh.Texture);
                    }
                }
            }
            foreach (string texture in textures)
            {
                SaveTexture(outputContentDir, texture);
            }
        }

        #endregion

        #region Colours

        /// <summary>
        /// The solid colour of each texture the models use.
        /// </summary>
        static readonly Dictionary<string, byte[]> Colours = new Dictionary<string, byte[]>
        {
            { "Grass", new byte[] { 86, 140, 60 } },
            { "Dirt", new byte[] { 125, 90, 55 } },
            { "House", new byte[] { 200, 180, 150 } },
            { "Roof", new byte[] { 150, 50, 40 } },
            { "Door", new byte[] { 95, 60, 35 } },
            { "Sky", new byte[] { 160, 205, 240 } },
            { "Floor", new byte[] { 140, 110, 80 } },
            { "Wall", new byte[] { 205, 195, 175 } },
            { "Store", new byte[] { 60, 110, 170 } },
            { "Bench", new byte[] { 160, 105, 60 } },
            { "ZombieSkin", new byte[] { 120, 160, 95 } },
            { "ZombieClothes", new byte[] { 85, 75, 120 } },
            { "Roach", new byte[] { 80, 50, 30 } },
            { "Metal", new byte[] { 115, 115, 120 } },
            { "Alien", new byte[] { 80, 200, 130 } },
            { "Skin", new byte[] { 225, 180, 140 } },
            { "Wood", new byte[] { 145, 100, 55 } },
            { "Iron", new byte[] { 165, 165, 175 } },
            { "Glass", new byte[] { 175, 225, 235 } },
            { "Plastic", new byte[] { 235, 225, 60 } },
            { "Rubber", new byte[] { 35, 35, 35 } },
            { "Gunpowder", new byte[] { 70, 70, 70 } },
            { "Blood", new byte[] { 150, 10, 10 } },
            { "Water", new byte[] { 110, 150, 230 } },
            { "Brick", new byte[] { 170, 75, 50 } },
        };

        #endregion

        #region Geometry

        /// <summary>
        /// Adds the quad a, b, c, d (in order around it) facing normal n, wound clockwise as seen
        /// from the side n points to.
        /// </summary>
        static void Quad(Mesh mesh, V a, V b, V c, V d, V n)
        {
            V[] corners = { a, b, c, d };
            float[] u = { 0, 1, 1, 0 };
            float[] v = { 1, 1, 0, 0 };
            int first = mesh.Vertices.Count / 8;
            for (int i = 0; i < 4; i++)
            {
                mesh.Vertices.AddRange(new[] { corners[i].X, corners[i].Y, corners[i].Z, n.X, n.Y, n.Z, u[i], v[i] });
            }
            bool clockwise = V.Dot(V.Cross(b - a, c - a), n) < 0;
            int[] order = clockwise ? new[] { 0, 1, 2, 0, 2, 3 } : new[] { 0, 2, 1, 0, 3, 2 };
            foreach (int i in order)
            {
                mesh.Indices.Add(first + i);
            }
        }

        /// <summary>
        /// Adds the triangle a, b, c facing normal n, wound clockwise as seen from that side.
        /// </summary>
        static void Triangle(Mesh mesh, V a, V b, V c, V n)
        {
            V[] corners = V.Dot(V.Cross(b - a, c - a), n) < 0 ? new[] { a, b, c } : new[] { a, c, b };
            foreach (V p in corners)
            {
                mesh.Indices.Add(mesh.Vertices.Count / 8);
                mesh.Vertices.AddRange(new[] { p.X, p.Y, p.Z, n.X, n.Y, n.Z, 0f, 0f });
            }
        }

        /// <summary>
        /// Adds a box from min to max, its faces seen from outside (or from inside when inward),
        /// each corner then moved by the matrix m when given.
        /// </summary>
        static void Box(Mesh mesh, V min, V max, bool inward = false, float[] m = null)
        {
            V[] c = new V[8];
            for (int i = 0; i < 8; i++)
            {
                c[i] = new V((i & 1) == 0 ? min.X : max.X, (i & 2) == 0 ? min.Y : max.Y, (i & 4) == 0 ? min.Z : max.Z);
            }
            // Faces as corner indexes and outward normal: -X, +X, -Y, +Y, -Z, +Z.
            int[,] faces = { { 0, 2, 6, 4 }, { 1, 5, 7, 3 }, { 0, 4, 5, 1 }, { 2, 3, 7, 6 }, { 0, 1, 3, 2 }, { 4, 6, 7, 5 } };
            V[] normals = { new V(-1, 0, 0), new V(1, 0, 0), new V(0, -1, 0), new V(0, 1, 0), new V(0, 0, -1), new V(0, 0, 1) };
            for (int f = 0; f < 6; f++)
            {
                V[] q = new V[4];
                for (int i = 0; i < 4; i++)
                {
                    q[i] = m == null ? c[faces[f, i]] : c[faces[f, i]].Transform(m);
                }
                V n = m == null ? normals[f] : normals[f].TransformNormal(m);
                Quad(mesh, q[0], q[1], q[2], q[3], inward ? -n : n);
            }
        }

        /// <summary>
        /// Adds a box given by its centre and size.
        /// </summary>
        static void BoxAt(Mesh mesh, float x, float y, float z, float sx, float sy, float sz, float[] m = null)
        {
            Box(mesh, new V(x - sx / 2, y - sy / 2, z - sz / 2), new V(x + sx / 2, y + sy / 2, z + sz / 2), false, m);
        }

        #endregion

        #region Matrices

        // Row-major 4x4 matrices M11..M44, row vectors, as XNA's Matrix.

        static float[] Identity()
        {
            return new float[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 };
        }

        static float[] Translation(float x, float y, float z)
        {
            float[] m = Identity();
            m[12] = x;
            m[13] = y;
            m[14] = z;
            return m;
        }

        static float[] RotationX(double a)
        {
            float c = (float)Math.Cos(a), s = (float)Math.Sin(a);
            return new float[] { 1, 0, 0, 0, 0, c, s, 0, 0, -s, c, 0, 0, 0, 0, 1 };
        }

        static float[] RotationZ(double a)
        {
            float c = (float)Math.Cos(a), s = (float)Math.Sin(a);
            return new float[] { c, s, 0, 0, -s, c, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 };
        }

        /// <summary>
        /// The product of the matrices, the leftmost applied first.
        /// </summary>
        static float[] Mul(params float[][] ms)
        {
            float[] r = ms[0];
            for (int k = 1; k < ms.Length; k++)
            {
                float[] a = r, b = ms[k];
                r = new float[16];
                for (int i = 0; i < 4; i++)
                {
                    for (int j = 0; j < 4; j++)
                    {
                        r[i * 4 + j] = a[i * 4] * b[j] + a[i * 4 + 1] * b[4 + j] + a[i * 4 + 2] * b[8 + j] + a[i * 4 + 3] * b[12 + j];
                    }
                }
            }
            return r;
        }

        /// <summary>
        /// The rotation r applied about the point p.
        /// </summary>
        static float[] About(V p, float[] r)
        {
            return Mul(Translation(-p.X, -p.Y, -p.Z), r, Translation(p.X, p.Y, p.Z));
        }

        #endregion

        #region Writing

        static void Save(string outputContentDir, string asset, ModelDef def, byte[] billboardEffect)
        {
            int depth = asset.Split('/').Length - 2;
            string texturePrefix = "";
            for (int i = 0; i < depth; i++)
            {
                texturePrefix += "../";
            }
            texturePrefix += "Textures/";

            string path = Path.Combine(outputContentDir, asset + ".xnb");
            XnbWriter.Save(path, w => w.WriteObject(ModelReader, body => WriteModel(body, def, texturePrefix, billboardEffect)));
        }

        static void WriteModel(XnbWriter w, ModelDef def, string texturePrefix, byte[] billboardEffect)
        {
            // VertexBufferReader reads its declaration as a raw object, which MonoGame finds only
            // when the file's reader table lists VertexDeclarationReader.
            w.AddReader(VertexDeclarationReader);
            int boneCount = def.Bones.Count;
            w.Write((uint)boneCount);
            foreach (string bone in def.Bones)
            {
                w.WriteObject(StringReader, s => s.Write(bone));
                w.WriteMatrix(Identity());
            }
            // Hierarchy: the root has every other bone as child (references are index + 1).
            for (int i = 0; i < boneCount; i++)
            {
                WriteBoneReference(w, boneCount, i == 0 ? -1 : 0);
                w.Write((uint)(i == 0 ? boneCount - 1 : 0));
                if (i == 0)
                {
                    for (int c = 1; c < boneCount; c++)
                    {
                        WriteBoneReference(w, boneCount, c);
                    }
                }
            }

            w.Write(def.Meshes.Count);
            foreach (Mesh mesh in def.Meshes)
            {
                w.WriteObject(StringReader, s => s.Write(mesh.Name));
                WriteBoneReference(w, boneCount, mesh.Bone);
                WriteBoundingSphere(w, mesh);
                w.WriteNull();

                w.Write(1);
                w.Write(0);
                w.Write(mesh.Vertices.Count / 8);
                w.Write(0);
                w.Write(mesh.Indices.Count / 3);
                w.WriteNull();
                w.WriteSharedResource(mesh.Vertices, s => s.WriteObject(VertexBufferReader, b => WriteVertices(b, mesh)));
                w.WriteSharedResource(mesh.Indices, s => s.WriteObject(IndexBufferReader, b => WriteIndices(b, mesh)));
                if (mesh.Texture == null)
                {
                    w.WriteSharedResource(billboardEffect, s => s.WriteObject(EffectReader, b =>
                    {
                        b.Write(billboardEffect.Length);
                        b.Write(billboardEffect);
                    }));
                }
                else
                {
                    w.WriteSharedResource(mesh.Texture, s => s.WriteObject(BasicEffectReader, b => WriteBasicEffect(b, texturePrefix + mesh.Texture)));
                }
            }

            WriteBoneReference(w, boneCount, 0);
            if (def.Keys == null)
            {
                w.WriteNull();
            }
            else
            {
                w.WriteObject(ModelDataReader, b => WriteModelData(b, def));
            }
        }

        static void WriteBoneReference(XnbWriter w, int boneCount, int bone)
        {
            if (boneCount < 255)
            {
                w.Write((byte)(bone + 1));
            }
            else
            {
                w.Write((uint)(bone + 1));
            }
        }

        static void WriteBoundingSphere(XnbWriter w, Mesh mesh)
        {
            V min = new V(float.MaxValue, float.MaxValue, float.MaxValue);
            V max = -min;
            for (int i = 0; i < mesh.Vertices.Count; i += 8)
            {
                min = new V(Math.Min(min.X, mesh.Vertices[i]), Math.Min(min.Y, mesh.Vertices[i + 1]), Math.Min(min.Z, mesh.Vertices[i + 2]));
                max = new V(Math.Max(max.X, mesh.Vertices[i]), Math.Max(max.Y, mesh.Vertices[i + 1]), Math.Max(max.Z, mesh.Vertices[i + 2]));
            }
            w.Write((min.X + max.X) / 2);
            w.Write((min.Y + max.Y) / 2);
            w.Write((min.Z + max.Z) / 2);
            w.Write((max - min).Length() / 2);
        }

        static void WriteVertices(XnbWriter w, Mesh mesh)
        {
            // Vertex declaration: stride, element count, then offset, format, usage, usage index.
            // Formats: Vector2 = 1, Vector3 = 2; usages: Position = 0, TextureCoordinate = 2, Normal = 3.
            w.Write(32);
            w.Write(3);
            int[] elements = { 0, 2, 0, 0, 12, 2, 3, 0, 24, 1, 2, 0 };
            foreach (int e in elements)
            {
                w.Write(e);
            }
            w.Write((uint)(mesh.Vertices.Count / 8));
            foreach (float f in mesh.Vertices)
            {
                w.Write(f);
            }
        }

        static void WriteIndices(XnbWriter w, Mesh mesh)
        {
            w.Write(true);
            w.Write(mesh.Indices.Count * 2);
            foreach (int i in mesh.Indices)
            {
                w.Write((ushort)i);
            }
        }

        static void WriteBasicEffect(XnbWriter w, string texture)
        {
            w.WriteExternalReference(texture);
            float[] values = { 1, 1, 1, 0, 0, 0, 0, 0, 0, 16, 1 };
            foreach (float f in values)
            {
                w.Write(f);
            }
            w.Write(false);
        }

        static void WriteModelData(XnbWriter w, ModelDef def)
        {
            w.Write(1);
            w.Write("Take 001");
            w.Write(TimeSpan.FromSeconds(def.ClipSeconds).Ticks);
            w.Write(def.Keys.Count);
            for (int i = 0; i < def.Keys.Count; i++)
            {
                w.Write(def.KeyBones[i]);
                w.Write(TimeSpan.FromSeconds(def.KeyTimes[i]).Ticks);
                w.WriteMatrix(def.Keys[i]);
            }
            w.Write(0);
        }

        static void SaveTexture(string outputContentDir, string name)
        {
            byte[] rgb = Colours[name];
            XnbWriter.Save(Path.Combine(outputContentDir, "Models/Textures/" + name + ".xnb"), w => w.WriteObject(Texture2DReader, b =>
            {
                // SurfaceFormat.Color, 4 x 4, one level of RGBA bytes.
                b.Write(0);
                b.Write(4);
                b.Write(4);
                b.Write(1);
                b.Write(64);
                for (int i = 0; i < 16; i++)
                {
                    b.Write(rgb);
                    b.Write((byte)255);
                }
            }));
        }

        #endregion
    }
}
