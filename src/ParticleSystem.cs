/*
 * Moves groups of particles borrowed from a shared, rotating queue under a constant
 * per-millisecond force that scales with each particle's mass. One constructor sends a burst from
 * a point along a jittered direction. The other scatters particles in a box around the player at a
 * height and sends them straight down. Update drops particles that fall below Y = 0, while
 * UpdateNonPointSystem respawns them at the emit height, which suits continuous effects. Each
 * update also turns every particle into a billboard facing the player position before
 * DrawParticles draws them.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Blockhead
{
    public class ParticleSystem
    {
        private float emitHeight;
        public List<Particle> particles = new List<Particle>();
        private Random r = new Random();
        /// <summary>
        /// Both constructors overwrite this default with gravityStrength.
        /// </summary>
        private Vector3 gravity = new Vector3(0, -0.007f, 0);
        public ParticleSystem(ContentManager content, Viewport viewport, Queue<Particle> useableParticles, Vector3 emitPos, float averageMass, float speed, int spread,Vector3 normal,Vector3 gravityStrength, int amount)
        {
            gravity = gravityStrength;
            normal.Normalize();
            for (int i = 0; i < amount; i++)
            {
                // r.Next(spread) adds 0 to spread - 1 to each component; with normal (0, 1, 0) and
                // spread 3, each axis gains 0, 1 or 2, and a negative spread makes r.Next throw
                // ArgumentOutOfRangeException.
                Vector3 p = new Vector3(normal.X + r.Next(spread), normal.Y + r.Next(spread), normal.Z + r.Next(spread));  //Every particle gets a random velocity with respect to speed
                p.Normalize();
                // Normalizing first gives every particle momentum of length speed, whatever
                // offsets were drawn.
                p *= speed;

                // The front particle of the queue is configured, listed and then moved to the
                // back; if amount exceeds the queue size, the same Particle instance is listed
                // more than once and keeps only its last settings.
                useableParticles.Peek().particleModel.modelPosition = emitPos;
                // The upper bound of r.Next is exclusive, so averageMass 10 gives r.Next(8, 12)
                // and an integer mass from 8 to 11.
                useableParticles.Peek().mass = r.Next((int)(averageMass - (averageMass / 5f)), (int)(averageMass + (averageMass / 5f)));
                useableParticles.Peek().p = p;

                particles.Add(useableParticles.Peek());
                useableParticles.Enqueue(useableParticles.Dequeue());
            }
        }

        public ParticleSystem(ContentManager content, Viewport viewport, Queue<Particle> useableParticles, Vector3 playerPos,float emitHeight, float averageMass, float speed, Vector3 gravityStrength, int amount)
        {
            gravity = gravityStrength;
            for (int i = 0; i < amount; i++)
            {
                // Vector3.Down is already unit length, so p becomes (0, -speed, 0).
                Vector3 p = Vector3.Down;  //Every particle moves down
                p.Normalize();
                p *= speed;
                // Kept for UpdateNonPointSystem, which respawns fallen particles at exactly this
                // height.
                this.emitHeight = emitHeight;
                // X and Z fall within -4000 to 3999 of the player, and Y within -3000 to 2999 of
                // emitHeight.
                useableParticles.Peek().particleModel.modelPosition = new Vector3(playerPos.X + r.Next(-4000, 4000), emitHeight + r.Next(-3000,3000), playerPos.Z + r.Next(-4000, 4000));  //Randomly spawn particles in a height area
                useableParticles.Peek().mass = r.Next((int)(averageMass - (averageMass / 5f)), (int)(averageMass + (averageMass / 5f)));
                useableParticles.Peek().p = p;

                particles.Add(useableParticles.Peek());
                useableParticles.Enqueue(useableParticles.Dequeue());
            }
        }

        public void Update(GameTime gameTime, Vector3 playerPos)
        {
            // The query is deferred, so ToList takes a snapshot first; removing from particles
            // while enumerating a query over it would throw InvalidOperationException.
            var particlesBelowTerrain = from p in particles 
                                        where p.particleModel.modelPosition.Y < 0.0f select p;

            foreach (Particle particle in particlesBelowTerrain.ToList())
            {
                particles.Remove(particle);
            }

            //Update Particle position 
            foreach (Particle particle in particles)
            {
                // This vector is gravity times mass, a force; because position then moves by p
                // divided by mass, mass cancels, so with gravity (0, -0.007, 0) a 16 ms frame
                // lowers vertical speed by 0.112.
                Vector3 velocity = gravity * particle.mass;
                particle.p += velocity * (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                particle.particleModel.modelPosition += (particle.p / particle.mass) * (float)gameTime.ElapsedGameTime.TotalMilliseconds;

                particle.particleModel.transformation = Matrix.CreateBillboard(particle.particleModel.modelPosition, playerPos, Vector3.Up, null);
            }
        }

        public void UpdateNonPointSystem(GameTime gameTime, Vector3 playerPos,float speed)
        {
            var particlesBelowTerrain = from p in particles
                                        where p.particleModel.modelPosition.Y < 0.0f
                                        select p;

            if (particlesBelowTerrain.ToList().Count > 0)
            {
                foreach (Particle particle in particlesBelowTerrain.ToList())
                {
                    // Fallen particles stay in the list and restart at emitHeight without the
                    // vertical scatter, with momentum reset to speed straight down, so the count
                    // never shrinks.
                    particle.particleModel.modelPosition = new Vector3(playerPos.X + r.Next(-4000, 4000), emitHeight, playerPos.Z + r.Next(-4000, 4000));
                    particle.p = Vector3.Down * speed;
                }
            }

            //Update Particle position 
            foreach (Particle particle in particles)
            {
                Vector3 velocity = gravity * particle.mass;
                particle.p += velocity * (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                particle.particleModel.modelPosition += (particle.p / particle.mass) * (float)gameTime.ElapsedGameTime.TotalMilliseconds;

                particle.particleModel.transformation = Matrix.CreateBillboard(particle.particleModel.modelPosition, playerPos, Vector3.Up, null);
            }
        }

        public void DrawParticles(Matrix view, Matrix projection,Vector3 playerPos,string techniqueName)
        {
            foreach (Particle particle in particles)
            {
                particle.particleModel.DrawParticle(view, projection, playerPos, techniqueName);  //Draw each particle in the particle System
            }
        }
    }
}
