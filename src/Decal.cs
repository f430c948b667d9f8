/*
 * Places a decal, either as a loaded model or as a texture, turned as a billboard toward the given
 * player position. Only the model form has transforms to copy, so CopyTransforms runs just for it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Blockhead
{
    public class Decal : GameObject
    {
        public Texture2D decalTexture;

        public Decal(Vector3 Position, Vector3 playePos, ContentManager content, string decalPath, bool isModel)
        {
            if (isModel)
            {
                model = content.Load<Model>(decalPath);
            }
            else
            {
                decalTexture = content.Load<Texture2D>(decalPath);
            }

            transformation = Matrix.CreateBillboard(Position, playePos, Vector3.Up, null);
            modelPosition = Position;

            if (isModel)
            {
                CopyTransforms();
            }
        }
    }
}
