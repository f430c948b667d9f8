/*
 * A collectable material pickup placed in the level. Its model is chosen by its RESOURCETYPE, and
 * its rotation is picked at random once, on creation.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Blockhead
{
    public class Resource : GameObject
    {
        public RESOURCETYPE type;
        Random r = new Random();

        public bool active = true;

        public Resource(ContentManager content, Vector3 position, RESOURCETYPE type)
        {
            modelPosition = position;
            // Integer division of 6 by a value from 1 to 4 gives a rotation of 6, 3, 2 or 1.
            modelRotationY = 6 / r.Next(1, 5);

            this.type = type;

            // Only the six listed types load a model here; any other RESOURCETYPE value loads
            // none.
            switch (type)
            {
                case RESOURCETYPE.Glass: model = content.Load<Model>("Models\\Level\\Farm\\Resource_Glass"); break;
                case RESOURCETYPE.Iron: model = content.Load<Model>("Models\\Level\\Farm\\Resource_Iron"); break;
                case RESOURCETYPE.Wood: model = content.Load<Model>("Models\\Level\\Farm\\Resource_Wood"); break;
                case RESOURCETYPE.Plastic: model = content.Load<Model>("Models\\Level\\Farm\\Resource_Plastic"); break;
                case RESOURCETYPE.Rubber: model = content.Load<Model>("Models\\Level\\Farm\\Resource_Rubber"); break;
                case RESOURCETYPE.Gunpowder: model = content.Load<Model>("Models\\Level\\Farm\\Resource_Gunpowder"); break;
            }
            CopyTransforms();
        }
    }
}
