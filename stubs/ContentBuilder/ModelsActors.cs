// Stand-in for the game's animated art (zombie, roach and the held weapons with hands):
// placeholder boxes with rigid "Take 001" clips of the CustomModelAnimation layout.
using System;
using System.Collections.Generic;

namespace ContentBuilder
{
    public static partial class ModelBuilder
    {
        #region NPCs

        /// <summary>
        /// NPCs are drawn at y = 250 with the ground at y = 50, so their feet are at y = -200; they
        /// face +Z. The dying model has the same bones as the living one, because its clip is
        /// played on the living model.
        /// </summary>
        static void AddNpcs(Dictionary<string, ModelDef> models)
        {
            ModelDef zombie = Zombie();
            zombie.SetClip(0.6, (bone, t) => ZombieRun(bone, t));
            models["Models/NPC/Zombie/ZombieNew"] = zombie;
            ModelDef zombieDying = Zombie();
            zombieDying.SetClip(1.0, (bone, t) => ZombieFall(bone, t));
            models["Models/NPC/Zombie/ZombieDyingNew"] = zombieDying;

            ModelDef roach = Roach();
            roach.SetClip(0.6, (bone, t) => RoachRun(bone, t));
            models["Models/NPC/Roach/npcRoach"] = roach;
            ModelDef roachDying = Roach();
            roachDying.SetClip(1.0, (bone, t) => RoachFall(bone, t));
            models["Models/NPC/Roach/npcRoachDying"] = roachDying;
        }

        /// <summary>
        /// Bones: 1 body, 2 head, 3 and 4 arms reaching forward, 5 and 6 legs; 500 tall.
        /// </summary>
        static ModelDef Zombie()
        {
            ModelDef def = new ModelDef();
            Box(def.AddMesh("Body", "ZombieClothes"), new V(-90, 20, -45), new V(90, 200, 45));
            Box(def.AddMesh("Head", "ZombieSkin"), new V(-55, 200, -50), new V(55, 300, 50));
            Box(def.AddMesh("ArmLeft", "ZombieSkin"), new V(90, 140, -20), new V(130, 190, 190));
            Box(def.AddMesh("ArmRight", "ZombieSkin"), new V(-130, 140, -20), new V(-90, 190, 190));
            Box(def.AddMesh("LegLeft", "ZombieClothes"), new V(15, -200, -30), new V(75, 20, 30));
            Box(def.AddMesh("LegRight", "ZombieClothes"), new V(-75, -200, -30), new V(-15, 20, 30));
            return def;
        }

        static float[] ZombieRun(int bone, double t)
        {
            double phase = 2 * Math.PI * t;
            float[] bob = Translation(0, (float)(15 * (1 - Math.Cos(2 * phase)) / 2), 0);
            double swing = Math.Sin(phase);
            switch (bone)
            {
                case 3: return Mul(About(new V(0, 165, 0), RotationX(0.15 * swing)), bob);
                case 4: return Mul(About(new V(0, 165, 0), RotationX(-0.15 * swing)), bob);
                case 5: return Mul(About(new V(0, 20, 0), RotationX(-0.45 * swing)), bob);
                case 6: return Mul(About(new V(0, 20, 0), RotationX(0.45 * swing)), bob);
                default: return bob;
            }
        }

        /// <summary>
        /// Falls backwards about the feet, arms dropping along the body, ending flat on the ground.
        /// </summary>
        static float[] ZombieFall(int bone, double t)
        {
            float[] fall = Mul(About(new V(0, -200, 0), RotationX(-Math.PI / 2 * t * t)), Translation(0, (float)(45 * t), 0));
            if (bone == 3 || bone == 4)
            {
                return Mul(About(new V(0, 165, 0), RotationX(Math.PI / 2 * t)), fall);
            }
            return fall;
        }

        /// <summary>
        /// Bones: 1 body, 2 head, 3 and 4 legs; a flat box with its feet on the ground.
        /// </summary>
        static ModelDef Roach()
        {
            ModelDef def = new ModelDef();
            Box(def.AddMesh("Body", "Roach"), new V(-100, -170, -150), new V(100, -90, 130));
            Box(def.AddMesh("Head", "Roach"), new V(-60, -165, 130), new V(60, -105, 210));
            Box(def.AddMesh("LegsLeft", "Roach"), new V(100, -200, -120), new V(160, -160, 100));
            Box(def.AddMesh("LegsRight", "Roach"), new V(-160, -200, -120), new V(-100, -160, 100));
            return def;
        }

        static float[] RoachRun(int bone, double t)
        {
            double phase = 2 * Math.PI * t;
            float[] bob = Translation(0, (float)(8 * Math.Abs(Math.Sin(phase))), 0);
            float step = (float)(25 * Math.Sin(phase));
            switch (bone)
            {
                case 3: return Translation(0, 0, step);
                case 4: return Translation(0, 0, -step);
                default: return bob;
            }
        }

        /// <summary>
        /// Rolls onto its back about its middle, legs up.
        /// </summary>
        static float[] RoachFall(int bone, double t)
        {
            return Mul(About(new V(0, -130, 0), RotationZ(Math.PI * t * t)), Translation(0, (float)(60 * Math.Sin(Math.PI * t)), 0));
        }

        #endregion

        #region Weapons

        // The held weapon is drawn with the view of the camera it was made with, at the eye plus
        // (15, -50, -60), turned so model -Z is the view direction: there a model point p shows
        // at about view (30.9 + p.X, -46.2 + p.Y) at depth 56.9 - p.Z. The guns' rear end sits at
        // (-20, 42, 22), i.e. depth 35 in the lower right above the HUD, pointing at the centre.

        static readonly V GunRear = new V(-20, 42, 22);
        static readonly V Grip = new V(-18, 37, 18);

        /// <summary>
        /// Every gun's shooting and reloading model (the same bones: 1 gun, 2 hands), the melee
        /// weapons and the fists.
        /// </summary>
        static void AddWeapons(Dictionary<string, ModelDef> models)
        {
            AddGun(models, "Eliminator", 22, 4, "Metal", false);
            AddGun(models, "BoltShot", 70, 4, "Metal", false);
            AddGun(models, "AT12", 55, 5, "Metal", false);
            AddGun(models, "Persecutor", 55, 7, "Metal", false);
            AddGun(models, "G18", 20, 4, "Metal", false);
            AddGun(models, "DesertEagle", 26, 5, "Metal", false);
            AddGun(models, "Vector", 35, 7, "Metal", false);
            AddGun(models, "AlienGunV1", 45, 8, "Alien", false);
            AddGun(models, "Nailgun", 30, 8, "Plastic", false);
            AddGun(models, "DualPistolas", 22, 4, "Metal", true);
            AddGun(models, "AABL", 60, 10, "Metal", false);
            AddGun(models, "IronRain", 60, 9, "Iron", false);
            AddGun(models, "AlienGun", 50, 9, "Alien", false);

            AddMelee(models, "Machete", "Metal", 12, 40, 1.2f, 6);
            AddMelee(models, "BaseballBat", "Wood", 20, 45, 5, 5);
            AddMelee(models, "CombatKnife", "Metal", 10, 20, 1.2f, 4);
            AddMelee(models, "NailBat", "Wood", 20, 45, 5, 5);

            ModelDef fists = new ModelDef();
            BoxAt(fists.AddMesh("FistRight", "Skin"), -16, 40, 10, 5, 5, 7);
            BoxAt(fists.AddMesh("FistLeft", "Skin"), -45.8f, 40, 10, 5, 5, 7);
            fists.SetClip(0.4, (bone, t) =>
            {
                float k = (float)Math.Sin(Math.PI * t);
                return bone == 1 ? Translation(8 * k, 6 * k, -28 * k) : Identity();
            });
            models["Models/Weapons/Fists/Fists"] = fists;
        }

        /// <summary>
        /// A gun of length l and thickness th with a grip and the hand holding it (a second hand
        /// under long barrels); dual adds the mirror image on the left. Shooting is a 0.3 s recoil,
        /// reloading a 1 s dip.
        /// </summary>
        static void AddGun(Dictionary<string, ModelDef> models, string name, float l, float th, string texture, bool dual)
        {
            foreach (bool reload in new[] { false, true })
            {
                ModelDef def = new ModelDef();
                Mesh gun = def.AddMesh("Gun", texture);
                Mesh hands = def.AddMesh("Hands", "Skin");
                float[][] sides = dual ? new[] { Identity(), new float[] { -1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, -61.8f, 0, 0, 1 } } : new[] { Identity() };
                float x = GunRear.X, under = GunRear.Y - th / 2, z = GunRear.Z;
                foreach (float[] m in sides)
                {
                    Box(gun, new V(x - th / 2, under, z - l), new V(x + th / 2, under + th, z), false, m);
                    Box(gun, new V(x - 1.5f, under - 9, z - 7), new V(x + 1.5f, under, z - 2), false, m);
                    Box(hands, new V(x - 3.5f, under - 12, z - 9), new V(x + 3.5f, under - 3, z - 1), false, m);
                    if (l > 30)
                    {
                        Box(hands, new V(x - 4, under - 6, z - 5 - l * 0.6f), new V(x + 4, under, z + 5 - l * 0.6f), false, m);
                    }
                }
                if (reload)
                {
                    def.SetClip(1.0, (bone, t) =>
                    {
                        double k = Math.Sin(Math.PI * t);
                        return Mul(About(GunRear, RotationX(-0.3 * k)), Translation(0, (float)(-8 * k), 0));
                    });
                }
                else
                {
                    def.SetClip(0.3, (bone, t) =>
                    {
                        double k = t < 0.2 ? t / 0.2 : (1 - t) / 0.8;
                        return Mul(About(GunRear, RotationX(0.12 * k)), Translation(0, 0, (float)(5 * k)));
                    });
                }
                models["Models/Weapons/" + name + "/" + name + (reload ? "WHandsReloading" : "WHandsShooting")] = def;
            }
        }

        /// <summary>
        /// A melee weapon held at the grip, leaning forward and left: a handle of length handle, a
        /// head (blade or barrel) of length head, width and depth; the nail bat adds nails. One
        /// model serves both states; its clip is a 0.4 s swing.
        /// </summary>
        static void AddMelee(Dictionary<string, ModelDef> models, string name, string texture, float handle, float head, float width, float depth)
        {
            float[] place = Mul(RotationX(-0.9), RotationZ(0.35), Translation(Grip.X, Grip.Y, Grip.Z));
            ModelDef def = new ModelDef();
            Mesh weapon = def.AddMesh("Weapon", texture);
            BoxAt(weapon, 0, handle / 2, 0, 3, handle, 3, place);
            BoxAt(weapon, 0, handle + head / 2, -depth / 4, width, head, depth, place);
            Mesh hands = def.AddMesh("Hands", "Skin");
            BoxAt(hands, 0, 4, 0, 5, 6, 5, place);
            if (name == "NailBat")
            {
                Mesh nails = def.AddMesh("Nails", "Metal");
                for (int i = 0; i < 4; i++)
                {
                    BoxAt(nails, 0, handle + 10 + i * 9, 0, width + 6, 1, 1, place);
                }
            }
            def.SetClip(0.4, (bone, t) =>
            {
                double k = Math.Sin(Math.PI * t);
                return Mul(About(Grip, Mul(RotationX(-1.0 * k), RotationZ(0.5 * k))), Translation(0, 0, (float)(-10 * k)));
            });
            models["Models/Weapons/" + name + "/" + name + "WHands"] = def;
        }

        #endregion
    }
}
