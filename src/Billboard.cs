/*
 * Keeps a world position and a transform for a flat sprite: the constructors set a fixed
 * translation, optionally turned about the Y axis first, and Update replaces that transform with
 * one that faces a target point.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;



namespace Blockhead
{
    public class Billboard
    {
        public Vector3 position;

        Matrix transform;
        public Matrix Transform
        {
            get { return transform; }
        }

        Random r = new Random();

        //Faced towards the camera
        public Billboard(Vector3 position)
        {
            this.position = position;
            this.transform = Matrix.CreateTranslation(position);
        }
        //Faced rotated on the y axis 
        public Billboard(Vector3 position, float rotation)
        {
            this.position = position;
            this.transform = Matrix.CreateRotationY(rotation) * Matrix.CreateTranslation(position);
        }

        public void Update(Vector3 playerPos)
        {
            // Rotation is constrained to Vector3.Up, so the sprite stays upright while turning
            // toward playerPos; this discards the second constructor's rotation and re-reads
            // position on every call.
            this.transform = Matrix.CreateConstrainedBillboard(position,
                                  playerPos, Vector3.Up, null, null);
        }
    }
}
