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
    /// <summary>
    /// Base for drawable objects. It holds the model, its collision meshes, and the position and
    /// rotations used to build the world matrix.
    /// </summary>
    public abstract class GameObject
    {
        //the model that is being rendered and other model variables
        public Model model;
        public BoxCollider.CollisionMesh collision;
        public BoxCollider.CollisionMesh bulletCollision;

        public BoxCollider.CollisionBox collisionbox;
        //way to save and apply transformations
        private Matrix[] transforms;
        public Vector3 modelPosition;
        public Matrix transformation;
        public float modelRotationZ;
        public float modelRotationY;
        public float modelRotationX;
        public bool playingRigidAnimation;


        /// <summary>
        /// Caches the absolute bone transforms. It must run after model is set and before any draw
        /// method, because they index this array by bone.
        /// </summary>
        protected void CopyTransforms()
        {
            transforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(transforms);
        }


        /// <summary>
        /// Draws the model with its rigid and root animation applied.
        /// </summary>
        /// <param name="ViewMatrix"></param>
        /// <param name="ProjectionMatrix"></param>
        /// <param name="rigidAnimationPlayer"></param>
        /// <param name="rootAnimationPlayer"></param>
        /// <param name="npcType"></param>
        /// <param name="animationType"></param>
        /// <param name="playerPos"></param>

        public void DrawRigidAnimationModel(Matrix ViewMatrix, Matrix ProjectionMatrix, RigidAnimationPlayer rigidAnimationPlayer, RootAnimationPlayer rootAnimationPlayer, NPCTYPE npcType, ANIMATIONTYPE animationType, Vector3 playerPos, bool useLOD, string effectTechniqueName)
        {
            //save bone adjusted transforms for rendering the rigid animation model
            if (rigidAnimationPlayer != null)
            {
                // When an animation player is given, its bone transforms replace the cached ones
                // and stay in use for later draws made without one.
                transforms = rigidAnimationPlayer.GetBoneTransforms();
            }

            //get any root animation correction
            Matrix rootCorrection = Matrix.Identity;
            // Stays identity when there is no root animation, which also skips the per-type
            // corrections below.
            if (rootAnimationPlayer != null)
            {
                rootCorrection = rootAnimationPlayer.GetCurrentTransform();
            }

            // Draw the model.
            foreach (ModelMesh mesh in model.Meshes)
            {
                // Use LOD on NPCs
                if (useLOD == true)
                {                                                                                                                       
                    // Meshes 30000 or more units from the player are skipped, measured from their
                    // parent bone's translation. The first three meshes are always drawn, so the
                    // model needs at least three.
                    if (Vector3.Distance(mesh.ParentBone.Transform.Translation, playerPos) >= 30000 && mesh != model.Meshes[0] && mesh != model.Meshes[1] && mesh != model.Meshes[2])                       
                    {
                        continue;
                    }
                }
                //updates various world matricies in relation to the model turns out normal stuff
                foreach (Effect effect in mesh.Effects)
                {
                    //use the requested effect technique
                    effect.CurrentTechnique = effect.Techniques[effectTechniqueName];


                    // Orientation and scale fix-ups apply only while a root animation is playing,
                    // to a copy, so each effect gets them once.
                    Matrix correction = rootCorrection;
                    if (rootCorrection != Matrix.Identity)
                    {

                        // Editor previews rotate 90 degrees about each axis and scale by 2.5.
                        if (animationType == ANIMATIONTYPE.Editor)
                        {
                            correction *= Matrix.CreateRotationY(MathHelper.ToRadians(90)) *
                                    Matrix.CreateRotationX(MathHelper.ToRadians(90)) *
                                    Matrix.CreateRotationZ(MathHelper.ToRadians(90)) *
                                    Matrix.CreateScale(2.5f);
                        }

                        //If the animation type is not the editor but a game animation scale it
                        else if (animationType == ANIMATIONTYPE.Game)
                        {
                            // Lurker and Other share one correction: 90 degrees about X, 270 about
                            // Z, and a scale of 0.1.
                            if (npcType == NPCTYPE.Lurker)
                            {
                                correction *= Matrix.CreateRotationY(MathHelper.ToRadians(0)) *
                                    Matrix.CreateRotationX(MathHelper.ToRadians(90)) *
                                    Matrix.CreateRotationZ(MathHelper.ToRadians(270)) *
                                    Matrix.CreateScale(.1f);
                            }
                            if (npcType == NPCTYPE.Other)
                            {
                                correction *= Matrix.CreateRotationY(MathHelper.ToRadians(0)) *
                                    Matrix.CreateRotationX(MathHelper.ToRadians(90)) *
                                    Matrix.CreateRotationZ(MathHelper.ToRadians(270)) *
                                    Matrix.CreateScale(.1f);
                            }
                        }

                    }
                    // This reduces to "not (identity and Editor)". Editor draws with an identity
                    // bone keep whatever World the effect already held.
                    if ((transforms[mesh.ParentBone.Index] == Matrix.Identity && animationType != ANIMATIONTYPE.Editor) || (transforms[mesh.ParentBone.Index] != Matrix.Identity))
                    { 
                    // XNA uses row vectors, so the leftmost matrix applies first: root correction,
                    // bone, rotations Y, X, Z, then translation.
                    Matrix world = correction * transforms[mesh.ParentBone.Index] * Matrix.CreateRotationY(modelRotationY) * Matrix.CreateRotationX(modelRotationX) * Matrix.CreateRotationZ(modelRotationZ) * Matrix.CreateTranslation(modelPosition);
                    effect.Parameters["World"].SetValue(world);
                    }

                    //choose the fog setting by animation type
                    if (animationType == ANIMATIONTYPE.Editor)
                    {
                        //working non distance fog shader
                        effect.Parameters["UseFog"].SetValue(0);

                    }
                    else
                    {

                        //distance fog shader
                        effect.Parameters["UseFog"].SetValue(1);
                    }

                    effect.Parameters["UseFog"].SetValue(0);

                    //update the various matricies for the model effects
                    effect.Parameters["View"].SetValue(ViewMatrix);
                    effect.Parameters["Projection"].SetValue(ProjectionMatrix);
                    // Fog distances are fixed world units, the same in all three draw methods.
                    effect.Parameters["FogNear"].SetValue(2000);
                    effect.Parameters["FogFar"].SetValue(5000);
                    effect.Parameters["FogHeight"].SetValue(10000);
                    effect.Parameters["FogBottom"].SetValue(6000);
                    effect.Parameters["PlayerPosition"].SetValue(playerPos);
                }
                //seems to draw the mesh with the corresponding effect operations
                mesh.Draw();
            }
        }

        /// <summary>
        ///  DRAWING DECALS///
        /// </summary>
        /// <param name="ViewMatrix"></param>
        /// <param name="ProjectionMatrix"></param>
        /// <param name="playerPos"></param>
        public void DrawDecal(Matrix ViewMatrix, Matrix ProjectionMatrix, Vector3 playerPos, bool useLOD, string effectTechniqueName)
        {
            // Draw the model.
            foreach (ModelMesh mesh in model.Meshes)
            {
                if (useLOD == true)
                {
                    // The test uses transformation, not the mesh, so the whole decal is culled at
                    // once beyond 10000 units.
                    if (Vector3.Distance(transformation.Translation, playerPos) >= 10000)
                    {
                        continue;
                    }
                }

                //updates various world matricies in relation to the model turns out normal stuff
                foreach (Effect effect in mesh.Effects)
                {
                    // The named technique must exist in every effect of the model.
                    effect.CurrentTechnique = effect.Techniques[effectTechniqueName];
                    //update the various matricies for the model effects
                    Matrix world = transforms[mesh.ParentBone.Index] * transformation;
                    // Decals are placed by transformation alone. modelPosition and the rotation
                    // fields are ignored here.
                    effect.Parameters["World"].SetValue(world);

                    effect.Parameters["UseFog"].SetValue(0);


                    effect.Parameters["View"].SetValue(ViewMatrix);
                    effect.Parameters["Projection"].SetValue(ProjectionMatrix);
                    effect.Parameters["FogNear"].SetValue(2000);
                    effect.Parameters["FogFar"].SetValue(5000);
                    effect.Parameters["FogHeight"].SetValue(10000);
                    effect.Parameters["FogBottom"].SetValue(6000);
                    effect.Parameters["PlayerPosition"].SetValue(playerPos);
                }
                //seems to draw the mesh with the corresponding effect operations
                mesh.Draw();
            }
        }
        /// <summary>
        /// Same as DrawDecal but never culled by distance. CopyTransforms must have run first.
        /// </summary>
        public void DrawParticle(Matrix ViewMatrix, Matrix ProjectionMatrix, Vector3 playerPos, string effectTechniqueName)
        {
            // Draw the model.
            foreach (ModelMesh mesh in model.Meshes)
            {

                //updates various world matricies in relation to the model turns out normal stuff
                foreach (Effect effect in mesh.Effects)
                {
                    effect.CurrentTechnique = effect.Techniques[effectTechniqueName];
                    //update the various matricies for the model effects
                    Matrix world = transforms[mesh.ParentBone.Index] * transformation;
                    effect.Parameters["World"].SetValue(world);

                    effect.Parameters["UseFog"].SetValue(0);


                    effect.Parameters["View"].SetValue(ViewMatrix);
                    effect.Parameters["Projection"].SetValue(ProjectionMatrix);
                    effect.Parameters["FogNear"].SetValue(2000);
                    effect.Parameters["FogFar"].SetValue(5000);
                    effect.Parameters["FogHeight"].SetValue(10000);
                    effect.Parameters["FogBottom"].SetValue(6000);
                    effect.Parameters["PlayerPosition"].SetValue(playerPos);
                }
                //seems to draw the mesh with the corresponding effect operations
                mesh.Draw();
            }
        }
    }
}
