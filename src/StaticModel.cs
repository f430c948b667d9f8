/*
 * Loads a level model at a fixed position and Y rotation and can build a collision mesh from a
 * separate collision model. The second constructor also builds a bullet collision mesh, loaded
 * from its own path.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using CustomModelAnimation;
using Microsoft.Xna.Framework.Media;

namespace Blockhead
{
    // Static level model with optional collision meshes
    public class StaticModel : GameObject
    {
        public StaticModel(ContentManager content, Viewport viewport, string modelpath, string collisionModelPath, Vector3 position, float rotation)
        {
            model = content.Load<Model>(modelpath);
            modelPosition = position;
            modelRotationY = rotation;

            CopyTransforms();

            // An empty path means this constructor builds no collision mesh.
            if (collisionModelPath != "")
            {
                // The loaded mesh is only a source for building the collider.
                collision = new BoxCollider.CollisionMesh(content.Load<Model>(collisionModelPath), 3);
            }
        }

        public StaticModel(ContentManager content, Viewport viewport, string modelpath, string collisionModelPath, string bulletcollisionModelPath, Vector3 position, float rotation)
        {
            model = content.Load<Model>(modelpath);
            modelPosition = position;
            modelRotationY = rotation;

            CopyTransforms();

            if (collisionModelPath != "")
            {
                collision = new BoxCollider.CollisionMesh(content.Load<Model>(collisionModelPath), 3);


                // The bullet mesh is built only when collisionModelPath is non-empty;
                // bulletcollisionModelPath itself is not checked.
                bulletCollision = new BoxCollider.CollisionMesh(content.Load<Model>(bulletcollisionModelPath), 3);
            }
        }
    }
}
