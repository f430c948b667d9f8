/*
 * Holds the player's camera, inventory, two weapon slots, health, money and run statistics, and
 * resolves attacks. Attack sorts enemies nearest first and spends ammo. Then, for each pellet, it
 * casts a jittered ray against the obstacle mesh, leaves a decal and damages the first qualifying
 * enemy (every qualifying enemy for the AABL), paying kill rewards through AdjustMoney.
 * AdjustMoney and AdjustHealth clamp at zero. Weapon slots are filled or swapped by
 * AddOrReplaceWeapon and SwitchWeapons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using BoxCollider;


namespace Blockhead
{
    public class Player : GameObject
    {
        public CollisionCameraPerson camera;
        public Inventory inventory;
        public Weapon activeWeapon;
        public Weapon secondaryWeapon;

        public bool invulnerable = false;
        public float invulnerableStartTime;

        private int health = 100;
        public int Health { get { return health; } set { health = value; } }
        public int maxHealth = 100;

        /// <summary>
        /// Starts at 1500; AdjustMoney keeps it from going below zero.
        /// </summary>
        private int money = 1500;
        public int Money { get { return money; } set { money = value; } }
        public bool isAlive = true;

        // Outside Random
        Random r = new Random();

        /// <summary>
        /// Aim offset added to the near-plane normal. Attack jitters it for each pellet and then
        /// restores it from the copy below, so the spread never builds up across pellets.
        /// </summary>
        private Vector3 nearNormalOffsetDown = new Vector3(0, 0.025f, 0);
        private Vector3 nearNormalOffsetDownOriginal = new Vector3(0, 0.025f, 0);

        /// <summary>
        /// Run statistics; this class only increments zombiesKilled.
        /// </summary>
        public int waveReached;
        public int zombiesKilled;
        public int resourcesCollected;

        public Player(Viewport viewport, Vector3 position)
        {
            // The camera starts at the given position and targets a point offset by (-20, -5, -70)
            // from it, with a quarter-pi field of view and the viewport's aspect ratio.
            camera = new CollisionCameraPerson(position, new Vector3(position.X - 20, position.Y - 5, position.Z - 70), 1 * (float)Math.PI / 4, viewport.AspectRatio, 250, 380, 50, 360, 1, 1300, 250, 1000);
            inventory = new Inventory();
        }

        public void Attack(List<NPC> enemies, Queue<Decal> decals, GameTime gameTime, ContentManager content, CollisionMesh obsticles, Viewport viewPort, List<ParticleSystem> emitters, Queue<Particle> useableParticles)
        {
            int shotsFired = 0;

            if (enemies != null)
            {
                // Sorted nearest first, so the break after a hit lands on the closest enemy. The
                // sort builds a new list and leaves the caller's list unchanged.
                enemies = enemies.OrderBy(p => Vector3.Distance(p.modelPosition, this.camera.world.Translation)).ToList();
            }
            // The shot sound and the ammo use happen once per call, however many pellets
            // shotsPerRound fires.
            if (activeWeapon.shotSound != null)
            {
                activeWeapon.shotSound.Play();
            }

            //for Prosecutor
            if (activeWeapon.weaponName == WEAPONNAME.Prosecutor)
                activeWeapon.AmmoLeftInClip = 0;
            //does not decrease for -1
            else if (activeWeapon.AmmoLeftInClip != -1)
            {
                activeWeapon.AmmoLeftInClip--;
            }

            float distance = 0, hitDistance = 0;
            // Without an obstacle mesh no pellet loop runs at all, so there are no decals and no
            // damage, melee included.
            if (obsticles != null)
            {
                while (shotsFired < activeWeapon.shotsPerRound)
                {
                    float obstacleDistance;
                    Vector3 hitPoint, hitNormal;
                    // Next(-99, 99) yields -99..98, so the X jitter ranges from -4.95 to 4.9 and
                    // the Y jitter from -0.99 to 0.98 before scaling by the weapon's accuracy.
                    float enforcedAccuracyX = (r.Next(-99, 99) / 20f);
                    float enforcedAccuracyY = (r.Next(-99, 99) / 100f);
                    nearNormalOffsetDown.X += enforcedAccuracyX * activeWeapon.accuracy;
                    nearNormalOffsetDown.Y += enforcedAccuracyY * activeWeapon.accuracy;
                    //Note: gets the near plane normal and converts it to a ray with a long magnitude, to imitate a shooting ray
                    Vector3 rayShot = ((Vector3.Normalize(this.camera.frustum.Near.Normal)) + nearNormalOffsetDown) * -10000000f;

                    // pointHit and obstacleDistance describe the nearest obstacle on the shot;
                    // they are used below to stop hits through walls.
                    bool pointHit = obsticles.PointIntersect(this.camera.world.Translation, this.camera.world.Translation + rayShot, out obstacleDistance, out hitPoint, out hitNormal);

                    //Decal
                    if (activeWeapon.decalPath != "" && hitPoint != this.camera.world.Translation)
                    {
                        // Skipped when the weapon has no decal path or hitPoint equals the camera
                        // position. The queue keeps at most 30 decals, dropping the oldest when
                        // the 31st arrives.
                        decals.Enqueue(new Decal(hitPoint, this.camera.world.Translation, content, activeWeapon.decalPath, true));
                        if (decals.Count > 30)
                        {
                            decals.Dequeue();
                        }
                    }

                    if (enemies != null)
                    {
                        foreach (NPC enemy in enemies)
                        {
                            // Dead enemies are skipped, so each kill is rewarded only once.
                            if (!enemy.isAlive)
                                continue;
                            bool damageGiven = false;

                            Vector3 enemyVect = enemy.modelPosition - this.camera.world.Translation;
                            enemyVect.Normalize();
                            // Dot product of the unit direction to the enemy with the camera's
                            // forward vector; a value above zero means the enemy is in the front
                            // half-space.
                            float facingAngle = Vector3.Dot(enemyVect, this.camera.world.Forward);

                            if (activeWeapon.weaponType == WEAPONTYPE.Melee)
                            {
                                //if the enemy is in range and in front, attack the enemy
                                if (Vector3.Distance(this.camera.world.Translation, enemy.modelPosition) < activeWeapon.meleeDistance && facingAngle > 0)
                                {
                                    enemy.AdjustHealth(-activeWeapon.Damage);
                                    damageGiven = true;
                                    //for particle system
                                    if (emitters != null)
                                        emitters.Add(new ParticleSystem(content, viewPort, useableParticles, new Vector3(enemy.modelPosition.X, 600f, enemy.modelPosition.Z), 5, 12, 1000, this.camera.world.Translation - enemy.modelPosition, new Vector3(0, -0.007f, 0), activeWeapon.splashAmount));
                                }
                            }
                            #region Zombie Shooting

                            else
                            {
                                // Ray test against the enemy's collision box; -1 means a miss.
                                int rayHit = enemy.collisionbox.RayIntersect(this.camera.world.Translation, rayShot, ref distance, ref hitDistance);
                                // A hit counts when no obstacle was struck or when the obstacle
                                // lies farther away than the enemy, e.g. a wall at 400 blocks an
                                // enemy at 500.
                                float enemyDist = Vector3.Distance(enemy.modelPosition, this.camera.world.Translation);
                                //if there is a hit from the gun shot and no obsticle is closer than the enemy
                                if (rayHit != -1 && (pointHit == false || obstacleDistance > enemyDist))
                                {
                                    enemy.AdjustHealth(-activeWeapon.Damage);
                                    damageGiven = true;
                                    //for custom particles
                                    if (emitters != null)
                                        emitters.Add(new ParticleSystem(content, viewPort, useableParticles, new Vector3(enemy.modelPosition.X, (enemy.npcType == NPCTYPE.Zombie ? 600f : 250f), enemy.modelPosition.Z), 5, 12, 1000, this.camera.world.Translation - enemy.modelPosition, new Vector3(0, -0.007f, 0), activeWeapon.splashAmount));
                                }
                            }
                            #endregion

                            //cash for kill
                            if (!enemy.isAlive)
                            {
                                // Checked after damage is applied, so only an enemy killed by this
                                // pellet pays its cashForKill.
                                AdjustMoney(enemy.cashForKill);
                                zombiesKilled++;
                            }

                            //when an enemy is hit, play the hit sound
                            if (damageGiven)
                            {
                                if (activeWeapon.secondarySound != null)
                                {
                                    activeWeapon.secondarySound.Play();
                                }
                                //exit for loop for non-continuous firing weapons
                                if (activeWeapon.weaponName != WEAPONNAME.AABL)
                                {
                                    // Other weapons stop at the first enemy damaged by each
                                    // pellet; the AABL carries on through every enemy it hits.
                                    break;
                                }
                            }
                        }
                    }
                    // Restore the un-jittered aim before the next pellet.
                    nearNormalOffsetDown = nearNormalOffsetDownOriginal;
                    shotsFired++;
                }
            }
        }

        public void AdjustMoney(int amount)
        {
            // Only the lower bound is enforced, e.g. 100 plus -250 ends at 0.
            Money += amount;

            if (Money <= 0)
                Money = 0;
        }
        public void AdjustHealth(int amount)
        {
            // Health is floored at 0, which also sets isAlive to false. Any positive result sets
            // isAlive back to true, and maxHealth is not applied here.
            Health += amount;

            if (Health <= 0)
            {
                isAlive = false;
                Health = 0;

            }
            else
            {
                isAlive = true;

            }
        }

        public void SwitchWeapons()
        {
            // Swaps the two slots; if the secondary slot is null, activeWeapon becomes null.
            Weapon weapToHold = activeWeapon;
            activeWeapon = secondaryWeapon;
            secondaryWeapon = weapToHold;
        }


        public void AddOrReplaceWeapon(Weapon weapon)
        {
            
            // With both slots full, the new weapon replaces the active one and the old active
            // weapon is dropped. With only the active slot filled, it goes into secondary. With no
            // active weapon, it becomes active even if secondary is set. Each path grants five
            // clips of ammo, e.g. 150 for a 30-round clip.
            if (activeWeapon != null)
            {
                if (secondaryWeapon != null)
                {
                    //Replaces active weapon
                    this.activeWeapon = weapon;
                    weapon.AdjustTotalAmmo(weapon.ClipSize * 5);                        

                }
                else //Or, just adds it
                {
                    this.secondaryWeapon = weapon;
                    weapon.AdjustTotalAmmo(weapon.ClipSize * 5);
                }
            }
            else
            {
                this.activeWeapon = weapon;
                weapon.AdjustTotalAmmo(weapon.ClipSize * 5);                

            }
        }
        
    }
}
