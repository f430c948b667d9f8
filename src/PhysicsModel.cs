/*
 * Loads a model from a content path, places it at the given position and copies its transforms,
 * ready for use as a GameObject.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;


namespace Blockhead
{
    public class PhysicsModel : GameObject
    {
        public PhysicsModel(ContentManager content, Viewport viewport, string modelpath, Vector3 position)
        {
            model = content.Load<Model>(modelpath);
            modelPosition = position;

            this.CopyTransforms();
        }
    }
}
