/*
 * An enemy game object that loads its model, takes a collision box from a temporary
 * CollisionCameraPerson, and looks up "Take 001" clips for a running model and an optional dead
 * model. While alive, each Update keeps the running clips playing, walks toward the player at a
 * fixed height until within its minimum distance, turns to face the player and moves the box.
 * AdjustHealth lowers health and clears isAlive at zero. Update then switches to the Dead state
 * and plays the death clips, and once a clip completes while dead, deathAnimationComplete is set
 * and Update stops doing anything.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using BoxCollider;
using CustomModelAnimation;

namespace Blockhead
{
    public class NPC : GameObject
    {
        #region Variables
        #region Private

        /// <summary>
        /// Kept at zero or above by AdjustHealth.
        /// </summary>
        int health;
        int minDistanceToPlayer;
        /// <summary>
        /// World units per second; the constructor always overwrites this default with its speed
        /// argument.
        /// </summary>
        int movementSpeed = 1200;

        #endregion
        #region Public

        public int damageDistance;
        public int damageDealt;

        /// <summary>
        /// Set by AdjustHealth; Update reads it to choose between chasing and dying.
        /// </summary>
        public bool isAlive = true;
        /// <summary>
        /// Set by the completion handler only when isAlive is false; once true, Update exits
        /// immediately.
        /// </summary>
        public bool deathAnimationComplete;

        public int cashForKill;
        //Custom Animation Variables
        public RootAnimationPlayer rigidRootPlayer;
        public ModelAnimationClip rigidRootClip;
        public RigidAnimationPlayer rigidPlayer;
        public ModelAnimationClip rigidClip;

        /// <summary>
        /// These four come from the separate dead model and stay null without one, so the Dead
        /// branches skip them.
        /// </summary>
        public RootAnimationPlayer rigidRootPlayerDead;
        public ModelAnimationClip rigidRootClipDead;
        public RigidAnimationPlayer rigidPlayerDead;
        public ModelAnimationClip rigidClipDead;

        public NPCTYPE npcType;
        /// <summary>
        /// Update forces this to Dead once the NPC is no longer alive.
        /// </summary>
        public NPCSTATE npcState;

        #endregion
        #endregion

        public NPC(ContentManager content, Viewport viewport, CollisionMesh terrain,
            string modelpath, string modelpathDead, NPCTYPE type, Vector3 position, Vector3 lookAt, float rotation, int health, int minDistToPlayer, int damageDist, int damageDeal, int speed, int cashForKill)
        {
            //load Model
            this.model = content.Load<Model>(modelpath);
            this.modelPosition = position;
            this.modelRotationY = rotation;
            this.npcType = type;
            this.movementSpeed = speed;
            this.cashForKill = cashForKill;
            CollisionCameraPerson npcCam;
     
            // Only cheerleaders pass different size arguments; the camera is built only to get its
            // box.
            if (npcType == NPCTYPE.Cheerleader)
            {
                npcCam = new CollisionCameraPerson(position, lookAt, MathHelper.ToRadians(170), viewport.AspectRatio, 250f, 950f,
                    100f, 10f, 1f, 3000f, 4000f, 350);
            }
            else
            {
                npcCam = new CollisionCameraPerson(position, lookAt, MathHelper.ToRadians(170), viewport.AspectRatio, 300, 450,
                    100f, 10f, 1f, 3000f, 4000f, 350);
            }

            
            // Copies just the box corners, so the camera object is not kept.
            this.collisionbox = new CollisionBox(npcCam.box.min, npcCam.box.max);

            this.health = health;
            this.minDistanceToPlayer = minDistToPlayer;
            this.damageDistance = damageDist;
            this.damageDealt = damageDeal;

            //NPC world matrix needs to be calculated once, before Update will be called.
            CopyTransforms();

            //load model data
            ModelData md = model.Tag as ModelData;

            // Tag holds ModelData only when the model was built with the custom processor;
            // otherwise no animation players are created.
            if (md != null) //not null -> using ModelProcessor
            {
                // A clip missing under "Take 001" leaves its player null, and PlayAnimation and
                // UpdateAnimation then skip it.
                if (md.RootAnimationClips != null && md.RootAnimationClips.ContainsKey("Take 001"))
                {
                    this.rigidRootClip = md.RootAnimationClips["Take 001"];
                    this.rigidRootPlayer = new RootAnimationPlayer();

                    // All four players share one completion handler.
                    rigidRootPlayer.Completed += new EventHandler(rigidPlayer_Completed);
                    this.rigidRootPlayer.StartClip(this.rigidRootClip);
                }

                if (md.ModelAnimationClips != null && md.ModelAnimationClips.ContainsKey("Take 001"))
                {
                    this.rigidClip = md.ModelAnimationClips["Take 001"];
                    this.rigidPlayer = new RigidAnimationPlayer(model.Bones.Count);

                    rigidPlayer.Completed += new EventHandler(rigidPlayer_Completed);
                    this.rigidPlayer.StartClip(this.rigidClip);
                }
            }

            // The dead model is loaded only when a non-empty path is given.
            if (modelpathDead != "")
            {
                Model deadModel = content.Load<Model>(modelpathDead);

                md = deadModel.Tag as ModelData;

                if (md != null) //not null -> using ModelProcessor
                {
                    if (md.RootAnimationClips != null && md.RootAnimationClips.ContainsKey("Take 001"))
                    {
                        this.rigidRootClipDead = md.RootAnimationClips["Take 001"];
                        this.rigidRootPlayerDead = new RootAnimationPlayer();

                        rigidRootPlayerDead.Completed += new EventHandler(rigidPlayer_Completed);
                        this.rigidRootPlayerDead.StartClip(this.rigidRootClipDead);
                    }

                    if (md.ModelAnimationClips != null && md.ModelAnimationClips.ContainsKey("Take 001"))
                    {
                        this.rigidClipDead = md.ModelAnimationClips["Take 001"];
                        this.rigidPlayerDead = new RigidAnimationPlayer(model.Bones.Count);

                        rigidPlayerDead.Completed += new EventHandler(rigidPlayer_Completed);
                        this.rigidPlayerDead.StartClip(this.rigidClipDead);
                    }
                }

            }
        }
        #region Logic Methods

        //Starts animation for right state
        public void PlayAnimation(NPCSTATE state)
        {
            // Restarts whichever players exist for the state; playingRigidAnimation becomes true
            // if at least one starts.
            switch (state)
            {
                case NPCSTATE.Running:
                    if (this.rigidPlayer != null && this.rigidClip != null)
                    {
                        rigidPlayer.StartClip(rigidClip);
                        playingRigidAnimation = true;
                    }
                    if (this.rigidRootPlayer != null && this.rigidRootClip != null)
                    {
                        rigidRootPlayer.StartClip(rigidRootClip);
                        playingRigidAnimation = true;
                    }
                    break;
                case NPCSTATE.Dead:
                    if (this.rigidPlayerDead != null && this.rigidClipDead != null)
                    {
                        rigidPlayerDead.StartClip(rigidClipDead);
                        playingRigidAnimation = true;
                    }
                    if (this.rigidRootPlayerDead != null && this.rigidRootClipDead != null)
                    {
                        rigidRootPlayerDead.StartClip(rigidRootClipDead);
                        playingRigidAnimation = true;
                    }
                    break;
                default:
                    break;
            }

        }

        //Sets the animations for right state
        public void UpdateAnimation(GameTime gameTime, NPCSTATE state)
        {
            // Advances the existing players for the state; their Completed events call
            // rigidPlayer_Completed.
            switch (state)
            {
                case NPCSTATE.Running:
                    if (this.rigidRootPlayer != null)
                    {
                        this.rigidRootPlayer.Update(gameTime);
                    }
                    if (this.rigidPlayer != null)
                    {
                        this.rigidPlayer.Update(gameTime);
                    }
                    break;
                case NPCSTATE.Dead:
                    if (this.rigidRootPlayerDead != null)
                    {
                        this.rigidRootPlayerDead.Update(gameTime);
                    }
                    if (this.rigidPlayerDead != null)
                    {
                        this.rigidPlayerDead.Update(gameTime);
                    }
                    break;
                default:
                    break;
            }
            
        }

        /// <summary>
        /// This event will be called when the 'rigidAnimationPlayer' reaches
        /// the last keyframe of the animation.
        /// </summary>
        private void rigidPlayer_Completed(object sender, EventArgs e)
        {
            if (!isAlive)
            {
                deathAnimationComplete = true;
            }
            // While alive, clearing this makes the next Update restart the running clip, so it
            // loops.
            this.playingRigidAnimation = false;
        }

        /// <summary>
        /// While alive, animates the NPC, moves it towards the player and turns
        /// it to face the player. Once dead, plays the death animation.
        /// </summary>
        public void Update(GameTime gameTime, CollisionMesh floorCollision, Vector3 playerPos)
        {
            if (!deathAnimationComplete)
            {
                if (this.isAlive)
                {
                    // Restarts the clip after completion, then advances it in the same frame.
                    if (!this.playingRigidAnimation)
                    {
                        this.PlayAnimation(this.npcState);
                    }
                    if (this.playingRigidAnimation)
                    {
                        this.UpdateAnimation(gameTime, this.npcState);
                    }

                    // The NPC stops once it is within its minimum distance of the player.
                    if (Vector3.Distance(playerPos, this.modelPosition) > this.minDistanceToPlayer)
                    {
                        Move(gameTime.ElapsedGameTime, playerPos);
                    }

                    // Direction toward the player on all three axes.
                    Vector3 direction = Vector3.Normalize(playerPos - this.modelPosition);

                    // Atan covers only half a turn, so the X-side test below fills in the rest.
                    // Facing +X, direction (1,0,0) gives atan(0) + 90 = 90 degrees; facing -X,
                    // direction (-1,0,0) also gives 90, and 180 is added for 270.
                    this.modelRotationY = (float)Math.Atan(direction.Z / -direction.X) + MathHelper.ToRadians(90f);

                    if (playerPos.X <= this.modelPosition.X)
                    {
                        this.modelRotationY += MathHelper.ToRadians(180f);
                    }

                    // The box follows the model so collisions match the new position.
                    collisionbox.Center = modelPosition;
                }
                else
                {
                    this.npcState = NPCSTATE.Dead;

                    // If running clips are still marked as playing when the NPC dies, the dead
                    // players are advanced directly without a restart. They were started in the
                    // constructor, so their completion still ends the death.
                    if (!this.playingRigidAnimation)
                    {
                        this.PlayAnimation(this.npcState);
                    }
                    if (this.playingRigidAnimation)
                    {
                        this.UpdateAnimation(gameTime, this.npcState);
                    }
                }
            }
        }
        
        //Moves the NPC towards the target at a fixed height
        private void Move(TimeSpan elapsedTime, Vector3 moveTarget)
        {
            float timer = (float)elapsedTime.TotalSeconds;

            // At a speed of 1200 and a 1/60-second frame, the NPC moves 20 units.
            float velocity = movementSpeed * timer;

            Vector3 direction = Vector3.Normalize(moveTarget - this.modelPosition);

            Vector3 newPossition = this.modelPosition + (direction * (velocity));

            // Height is forced to 250 whatever the target's height is.
            newPossition.Y = 250f;

            this.modelPosition = newPossition;
        }

        /// <summary>
        /// Adjust the NPCs health: amount > 0 adds HP, amount < 0 substracts HP.
        /// Health can never be < 0.
        /// </summary>
        public void AdjustHealth(int amount)
        {
            // With health 30 and amount -50, health reaches -20 and is clamped to 0, and the NPC
            // dies. A later positive amount sets isAlive back to true.
            this.health += amount;

            if (health <= 0)
            {
                isAlive = false;
                this.health = 0;
            }
            else
            {
                isAlive = true;
            }
        }

        #endregion
        #region Rendering Methods

        #endregion
    }
}
