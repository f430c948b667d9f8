using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Xunit;

namespace Blockhead.Tests
{
    /// <summary>
    /// The content the build writes (stubs/ContentBuilder): every asset name the game loads,
    /// spelt as the code spells it, loads as the type the code asks for.
    /// </summary>
    [Collection("Graphics")]
    public class ContentTests
    {
        #region Asset names

        static readonly string[] textures =
        {
            "gradient", @"MenuBackgrounds\menuInsideBackground", @"MenuBackgrounds\menuOutsideBackground",
            @"MenuBackgrounds\storeBackground", @"Textures\InventoryScreen", "Textures/InventoryScreen",
            "Textures/Menuline", @"Textures\BlackFade", @"Textures\hurtFade", @"Textures\Controls",
            @"Textures\Crosshair", @"Textures\HUD", @"Textures\citations",
            @"Textures\tutorial\slide1", @"Textures\tutorial\slide2", @"Textures\tutorial\slide3",
            @"Textures\tutorial\slide4", @"Textures\tutorial\slide5",
            @"WeaponBios\aablBio", @"WeaponBios\atec70Bio", @"WeaponBios\batBio", @"WeaponBios\combatknifeBio",
            @"WeaponBios\dualpistolasBio", @"WeaponBios\ironrainBio", @"WeaponBios\macheteBio",
            @"WeaponBios\nailbatBio", @"WeaponBios\nailgunBio", @"WeaponBios\at12Bio", @"WeaponBios\atec50Bio",
            @"WeaponBios\boltshotBio", @"WeaponBios\deagleBio", @"WeaponBios\eliminatorBio", @"WeaponBios\g18Bio",
            @"WeaponBios\prosecutorBio", @"WeaponBios\vectorBio",
        };

        static readonly string[] fonts = { "gamefont", "menufont" };

        static readonly string[] soundEffects =
        {
            @"gameSounds\music\Wave_sound", @"gameSounds\other\pickup",
            @"gameSounds\aablShot", @"gameSounds\at12Shot", @"gameSounds\atec50Shot", @"gameSounds\atec70Shot",
            @"gameSounds\boltshotShot", @"gameSounds\deagleShot", @"gameSounds\dualPistolasShot",
            @"gameSounds\eliminatorShot", @"gameSounds\g18Shot", @"gameSounds\ironrainShot",
            @"gameSounds\nailgunShot", @"gameSounds\prosecutorShot", @"gameSounds\vectorShot",
            @"gameSounds\batHit", @"gameSounds\knifeHit", @"gameSounds\meleeMiss",
            @"gameSounds\other\aablreload", @"gameSounds\other\at12reload", @"gameSounds\other\boltShotreload",
            @"gameSounds\other\deaglereload", @"gameSounds\other\eliminatorreload",
            @"gameSounds\other\ironrainreload", @"gameSounds\other\prosecutorreload",
        };

        static readonly string[] songs =
        {
            @"Sounds\Quarantine_Menu1", @"gameSounds\music\homeSong", @"gameSounds\music\natureMask",
        };

        static readonly string[] effects = { @"Effects\CartoonEffect", @"Effects\PostprocessEffect" };

        static readonly string[] models =
        {
            @"Models\Level\Farm\FarmLevel", @"Models\Level\Town\Indoors", @"Models\Level\SkyBox\OvercastSkyBox",
            @"Models\Level\Collision\FarmCollision", @"Models\Level\Collision\FarmBulletCollision",
            @"Models\Level\Collision\IndoorsCollision", @"Models\Level\Collision\IndoorsBulletCollision",
            @"Models\Level\Farm\Billboard_grassPatchLarge", @"Models\Level\Farm\Billboard_cornStalk",
            @"Models\Level\Farm\Billboard_grassPatchBush", @"Models\Level\Farm\Billboard_wheat",
            @"Models\Level\Farm\Billboard_bush",
            @"Models\Level\Farm\Resource_Wood", @"Models\Level\Farm\Resource_Iron", @"Models\Level\Farm\Resource_Glass",
            @"Models\Level\Farm\Resource_Plastic", @"Models\Level\Farm\Resource_Rubber",
            @"Models\Level\Farm\Resource_Gunpowder",
            @"Models\NPC\Zombie\ZombieNew", @"Models\NPC\Zombie\ZombieDyingNew",
            @"Models\NPC\Roach\npcRoach", @"Models\NPC\Roach\npcRoachDying",
            @"Models\Particles\Blood\Blood01", @"Models\Particles\Blood\Blood02", @"Models\Particles\Rain\drop",
            @"Models\Projectiles\Nail\Nail", @"Models\Projectiles\Brick\Brick",
            @"Models\Weapons\Eliminator\EliminatorWHandsShooting", @"Models\Weapons\Eliminator\EliminatorWHandsReloading",
            @"Models\Weapons\BoltShot\BoltShotWHandsShooting", @"Models\Weapons\BoltShot\BoltShotWHandsReloading",
            @"Models\Weapons\AT12\AT12WHandsShooting", @"Models\Weapons\AT12\AT12WHandsReloading",
            @"Models\Weapons\Persecutor\PersecutorWHandsShooting", @"Models\Weapons\Persecutor\PersecutorWHandsReloading",
            @"Models\Weapons\G18\G18WHandsShooting", @"Models\Weapons\G18\G18WHandsReloading",
            @"Models\Weapons\DesertEagle\DesertEagleWHandsShooting", @"Models\Weapons\DesertEagle\DesertEagleWHandsReloading",
            @"Models\Weapons\Vector\VectorWHandsShooting", @"Models\Weapons\Vector\VectorWHandsReloading",
            @"Models\Weapons\AlienGunV1\AlienGunV1WHandsShooting", @"Models\Weapons\AlienGunV1\AlienGunV1WHandsReloading",
            @"Models\Weapons\AlienGun\AlienGunWHandsShooting", @"Models\Weapons\AlienGun\AlienGunWHandsReloading",
            @"Models\Weapons\Nailgun\NailgunWHandsShooting", @"Models\Weapons\Nailgun\NailgunWHandsReloading",
            @"Models\Weapons\DualPistolas\DualPistolasWHandsShooting", @"Models\Weapons\DualPistolas\DualPistolasWHandsReloading",
            @"Models\Weapons\AABL\AABLWHandsShooting", @"Models\Weapons\AABL\AABLWHandsReloading",
            @"Models\Weapons\IronRain\IronRainWHandsShooting", @"Models\Weapons\IronRain\IronRainWHandsReloading",
            @"Models\Weapons\Machete\MacheteWHands", @"Models\Weapons\BaseballBat\BaseballBatWHands",
            @"Models\Weapons\CombatKnife\CombatKnifeWHands", @"Models\Weapons\NailBat\NailBatWHands",
            @"Models\Weapons\Fists\Fists",
        };

        #endregion

        readonly GraphicsFixture fixture;

        public ContentTests(GraphicsFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void EveryAssetTheGameLoadsLoads()
        {
            ContentManager content = new ContentManager(fixture.Game.Services, "Content");
            List<string> failures = new List<string>();
            try
            {
                LoadAll<Texture2D>(content, textures, failures);
                LoadAll<SpriteFont>(content, fonts, failures);
                LoadAll<SoundEffect>(content, soundEffects, failures);
                LoadAll<Song>(content, songs, failures);
                LoadAll<Effect>(content, effects, failures);
                LoadAll<Model>(content, models, failures);
            }
            finally
            {
                content.Unload();
            }
            Assert.True(failures.Count == 0, failures.Count + " assets failed to load:\n" + string.Join("\n", failures));
        }

        static void LoadAll<T>(ContentManager content, string[] names, List<string> failures)
        {
            foreach (string name in names)
            {
                try
                {
                    Assert.NotNull(content.Load<T>(name));
                }
                catch (Exception e)
                {
                    failures.Add(typeof(T).Name + " " + name + ": " + e.GetBaseException().Message);
                }
            }
        }
    }
}
