/*
 * Runs the indoor home level: a first-person room where the player can shop, use the bench, sell
 * the held weapon, or walk to the exit to start the outdoor level. The constructor takes the
 * player and wave manager from a GameState. LoadContent rebuilds the player on a fresh camera,
 * creates one instance of every weapon, and swaps the carried weapons for the matching instances
 * while keeping their ammo. HandleInput reads the controlling player's gamepad each frame to move,
 * fire, reload, switch, sell and interact; Update handles pausing, music and death. Draw renders a
 * normal/depth pass and a toon scene pass, then outlines them with an edge-detect post-process
 * before drawing the HUD.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
#endregion

namespace Blockhead
{
    /// <summary>
    /// This screen implements the player's home, where the store,
    /// the work bench and the exit to the outside level can be reached.
    /// </summary>
    class IndoorGameplayScreen : GameScreen
    {
        Random r = new Random();

        SpriteBatch spriteBatch;
        /// <summary>
        /// Per-screen content manager: every asset this screen loads, including the weapon models,
        /// goes through it, and UnloadContent unloads and disposes it together.
        /// </summary>
        ContentManager tempcontent;
        Viewport _Viewport;

        /// <summary>
        /// Fade amount while another screen covers this one: Update moves it 1/32 per update toward
        /// 1 when covered and toward 0 when not, so a full fade takes 32 updates.
        /// </summary>
        float pauseAlpha;

        Player player;

        StaticModel map;

        //store
        Vector3 storeLocation = new Vector3(714, 2867, -369);
        //work bench
        Vector3 benchLocation = new Vector3(-1670, 1938, 160);
        /// <summary>
        /// Used twice: as the spawn position given to the new Player in LoadContent, and as the
        /// point the player must be near to leave the level.
        /// </summary>
        Vector3 exitLocation = new Vector3(-2100, 1840, -1000); 

        /// <summary>
        /// Distance in world units within which pressing A at the store, bench or exit acts;
        /// DrawHUD uses the same radius for its prompts, so changing it changes both.
        /// </summary>
        int clickRadius = 200;
        /// <summary>
        /// Set while another screen covers this one and cleared in HandleInput only once Start is
        /// released, so the press that closed a menu does not also drive gameplay.
        /// </summary>
        bool ignoreInputAfterMenuClose = false;


        int currentDifficulty;

        //sounds
        Song ambientMusic;

        //input options
        bool InvertX;
        bool InvertY;

        // Gameplay State
        GAMESTATE gameState = GAMESTATE.InTransission;

        //HUD
        SpriteFont gameFont;
        /// <summary>
        /// Last GameTime seen by Update; HandleInput has no GameTime parameter and reads elapsed
        /// time from here.
        /// </summary>
        GameTime _gameTime;
        HUDManager hudManager;

        //menu overlay
        bool pauseGame = false;

        // controller input variables
        private bool _weaponSwitched = true;
        /// <summary>
        /// How long the right trigger has been held this press; past one second the held weapon is
        /// sold.
        /// </summary>
        private TimeSpan holdToDropSpan = new TimeSpan(0, 0, 0);

        //wave manager
        WaveManager waveManager;

        //weapons
        Weapon Machete;
        Weapon BoltShot;
        Weapon Eliminator;
        Weapon AABL; 
        Weapon NailGun;
        Weapon AT12;
        Weapon CombatKnife;
        Weapon BaseballBat;
        Weapon NailBat;
        Weapon Prosecutor;
        Weapon G18;
        Weapon IronRain; 
        Weapon DesertEagle;
        Weapon Vector;
        Weapon DualPistolas;
        Weapon ATec70;
        Weapon ATec50;
        Weapon Fists;

        //Post Process and Cartoon Effect
        Effect postprocessEffect;
        Effect cartoonEffect;

        /// <summary>
        /// Colour result of the toon scene pass, later drawn to the back buffer through the
        /// edge-detect effect.
        /// </summary>
        RenderTarget2D sceneRenderTarget;
        /// <summary>
        /// Holds the normal/depth pass; ApplyPostprocess feeds it to the edge-detect effect as
        /// NormalDepthTexture.
        /// </summary>
        RenderTarget2D normalDepthRenderTarget;

        /// <summary>
        /// Static level geometry drawn in both render passes; here it holds only the map.
        /// </summary>
        List<GameObject> GameModels;
        /// <summary>
        /// One instance of each weapon, shared with the store and bench screens; Draw finds the
        /// active weapon in this list by reference for the normal/depth pass.
        /// </summary>
        List<Weapon> HUDWeapons;
        /// <summary>
        /// Decals passed to player.Attack and drawn in both passes; LoadContent starts it empty.
        /// </summary>
        Queue<Decal> decals;
        /// <summary>
        /// Models whose mesh effects were already replaced by toon clones; it guards against
        /// converting twice and lists the clones to dispose on unload.
        /// </summary>
        List<Model> modelsWithSwitchedEffects = new List<Model>();

        // Temp Player
        private Player tempPlayer;

        /// <summary>
        /// Takes the player and wave manager by reference from the incoming state and marks that
        /// state as Inside before copying it into gameState, so the passed GameState object is
        /// changed too.
        /// </summary>
        public IndoorGameplayScreen(GameState state, int difficulty, bool invX, bool invY)
        {
            tempPlayer = state.player;
            waveManager = state.wave;
            state._gameState = GAMESTATE.Inside;
            gameState = state._gameState;
            currentDifficulty = difficulty;
            InvertX = invX;
            InvertY = invY;
        }

        /// <summary>
        /// The order matters: the player and weapons must exist before the carried weapons are
        /// swapped, and every model must be loaded before its effects are converted to toon clones.
        /// </summary>
        public override void LoadContent()
        {
            // A new manager rather than the game's shared one, so unloading this screen frees only
            // its own assets.
            tempcontent = new ContentManager(ScreenManager.Game.Services, "Content");

            spriteBatch = new SpriteBatch(ScreenManager.GraphicsDevice);
            _Viewport = ScreenManager.GraphicsDevice.Viewport;
            gameFont = tempcontent.Load<SpriteFont>("gamefont");

            hudManager = new HUDManager(_Viewport, tempcontent);

            decals = new Queue<Decal>();
            // Instantiate Player
            player = new Player(_Viewport, exitLocation);

            // The new Player has its own camera at the exit point; the carried state is copied
            // field by field from the player handed in.
            player.inventory = tempPlayer.inventory;
            player.secondaryWeapon = tempPlayer.secondaryWeapon;
            player.activeWeapon = tempPlayer.activeWeapon;
            player.Health = tempPlayer.Health;
            player.maxHealth = tempPlayer.maxHealth;
            player.Money = tempPlayer.Money;

            player.waveReached = tempPlayer.waveReached;
            player.zombiesKilled = tempPlayer.zombiesKilled;
            player.resourcesCollected = tempPlayer.resourcesCollected;

            // All weapons below are built on this screen's content manager and the new player's
            // camera, so the carried weapon objects are replaced rather than reused.
            HUDWeapons = new List<Weapon>();

            // Each weapon is built with its own model, sound and stat arguments; Fists is also
            // handed to the player when the held weapon is sold.
            Eliminator = new Weapon(tempcontent, _Viewport, player.camera, "Models\\Weapons\\Eliminator\\EliminatorWHandsShooting", "Models\\Weapons\\Eliminator\\EliminatorWHandsReloading", 0, WEAPONTYPE.Gun, WEAPONNAME.Eliminator, "", "gameSounds\\eliminatorShot", "", "gameSounds\\other\\eliminatorreload", 40, 600, 8, 1, 0.002f, true, null, 300, 3);
            BoltShot = new Weapon(tempcontent, _Viewport, player.camera, "Models\\Weapons\\BoltShot\\BoltShotWHandsShooting", "Models\\Weapons\\BoltShot\\BoltShotWHandsReloading", 0, WEAPONTYPE.Gun, WEAPONNAME.BoltShot, "", "gameSounds\\boltshotShot", "", "gameSounds\\other\\boltShotreload", 200, 1050, 1, 1, 0.015f, true, null, 150, 6);
            AT12 = new Weapon(tempcontent, _Viewport, player.camera, "Models\\Weapons\\AT12\\AT12WHandsShooting", "Models\\Weapons\\AT12\\AT12WHandsReloading", 0, WEAPONTYPE.Gun, WEAPONNAME.AT12, "", "gameSounds\\at12Shot", "", "gameSounds\\other\\at12reload", 30, 4000, 32, 1, 0.007f, true, null, 700, 3);
            Prosecutor = new Weapon(tempcontent, _Viewport, player.camera, "Models\\Weapons\\Persecutor\\PersecutorWHandsShooting", "Models\\Weapons\\Persecutor\\PersecutorWHandsReloading", 0, WEAPONTYPE.Gun, WEAPONNAME.Prosecutor, "", "gameSounds\\prosecutorShot", "", "gameSounds\\other\\prosecutorreload", 60, 7500, 1, 8, 0.07f, false, null, 300, 7);
            G18 = new Weapon(tempcontent, _Viewport, player.camera, "Models\\Weapons\\G18\\G18WHandsShooting", "Models\\Weapons\\G18\\G18WHandsReloading", 0, WEAPONTYPE.Gun, WEAPONNAME.G18, "", "gameSounds\\g18Shot", "", "gameSounds\\other\\deaglereload", 55, 10500, 40, 1, 0.004f, true, null, 900, 2);
            DesertEagle = new Weapon(tempcontent, _Viewport, player.camera, "Models\\Weapons\\DesertEagle\\DesertEagleWHandsShooting", "Models\\Weapons\\DesertEagle\\DesertEagleWHandsReloading", 0, WEAPONTYPE.Gun, WEAPONNAME.DesertEagle, "", "gameSounds\\deagleShot", "", "gameSounds\\other\\deaglereload", 160, 20000, 7, 1, 0.006f, true, null, 700, 5);
            Vector = new Weapon(tempcontent, _Viewport, player.camera, "Models\\Weapons\\Vector\\VectorWHandsShooting", "Models\\Weapons\\Vector\\VectorWHandsReloading", 0, WEAPONTYPE.Gun, WEAPONNAME.Vector, "", "gameSounds\\vectorShot", "", "gameSounds\\other\\deaglereload", 150, 40000, 13, 1, 0.008f, true, null, 2000, 3);
            ATec50 = new Weapon(tempcontent, _Viewport, player.camera, "Models\\Weapons\\AlienGunV1\\AlienGunV1WHandsShooting", "Models\\Weapons\\AlienGunV1\\AlienGunV1WHandsReloading", 0, WEAPONTYPE.Gun, WEAPONNAME.ATec50, "", "gameSounds\\atec50Shot", "", "", 1100, 80000, 10, 4, 0.04f, true, null, 10000, 8);
            Machete = new Weapon(tempcontent, _Viewport, player.camera, "Models\\Weapons\\Machete\\MacheteWHands", "Models\\Weapons\\Machete\\MacheteWHands", 800, WEAPONTYPE.Melee, WEAPONNAME.Machete, "", "gameSounds\\meleeMiss", "gameSounds\\knifeHit", "", 150, 300, -1, 1, 0f, false, new Inventory(2, 4, 0, 0, 0, 0), 0, 4);
            BaseballBat = new Weapon(tempcontent, _Viewport, player.camera, "Models\\Weapons\\BaseballBat\\BaseballBatWHands", "Models\\Weapons\\BaseballBat\\BaseballBatWHands", 810, WEAPONTYPE.Melee, WEAPONNAME.BaseballBat, "", "gameSounds\\meleeMiss", "gameSounds\\batHit", "", 250, 1000, -1, 1, 0f, false, new Inventory(6, 0, 0, 0, 0, 0), 0, 5);
            CombatKnife = new Weapon(tempcontent, _Viewport, player.camera, "Models\\Weapons\\CombatKnife\\CombatKnifeWHands", "Models\\Weapons\\CombatKnife\\CombatKnifeWHands", 780, WEAPONTYPE.Melee, WEAPONNAME.CombatKnife, "", "gameSounds\\meleeMiss", "gameSounds\\knifeHit", "", 350, 2000, -1, 1, 0f, false, new Inventory(0, 5, 2, 1, 1, 0), 0, 4);
            NailBat = new Weapon(tempcontent, _Viewport, player.camera, "Models\\Weapons\\NailBat\\NailBatWHands", "Models\\Weapons\\NailBat\\NailBatWHands", 860, WEAPONTYPE.Melee, WEAPONNAME.NailBat, "", "gameSounds\\meleeMiss", "gameSounds\\batHit", "", 400, 3000, -1, 1, 0f, false, new Inventory(0, 10, 0, 0, 1, 0, WEAPONNAME.BaseballBat), 0, 8);

            NailGun = new Weapon(tempcontent, _Viewport, player.camera, "Models\\Weapons\\Nailgun\\NailgunWHandsShooting", "Models\\Weapons\\Nailgun\\NailgunWHandsReloading", 0, WEAPONTYPE.Gun, WEAPONNAME.Nailgun, "Models\\Projectiles\\Nail\\Nail", "gameSounds\\nailgunShot", "", "gameSounds\\other\\deaglereload", 15, 5000, 40, 1, 0f, false, new Inventory(1, 3, 2, 2, 0, 0), 100, 1);
            DualPistolas = new Weapon(tempcontent, _Viewport, player.camera, "Models\\Weapons\\DualPistolas\\DualPistolasWHandsShooting", "Models\\Weapons\\DualPistolas\\DualPistolasWHandsReloading", 0, WEAPONTYPE.Gun, WEAPONNAME.DualPistolas, "", "gameSounds\\dualPistolasShot", "", "gameSounds\\other\\deaglereload", 150, 5000, 8, 2, 0.01f, false, new Inventory(0, 0, 0, 0, 0, 0, WEAPONNAME.Eliminator, WEAPONNAME.DesertEagle), 500, 6);
            AABL = new Weapon(tempcontent, _Viewport, player.camera, "Models\\Weapons\\AABL\\AABLWHandsShooting", "Models\\Weapons\\AABL\\AABLWHandsReloading", 0, WEAPONTYPE.Gun, WEAPONNAME.AABL, "Models\\Projectiles\\Brick\\Brick", "gameSounds\\aablShot", "", "gameSounds\\other\\aablreload", 200, 11000, 1, 1, 0.01f, false, new Inventory(2, 7, 1, 3, 1, 0), 10000, 4);
            IronRain = new Weapon(tempcontent, _Viewport, player.camera, "Models\\Weapons\\IronRain\\IronRainWHandsShooting", "Models\\Weapons\\IronRain\\IronRainWHandsReloading", 0, WEAPONTYPE.Gun, WEAPONNAME.IronRain, "Models\\Projectiles\\Nail\\Nail", "gameSounds\\ironrainShot", "", "gameSounds\\other\\ironrainreload", 100, 20000, 5, 20, 0.1f, false, new Inventory(4, 10, 5, 3, 1, 1), 8000, 4);
            ATec70 = new Weapon(tempcontent, _Viewport, player.camera, "Models\\Weapons\\AlienGun\\AlienGunWHandsShooting", "Models\\Weapons\\AlienGun\\AlienGunWHandsReloading", 0, WEAPONTYPE.Gun, WEAPONNAME.ATec70, "", "gameSounds\\atec70Shot", "", "", 2300, 100000, 60, 1, 0.012f, true, new Inventory(5, 8, 4, 4, 3, 2, WEAPONNAME.ATec50), 40000, 7);
            Fists = new Weapon(tempcontent, _Viewport, player.camera, "Models\\Weapons\\Fists\\Fists", "Models\\Weapons\\Fists\\Fists", 750, WEAPONTYPE.Melee, WEAPONNAME.Fists, "", "gameSounds\\meleeMiss", "gameSounds\\batHit", "", 50, 0, -1, 1, 0f, false, null, 0, 1);

            // Every weapon is added here, so the store, bench and the draw loop all see the same
            // instances.
            HUDWeapons.Add(BoltShot);
            HUDWeapons.Add(Machete);
            HUDWeapons.Add(Eliminator);
            HUDWeapons.Add(AABL);
            HUDWeapons.Add(NailGun);
            HUDWeapons.Add(AT12);
            HUDWeapons.Add(CombatKnife);
            HUDWeapons.Add(BaseballBat);
            HUDWeapons.Add(NailBat);
            HUDWeapons.Add(Prosecutor);
            HUDWeapons.Add(G18);
            HUDWeapons.Add(IronRain);
            HUDWeapons.Add(DesertEagle);
            HUDWeapons.Add(Vector);
            HUDWeapons.Add(DualPistolas);
            HUDWeapons.Add(ATec70);
            HUDWeapons.Add(ATec50); 
            HUDWeapons.Add(Fists); 

            // Ammo is read before the weapon references are replaced, because the matching
            // HUDWeapons instances start with their own ammo counts.
            if (tempPlayer != null)
            {
                // Example: carrying an Eliminator with 5 in the clip and 30 in reserve gives
                // clipAmmo 5 and totalAmmo 30, which are written onto the new Eliminator instance
                // below.
                int clipAmmo = player.activeWeapon.AmmoLeftInClip;
                int totalAmmo = player.activeWeapon.TotalAmmo;
                int secondaryAmmo = 0;
                int secondaryTotal = 0;
                
                if (player.secondaryWeapon != null)
                {
                    secondaryAmmo = player.secondaryWeapon.AmmoLeftInClip;
                    secondaryTotal = player.secondaryWeapon.TotalAmmo;
                }

                // Matches by weaponName; FirstOrDefault gives null if no instance has that name,
                // and the ammo writes below read activeWeapon directly.
                Weapon activeW = HUDWeapons.Where(p => p.weaponName == player.activeWeapon.weaponName).FirstOrDefault();

                Weapon secondaryW = null;
                if (player.secondaryWeapon != null)
                {
                    secondaryW = HUDWeapons.Where(p => p.weaponName == player.secondaryWeapon.weaponName).FirstOrDefault();
                }

                // Both slots end up pointing at the HUDWeapons instances, so Draw's reference
                // match in the normal/depth pass finds the active weapon.
                player.activeWeapon = null;
                player.secondaryWeapon = null;

                player.activeWeapon = activeW;
                player.secondaryWeapon = secondaryW;

                // Restores the ammo saved above onto the swapped-in instances; the secondary slot
                // is restored only when one is carried.
                player.activeWeapon.AmmoLeftInClip = clipAmmo;
                player.activeWeapon.TotalAmmo = totalAmmo;
                if (player.secondaryWeapon != null)
                {
                    player.secondaryWeapon.AmmoLeftInClip = secondaryAmmo;
                    player.secondaryWeapon.TotalAmmo = secondaryTotal;
                }
            }

            postprocessEffect = tempcontent.Load<Effect>("Effects\\PostprocessEffect");
            cartoonEffect = tempcontent.Load<Effect>("Effects\\CartoonEffect");


            GameModels = new List<GameObject>();
            map = new StaticModel(tempcontent, _Viewport, "Models\\Level\\Town\\Indoors", "Models\\Level\\Collision\\IndoorsCollision", "Models\\Level\\Collision\\IndoorsBulletCollision", Vector3.Zero, 0);
            GameModels.Add(map);

            // Replaces the effects of the level and every weapon model with textured clones of the
            // cartoon effect, so the Toon and NormalDepth techniques can draw them.
            foreach (var model in GameModels)
            {
                ChangeEffectUsedByModel(model.model, cartoonEffect);
            }
            foreach (var weapon in HUDWeapons)
            {
                ChangeEffectUsedByModel(weapon.model, cartoonEffect);
            }
            // The projectile models are loaded here only so their effects are converted too.
            ChangeEffectUsedByModel(tempcontent.Load<Model>("Models\\Projectiles\\Nail\\Nail"), cartoonEffect);
            ChangeEffectUsedByModel(tempcontent.Load<Model>("Models\\Projectiles\\Brick\\Brick"), cartoonEffect);



            // Audio
            ambientMusic = tempcontent.Load<Song>("gameSounds\\music\\homeSong");
            // start song
            MediaPlayer.Play(ambientMusic);
            MediaPlayer.IsRepeating = true;
            MediaPlayer.Volume = 0.1f;

            // Both targets match the back buffer size and format, so the post-process maps one
            // target pixel to one screen pixel.
            PresentationParameters pp = ScreenManager.GraphicsDevice.PresentationParameters;

            sceneRenderTarget = new RenderTarget2D(ScreenManager.GraphicsDevice,
                                                   pp.BackBufferWidth, pp.BackBufferHeight, false,
                                                   pp.BackBufferFormat, pp.DepthStencilFormat);

            // Created with the back buffer's depth format, so the normal/depth pass has depth
            // testing like the scene pass.
            normalDepthRenderTarget = new RenderTarget2D(ScreenManager.GraphicsDevice, 
                                                         pp.BackBufferWidth, pp.BackBufferHeight, false,
                                                         pp.BackBufferFormat, pp.DepthStencilFormat);

        }
        /// <summary>
        /// Pushes the inventory screen on top; while it is up, Update sees this screen as covered
        /// and pauses it.
        /// </summary>
        private void ShowInventory()
        {
            InventoryScreen invScreen = new InventoryScreen(tempcontent, ScreenManager.Font, player, _Viewport);
            ScreenManager.AddScreen(invScreen, ControllingPlayer);
        }
        /// <summary>
        /// Adds a background and then the store, with the store screen on top; both share this
        /// player and the HUDWeapons instances, so purchases change the same objects.
        /// </summary>
        private void OpenStore()
        {
            ScreenManager.AddScreen(new BackgroundScreen(BACKGROUNDTYPE.Store, true), ControllingPlayer);
            ScreenManager.AddScreen(new StoreScreen(player, tempcontent, _Viewport, HUDWeapons, (int)ControllingPlayer), ControllingPlayer);
        }
        /// <summary>
        /// Uses the same store-type background as OpenStore, with the bench screen on top.
        /// </summary>
        private void OpenBench()
        {
            ScreenManager.AddScreen(new BackgroundScreen(BACKGROUNDTYPE.Store, true), ControllingPlayer);
            ScreenManager.AddScreen(new BenchScreen(player, tempcontent, _Viewport, HUDWeapons, (int)ControllingPlayer), ControllingPlayer);
        }

        /// <summary>
        /// Disposes the render targets, resets the music, disposes the cloned effects, and then
        /// releases the content manager and sprite batch.
        /// </summary>
        public override void UnloadContent()
        {
            if (sceneRenderTarget != null)
            {
                sceneRenderTarget.Dispose();
                sceneRenderTarget = null;
            }

            if (normalDepthRenderTarget != null)
            {
                normalDepthRenderTarget.Dispose();
                normalDepthRenderTarget = null;
            }
            // Reset MediaPlayer on unload
            MediaPlayer.Volume = 0.25f;
            // The volume is put back to 0.25 from the 0.1 set in LoadContent before the music
            // stops.
            MediaPlayer.Stop();
            // The converted effects are clones the content manager does not own.
            foreach (Effect effect in modelsWithSwitchedEffects.SelectMany(m => m.Meshes).SelectMany(m => m.Effects))
            {
                effect.Dispose();
            }
            // Unloading releases every asset loaded through this manager, including the weapon and
            // level models.
            tempcontent.Unload();
            tempcontent.Dispose();
            tempcontent = null;
            spriteBatch.Dispose();
            spriteBatch = null;
        }

        /// <summary>
        /// Handles pausing, music and the death check; it passes false as the covered flag to the
        /// base update, so the base class treats this screen as uncovered even under a menu.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Any screen on top, such as the pause menu, store, bench, inventory or lose screen,
            // pauses gameplay and music and blocks input until Start is released.
            if (coveredByOtherScreen)
            {
                // Example: pauseAlpha 0.5 becomes 0.53125 after one update; Math.Min keeps it at 1
                // at most.
                this.pauseAlpha = Math.Min(this.pauseAlpha + 1f / 32, 1);
                pauseGame = true;
                ignoreInputAfterMenuClose = true;

                if (MediaPlayer.State != MediaState.Paused)
                {
                    MediaPlayer.Pause();
                }
            }
            else
            {
                // Math.Max keeps it at 0 at least as it fades back down while the screen is
                // uncovered.
                this.pauseAlpha = Math.Max(this.pauseAlpha - 1f / 32, 0);
                pauseGame = false;

                if (MediaPlayer.State == MediaState.Paused)
                {
                    MediaPlayer.Resume();
                }
            }

            // Only runs while nothing covers the screen, so the lose screen is added while
            // uncovered and then covers this screen from the next update.
            if (!pauseGame)
            {
                // Check if player is dead
                if (player.Health <= 0)
                {
                    pauseGame = true;
                    ScreenManager.AddScreen(new BackgroundScreen(BACKGROUNDTYPE.Pause, false), ControllingPlayer);
                    ScreenManager.AddScreen(new LoseScreen(player.waveReached, player.zombiesKilled, player.resourcesCollected, ControllingPlayer, currentDifficulty, false), ControllingPlayer);
                }
                // The inventory is updated with the player passed in.
                player.inventory.Update(player);
            }
            
            // Kept so HandleInput, which gets no GameTime, can use the latest elapsed time.
            _gameTime = gameTime;

            // The real coveredByOtherScreen value is replaced by false before it reaches the base
            // class.
            base.Update(gameTime, otherScreenHasFocus, false);
        }

        /// <summary>
        /// Initialised from the keyboard at construction; HandleInput then overwrites it each call
        /// with the controlling player's keyboard state.
        /// </summary>
        KeyboardState newKeyboardState = Keyboard.GetState();

        /// <summary>
        /// Reads only the controlling player's gamepad and keyboard; pausing is checked first, and
        /// the rest of gameplay input is skipped while ignoreInputAfterMenuClose is set.
        /// </summary>
        public override void HandleInput(InputState input)
        {
			if (input == null)
				throw new ArgumentNullException("input");

            // ControllingPlayer is cast straight to an index into the input state arrays.
            int playerIndex = (int)ControllingPlayer;

            newKeyboardState = input.CurrentKeyboardStates[playerIndex];

            GamePadState newGamePadState = input.CurrentGamePadStates[playerIndex];
            // True only on the frame where a pad that was connected is now disconnected, which
            // opens the pause menu like pressing pause.
            bool gamePadDisconnected = !newGamePadState.IsConnected && input.GamePadWasConnected[playerIndex];

            //Check if pauseGame button was pressed
            if (input.IsPauseGame(ControllingPlayer) || gamePadDisconnected)
            {
                // The pause background is added before the menu so the menu is drawn on top.
                ScreenManager.AddScreen(new BackgroundScreen(BACKGROUNDTYPE.Pause, false), ControllingPlayer);
                ScreenManager.AddScreen(new PauseMenuScreen(), ControllingPlayer);
            }
            else if (!ignoreInputAfterMenuClose)
            {
                // Update camera. Currently uses gamepadInput and temporarily keyboardInput.
                player.camera.Update(_gameTime.ElapsedGameTime, map.collision, newGamePadState, newKeyboardState, InvertX, InvertY);

                // Elapsed time builds up only while the trigger stays down; releasing it resets
                // the span to zero.
                if (newGamePadState.IsButtonDown(Buttons.RightTrigger))
                {
                    holdToDropSpan += _gameTime.ElapsedGameTime;
                }
                else
                {
                    holdToDropSpan = new TimeSpan();
                }

                // Example: at 60 updates per second, about 61 updates of holding the trigger push
                // the span past one second; Fists cannot be sold.
                if (holdToDropSpan.TotalSeconds > 1 && player.activeWeapon.weaponName != WEAPONNAME.Fists)
                {
                    // Pays back a third of the cost with integer division, so a cost of 1000
                    // returns 333, then Fists takes the emptied slot and a Fists secondary is
                    // cleared.
                    player.AdjustMoney(player.activeWeapon.Cost / 3);
                    player.activeWeapon = null;
                    player.AddOrReplaceWeapon(Fists);
                    if (player.secondaryWeapon != null && player.secondaryWeapon.weaponName == WEAPONNAME.Fists)
                    {
                        player.secondaryWeapon = null;
                    }
                }

                // If player attacks, play attack animation.
                if (player.activeWeapon.TotalAmmo > 0 || player.activeWeapon.AmmoLeftInClip > 0 || player.activeWeapon.AmmoLeftInClip == -1)
                {
                    // Reload is chosen when the right shoulder is held and either the clip is
                    // empty or X is also held; otherwise holding the right shoulder fires in the
                    // else-if below.
                    if ((newGamePadState.IsButtonDown(Buttons.RightShoulder) && ((player.activeWeapon.AmmoLeftInClip == 0) || (newGamePadState.IsButtonDown(Buttons.X))))) // Ammo 0 // Automatic Reload
                    {
                        if (player.activeWeapon.playingRigidAnimation == false)
                        {
                            if (player.activeWeapon.TotalAmmo > 0)
                            {
                                // Needs reserve ammo, a reload animation and a clip that is not
                                // full; the Prosecutor may reload even when its clip count equals
                                // ClipSize.
                                if ((player.activeWeapon.AmmoLeftInClip != player.activeWeapon.ClipSize || player.activeWeapon.weaponName == WEAPONNAME.Prosecutor) && (player.activeWeapon.rigidClipReload != null))
                                {
                                    player.activeWeapon.weaponState = WEAPONSTATE.ReloadingIdle;
                                    player.activeWeapon.PlayAnimation(1, player.activeWeapon.weaponState);
                                    if (player.activeWeapon.reloadSound != null)
                                    {
                                        player.activeWeapon.reloadSound.Play();
                                    }
                                    // The Prosecutor loads one round per reload and sets
                                    // shotsPerRound to eight times the rounds in the clip, so 2
                                    // rounds give 16.
                                    if (player.activeWeapon.weaponName == WEAPONNAME.Prosecutor)
                                    {
                                        if (player.activeWeapon.TotalAmmo > 0)
                                        {
                                            player.activeWeapon.AmmoLeftInClip = player.activeWeapon.AmmoLeftInClip + 1;
                                            player.activeWeapon.TotalAmmo = player.activeWeapon.TotalAmmo - 1;
                                        }
                                        player.activeWeapon.shotsPerRound = player.activeWeapon.AmmoLeftInClip * 8;
                                    }
                                    else
                                    {
                                        // New Clip size > amount of bullets.
                                        if ((player.activeWeapon.TotalAmmo >= player.activeWeapon.ClipSize))
                                        {
                                            // Full reserve case: clip size 8 with 3 loaded and 20
                                            // in reserve gives difference 5, a clip of 8 and 15 in
                                            // reserve.
                                            int difference = player.activeWeapon.ClipSize - player.activeWeapon.AmmoLeftInClip;
                                            player.activeWeapon.AmmoLeftInClip = player.activeWeapon.AmmoLeftInClip + difference;
                                            player.activeWeapon.AdjustTotalAmmo(-difference);
                                        }
                                        else
                                        {
                                            // Short reserve case: clip size 8 with 3 loaded and 6
                                            // in reserve fills up by 5 and leaves 1; with 4 in
                                            // reserve the clip reaches 7 and the reserve 0.
                                            if (player.activeWeapon.TotalAmmo < player.activeWeapon.ClipSize && player.activeWeapon.TotalAmmo > 0)
                                            {
                                                int addAmmo;

                                                if (player.activeWeapon.AmmoLeftInClip + player.activeWeapon.TotalAmmo >= player.activeWeapon.ClipSize)
                                                {
                                                    addAmmo = player.activeWeapon.ClipSize - player.activeWeapon.AmmoLeftInClip;
                                                }
                                                else
                                                {
                                                    addAmmo = player.activeWeapon.TotalAmmo;
                                                }

                                                player.activeWeapon.AmmoLeftInClip += addAmmo;
                                                player.activeWeapon.AdjustTotalAmmo(-addAmmo);
                                            }
                                        }
                                    }
                                }
                            }

                        }
                    }
                    // Play shooting gun animation
                    else if (newGamePadState.IsButtonDown(Buttons.RightShoulder) && player.activeWeapon.playingRigidAnimation == false)
                    {
                        // Fires only when the reload branch was not chosen and no rigid animation
                        // is running, so holding the button fires again each time the previous
                        // animation ends.
                        player.activeWeapon.weaponState = WEAPONSTATE.Shooting;
                        player.activeWeapon.PlayAnimation(1, player.activeWeapon.weaponState);
                        // Shots are tested against the map's bullet collision mesh, and hits can
                        // add to the decals queue.
                        player.Attack(null, decals, _gameTime, tempcontent, map.bulletCollision, _Viewport, null, null);
                    }
                }

                // Check if animations are being played and update the values as necessary.
                if (player.activeWeapon.playingRigidAnimation == true)
                {
                    // Advances whichever animation is running, shooting or reloading, by the
                    // stored elapsed time.
                    player.activeWeapon.UpdateAnimation(_gameTime, player.activeWeapon.weaponState);
                }


                // Aim-down-sights is set from the left trigger every frame for guns that allow it;
                // ToggleAimDownSights is called in both branches.
                if ((player.activeWeapon.weaponType == WEAPONTYPE.Gun) && (player.activeWeapon.canADS))
                {
                    if (newGamePadState.IsButtonDown(Buttons.LeftTrigger))
                    {
                        player.activeWeapon.isAimDownSight = true;
                        player.activeWeapon.ToggleAimDownSights(_gameTime);
                    }
                    else
                    {
                        player.activeWeapon.isAimDownSight = false;
                        player.activeWeapon.ToggleAimDownSights(_gameTime);
                    }
                }

                // Edge latch: one switch per left-shoulder press, and the latch re-arms only after
                // the button is released.
                if (_weaponSwitched == true)
                {
                    if (newGamePadState.IsButtonDown(Buttons.LeftShoulder) && player.activeWeapon != null && player.secondaryWeapon != null)
                    {
                        player.SwitchWeapons();
                        _weaponSwitched = false;
                    }
                }


                if (newGamePadState.IsButtonUp(Buttons.LeftShoulder) && _weaponSwitched == false)
                {
                    _weaponSwitched = true;
                }


                //Open store
                if (newGamePadState.IsButtonDown(Buttons.A))
                {
                    // Every location is compared against the camera's world position with the same
                    // clickRadius.
                    if (Vector3.Distance(storeLocation, player.camera.world.Translation) < clickRadius)
                    {
                        OpenStore();
                    }
                }

                // Leaving needs A near the exit and gameState Inside, which the constructor sets.
                if (newGamePadState.IsButtonDown(Buttons.A) && gameState == GAMESTATE.Inside)
                {
                    if (Vector3.Distance(exitLocation, player.camera.world.Translation) < clickRadius)
                    {
                        // Hands the same player and wave manager to the outdoor level through a
                        // new GameState, keeping money, inventory and stats.
                        LoadingScreen.Load(ScreenManager, true, ControllingPlayer, new ClassicGameplayScreen(new GameState(player, waveManager, gameState), currentDifficulty,InvertX, InvertY));
                    }
                }

                //Open bench
                if (newGamePadState.IsButtonDown(Buttons.A))
                {
                    if (Vector3.Distance(benchLocation, player.camera.world.Translation) < clickRadius)
                    {
                        OpenBench();
                    }
                }

                //Show inventory
                if (newGamePadState.IsButtonDown(Buttons.Y))
                {
                    // Opens the inventory each frame Y is down while this screen is uncovered;
                    // once it is up, Update sets the input block.
                    this.ShowInventory();
                }


            }
            else if (newGamePadState.IsButtonUp(Buttons.Start))
            {
                // Input stays blocked until Start is seen released, so a Start press that closed a
                // menu cannot reopen the pause menu at once.
                ignoreInputAfterMenuClose = false;
            }

        }

        /// <summary>
        /// The two passes share the camera and draw the same objects with different techniques, so
        /// the edge-detect effect finds outlines where normals or depth change between neighbouring
        /// pixels.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            ScreenManager.GraphicsDevice.BlendState = BlendState.Opaque;
            ScreenManager.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            ScreenManager.GraphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;
            ScreenManager.GraphicsDevice.SamplerStates[0] = SamplerState.LinearWrap;

            // Pass one writes normals and depth of the level, held weapon and decals into their
            // own target, cleared to black first.
            ScreenManager.GraphicsDevice.SetRenderTarget(normalDepthRenderTarget);
            ScreenManager.GraphicsDevice.Clear(Color.Black);
            foreach (var model in GameModels)
            {
                model.DrawRigidAnimationModel(player.camera.view, player.camera.projection, null, null, NPCTYPE.Other, ANIMATIONTYPE.None, player.camera.world.Translation, false, "NormalDepth");
            }
            // Only the active weapon is drawn, and only while it is shooting or reloading, with
            // the weapon's own view matrix.
            foreach (var weap in HUDWeapons)
            {
                if (player.activeWeapon == weap)
                {
                    if (weap.weaponState == WEAPONSTATE.Shooting)
                    {
                        weap.DrawRigidAnimationModel(weap.viewMatrix, player.camera.projection, weap.rigidPlayerShoot, weap.rigidRootPlayerShoot, NPCTYPE.Other, ANIMATIONTYPE.HUD, player.camera.world.Translation, false, "NormalDepth");
                    }
                    else if (weap.weaponState == WEAPONSTATE.ReloadingIdle)
                    {
                        weap.DrawRigidAnimationModel(weap.viewMatrix, player.camera.projection, weap.rigidPlayerReload, weap.rigidRootPlayerReload, NPCTYPE.Other, ANIMATIONTYPE.HUD, player.camera.world.Translation, false, "NormalDepth");
                    }
                }
            }
            // Decals are drawn here too, so the outlines follow them.
            foreach (var decal in decals)
            {
                decal.DrawDecal(player.camera.view, player.camera.projection, player.camera.world.Translation, false, "NormalDepth");
            }

            // Scene 
            ScreenManager.GraphicsDevice.SetRenderTarget(sceneRenderTarget);
            // Only the colour target is cleared for the scene pass.
            ScreenManager.GraphicsDevice.Clear(ClearOptions.Target, Color.CornflowerBlue, 0, 0);

            // Technique name given to every toon-pass draw below.
            string technique = "Toon";

            foreach (var model in GameModels)
            {
                model.DrawRigidAnimationModel(player.camera.view, player.camera.projection, null, null, NPCTYPE.Other, ANIMATIONTYPE.None, player.camera.world.Translation, false, technique);
            }
            foreach (var decal in decals)
            {
                decal.DrawDecal(player.camera.view, player.camera.projection, player.camera.world.Translation, false, technique);
            }

            // The held weapon is drawn last in the scene pass, with the same state choice and
            // matrices as in the normal/depth pass.
            if (player.activeWeapon.weaponState == WEAPONSTATE.Shooting)
            {
                player.activeWeapon.DrawRigidAnimationModel(player.activeWeapon.viewMatrix, player.camera.projection, player.activeWeapon.rigidPlayerShoot, player.activeWeapon.rigidRootPlayerShoot, NPCTYPE.Other, ANIMATIONTYPE.HUD, player.camera.world.Translation, false, technique);
            }
            else if (player.activeWeapon.weaponState == WEAPONSTATE.ReloadingIdle)
            {
                player.activeWeapon.DrawRigidAnimationModel(player.activeWeapon.viewMatrix, player.camera.projection, player.activeWeapon.rigidPlayerReload, player.activeWeapon.rigidRootPlayerReload, NPCTYPE.Other, ANIMATIONTYPE.HUD, player.camera.world.Translation, false, technique);
            }

            //Postprocess
            ScreenManager.GraphicsDevice.SetRenderTarget(null);
            // Render target set back to null above, so the post-process writes the outlined scene
            // to the back buffer.
            ApplyPostprocess();
            // Base drawing and the HUD come after the post-process, so they are not outlined.
            base.Draw(gameTime);
            DrawHUD();

            // If the game is transitioning on or off, fade it out to black.
            if (TransitionPosition > 0 || pauseAlpha > 0)
            {
                // Example: fully transitioned on (TransitionAlpha 1) with pauseAlpha 1 gives
                // Lerp(0, 1, 0.5) = 0.5, a half fade to black.
                float alpha = MathHelper.Lerp(1f - TransitionAlpha, 1f, this.pauseAlpha / 2);

                ScreenManager.FadeBackBufferToBlack(alpha);
            }
        }

        /// <summary>
        /// Draws the HUD frame, crosshair, health, ammo, wave text, location label and any nearby
        /// interaction prompt in one sprite batch.
        /// </summary>
        private void DrawHUD()
        {
            spriteBatch.Begin();
            // The crosshair below is hidden while aiming down sights.
            spriteBatch.Draw(hudManager.HUDImage, hudManager.HUDPosition, null, Color.White, 0, hudManager.HUDOrigin, 1f, SpriteEffects.None, 0);

            if (player.activeWeapon.isAimDownSight == false)
            {
                spriteBatch.Draw(hudManager.CrosshairImage, hudManager.CrosshairPosition, null, Color.White, 0, hudManager.CrosshairOrigin, 1f, SpriteEffects.None, 0);
            }

            // Ammo text is drawn only for non-melee weapons.
            spriteBatch.DrawString(gameFont, "Health: " + player.Health.ToString(), hudManager.HealthPosition, Color.White);

            if (player.activeWeapon.weaponType != WEAPONTYPE.Melee)
            {
                spriteBatch.DrawString(gameFont, "Ammo: " + player.activeWeapon.AmmoLeftInClip.ToString() + " / " + player.activeWeapon.TotalAmmo.ToString(), hudManager.AmmoPosition, Color.White);
            }

            // Wave text shows only while the wave manager reports a new wave starting.
            if (waveManager.startNewWaveInProgress == true)
            {
                spriteBatch.DrawString(gameFont, waveManager.waveText + waveManager.wave , hudManager.WaveCounterPosition, Color.White);
                
            }

            // The label depends on gameState.
            if (gameState == GAMESTATE.InTransission)
            {
                spriteBatch.DrawString(gameFont, "Return Home", hudManager.WavestatsPosition, Color.White);
            } else {
                spriteBatch.DrawString(gameFont, "At Home", hudManager.WavestatsPosition, Color.White);
            }


            // Centres each prompt on PickupTextPosition by subtracting half its measured width: a
            // 300-pixel string starts 150 pixels left of it; prompts share one position, so
            // overlapping ranges draw over each other.
            Vector2 textPosition = new Vector2(hudManager.PickupTextPosition.X - (gameFont.MeasureString("Press [RB] to leave home").X / 2), hudManager.PickupTextPosition.Y);
            if (Vector3.Distance(exitLocation, player.camera.world.Translation) < clickRadius)
            {
                spriteBatch.DrawString(gameFont, "Press [RB] to leave home", textPosition, Color.White);
            }
            textPosition = new Vector2(hudManager.PickupTextPosition.X - (gameFont.MeasureString("Press [RB] to use bench").X / 2), hudManager.PickupTextPosition.Y);
            if (Vector3.Distance(benchLocation, player.camera.world.Translation) < clickRadius)
            {
                spriteBatch.DrawString(gameFont, "Press [RB] to use bench", textPosition, Color.White);
            }

            textPosition = new Vector2(hudManager.PickupTextPosition.X - (gameFont.MeasureString("Press [RB] to open store").X / 2), hudManager.PickupTextPosition.Y);
            if (Vector3.Distance(storeLocation, player.camera.world.Translation) < clickRadius)
            {
                spriteBatch.DrawString(gameFont, "Press [RB] to open store", textPosition, Color.White);
            }


            // The zombie count is fixed text.
            spriteBatch.DrawString(gameFont, "Zombies left: 0", hudManager.ZombieamountPosition, Color.White);

            spriteBatch.End();
        }

        /// <summary>
        /// Gives each distinct BasicEffect on the model one clone of the replacement effect with
        /// the same texture, then points every mesh part at its clone.
        /// </summary>
        private void ChangeEffectUsedByModel(Model model, Effect replacementEffect)
        {
            // Skips models already converted; a second pass would fail, since the clones can no
            // longer be cast to BasicEffect in the loop below.
            if (!modelsWithSwitchedEffects.Contains(model))
            {
                Dictionary<Effect, Effect> effectMapping = new Dictionary<Effect, Effect>();

                foreach (ModelMesh mesh in model.Meshes)
                {
                    // Mesh parts that share one BasicEffect get one shared clone, as the mapping
                    // holds one entry per original effect.
                    foreach (BasicEffect oldEffect in mesh.Effects)
                    {
                        if (!effectMapping.ContainsKey(oldEffect))
                        {
                            // The replacement effect must define Texture and TextureEnabled
                            // parameters, or these lookups find nothing.
                            Effect newEffect = replacementEffect.Clone();

                            newEffect.Parameters["Texture"].SetValue(oldEffect.Texture);
                            newEffect.Parameters["TextureEnabled"].SetValue(oldEffect.TextureEnabled);

                            effectMapping.Add(oldEffect, newEffect);
                        }
                    }

                    foreach (ModelMeshPart meshPart in mesh.MeshParts)
                    {
                        // Every part's effect is in the mapping, because the loop above visited
                        // all effects of this mesh.
                        meshPart.Effect = effectMapping[meshPart.Effect];
                    }
                }

                // Recorded so UnloadContent can find and dispose the clones.
                modelsWithSwitchedEffects.Add(model);
            }
        }

        /// <summary>
        /// Draws the scene target to the current target through the EdgeDetect technique, reading
        /// the normal/depth target to find edges.
        /// </summary>
        private void ApplyPostprocess()
        {
            EffectParameterCollection parameters = postprocessEffect.Parameters;
            string technique;

            // The resolution comes from the scene target, which LoadContent sized to the back
            // buffer.
            Vector2 resolution = new Vector2(sceneRenderTarget.Width, sceneRenderTarget.Height);
            Texture2D normalDepthTexture = normalDepthRenderTarget;

            // EdgeWidth and EdgeIntensity are passed to the effect as fixed values.
            parameters["EdgeWidth"].SetValue(2);
            parameters["EdgeIntensity"].SetValue(1);
            parameters["ScreenResolution"].SetValue(resolution);
            parameters["NormalDepthTexture"].SetValue(normalDepthTexture);

            technique = "EdgeDetect";

            postprocessEffect.CurrentTechnique = postprocessEffect.Techniques[technique];

            // Immediate mode applies the effect to this single draw, and Opaque blending replaces
            // the back buffer contents with the outlined scene.
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Opaque, null, null, null, postprocessEffect);
            spriteBatch.Draw(sceneRenderTarget, Vector2.Zero, Color.White);
            spriteBatch.End();
        }




    }
}
