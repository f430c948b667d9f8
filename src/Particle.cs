/*
 * Holds one particle: a renderable physics model at a position, a mass, and a vector p that
 * ParticleSystem treats as momentum, dividing it by mass to move the model.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Blockhead
{
    public class Particle
    {
        public PhysicsModel particleModel;
        public float mass;
        public Vector3 p;

        public Particle(ContentManager content, Viewport viewport, string modelPath,Vector3 position, float mass, Vector3 p)
        {
            particleModel = new PhysicsModel(content, viewport, modelPath, position);
            this.mass = mass;
            this.p = p;
        }
    }
}
