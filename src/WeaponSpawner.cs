/*
 * Loads a weapon-spawn model at a fixed position, records which weapon type it offers, caches its
 * bone transforms and builds a collision mesh from the model.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using BoxCollider;
using CustomModelAnimation;



namespace Blockhead
{
    public class WeaponSpawner : GameObject
    {
        public WEAPONTYPE spawnType;

        public WeaponSpawner(ContentManager content, Viewport viewport, Vector3 modelPos, String modelpath, WEAPONTYPE type)
        {
            model = content.Load<Model>(modelpath);
            modelPosition = modelPos;
            spawnType = type;
            // This call must follow the model load, since it sizes the bone array from the model
            // and the inherited draw methods index that array by bone.
            CopyTransforms();
            collision = new BoxCollider.CollisionMesh(model, 4);
        }
    }
}
