using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Blockhead.Tests
{
    /// <summary>
    /// The built effects, loaded through the ContentManager as the gameplay screens load them and
    /// fed the same parameter types GameObject and ApplyPostprocess set.
    /// </summary>
    [Collection("Graphics")]
    public class EffectTests
    {
        readonly GraphicsDevice device;
        readonly Effect cartoon;
        readonly Effect postprocess;
        readonly Matrix view = Matrix.CreateLookAt(new Vector3(0, 0, 5), Vector3.Zero, Vector3.Up);
        readonly Matrix projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(50), 1f, 1f, 100000f);

        public EffectTests(GraphicsFixture fixture)
        {
            device = fixture.GraphicsDevice;
            cartoon = fixture.Game.Content.Load<Effect>(@"Effects\CartoonEffect").Clone();
            postprocess = fixture.Game.Content.Load<Effect>(@"Effects\PostprocessEffect");
        }

        /// <summary>
        /// Draws a 2x2 quad facing the camera, covering about x, y = 18..46 of a 64x64 target.
        /// </summary>
        void DrawQuad(RenderTarget2D target, Color clear, string technique, Texture2D texture)
        {
            Vector3 n = Vector3.UnitZ;
            VertexPositionNormalTexture[] quad =
            {
                new VertexPositionNormalTexture(new Vector3(-1, 1, 0), n, new Vector2(0, 0)),
                new VertexPositionNormalTexture(new Vector3(1, 1, 0), n, new Vector2(1, 0)),
                new VertexPositionNormalTexture(new Vector3(-1, -1, 0), n, new Vector2(0, 1)),
                new VertexPositionNormalTexture(new Vector3(1, -1, 0), n, new Vector2(1, 1)),
            };

            cartoon.CurrentTechnique = cartoon.Techniques[technique];
            cartoon.Parameters["Texture"].SetValue(texture);
            cartoon.Parameters["TextureEnabled"].SetValue(texture != null);
            cartoon.Parameters["World"].SetValue(Matrix.Identity);
            cartoon.Parameters["UseFog"].SetValue(0);
            cartoon.Parameters["View"].SetValue(view);
            cartoon.Parameters["Projection"].SetValue(projection);
            cartoon.Parameters["FogNear"].SetValue(2000);
            cartoon.Parameters["FogFar"].SetValue(5000);
            cartoon.Parameters["FogHeight"].SetValue(10000);
            cartoon.Parameters["FogBottom"].SetValue(6000);
            cartoon.Parameters["PlayerPosition"].SetValue(new Vector3(0, 0, 5));

            device.SetRenderTarget(target);
            device.Clear(clear);
            device.BlendState = BlendState.Opaque;
            device.DepthStencilState = DepthStencilState.Default;
            device.RasterizerState = RasterizerState.CullNone;
            device.SamplerStates[0] = SamplerState.PointClamp;
            foreach (EffectPass pass in cartoon.CurrentTechnique.Passes)
            {
                pass.Apply();
                device.DrawUserPrimitives(PrimitiveType.TriangleStrip, quad, 0, 2);
            }
            device.SetRenderTarget(null);
        }

        static Color[] Pixels(RenderTarget2D target)
        {
            Color[] pixels = new Color[target.Width * target.Height];
            target.GetData(pixels);
            return pixels;
        }

        [Fact]
        public void ToonDrawsTheTextureUprightOrAFlatColour()
        {
            RenderTarget2D target = new RenderTarget2D(device, 64, 64, false, SurfaceFormat.Color, DepthFormat.Depth24);
            Texture2D texture = new Texture2D(device, 1, 2);
            texture.SetData(new[] { Color.Red, Color.Lime });

            DrawQuad(target, Color.Blue, "Toon", texture);
            Color[] textured = Pixels(target);
            Color top = textured[22 * 64 + 32], bottom = textured[42 * 64 + 32];
            Assert.True(top.R > 100 && top.G < 20 && top.B < 20, "top half red: " + top);
            Assert.True(bottom.G > 100 && bottom.R < 20 && bottom.B < 20, "bottom half green: " + bottom);
            Assert.Equal(Color.Blue, textured[0]);

            DrawQuad(target, Color.Blue, "Toon", null);
            Color flat = Pixels(target)[32 * 64 + 32];
            Assert.True(flat.R == flat.G && flat.G == flat.B && flat.R > 60, "flat grey: " + flat);
        }

        [Fact]
        public void EdgeDetectOutlinesTheNormalDepthSilhouette()
        {
            RenderTarget2D normalDepth = new RenderTarget2D(device, 64, 64, false, SurfaceFormat.Color, DepthFormat.Depth24);
            RenderTarget2D scene = new RenderTarget2D(device, 64, 64);
            RenderTarget2D output = new RenderTarget2D(device, 64, 64);
            DrawQuad(normalDepth, Color.Black, "NormalDepth", null);
            device.SetRenderTarget(scene);
            device.Clear(Color.White);

            // As ApplyPostprocess does it.
            postprocess.Parameters["EdgeWidth"].SetValue(2);
            postprocess.Parameters["EdgeIntensity"].SetValue(1);
            postprocess.Parameters["ScreenResolution"].SetValue(new Vector2(64, 64));
            postprocess.Parameters["NormalDepthTexture"].SetValue(normalDepth);
            postprocess.CurrentTechnique = postprocess.Techniques["EdgeDetect"];
            device.SetRenderTarget(output);
            SpriteBatch spriteBatch = new SpriteBatch(device);
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Opaque, null, null, null, postprocess);
            spriteBatch.Draw(scene, Vector2.Zero, Color.White);
            spriteBatch.End();
            device.SetRenderTarget(null);

            Color[] pixels = Pixels(output);
            int darkest = 255;
            int darkCount = 0;
            for (int x = 0; x < 64; x++)
            {
                darkest = System.Math.Min(darkest, pixels[32 * 64 + x].R);
                darkCount += pixels[32 * 64 + x].R < 128 ? 1 : 0;
            }
            Assert.True(darkest < 40, "silhouette darkened");
            Assert.InRange(darkCount, 2, 6);
            Assert.Equal(Color.White, pixels[32 * 64 + 32]);
            Assert.Equal(Color.White, pixels[32 * 64 + 2]);
        }
    }
}
