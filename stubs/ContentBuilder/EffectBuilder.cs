// Stand-in for MonoGame's effect compiler (mgfxc, the content pipeline's EffectProcessor), which
// needs Windows' shader compiler: writes the game's effects as MonoGame OpenGL "MGFX" blobs
// (version 10, the layout MonoGame 3.8's Effect reads), with the parameters, constant buffers,
// techniques and passes described here and the GLSL read from content/Effects/*.glsl.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ContentBuilder
{
    /// <summary>
    /// Builds the compiled effect (what MonoGame's new Effect(GraphicsDevice, byte[]) takes) for
    /// CartoonEffect, PostprocessEffect and BillboardEffect.
    /// </summary>
    public static class EffectBuilder
    {
        #region MonoGame enum values

        // EffectParameterClass
        const byte Scalar = 0, Vector = 1, MatrixClass = 2, ObjectClass = 3;

        // EffectParameterType
        const byte BoolType = 1, Int32Type = 2, SingleType = 3, Texture2DType = 7;

        // VertexElementUsage
        const byte Position = 0, TextureCoordinate = 2, Normal = 3, BlendWeight = 7;

        #endregion

        #region Effect description

        class Parameter
        {
            public string Name;
            public byte Class, Type, Rows, Columns;
        }

        class ConstantBuffer
        {
            public string Name;
            public List<int> Parameters = new List<int>();
            public List<int> Offsets = new List<int>();
            public int Size;
        }

        class Sampler
        {
            public string Name;
            public int Slot, Parameter;
            public bool PointClamp;
        }

        class Shader
        {
            public bool IsVertexShader;
            public string File;
            public List<int> Buffers = new List<int>();
            public List<Sampler> Samplers = new List<Sampler>();
            public List<(string Name, byte Usage, byte Index)> Attributes = new List<(string, byte, byte)>();
        }

        class Technique
        {
            public string Name;
            public int VertexShader, PixelShader;
        }

        class Effect
        {
            public List<Parameter> Parameters = new List<Parameter>();
            public List<ConstantBuffer> Buffers = new List<ConstantBuffer>();
            public List<Shader> Shaders = new List<Shader>();
            public List<Technique> Techniques = new List<Technique>();

            public void Add(string name, byte parameterClass, byte type, byte rows, byte columns)
            {
                Parameters.Add(new Parameter { Name = name, Class = parameterClass, Type = type, Rows = rows, Columns = columns });
            }

            public int IndexOf(string name)
            {
                return Parameters.FindIndex(p => p.Name == name);
            }

            /// <summary>
            /// A constant buffer (a GLSL uniform vec4 array of that name) holding the named
            /// parameters in order, a matrix in four registers and anything else in one.
            /// </summary>
            public int Buffer(string name, params string[] parameterNames)
            {
                ConstantBuffer buffer = new ConstantBuffer { Name = name };
                foreach (string parameterName in parameterNames)
                {
                    int index = IndexOf(parameterName);
                    buffer.Parameters.Add(index);
                    buffer.Offsets.Add(buffer.Size);
                    buffer.Size += Parameters[index].Class == MatrixClass ? 64 : 16;
                }
                Buffers.Add(buffer);
                return Buffers.Count - 1;
            }

            public int AddShader(Shader shader)
            {
                Shaders.Add(shader);
                return Shaders.Count - 1;
            }
        }

        /// <summary>
        /// The layout is fixed for each of the three effect names rather than reflected from
        /// compiled shader source as the real effect compiler does, so the uniform arrays, sampler
        /// names and vs_v attributes in the GLSL files must match what is listed here; any other
        /// name throws.
        /// </summary>
        static Effect Describe(string name)
        {
            Effect e = new Effect();
            switch (name)
            {
                case "CartoonEffect":
                    {
                        e.Add("World", MatrixClass, SingleType, 4, 4);
                        e.Add("View", MatrixClass, SingleType, 4, 4);
                        e.Add("Projection", MatrixClass, SingleType, 4, 4);
                        e.Add("UseFog", Scalar, Int32Type, 1, 1);
                        e.Add("FogNear", Scalar, SingleType, 1, 1);
                        e.Add("FogFar", Scalar, SingleType, 1, 1);
                        e.Add("FogHeight", Scalar, SingleType, 1, 1);
                        e.Add("FogBottom", Scalar, SingleType, 1, 1);
                        e.Add("PlayerPosition", Vector, SingleType, 1, 3);
                        e.Add("Texture", ObjectClass, Texture2DType, 0, 0);
                        e.Add("TextureEnabled", Scalar, BoolType, 1, 1);

                        Shader vertex = new Shader { IsVertexShader = true, File = "CartoonEffect.vert.glsl" };
                        vertex.Buffers.Add(e.Buffer("vs_uniforms_vec4", "World", "View", "Projection"));
                        vertex.Attributes.Add(("vs_v0", Position, 0));
                        vertex.Attributes.Add(("vs_v1", Normal, 0));
                        vertex.Attributes.Add(("vs_v2", TextureCoordinate, 0));
                        int vs = e.AddShader(vertex);

                        Shader toon = new Shader { File = "CartoonEffect.toon.frag.glsl" };
                        toon.Buffers.Add(e.Buffer("ps_uniforms_vec4", "UseFog", "FogNear", "FogFar", "FogHeight",
                                                  "FogBottom", "PlayerPosition", "TextureEnabled"));
                        toon.Samplers.Add(new Sampler { Name = "ps_s0", Slot = 0, Parameter = e.IndexOf("Texture") });
                        int toonPs = e.AddShader(toon);

                        int normalDepthPs = e.AddShader(new Shader { File = "CartoonEffect.normaldepth.frag.glsl" });

                        e.Techniques.Add(new Technique { Name = "Toon", VertexShader = vs, PixelShader = toonPs });
                        e.Techniques.Add(new Technique { Name = "NormalDepth", VertexShader = vs, PixelShader = normalDepthPs });
                        break;
                    }
                case "PostprocessEffect":
                    {
                        e.Add("EdgeWidth", Scalar, SingleType, 1, 1);
                        e.Add("EdgeIntensity", Scalar, SingleType, 1, 1);
                        e.Add("ScreenResolution", Vector, SingleType, 1, 2);
                        e.Add("NormalDepthTexture", ObjectClass, Texture2DType, 0, 0);
                        // The scene sampler's parameter; SpriteBatch puts the drawn texture in slot 0.
                        e.Add("SceneTexture", ObjectClass, Texture2DType, 0, 0);

                        // Pixel shader only: SpriteBatch's own vertex shader stays in place.
                        Shader edge = new Shader { File = "PostprocessEffect.edgedetect.frag.glsl" };
                        edge.Buffers.Add(e.Buffer("ps_uniforms_vec4", "EdgeWidth", "EdgeIntensity", "ScreenResolution"));
                        edge.Samplers.Add(new Sampler { Name = "ps_s0", Slot = 0, Parameter = e.IndexOf("SceneTexture") });
                        edge.Samplers.Add(new Sampler { Name = "ps_s1", Slot = 1, Parameter = e.IndexOf("NormalDepthTexture"), PointClamp = true });
                        int ps = e.AddShader(edge);

                        e.Techniques.Add(new Technique { Name = "EdgeDetect", VertexShader = -1, PixelShader = ps });
                        break;
                    }
                case "BillboardEffect":
                    {
                        e.Add("World", MatrixClass, SingleType, 4, 4);
                        e.Add("View", MatrixClass, SingleType, 4, 4);
                        e.Add("Projection", MatrixClass, SingleType, 4, 4);

                        Shader vertex = new Shader { IsVertexShader = true, File = "BillboardEffect.vert.glsl" };
                        vertex.Buffers.Add(e.Buffer("vs_uniforms_vec4", "World", "View", "Projection"));
                        vertex.Attributes.Add(("vs_v0", Position, 0));
                        vertex.Attributes.Add(("vs_v1", TextureCoordinate, 0));
                        for (byte row = 0; row < 4; row++)
                        {
                            vertex.Attributes.Add(("vs_v" + (2 + row), BlendWeight, row));
                        }
                        int vs = e.AddShader(vertex);
                        int ps = e.AddShader(new Shader { File = "BillboardEffect.frag.glsl" });
                        e.Techniques.Add(new Technique { Name = "HardwareInstancing", VertexShader = vs, PixelShader = ps });
                        break;
                    }
                default:
                    throw new ArgumentException("No such effect: " + name);
            }
            return e;
        }

        #endregion

        #region Writing

        /// <summary>
        /// Returns the complete MGFX blob of the named effect, its GLSL read from effectsDirectory.
        /// </summary>
        public static byte[] Build(string effectsDirectory, string name)
        {
            Effect effect = Describe(name);

            MemoryStream body = new MemoryStream();
            BinaryWriter w = new BinaryWriter(body, Encoding.ASCII);

            w.Write(effect.Buffers.Count);
            foreach (ConstantBuffer buffer in effect.Buffers)
            {
                w.Write(buffer.Name);
                w.Write((short)buffer.Size);
                w.Write(buffer.Parameters.Count);
                for (int i = 0; i < buffer.Parameters.Count; i++)
                {
                    w.Write(buffer.Parameters[i]);
                    w.Write((ushort)buffer.Offsets[i]);
                }
            }

            w.Write(effect.Shaders.Count);
            foreach (Shader shader in effect.Shaders)
            {
                // The GLSL is embedded byte for byte as read from disk, whereas the real compiler
                // produces this GLSL itself by translating the HLSL source.
                byte[] glsl = File.ReadAllBytes(Path.Combine(effectsDirectory, shader.File));
                w.Write(shader.IsVertexShader);
                w.Write(glsl.Length);
                w.Write(glsl);

                w.Write((byte)shader.Samplers.Count);
                foreach (Sampler sampler in shader.Samplers)
                {
                    w.Write((byte)0);               // SamplerType.Sampler2D
                    w.Write((byte)sampler.Slot);    // texture slot
                    w.Write((byte)sampler.Slot);    // sampler slot
                    w.Write(sampler.PointClamp);
                    if (sampler.PointClamp)
                    {
                        w.Write(new byte[] { 1, 1, 1 });        // AddressU, V, W: Clamp
                        w.Write(new byte[] { 0, 0, 0, 0 });     // BorderColor
                        w.Write((byte)1);                       // Filter: Point
                        w.Write(0);                             // MaxAnisotropy
                        w.Write(0);                             // MaxMipLevel
                        w.Write(0f);                            // MipMapLevelOfDetailBias
                    }
                    w.Write(sampler.Name);
                    w.Write((byte)sampler.Parameter);
                }

                w.Write((byte)shader.Buffers.Count);
                foreach (int buffer in shader.Buffers)
                {
                    w.Write((byte)buffer);
                }

                w.Write((byte)shader.Attributes.Count);
                foreach (var attribute in shader.Attributes)
                {
                    w.Write(attribute.Name);
                    w.Write(attribute.Usage);
                    w.Write(attribute.Index);
                    w.Write((short)0);              // location, looked up when linked
                }
            }

            // On OpenGL every numeric default (int and bool too) is stored as floats.
            w.Write(effect.Parameters.Count);
            foreach (Parameter parameter in effect.Parameters)
            {
                w.Write(parameter.Class);
                w.Write(parameter.Type);
                w.Write(parameter.Name);
                w.Write("");                        // semantic
                w.Write(0);                         // annotations
                w.Write(parameter.Rows);
                w.Write(parameter.Columns);
                w.Write(0);                         // elements
                w.Write(0);                         // structure members
                if (parameter.Class != ObjectClass)
                {
                    for (int i = 0; i < parameter.Rows * parameter.Columns; i++)
                    {
                        // Every default is written as zero, whereas the real effect compiler
                        // stores the initial values declared in the shader source, so any
                        // parameter the game never sets starts at zero.
                        w.Write(0f);
                    }
                }
            }

            w.Write(effect.Techniques.Count);
            foreach (Technique technique in effect.Techniques)
            {
                w.Write(technique.Name);
                w.Write(0);                         // annotations
                // Each technique gets exactly one unnamed pass with no render states, so applying
                // it leaves the device's blend, depth-stencil and rasterizer states as they were;
                // the real compiler writes the passes and states the source declares.
                w.Write(1);                         // one pass
                w.Write("");                        // pass name
                w.Write(0);                         // annotations
                w.Write(technique.VertexShader);
                w.Write(technique.PixelShader);
                w.Write(false);                     // no blend state
                w.Write(false);                     // no depth-stencil state
                w.Write(false);                     // no rasterizer state
            }
            w.Write(Encoding.ASCII.GetBytes("MGFX"));
            w.Flush();

            // Header: signature, version 10, profile 0 (OpenGL), then the effect key MonoGame
            // caches the parsed effect under, here a hash of the body.
            byte[] bytes = body.ToArray();
            int key = unchecked((int)2166136261);
            foreach (byte b in bytes)
            {
                key = unchecked((key ^ b) * 16777619);
            }

            MemoryStream blob = new MemoryStream();
            BinaryWriter header = new BinaryWriter(blob);
            header.Write(Encoding.ASCII.GetBytes("MGFX"));
            header.Write((byte)10);
            header.Write((byte)0);
            header.Write(key);
            header.Write(bytes);
            return blob.ToArray();
        }

        #endregion
    }
}
