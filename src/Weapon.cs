/*
 * Represents one gun or melee weapon held in front of the camera: its stats, sounds, animations
 * and aim-down-sights position. The constructor loads the firing model and any optional sounds,
 * places the model at a fixed offset from the camera, and builds root and rigid animation players
 * from each model's Take 001 clip. There is a shooting set of players and an optional reloading
 * set. Callers pass a WEAPONSTATE to PlayAnimation, which restarts that set's clips, and to
 * UpdateAnimation, which advances only that set. A shared completion handler clears the playing
 * flag, and ToggleAimDownSights eases the model between its rest and sight positions.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using BoxCollider;
using CustomModelAnimation;

namespace Blockhead
{
    public enum WEAPONTYPE { Gun, Melee };
    public enum WEAPONNAME { None, BoltShot, Machete, Eliminator, AABL, Nailgun, AT12, CombatKnife, BaseballBat, NailBat, Prosecutor, G18, IronRain, DesertEagle, Vector, DualPistolas, ATec50, ATec70, Fists };
    public enum WEAPONSTATE { Shooting, ReloadingIdle };

    public class Weapon : GameObject
    {
        private Random r;

        public Inventory itemsReqForBuild;

        public Matrix viewMatrix;
        public SoundEffect shotSound, reloadSound, secondarySound;

        public RootAnimationPlayer rigidRootPlayerShoot;
        public ModelAnimationClip rigidRootClipShoot;
        public RigidAnimationPlayer rigidPlayerShoot;
        public ModelAnimationClip rigidClipShoot;
        public RootAnimationPlayer rigidRootPlayerReload;
        public ModelAnimationClip rigidRootClipReload;
        public RigidAnimationPlayer rigidPlayerReload;
        public ModelAnimationClip rigidClipReload;

        public int meleeDistance;

        /// <summary>
        /// The rest position is fixed at construction, and the sight position lies -31.7 on X from
        /// it. ToggleAimDownSights moves modelPosition between the two.
        /// </summary>
        private Vector3 originalModelPosition, ADSPosition;

        public WEAPONTYPE weaponType;
        public WEAPONNAME weaponName;
        public WEAPONSTATE weaponState;

        public string decalPath;

        private int damage, ammoLeftinClip, clipSize, totalAmmo;
        public bool canADS, isAimDownSight;
        public int shotsPerRound;
        public float accuracy;
        public int ammoCost;
        public int splashAmount;

        /// <summary>
        /// Set on the first ReloadingIdle update, and nothing in this class clears it, so the
        /// reload sound plays at most once per weapon.
        /// </summary>
        private bool playedPreload;
        private int cost;

        public int Damage { get { return damage; } private set { damage = value; } }
        public int AmmoLeftInClip { get { return ammoLeftinClip; } set { ammoLeftinClip = value; } }
        public int ClipSize { get { return clipSize; } private set { clipSize = value; } }
        /// <summary>
        /// The constructor never sets TotalAmmo, so it starts at 0 until the setter or
        /// AdjustTotalAmmo changes it.
        /// </summary>
        public int TotalAmmo { get { return totalAmmo; } set { totalAmmo = value; } }
        public int Cost { get { return cost; } private set { cost = value; } }

        /// <summary>
        /// Added once, in the constructor, to the camera's world translation to place the model.
        /// </summary>
        private Vector3 Offset = new Vector3(15.0f, -50, -60);

        public Weapon(ContentManager content, Viewport viewport, CollisionCameraPerson camera, string modelpathShoot, string modelpathReload, int meleeDistance, WEAPONTYPE type, WEAPONNAME name, string decalPath, string shotSoundPath, string secSoundPath, string reloadSoundPath, int damage, int cost, int clipSize, int shotsPerRound, float accuracy, bool canAimDownSight, Inventory requiredToBuild, int costOfAmmo, int splashAmount)
        {
            r = new Random();

            itemsReqForBuild = requiredToBuild;
            this.meleeDistance = meleeDistance;

            weaponType = type;
            weaponName = name;
            weaponState = WEAPONSTATE.ReloadingIdle;

            Damage = damage;
            Cost = cost;
            // A new weapon starts with a full clip.
            AmmoLeftInClip = clipSize;
            ClipSize = clipSize;
            canADS = canAimDownSight;
            this.decalPath = decalPath;
            this.shotsPerRound = shotsPerRound;
            this.accuracy = accuracy;
            ammoCost = costOfAmmo;
            this.splashAmount = splashAmount;
            
            // An empty path means the weapon has no such sound and the field stays null;
            // UpdateAnimation checks reloadSound for null before playing it.
            if (shotSoundPath != "")
            {
                shotSound = content.Load<SoundEffect>(shotSoundPath);
            }
            if (reloadSoundPath != "")
            {
                reloadSound = content.Load<SoundEffect>(reloadSoundPath);
            }
            if (secSoundPath != "")
            {
                secondarySound = content.Load<SoundEffect>(secSoundPath);
            }

            model = content.Load<Model>(modelpathShoot);
            modelPosition = camera.world.Translation + Offset;
            // Taken before any movement, so the rest position stays fixed while modelPosition
            // moves.
            originalModelPosition = new Vector3(modelPosition.X, modelPosition.Y, modelPosition.Z);
            ADSPosition = originalModelPosition + new Vector3(-31.7f, 0, 0);
            // Guns are turned a little further on Y and tilted on X; melee weapons get only a
            // smaller Y turn.
            if (weaponType == WEAPONTYPE.Gun)
            {
                modelRotationY = 0.272f;
                modelRotationX = -0.07f;
            }
            else
            {
                modelRotationY = .2f;
            }

            // Matrix is a struct, so this keeps the camera's view from construction time and does
            // not follow later camera changes.
            viewMatrix = camera.view;
            
            CopyTransforms();

            // Animation clips travel in the model's Tag. A model without ModelData gets no
            // shooting players, and PlayAnimation and UpdateAnimation then skip those null
            // players.
            ModelData data = model.Tag as ModelData;
            if (data != null)
            {
                if (data.RootAnimationClips != null && data.RootAnimationClips.ContainsKey("Take 001"))
                {
                    // Get root animation clip and create a player.
                    rigidRootClipShoot = data.RootAnimationClips["Take 001"];
                    rigidRootPlayerShoot = new RootAnimationPlayer();
                    rigidRootPlayerShoot.Completed += new EventHandler(rigidPlayer_Completed);

                    rigidRootPlayerShoot.StartClip(rigidRootClipShoot, 1f, TimeSpan.Zero);
                }

                if (data.ModelAnimationClips != null && data.ModelAnimationClips.ContainsKey("Take 001"))
                {
                    // Get rigid animation clip and create a player.
                    rigidClipShoot = data.ModelAnimationClips["Take 001"];
                    rigidPlayerShoot = new RigidAnimationPlayer(model.Bones.Count);
                    rigidPlayerShoot.Completed += new EventHandler(rigidPlayer_Completed);

                    rigidPlayerShoot.StartClip(rigidClipShoot, 1f, TimeSpan.Zero);
                }
            }

            // The reload model is loaded only for its clips and then dropped; its rigid player is
            // sized by the shooting model's bone count.
            if (modelpathReload != "")
            {
                Model mod = content.Load<Model>(modelpathReload);

                // Set the reload animation
                ModelData modData = mod.Tag as ModelData;
                if (modData != null)
                {
                    if (modData.RootAnimationClips != null && modData.RootAnimationClips.ContainsKey("Take 001"))
                    {
                        // Get root animation clip and create a player.
                        rigidRootClipReload = modData.RootAnimationClips["Take 001"];
                        rigidRootPlayerReload = new RootAnimationPlayer();
                        rigidRootPlayerReload.Completed += new EventHandler(rigidPlayer_Completed);

                        rigidRootPlayerReload.StartClip(rigidRootClipReload, 1f, TimeSpan.Zero);
                    }

                    if (modData.ModelAnimationClips != null && modData.ModelAnimationClips.ContainsKey("Take 001"))
                    {
                        // Get rigid animation clip and create a player.
                        rigidClipReload = modData.ModelAnimationClips["Take 001"];
                        rigidPlayerReload = new RigidAnimationPlayer(model.Bones.Count);
                        rigidPlayerReload.Completed += new EventHandler(rigidPlayer_Completed);

                        rigidPlayerReload.StartClip(rigidClipReload, 1f, TimeSpan.Zero);
                    }
                }

                mod = null;
            }

            // Restarts the reload clips at rate 1, so a new weapon begins in the ReloadingIdle
            // state set above.
            PlayAnimation(1, weaponState);
        }

       /**
        * Sets the Animation for the weapon
        *@param playbackRate   The rate at with the animation playsback at
        */
        public void PlayAnimation(int playbackRate, WEAPONSTATE playState)
        {
            // Each player starts only when both it and its clip exist. Any one starting sets
            // playingRigidAnimation, which stays true until a Completed event fires.
            if (playState == WEAPONSTATE.Shooting)
            {
                if (rigidPlayerShoot != null && rigidClipShoot != null)
                {
                    rigidPlayerShoot.StartClip(rigidClipShoot, playbackRate, TimeSpan.Zero);
                    playingRigidAnimation = true;
                }
                if (rigidRootPlayerShoot != null && rigidRootClipShoot != null)
                {
                    rigidRootPlayerShoot.StartClip(rigidRootClipShoot, playbackRate, TimeSpan.Zero);
                    playingRigidAnimation = true;
                }
            }
            else if(playState == WEAPONSTATE.ReloadingIdle)
            {
                if(rigidPlayerReload != null && rigidClipReload != null)
                {
                    rigidPlayerReload.StartClip(rigidClipReload, playbackRate, TimeSpan.Zero);
                    playingRigidAnimation = true;
                }
                if (rigidRootPlayerReload != null && rigidRootClipReload != null)
                {
                    rigidRootPlayerReload.StartClip(rigidRootClipReload, playbackRate, TimeSpan.Zero);
                    playingRigidAnimation = true;
                }
            }
        }
        
        /// <summary>
        /// Advances only the players of the given state, so the other set stays frozen where it was
        /// until its state is chosen again.
        /// </summary>
        public void UpdateAnimation(GameTime gameTime, WEAPONSTATE playState)
        {
            if (playState == WEAPONSTATE.Shooting)
            {
                if (rigidRootPlayerShoot != null)
                {
                    rigidRootPlayerShoot.Update(gameTime);
                }

                if (rigidPlayerShoot != null)
                {
                    rigidPlayerShoot.Update(gameTime);
                }
            }
            else if (playState == WEAPONSTATE.ReloadingIdle)
            {
                // Either branch sets playedPreload, so this check acts once: with a sound it plays
                // it, and without one it just marks the step done.
                if (reloadSound != null && !playedPreload)
                {
                    reloadSound.Play();
                    playedPreload = true;
                }
                else if (!playedPreload)
                {
                    playedPreload = true;
                }

                if (rigidRootPlayerReload != null)
                {
                    rigidRootPlayerReload.Update(gameTime);
                }

                if (rigidPlayerReload != null)
                {
                    rigidPlayerReload.Update(gameTime);
                }
            }
        }

        /// <summary>
        /// All four players share this handler, so any one finishing clears the flag even if
        /// another is still running.
        /// </summary>
        void rigidPlayer_Completed(object sender, EventArgs e)
        {
            playingRigidAnimation = false;
        }

        /// <summary>
        /// Each call moves the model one step toward the target chosen by isAimDownSight, scaled by
        /// frame time, and does nothing once within 0.5 units. It has to run every frame to
        /// complete the move.
        /// </summary>
        public void ToggleAimDownSights(GameTime _gameTime)
        {
            float v, d;
            if (isAimDownSight && Vector3.Distance(modelPosition, ADSPosition) > .5f)
            {
                //Move to Aim Down Sights

                v = .08f;
                Vector3 ADSVelocity = ADSPosition - modelPosition;
                ADSVelocity.Normalize();

                // Example: at about 16.7 ms per frame, 0.08 × 16.7 ≈ 1.33 units a frame, so the
                // 31.7-unit gap takes about 24 frames; the return at 0.06 takes about 32.
                Vector3 speed = ADSVelocity * v;
                modelPosition += speed * (float)_gameTime.ElapsedGameTime.TotalMilliseconds;
            }
            else if (!isAimDownSight && Vector3.Distance(modelPosition, originalModelPosition) > .5f)
            {
                // Move back to the original position
                d = .06f;
                Vector3 returnVelocity = originalModelPosition - modelPosition;
                returnVelocity.Normalize();

                Vector3 speed = returnVelocity * d;
                modelPosition += speed * (float)_gameTime.ElapsedGameTime.TotalMilliseconds;
            }
        }

        /// <summary>
        /// Positive amounts add reserve ammo and negative ones remove it; no bound is applied.
        /// </summary>
        public void AdjustTotalAmmo(int amount)
        {
            TotalAmmo += amount;
        }
    }
}
