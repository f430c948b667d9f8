using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CustomModelAnimation;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;
using static Blockhead.Tests.ScreenDriver;

namespace Blockhead.Tests
{
    /// <summary>
    /// The gameplay jobs (start, outdoors, pause, home, death) played through the real screens on
    /// an initialised ScreenManager with the built content, frame by frame at 1/60 s, with pad
    /// states set by hand.
    /// </summary>
    [Collection("Graphics")]
    public class GameplayTests
    {
        readonly GraphicsFixture fixture;
        static readonly TimeSpan Step = TimeSpan.FromTicks(TimeSpan.TicksPerSecond / 60);
        TimeSpan clock = TimeSpan.FromSeconds(100);

        public GameplayTests(GraphicsFixture fixture)
        {
            this.fixture = fixture;
        }

        #region Helpers

        GameTime Tick()
        {
            clock += Step;
            return new GameTime(clock, Step);
        }

        ScreenManager NewManager()
        {
            ScreenManager manager = new ScreenManager(fixture.Game);
            manager.Initialize();
            return manager;
        }

        /// <summary>Runs whole frames: update, then draw.</summary>
        void RunFrames(ScreenManager manager, int count)
        {
            for (int i = 0; i < count; i++)
            {
                GameTime time = Tick();
                manager.Update(time);
                manager.Draw(time);
            }
        }

        /// <summary>Runs frames until done holds, at most maxFrames.</summary>
        void RunUntil(ScreenManager manager, Func<bool> done, int maxFrames = 120)
        {
            for (int i = 0; i < maxFrames && !done(); i++)
            {
                RunFrames(manager, 1);
            }
            Assert.True(done());
        }

        /// <summary>A new farm game for player one, past its first frame.</summary>
        ClassicGameplayScreen StartGame(out ScreenManager manager)
        {
            manager = NewManager();
            ClassicGameplayScreen game = new ClassicGameplayScreen(0, 0, 0);
            manager.AddScreen(game, PlayerIndex.One);
            RunFrames(manager, 1);
            return game;
        }

        static T Find<T>(ScreenManager manager) where T : GameScreen
        {
            return manager.GetScreens().OfType<T>().SingleOrDefault();
        }

        #endregion

        [Fact]
        public void StartSurvival_ForSignedInPlayerOne_LoadsTheFarmThroughTheLoadingScreen()
        {
            ScreenManager manager = NewManager();
            MainMenuScreen main = new MainMenuScreen();
            manager.AddScreen(main, null);

            main.HandleInput(Pad(Buttons.A));                // Start Survival
            Assert.IsType<LoadingScreen>(Top(manager));

            RunUntil(manager, () => Find<ClassicGameplayScreen>(manager) != null);
            ClassicGameplayScreen game = Find<ClassicGameplayScreen>(manager);
            Assert.Single(manager.GetScreens());
            Assert.Equal(PlayerIndex.One, game.ControllingPlayer);
            Assert.NotNull(Field(game, "map"));
            Assert.NotNull(Field(game, "player"));
        }

        [Fact]
        public void RightBumperAtTheDoor_BetweenWaves_EntersHome()
        {
            ScreenManager manager;
            ClassicGameplayScreen game = StartGame(out manager);

            game.HandleInput(Pad(Buttons.RightShoulder));    // a new game starts at the door
            Assert.IsType<LoadingScreen>(Top(manager));

            RunUntil(manager, () => Find<IndoorGameplayScreen>(manager) != null);
            Assert.Single(manager.GetScreens());
            Assert.Same(Field(game, "player"), Field(Find<IndoorGameplayScreen>(manager), "tempPlayer"));
        }

        [Fact]
        public void Wave_SpawnsEnemies_AndEndsOnlyOnceEveryDeathAnimationHasFinished()
        {
            ScreenManager manager;
            ClassicGameplayScreen first = StartGame(out manager);
            manager.RemoveScreen(first);
            // Coming out of the house, as the home screen's exit does.
            ClassicGameplayScreen game = new ClassicGameplayScreen(
                new GameState((Player)Field(first, "player"), new WaveManager(), GAMESTATE.Inside), 1, false, false);
            manager.AddScreen(game, PlayerIndex.One);

            game.Update(Tick(), false, false);               // wave 1 announced
            clock += TimeSpan.FromSeconds(5);
            game.Update(Tick(), false, false);               // and spawned after the 5 s pause
            WaveManager wave = (WaveManager)Field(game, "waveManager");
            List<NPC> enemies = (List<NPC>)Field(game, "Enemies");
            Assert.Equal(1, wave.wave);
            Assert.Equal(wave.maxEnemiesOnMap / 2, enemies.Count);
            Assert.Equal(GAMESTATE.Outside, Field(game, "gameState"));

            game.HandleInput(Pad(Buttons.RightShoulder));    // no way home while the wave runs
            Assert.Same(game, Top(manager));

            enemies.ForEach(e => e.AdjustHealth(-100000));
            game.Update(Tick(), false, false);
            Assert.Equal(GAMESTATE.Outside, Field(game, "gameState"));   // dead, still falling

            int frames = 0;
            while (frames++ < 120 && (GAMESTATE)Field(game, "gameState") == GAMESTATE.Outside)
            {
                game.Update(Tick(), false, false);
            }
            Assert.Equal(GAMESTATE.InTransission, Field(game, "gameState"));
            Assert.All(enemies, e => Assert.True(e.deathAnimationComplete));
            Assert.Equal(wave.maxEnemiesOnMap / 2, enemies.Count);       // no respawn after the wave
        }

        [Fact]
        public void RightTrigger_HurtsTheEnemyInFront_UsingARound_AndXReloadsFromTheReserve()
        {
            ScreenManager manager;
            ClassicGameplayScreen game = StartGame(out manager);
            Player player = (Player)Field(game, "player");
            Weapon gun = (Weapon)Field(game, "Eliminator");
            player.AddOrReplaceWeapon(gun);                  // bought: five clips in reserve
            player.SwitchWeapons();
            for (int i = 0; i < 150; i++)
            {
                game.Update(Tick(), false, false);
                game.HandleInput(Pad(Buttons.None));         // the player drops onto the ground
            }
            Vector3 eye = player.camera.world.Translation;
            Vector3 front = eye + player.camera.world.Forward * 600;
            NPC zombie = new NPC(fixture.Game.Content, fixture.GraphicsDevice.Viewport, null, @"Models\NPC\Zombie\ZombieNew",
                @"Models\NPC\Zombie\ZombieDyingNew", NPCTYPE.Zombie, new Vector3(front.X, 250, front.Z), eye, 0, 100, 500, 600, 4, 1050, 100);
            zombie.Update(Tick(), null, eye);                // standing, as a wave's update leaves it
            ((List<NPC>)Field(game, "Enemies")).Add(zombie);

            game.HandleInput(Pad(Buttons.RightTrigger));
            Assert.Equal(100 - gun.Damage, Field(zombie, "health"));
            Assert.Equal(gun.ClipSize - 1, gun.AmmoLeftInClip);

            for (int i = 0; i < 120 && gun.playingRigidAnimation; i++)
            {
                game.Update(Tick(), false, false);
                game.HandleInput(Pad(Buttons.None));         // the shot's animation plays out
            }
            int reserve = gun.TotalAmmo;
            game.HandleInput(Pad(Buttons.X));
            Assert.Equal(gun.ClipSize, gun.AmmoLeftInClip);
            Assert.Equal(reserve - 1, gun.TotalAmmo);
        }

        [Fact]
        public void Zombie_OnARootClip_DrawsEveryMeshWithTheSameCorrection()
        {
            ScreenManager manager;
            ClassicGameplayScreen game = StartGame(out manager);
            // Loaded through the screen's content, so the model already carries the toon effects.
            NPC zombie = new NPC((ContentManager)Field(game, "tempcontent"), fixture.GraphicsDevice.Viewport, null, @"Models\NPC\Zombie\ZombieNew",
                @"Models\NPC\Zombie\ZombieDyingNew", NPCTYPE.Zombie, Vector3.Zero, Vector3.Forward, 0, 100, 500, 600, 4, 1050, 100);
            Matrix root = Matrix.CreateTranslation(10, 20, 30);
            zombie.rigidRootPlayer = new RootAnimationPlayer();
            zombie.rigidRootPlayer.StartClip(new ModelAnimationClip(TimeSpan.FromSeconds(1), new List<Keyframe> { new Keyframe(0, TimeSpan.Zero, root) }));

            zombie.DrawRigidAnimationModel(Matrix.Identity, Matrix.Identity, zombie.rigidPlayer, zombie.rigidRootPlayer, zombie.npcType, ANIMATIONTYPE.Game, Vector3.Zero, false, "Toon");

            Matrix correction = root * Matrix.CreateRotationX(MathHelper.ToRadians(90)) * Matrix.CreateRotationZ(MathHelper.ToRadians(270)) * Matrix.CreateScale(.1f);
            Matrix[] bones = zombie.rigidPlayer.GetBoneTransforms();
            Assert.True(zombie.model.Meshes.Count > 1);
            foreach (ModelMesh mesh in zombie.model.Meshes)
            {
                Vector3 expected = Vector3.Transform(new Vector3(100, 200, 300), correction * bones[mesh.ParentBone.Index]);
                Vector3 drawn = Vector3.Transform(new Vector3(100, 200, 300), mesh.Effects[0].Parameters["World"].GetValueMatrix());
                Assert.True(Vector3.Distance(expected, drawn) < 0.01f, mesh.Name + ": " + drawn + " != " + expected);
            }
        }

        [Fact]
        public void LeftBumper_PicksUpTheResourcesInReach_Only()
        {
            ScreenManager manager;
            ClassicGameplayScreen game = StartGame(out manager);
            Player player = (Player)Field(game, "player");
            Vector3 eye = player.camera.world.Translation;
            Resource near = new Resource(fixture.Game.Content, new Vector3(eye.X + 300, 250, eye.Z), RESOURCETYPE.Wood);
            Resource far = new Resource(fixture.Game.Content, new Vector3(eye.X, 250, eye.Z + 500), RESOURCETYPE.Iron);
            List<Resource> resources = (List<Resource>)Field(game, "Resources");
            resources.Clear();
            resources.AddRange(new[] { near, far });

            game.HandleInput(Pad(Buttons.LeftShoulder));

            Assert.Equal(new[] { 1, 0 }, new[] { player.inventory.Wood, player.inventory.Iron });
            Assert.Equal(1, player.resourcesCollected);
            Assert.False(near.active);
            Assert.True(far.active);
        }

        [Fact]
        public void HoldingBOverASecond_DropsALoneWeaponForAThirdOfItsCost()
        {
            ScreenManager manager;
            ClassicGameplayScreen game = StartGame(out manager);
            Player player = (Player)Field(game, "player");
            Weapon pistolas = (Weapon)Field(game, "DualPistolas");
            player.activeWeapon = pistolas;                  // built at the bench from both pistols held,
            player.secondaryWeapon = null;                   // so no second weapon is left
            int money = player.Money;

            for (int i = 0; i < 62; i++)
            {
                game.Update(Tick(), false, false);
                game.HandleInput(Pad(Buttons.B));
                if (i == 30)
                {
                    Assert.Same(pistolas, player.activeWeapon);   // half a second is not enough
                }
            }

            Assert.Equal(money + pistolas.Cost / 3, player.Money);
            Assert.Equal(WEAPONNAME.Fists, player.activeWeapon.weaponName);
            Assert.Null(player.secondaryWeapon);
        }

        [Fact]
        public void Trial_EnteringHomeAfterWave8_EndsTheGameWithTheUnlockMessage()
        {
            ScreenManager manager;
            ClassicGameplayScreen game = StartGame(out manager);
            ((WaveManager)Field(game, "waveManager")).wave = 8;

            game.HandleInput(Pad(Buttons.RightShoulder));
            RunUntil(manager, () => Top(manager) is StatsMenuScreen);
            Assert.Null(Find<IndoorGameplayScreen>(manager));
            Assert.Equal(8, Field(Find<LoseScreen>(manager), "waveReached"));

            Top(manager).HandleInput(Pad(Buttons.B));
            MessageBoxScreen box = Assert.IsType<MessageBoxScreen>(Top(manager));
            Assert.StartsWith("Unlock full game to keep playing after Wave 8", (string)Field(box, "message"));
        }

        [Fact]
        public void Pause_StartOpensTheMenu_QuitGameAsksThenReturnsToTheMainMenu()
        {
            ScreenManager manager;
            ClassicGameplayScreen game = StartGame(out manager);

            game.HandleInput(Pad(Buttons.Start));
            PauseMenuScreen pause = Assert.IsType<PauseMenuScreen>(Top(manager));
            RunUntil(manager, () => pause.ScreenState == ScreenState.Active);

            pause.HandleInput(Pad(Buttons.DPadDown));
            pause.HandleInput(Pad(Buttons.A));               // Quit Game
            MessageBoxScreen box = Assert.IsType<MessageBoxScreen>(Top(manager));
            Assert.StartsWith("Are you sure you want to quit this game?", (string)Field(box, "message"));
            Assert.Contains(game, manager.GetScreens());

            box.HandleInput(Pad(Buttons.A));
            RunUntil(manager, () => Find<MainMenuScreen>(manager) != null);
            Assert.Null(Find<ClassicGameplayScreen>(manager));
            Assert.Null(Find<PauseMenuScreen>(manager));
        }

        [Fact]
        public void Home_ANearTheStoreOpensIt_ANearTheExitStartsTheNextWaveWithThePlayer()
        {
            ScreenManager manager;
            ClassicGameplayScreen outdoors = StartGame(out manager);
            Player player = (Player)Field(outdoors, "player");
            player.Money = 1234;
            manager.RemoveScreen(outdoors);
            IndoorGameplayScreen home = new IndoorGameplayScreen(
                new GameState(player, (WaveManager)Field(outdoors, "waveManager"), GAMESTATE.InTransission), 1, false, false);
            manager.AddScreen(home, PlayerIndex.One);
            RunFrames(manager, 1);

            Player inside = (Player)Field(home, "player");
            SetField(inside.camera, "eye", (Vector3)Field(home, "storeLocation"));
            home.HandleInput(Pad(Buttons.A));
            Assert.IsType<StoreScreen>(Top(manager));

            Top(manager).HandleInput(Pad(Buttons.B));        // leave the store
            RunUntil(manager, () => Top(manager) == home);
            home.HandleInput(Pad(Buttons.None));             // A released after the menu
            SetField(inside.camera, "eye", (Vector3)Field(home, "exitLocation"));
            home.HandleInput(Pad(Buttons.A));
            RunUntil(manager, () => Find<ClassicGameplayScreen>(manager) != null);

            ClassicGameplayScreen next = Find<ClassicGameplayScreen>(manager);
            Player carried = (Player)Field(next, "player");
            Assert.Equal(1234, carried.Money);
            Assert.Equal(WEAPONNAME.Fists, carried.activeWeapon.weaponName);
            Assert.Equal(GAMESTATE.NextWave, Field(next, "gameState"));
        }

        [Fact]
        public void Death_AfterTheFade_ShowsGameOverWithStats_AndRetryStartsANewGameWithTheOptions()
        {
            FieldInfo difficulty = typeof(MenuScreen).GetField("difficulty", BindingFlags.NonPublic | BindingFlags.Static);
            FieldInfo invertX = typeof(MenuScreen).GetField("invertX", BindingFlags.NonPublic | BindingFlags.Static);
            try
            {
                ScreenManager manager;
                ClassicGameplayScreen game = StartGame(out manager);
                Player player = (Player)Field(game, "player");
                player.zombiesKilled = 7;
                player.resourcesCollected = 3;
                player.AdjustHealth(-1000);

                RunFrames(manager, 10);
                Assert.Same(game, Top(manager));                         // still fading to black
                // The fade gains one step of alpha per frame; skip to its last few frames.
                SetField(game, "fadeColor", new Color(255, 255, 255, 245));
                RunUntil(manager, () => Find<StatsMenuScreen>(manager) != null);
                LoseScreen lose = Find<LoseScreen>(manager);
                StatsMenuScreen stats = Find<StatsMenuScreen>(manager);
                Assert.Equal(new object[] { 0, 7, 3, 0.5f }, new[] { Field(stats, "waveReached"), Field(stats, "zombiesKilled"), Field(stats, "resourcesCollected"), Field(stats, "difficulty") });

                difficulty.SetValue(null, 2);
                invertX.SetValue(null, 1);
                stats.HandleInput(Pad(Buttons.B));
                RunUntil(manager, () => Top(manager) == lose);
                lose.HandleInput(Pad(Buttons.DPadDown));
                lose.HandleInput(Pad(Buttons.A));                       // Retry
                RunUntil(manager, () => Find<ClassicGameplayScreen>(manager) != null);
                ClassicGameplayScreen retry = Find<ClassicGameplayScreen>(manager);
                Assert.NotSame(game, retry);
                Assert.Equal(3, Field(retry, "currentDifficulty"));
                Assert.True((bool)Field(retry, "InvertX"));
            }
            finally
            {
                difficulty.SetValue(null, 0);
                invertX.SetValue(null, 0);
            }
        }
    }
}
