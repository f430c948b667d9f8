/*
 * Runs the outdoor farm stage of the game: loading the level, driving the wave cycle, reading the
 * gamepad and rendering with toon shading and an edge pass. LoadContent builds the map, scatters
 * resource pickups and foliage, and creates every weapon; when a GameState is passed in, it moves
 * the carried player's progress and ammo onto this screen's own weapon instances. Update moves
 * gameState through a cycle. In NextWave, LoadNextWave counts down and spawns. In Outside, enemies
 * chase and hurt the player. InTransission begins once every death animation has finished, and the
 * player must then walk to enterLocation and press RB to hand player, waveManager and state to the
 * indoor screen. HandleInput acts on the cached _gameTime and is held back by the pauseGame and
 * ignoreInputAfterMenuClose flags that Update sets. Draw fills a normal/depth target and a scene
 * target, merges them in ApplyPostprocess, then draws the HUD, whose death fade triggers the
 * switch to the lose screen.
 */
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

namespace Blockhead
{
    class ClassicGameplayScreen : GameScreen
    {
        SpriteBatch spriteBatch;
        /// <summary>
        /// Content manager private to this screen; every model, effect, sound and song in this
        /// class is loaded through it, and UnloadContent unloads and disposes it, so none of that
        /// content outlives the screen.
        /// </summary>
        ContentManager tempcontent;
        Viewport _Viewport;
        /// <summary>
        /// Darkening used while another screen covers this one: Update raises it by 1/32 per update
        /// toward 1 and lowers it the same way, so a full fade takes 32 updates; Draw halves it
        /// before blending.
        /// </summary>
        float pauseAlpha;
        /// <summary>
        /// GameTime of the most recent Update, kept because HandleInput receives only an InputState
        /// yet needs elapsed time for the camera, the B drop timer, aiming and weapon animation.
        /// </summary>
        GameTime _gameTime;
        SpriteFont gameFont;
        WaveManager waveManager;
        HUDManager hudManager;
        bool pauseGame;
        /// <summary>
        /// Set by DrawHUD once the death fade's alpha passes 250; Update then sends the game to the
        /// lose screen.
        /// </summary>
        bool isBlackFadeComplete;
        /// <summary>
        /// Number of enemies still alive, recomputed at the start of each unpaused Update; it
        /// limits the spawner and feeds the HUD counter.
        /// </summary>
        int zombiesLeftInWave;
        /// <summary>
        /// True for the first 400 ms after a hit (see CheckDamagePlayer); each unpaused Update
        /// turns it into controller vibration.
        /// </summary>
        bool vibrateCont;
        /// <summary>
        /// White with zero alpha; after death DrawHUD raises the alpha by one per drawn frame to
        /// tint the black fade texture in, so the fade lasts about 251 frames.
        /// </summary>
        Color fadeColor = new Color(255, 255, 255, 0);
        /// <summary>
        /// Tint for the hurt overlay; only the red channel changes. Its values stay multiples of
        /// five, so the five-step decline in DrawHUD lands exactly on zero and the byte never
        /// wraps.
        /// </summary>
        Color hurtColor = new Color(0, 0, 0, 0);

        #region sounds
        SoundEffect pickupSound;
        #endregion

        #region Effects
        Effect postprocessEffect;
        Effect cartoonEffect;
        /// <summary>
        /// Colour target that the whole scene is drawn into before ApplyPostprocess copies it to
        /// the back buffer through the edge effect.
        /// </summary>
        RenderTarget2D sceneRenderTarget;
        /// <summary>
        /// Normal/depth target filled in the prepass of Draw and handed to the edge effect as
        /// NormalDepthTexture.
        /// </summary>
        RenderTarget2D normalDepthRenderTarget;
        #endregion

        #region game
        /// <summary>
        /// Static scenery drawn every frame: the map and the sky box, both switched to the toon
        /// effect in LoadContent.
        /// </summary>
        List<GameObject> GameModels;
        /// <summary>
        /// Every weapon instance built for this screen, one per WEAPONNAME. Returning weapons are
        /// matched against it by name, its models get the toon effect, and Draw scans it to find
        /// the held weapon for the normal/depth pass.
        /// </summary>
        List<Weapon> HUDWeapons;
        List<Billboard> Billboards, CornBillboards, GrassPatchBillboards, WheatBillboards, BushBillboards;

        /// <summary>
        /// Each foliage kind keeps the same four pieces: the model, its absolute bone transforms
        /// copied once at load, a per-frame array of instance matrices and a dynamic vertex buffer
        /// that its instancing draw creates and grows as needed.
        /// </summary>
        Model grassbillboardModel;
        Matrix[] grassinstanceTransforms;
        Matrix[] grassinstancedModelBones;
        DynamicVertexBuffer grassinstanceVertexBuffer;

        Model cornbillboardModel;
        Matrix[] corninstanceTransforms;
        Matrix[] corninstancedModelBones;
        DynamicVertexBuffer corninstanceVertexBuffer;

        Model grassPatchbillboardModel;
        Matrix[] grassPatchinstanceTransforms;
        Matrix[] grassPatchinstancedModelBones;
        DynamicVertexBuffer grassPatchinstanceVertexBuffer;

        Model wheatbillboardModel;
        Matrix[] wheatinstanceTransforms;
        Matrix[] wheatinstancedModelBones;
        DynamicVertexBuffer wheatinstanceVertexBuffer;

        Model bushbillboardModel;
        Matrix[] bushinstanceTransforms;
        Matrix[] bushinstancedModelBones;
        DynamicVertexBuffer bushinstanceVertexBuffer;
        /// <summary>
        /// Decals handed to player.Attack and drawn after the particles each frame.
        /// </summary>
        Queue<Decal> decals;

        Player player;
        /// <summary>
        /// Player carried in through a GameState; it is null for a new game, which LoadContent uses
        /// to choose between restoring progress and starting fresh.
        /// </summary>
        Player tempPlayer;

        StaticModel map, skyBox;

        Weapon Machete, BoltShot, Eliminator, AABL, NailGun, AT12, CombatKnife, BaseballBat, NailBat, Prosecutor, G18;
        Weapon IronRain, DesertEagle, Vector, DualPistolas, ATec70, ATec50, Fists;

        /// <summary>
        /// Counts of randomly scattered billboards; corn and wheat are laid out instead as fixed
        /// grids of 1650 and 950 in LoadContent.
        /// </summary>
        int billboardAmount = 120;
        int grassPatchbillboardAmount = 125;
        int bushbillboardAmount = 100;

        SoundEffect waveSound;

        List<Resource> Resources;

        Random r = new Random();
        #endregion

        #region wolfcore

        /// <summary>
        /// Enemies of the current wave, dead ones included until LoadNextWave replaces the list;
        /// the spawner compares its Count, not the alive count, with totalEnemies.
        /// </summary>
        List<NPC> Enemies;
        List<ParticleSystem> emitters;
        /// <summary>
        /// Pool of preloaded blood particles passed to player.Attack together with emitters, so
        /// hits need no model loading during play.
        /// </summary>
        Queue<Particle> useableParticles;
        /// <summary>
        /// Models already switched to the toon effect; ChangeEffectUsedByModel checks it so each
        /// model is converted once, and UnloadContent walks it to dispose the cloned effects.
        /// </summary>
        List<Model> modelsWithSwitchedEffects = new List<Model>();
        #endregion

        KeyboardState newKeyboardState = Keyboard.GetState();

        /// <summary>
        /// Set while any screen covers this one; HandleInput then drops all gameplay input until it
        /// sees the A button up, so play resumes only after that button is released.
        /// </summary>
        private bool ignoreInputAfterMenuClose = false;

        /// <summary>
        /// Difficulty scale used in the enemy stat formulas and passed on to the indoor and lose
        /// screens; the int constructor stores the menu value plus one.
        /// </summary>
        int currentDifficulty;
        /// <summary>
        /// How long B has been held without release; it resets whenever B is up, and past one
        /// second it drops the held weapon.
        /// </summary>
        TimeSpan holdToDropSpan = new TimeSpan(0, 0, 0);

        bool InvertX;
        bool InvertY;

        #region gameMechanics
        /// <summary>
        /// Wave-cycle state: NextWave counts down and spawns, Outside runs enemies and damage,
        /// InTransission means the wave is over and the player must go home. A new game starts here
        /// in InTransission with no enemies.
        /// </summary>
        GAMESTATE gameState = GAMESTATE.InTransission;

        #endregion

        #region music
        Song natureSounds;

        #endregion

        #region HomePosition
        /// <summary>
        /// Home entrance and player start point; RB within clickRadius of it leaves for the indoor
        /// screen, and grass patches and bushes are kept at least 10000 units away from it.
        /// </summary>
        Vector3 enterLocation = (new Vector3(25268, 780, 487));
        #endregion

        /// <summary>
        /// Reach in world units for entering home, for resource pickup and for showing their
        /// prompts.
        /// </summary>
        int clickRadius = 400;


        /// <summary>
        /// Latch for the Y button: true means Y has been released since the last switch, so holding
        /// Y swaps weapons once rather than every frame.
        /// </summary>
        bool _weaponSwitched = true;

        /// <summary>
        /// Resumes outdoor play from a GameState built by another screen: the player and wave
        /// manager are reused, and the state is forced to NextWave, so the next countdown begins on
        /// this screen's first unpaused update.
        /// </summary>
        public ClassicGameplayScreen(GameState state, int difficulty, bool invX, bool invY)
        {
            tempPlayer = state.player;
            waveManager = state.wave;
            // Written back into the shared GameState as well as copied here, so both hold
            // NextWave.
            state._gameState = GAMESTATE.NextWave;
            gameState = state._gameState;
            currentDifficulty = difficulty;
            InvertX = invX;
            InvertY = invY;
        }

        /// <summary>
        /// Starts a new game from menu values; the invert flags arrive as ints where 1 means true,
        /// and the wave manager is created later in LoadContent because no state is passed in.
        /// </summary>
        public ClassicGameplayScreen(int difficulty, int invX, int invY)
        {
            // Stored one higher than the menu value, so a menu index of 0 gives difficulty 1 and
            // the enemy stat formulas never multiply by zero.
            currentDifficulty = difficulty + 1;

            if (invX == 1)
                InvertX = true;

            if (invY == 1)
                InvertY = true;
        }

        /// <summary>
        /// Builds everything in one pass, and the order matters: weapons take player.camera, so the
        /// player comes first; the restore block needs HUDWeapons filled; effect conversion needs
        /// every model list, Resources included, to exist.
        /// </summary>
        public override void LoadContent()
        {
            // A content manager owned by this screen alone, so UnloadContent can release
            // everything loaded here at once.
            tempcontent = new ContentManager(ScreenManager.Game.Services, "Content");
            spriteBatch = new SpriteBatch(ScreenManager.GraphicsDevice);
            _Viewport = ScreenManager.GraphicsDevice.Viewport;
            gameFont = tempcontent.Load<SpriteFont>("gamefont");
            pickupSound = tempcontent.Load<SoundEffect>(@"gameSounds\other\pickup");

            hudManager = new HUDManager(_Viewport, tempcontent);

            decals = new Queue<Decal>();

            postprocessEffect = tempcontent.Load<Effect>(@"Effects\PostprocessEffect");
            cartoonEffect = tempcontent.Load<Effect>(@"Effects\CartoonEffect");



            GameModels = new List<GameObject>();
            emitters = new List<ParticleSystem>();
            useableParticles = new Queue<Particle>();

            Billboards = new List<Billboard>();
            CornBillboards = new List<Billboard>();
            GrassPatchBillboards = new List<Billboard>();
            WheatBillboards = new List<Billboard>();
            BushBillboards = new List<Billboard>();

            waveSound = tempcontent.Load<SoundEffect>(@"gameSounds\music\Wave_sound");

            #region particles

            // Ammount of bloodparticle load into memory
            for (int i = 0; i < 40; i++)
            {
                // Each pooled particle picks one of two blood models with even odds, r.Next(100)
                // below 50 choosing the first.
                useableParticles.Enqueue(new Particle(tempcontent, _Viewport, r.Next(100) < 50 ? @"Models\Particles\Blood\Blood01" : @"Models\Particles\Blood\Blood02", Vector3.Zero, 0f, Vector3.Zero));
            }
            #endregion

            #region player
            // The player always starts at enterLocation, whether the game is new or resumed.
            player = new Player(_Viewport, enterLocation);
            #endregion

            #region player+Gamestate
            // On resume, health, money and counters are copied from the carried player; its
            // weapons are replaced further down, once HUDWeapons exists.
            if (tempPlayer != null)
            {
                player.inventory = tempPlayer.inventory;
                player.secondaryWeapon = tempPlayer.secondaryWeapon;
                player.activeWeapon = tempPlayer.activeWeapon;
                player.Health = tempPlayer.Health;
                player.maxHealth = tempPlayer.maxHealth;
                player.Money = tempPlayer.Money;
                player.waveReached = tempPlayer.waveReached;
                player.zombiesKilled = tempPlayer.zombiesKilled;
                player.resourcesCollected = tempPlayer.resourcesCollected;
            }
            #endregion
            #region map
            // The map comes with a movement collision model and a bullet collision model; the
            // first goes to the camera and enemies, the second to player.Attack.
            map = new StaticModel(tempcontent, _Viewport, 
                @"Models\Level\Farm\FarmLevel", 
                @"Models\Level\Collision\FarmCollision", 
                @"Models\Level\Collision\FarmBulletCollision", 
                Vector3.Zero, 0);
            
            skyBox = new StaticModel(tempcontent, _Viewport, 
                @"Models\Level\SkyBox\OvercastSkyBox", 
                "", 
                Vector3.Zero, 0);


            GameModels.Add(map);
            GameModels.Add(skyBox);


            #region Resources


            // Shares pickups among six types from a pool of 12. Each bound is what is left minus a
            // reserve (3, 2, 1, then 0), so every bound stays at least 1, at least one unit always
            // remains, and at most 11 pickups are placed. Example: wood r.Next(9)=5 leaves 7, iron
            // r.Next(5)=2 leaves 5, plastic r.Next(4)=3 leaves 2, glass r.Next(2)=1 leaves 1,
            // rubber and gunpowder draw r.Next(1)=0, for 11 pickups.
            int totalItems = 12;


            int woodAmount = r.Next((totalItems - 3));
            totalItems -= woodAmount;

            int ironAmount = r.Next((totalItems - 2));
            totalItems -= ironAmount;

            int plasticAmount = r.Next((totalItems - 1));
            totalItems -= plasticAmount;

            int glassAmount = r.Next((totalItems));
            totalItems -= glassAmount;

            int rubberAmount = r.Next((totalItems));
            totalItems -= rubberAmount;

            int gunpowderAmount = r.Next((totalItems));
            totalItems -= gunpowderAmount;

            // CreateResources turns these counts into pickups at random points.
            CreateResources(new Inventory(woodAmount, ironAmount, glassAmount, plasticAmount, rubberAmount, gunpowderAmount));

            #endregion

            #region grass
            grassbillboardModel = tempcontent.Load<Model>(@"Models\Level\Farm\Billboard_grassPatchLarge");
            grassinstancedModelBones = new Matrix[grassbillboardModel.Bones.Count];
            // Absolute bone transforms are computed once here and reused as the World matrix for
            // every instanced draw of this model.
            grassbillboardModel.CopyAbsoluteBoneTransformsTo(grassinstancedModelBones);

            for (int i = 0; i < billboardAmount; i++)
            {
                // Scattered grass is placed uniformly over the 50000-unit square at height 250
                // with no exclusion zone, unlike the patches and bushes below.
                Billboards.Add(new Billboard(new Vector3(r.Next(-25000, 25000), 250, r.Next(-25000, 25000))));
            }

            cornbillboardModel = tempcontent.Load<Model>(@"Models\Level\Farm\Billboard_cornStalk");
            corninstancedModelBones = new Matrix[cornbillboardModel.Bones.Count];
            cornbillboardModel.CopyAbsoluteBoneTransformsTo(corninstancedModelBones);

            // Corn forms a 30 by 55 grid: 1650 stalks, each row of 55 stepping 680 units toward
            // -Z, rows stepping 700 units toward -X. The last stalk lands at (-3603 - 29*700, 250,
            // 11568 - 54*680) = (-23903, 250, -25152).
            Vector3 position = new Vector3(-3603, 250, 11568);

            int totalCornX = 0;
            int totalCornZ = 0;
            for (int i = 0; i < 1650; i++)
            {
                CornBillboards.Add(new Billboard(new Vector3(position.X - totalCornX * 700, position.Y, position.Z - totalCornZ * 680), (float)r.NextDouble()));

                totalCornZ += 1;

                // Wraps to the next row after 55 stalks; 1650 / 55 gives exactly 30 rows.
                if (totalCornZ == 55)
                {
                    totalCornZ = 0;
                    totalCornX += 1;
                }
            }



            grassPatchbillboardModel = tempcontent.Load<Model>(@"Models\Level\Farm\Billboard_grassPatchBush");
            grassPatchinstancedModelBones = new Matrix[grassPatchbillboardModel.Bones.Count];
            grassPatchbillboardModel.CopyAbsoluteBoneTransformsTo(grassPatchinstancedModelBones);

            for (int i = 0; i < grassPatchbillboardAmount; i++)
            {
                Vector3 temp = new Vector3(r.Next(-25000, 25000), 250, r.Next(-25000, 25000));

                // Rejection sampling: the point is redrawn until it lies at least 10000 units from
                // enterLocation. The distance is 3D, but the heights differ by only 530. The
                // excluded circle covers about an eighth of the square, so few redraws are needed.
                while (Vector3.Distance(temp, enterLocation) < 10000)
                {
                    temp = new Vector3(r.Next(-25000, 25000), 250, r.Next(-25000, 25000));
                }

                GrassPatchBillboards.Add(new Billboard(temp, (float)r.NextDouble()));
            }

            wheatbillboardModel = tempcontent.Load<Model>(@"Models\Level\Farm\Billboard_wheat");
            wheatinstancedModelBones = new Matrix[wheatbillboardModel.Bones.Count];
            wheatbillboardModel.CopyAbsoluteBoneTransformsTo(wheatinstancedModelBones);

            // Wheat starts 432 units beyond the corn's first row in Z and grows toward +Z: 950
            // stalks in rows of 25 spaced 550 apart, giving 38 rows. The last stalk lands at
            // (-23953, 250, 25200). position keeps this value for the bush placement below.
            position = new Vector3(-3603, 250, 12000);

            totalCornX = 0;
            totalCornZ = 0;
            for (int i = 0; i < 950; i++)
            {
                WheatBillboards.Add(new Billboard(new Vector3(position.X - totalCornX * 550, position.Y, position.Z + totalCornZ * 550), (float)r.NextDouble()));

                totalCornZ += 1;

                if (totalCornZ == 25)
                {
                    totalCornZ = 0;
                    totalCornX += 1;
                }
            }

            bushbillboardModel = tempcontent.Load<Model>(@"Models\Level\Farm\Billboard_bush");
            bushinstancedModelBones = new Matrix[bushbillboardModel.Bones.Count];
            bushbillboardModel.CopyAbsoluteBoneTransformsTo(bushinstancedModelBones);

            for (int i = 0; i < bushbillboardAmount; i++)
            {
                Vector3 temp = new Vector3(r.Next(-25000, 25000), 250, r.Next(-25000, 25000));

                // Bushes also avoid home and any X below position.X, which still holds the wheat
                // origin -3603, keeping them off the negative-X side where the corn and wheat
                // grids lie.
                while (Vector3.Distance(temp, enterLocation) < 10000 || temp.X < position.X)
                {
                    temp = new Vector3(r.Next(-25000, 25000), 250, r.Next(-25000, 25000));
                }

                BushBillboards.Add(new Billboard(temp, (float)r.NextDouble()));
            }

            #endregion

            #endregion
            
            #region weapon
            // Every weapon is built here even though the player holds at most two; this list is
            // the single source of weapon instances for the rest of the screen.
            HUDWeapons = new List<Weapon>();

            // Each Weapon gets this screen's content manager, viewport and player camera, plus a
            // shooting and a reloading model; the melee weapons pass the same model for both. The
            // numeric arguments go to Weapon as they stand.
            Eliminator = new Weapon(tempcontent, _Viewport, player.camera, 
                @"Models\Weapons\Eliminator\EliminatorWHandsShooting",
                @"Models\Weapons\Eliminator\EliminatorWHandsReloading", 
                0,
                WEAPONTYPE.Gun,
                WEAPONNAME.Eliminator,
                "",
                @"gameSounds\eliminatorShot",
                "",
                @"gameSounds\other\eliminatorreload",
                40,
                600,
                8,
                1,
                0.002f,
                true,
                null,
                300,
                3);

            BoltShot = new Weapon(tempcontent, _Viewport, player.camera,
                @"Models\Weapons\BoltShot\BoltShotWHandsShooting", 
                @"Models\Weapons\BoltShot\BoltShotWHandsReloading", 
                0, 
                WEAPONTYPE.Gun,
                WEAPONNAME.BoltShot,
                "",
                @"gameSounds\boltshotShot",
                "",
                @"gameSounds\other\boltShotreload",
                200,
                1050,
                1,
                1,
                0.015f,
                true,
                null,
                150,
                6);

            AT12 = new Weapon(tempcontent, _Viewport, player.camera, 
                @"Models\Weapons\AT12\AT12WHandsShooting", 
                @"Models\Weapons\AT12\AT12WHandsReloading",
                0,
                WEAPONTYPE.Gun,
                WEAPONNAME.AT12,
                "",
                @"gameSounds\at12Shot",
                "",
                @"gameSounds\other\at12reload",
                30,
                4000,
                32,
                1,
                0.007f,
                true,
                null,
                700,
                3);

            Prosecutor = new Weapon(tempcontent, _Viewport, player.camera, 
                @"Models\Weapons\Persecutor\PersecutorWHandsShooting", 
                @"Models\Weapons\Persecutor\PersecutorWHandsReloading", 
                0, 
                WEAPONTYPE.Gun,
                WEAPONNAME.Prosecutor,
                "",
                @"gameSounds\prosecutorShot",
                "",
                @"gameSounds\other\prosecutorreload",
                60,
                7500,
                1,
                8,
                0.07f,
                false,
                null,
                300,
                7);

            G18 = new Weapon(tempcontent, _Viewport, player.camera, 
                @"Models\Weapons\G18\G18WHandsShooting", 
                @"Models\Weapons\G18\G18WHandsReloading", 
                0, 
                WEAPONTYPE.Gun,
                WEAPONNAME.G18,
                "",
                @"gameSounds\g18Shot",
                "",
                @"gameSounds\other\deaglereload",
                55,
                10500,
                40,
                1,
                0.004f,
                true,
                null,
                900,
                2);

            DesertEagle = new Weapon(tempcontent, _Viewport, player.camera, 
                @"Models\Weapons\DesertEagle\DesertEagleWHandsShooting", 
                @"Models\Weapons\DesertEagle\DesertEagleWHandsReloading", 0, 
                WEAPONTYPE.Gun,
                WEAPONNAME.DesertEagle,
                "",
                @"gameSounds\deagleShot",
                "",
                @"gameSounds\other\deaglereload",
                160,
                20000,
                7,
                1,
                0.006f,
                true,
                null,
                700,
                5);

            Vector = new Weapon(tempcontent, _Viewport, player.camera, 
                @"Models\Weapons\Vector\VectorWHandsShooting", 
                @"Models\Weapons\Vector\VectorWHandsReloading", 
                0, 
                WEAPONTYPE.Gun,
                WEAPONNAME.Vector,
                "",
                @"gameSounds\vectorShot",
                "",
                @"gameSounds\other\deaglereload",
                150,
                40000,
                13,
                1,
                0.008f,
                true,
                null,
                2000,
                3);

            ATec50 = new Weapon(tempcontent, _Viewport, player.camera, 
                @"Models\Weapons\AlienGunV1\AlienGunV1WHandsShooting",
                @"Models\Weapons\AlienGunV1\AlienGunV1WHandsReloading", 
                0, 
                WEAPONTYPE.Gun,
                WEAPONNAME.ATec50,
                "",
                @"gameSounds\atec50Shot",
                "",
                "",
                1100,
                80000,
                10,
                4,
                0.04f,
                true,
                null,
                10000,
                8);

            Machete = new Weapon(tempcontent, _Viewport, player.camera, 
                @"Models\Weapons\Machete\MacheteWHands", 
                @"Models\Weapons\Machete\MacheteWHands", 
                800, 
                WEAPONTYPE.Melee,
                WEAPONNAME.Machete,
                "",
                @"gameSounds\meleeMiss",
                @"gameSounds\knifeHit",
                "",
                150,
                300,
                -1,
                1,
                0.0f,
                false,
                new Inventory(2,4,0,0,0,0),
                0,
                4);

            BaseballBat = new Weapon(tempcontent, _Viewport, player.camera, 
                @"Models\Weapons\BaseballBat\BaseballBatWHands", 
                @"Models\Weapons\BaseballBat\BaseballBatWHands", 
                810, 
                WEAPONTYPE.Melee,
                WEAPONNAME.BaseballBat,
                "",
                @"gameSounds\meleeMiss",
                @"gameSounds\batHit",
                "",
                250,
                1000,
                -1,
                1,
                0.0f,
                false,
                new Inventory(6, 0, 0, 0, 0, 0),
                0,
                5);

            CombatKnife = new Weapon(tempcontent, _Viewport, player.camera, 
                @"Models\Weapons\CombatKnife\CombatKnifeWHands", 
                @"Models\Weapons\CombatKnife\CombatKnifeWHands",
                780,
                WEAPONTYPE.Melee,
                WEAPONNAME.CombatKnife,
                "",
                @"gameSounds\meleeMiss",
                @"gameSounds\knifeHit",
                "",
                350,
                2000,
                -1,
                1,
                0.0f,
                false,
                new Inventory(0, 5, 2, 1, 1, 0),
                0,
                4);

            NailBat = new Weapon(tempcontent, _Viewport, player.camera, 
                @"Models\Weapons\NailBat\NailBatWHands", 
                @"Models\Weapons\NailBat\NailBatWHands", 
                860, 
                WEAPONTYPE.Melee,
                WEAPONNAME.NailBat,
                "",
                @"gameSounds\meleeMiss",
                @"gameSounds\batHit",
                "",
                400,
                3000,
                -1,
                1,
                0.0f,
                false,
                new Inventory(0, 10, 0, 0, 1, 0, WEAPONNAME.BaseballBat),
                0,
                8);

            NailGun = new Weapon(tempcontent, _Viewport, player.camera,
                @"Models\Weapons\Nailgun\NailgunWHandsShooting",
                @"Models\Weapons\Nailgun\NailgunWHandsReloading",
                0,
                WEAPONTYPE.Gun,
                WEAPONNAME.Nailgun,
                @"Models\Projectiles\Nail\Nail",
                @"gameSounds\nailgunShot",
                "",
                @"gameSounds\other\deaglereload",
                15,
                5000,
                40,
                1,
                0,
                false,
                new Inventory(1, 3,2,2, 0, 0),
                100,
                1);

            DualPistolas = new Weapon(tempcontent, _Viewport, player.camera,
                @"Models\Weapons\DualPistolas\DualPistolasWHandsShooting",
                @"Models\Weapons\DualPistolas\DualPistolasWHandsReloading",
                0,
                WEAPONTYPE.Gun,
                WEAPONNAME.DualPistolas,
                "",
                @"gameSounds\dualPistolasShot",
                "",
                @"gameSounds\other\deaglereload",
                150,
                5000,
                8,
                2,
                0.01f,
                false,
                new Inventory(0,0,0,0,0,0, WEAPONNAME.Eliminator, WEAPONNAME.DesertEagle),
                500,
                6);

            AABL = new Weapon(tempcontent, _Viewport, player.camera,
                @"Models\Weapons\AABL\AABLWHandsShooting",
                @"Models\Weapons\AABL\AABLWHandsReloading",
                0,
                WEAPONTYPE.Gun,
                WEAPONNAME.AABL,
                @"Models\Projectiles\Brick\Brick",
                @"gameSounds\aablShot",
                "",
                @"gameSounds\other\aablreload",
                200,
                11000,
                1,
                1,
                0.01f,
                false,
                new Inventory(2, 7, 1, 3, 1, 0),
                10000,
                4);

            IronRain = new Weapon(tempcontent, _Viewport, player.camera,
                @"Models\Weapons\IronRain\IronRainWHandsShooting",
                @"Models\Weapons\IronRain\IronRainWHandsReloading",
                0,
                WEAPONTYPE.Gun,
                WEAPONNAME.IronRain,
                @"Models\Projectiles\Nail\Nail",
                @"gameSounds\ironrainShot",
                "",
                @"gameSounds\other\ironrainreload",
                100,
                20000,
                5,
                20,
                0.1f,
                false,
                new Inventory(4, 10, 5, 3, 1, 1),
                8000,
                4);

            ATec70 = new Weapon(tempcontent, _Viewport, player.camera,
                @"Models\Weapons\AlienGun\AlienGunWHandsShooting",
                @"Models\Weapons\AlienGun\AlienGunWHandsReloading",
                0,
                WEAPONTYPE.Gun,
                WEAPONNAME.ATec70,
                "",
                @"gameSounds\atec70Shot",
                "",
                "",
                2300,
                100000,
                60,
                1,
                0.012f,
                true,
                new Inventory(5, 8, 4, 4, 3, 2, WEAPONNAME.ATec50),
                40000,
                7);

            Fists = new Weapon(tempcontent, _Viewport, player.camera,
                @"Models\Weapons\Fists\Fists",
                @"Models\Weapons\Fists\Fists",
                750,
                WEAPONTYPE.Melee,
                WEAPONNAME.Fists,
                "",
                @"gameSounds\meleeMiss",
                @"gameSounds\batHit",
                "",
                50,
                0,
                -1,
                1,
                0,
                false,
                null,
                0,
                1);

           

           

            // The order of this list only decides which instance Draw checks first; each weapon
            // name appears exactly once, so lookups by name are unambiguous.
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

       
            
            #region player+weaponInformation
            // A restored player's weapons are swapped for this screen's instances of the same
            // names, which are built on this screen's camera and content manager; only clip and
            // reserve ammo travel across.
            if (tempPlayer != null)
            {
                int clipAmmo = player.activeWeapon.AmmoLeftInClip;
                int totalAmmo = player.activeWeapon.TotalAmmo;
                int secondaryAmmo = 0;
                int secondaryTotal = 0;
                if (player.secondaryWeapon != null)
                {
                    secondaryAmmo = player.secondaryWeapon.AmmoLeftInClip;
                    secondaryTotal = player.secondaryWeapon.TotalAmmo;
                }

                // Matched by weaponName rather than by reference, since the carried weapon objects
                // are not members of this screen's list.
                Weapon tempWep1 = HUDWeapons.Where(p => p.weaponName == player.activeWeapon.weaponName).FirstOrDefault();
                Weapon tempWep2 = null;
                if (player.secondaryWeapon != null)
                    tempWep2 = HUDWeapons.Where(p => p.weaponName == player.secondaryWeapon.weaponName).FirstOrDefault();

                player.activeWeapon = null;
                player.secondaryWeapon = null;

                player.activeWeapon = tempWep1;
                player.secondaryWeapon = tempWep2;

                // The ammo captured above is written onto the new instances, which would otherwise
                // keep the values they were built with.
                player.activeWeapon.AmmoLeftInClip = clipAmmo;
                player.activeWeapon.TotalAmmo = totalAmmo;
                if (player.secondaryWeapon != null)
                {
                    player.secondaryWeapon.AmmoLeftInClip = secondaryAmmo;
                    player.secondaryWeapon.TotalAmmo = secondaryTotal;
                }
            }
            else
            {
                // A new game gets a fresh WaveManager and starts with Fists as its only weapon.
                waveManager = new WaveManager();
                player.AddOrReplaceWeapon(Fists);
            }
            #endregion
            #endregion
            #region zombies
            // Starts empty, since enemies appear only after the first countdown; the enemy loop
            // below therefore converts nothing, and the zombie and roach models are converted by
            // asset name instead.
            Enemies = new List<NPC>();

            #endregion

            #region Models load effect

            // Every loaded model is moved onto a clone of the cartoon effect before the first
            // Draw.
            foreach (GameObject model in GameModels)
            {
                ChangeEffectUsedByModel(model.model, cartoonEffect);
            }

            foreach (NPC enemy in Enemies)
            {
                ChangeEffectUsedByModel(enemy.model, cartoonEffect);
            }

            foreach (Weapon HUDWeapon in HUDWeapons)
            {
                ChangeEffectUsedByModel(HUDWeapon.model, cartoonEffect);
            }

            foreach (Resource resource in Resources)
            {
                ChangeEffectUsedByModel(resource.model, cartoonEffect);
            }

            // Assets that weapons, particles and enemies load through tempcontent are converted
            // here by name. ContentManager returns the same cached Model for the same asset name,
            // so those objects get the switched effects whether they loaded the model earlier or
            // load it later.
            ChangeEffectUsedByModel(tempcontent.Load<Model>(@"Models\Projectiles\Nail\Nail"), cartoonEffect);
            ChangeEffectUsedByModel(tempcontent.Load<Model>(@"Models\Projectiles\Brick\Brick"), cartoonEffect);
            ChangeEffectUsedByModel(tempcontent.Load<Model>(@"Models\Particles\Blood\Blood01"), cartoonEffect);
            ChangeEffectUsedByModel(tempcontent.Load<Model>(@"Models\Particles\Blood\Blood02"), cartoonEffect);
            ChangeEffectUsedByModel(tempcontent.Load<Model>(@"Models\Particles\Rain\drop"), cartoonEffect);

            ChangeEffectUsedByModel(tempcontent.Load<Model>(@"Models\NPC\Zombie\ZombieNew"), cartoonEffect);
            ChangeEffectUsedByModel(tempcontent.Load<Model>(@"Models\NPC\Roach\npcRoach"), cartoonEffect);
            #endregion


            #region play sounds

            natureSounds = tempcontent.Load<Song>(@"gameSounds\music\natureMask");
            // The ambient track plays once at low volume; Update pauses it while the screen is
            // covered and resumes it afterwards.
            MediaPlayer.Play(natureSounds);
            MediaPlayer.IsRepeating = false;
            MediaPlayer.Volume = 0.13f;

            #endregion


            #region ScreenTargets
            PresentationParameters pp = ScreenManager.GraphicsDevice.PresentationParameters;

            // Both targets match the back buffer's size and formats and carry a depth buffer, so
            // geometry is depth tested while drawn into them and the edge pass can map them pixel
            // for pixel onto the screen.
            sceneRenderTarget = new RenderTarget2D(ScreenManager.GraphicsDevice, pp.BackBufferWidth, pp.BackBufferHeight, false, pp.BackBufferFormat, pp.DepthStencilFormat);
            normalDepthRenderTarget = new RenderTarget2D(ScreenManager.GraphicsDevice, pp.BackBufferWidth, pp.BackBufferHeight, false, pp.BackBufferFormat, pp.DepthStencilFormat);
            #endregion
        }

        /// <summary>
        /// Places one pickup per unit of each count at a random point on the 50000-unit square at
        /// height 250. It counts the inventory's fields down as it goes, leaving each positive
        /// field at zero.
        /// </summary>
        void CreateResources(Inventory resources)
        {
            Resources = new List<Resource>();

            while (resources.Wood > 0)
            {
                Resources.Add(new Resource(tempcontent, new Vector3(r.Next(-25000, 25000), 250, r.Next(-25000, 25000)), RESOURCETYPE.Wood));
                resources.Wood -= 1;
            }
            while (resources.Iron > 0)
            {
                Resources.Add(new Resource(tempcontent, new Vector3(r.Next(-25000, 25000), 250, r.Next(-25000, 25000)), RESOURCETYPE.Iron));
                resources.Iron -= 1;
            }
            while (resources.Glass > 0)
            {
                Resources.Add(new Resource(tempcontent, new Vector3(r.Next(-25000, 25000), 250, r.Next(-25000, 25000)), RESOURCETYPE.Glass));
                resources.Glass -= 1;
            }
            while (resources.Plastic > 0)
            {
                Resources.Add(new Resource(tempcontent, new Vector3(r.Next(-25000, 25000), 250, r.Next(-25000, 25000)), RESOURCETYPE.Plastic));
                resources.Plastic -= 1;
            }
            while (resources.Rubber > 0)
            {
                Resources.Add(new Resource(tempcontent, new Vector3(r.Next(-25000, 25000), 250, r.Next(-25000, 25000)), RESOURCETYPE.Rubber));
                resources.Rubber -= 1;
            }
            while (resources.Gunpowder > 0)
            {
                Resources.Add(new Resource(tempcontent, new Vector3(r.Next(-25000, 25000), 250, r.Next(-25000, 25000)), RESOURCETYPE.Gunpowder));
                resources.Gunpowder -= 1;
            }
        }

        /// <summary>
        /// Collects every active pickup within clickRadius on the XZ plane, ignoring height, so all
        /// pickups in reach are taken in one call. The query is materialised with ToList before the
        /// loop deactivates the items it found.
        /// </summary>
        void CheckIfPlayerPickedUpResource()
        {
            List<Resource> tmpRsrc = Resources.Where(p => Node.XZDistance(p.modelPosition, player.camera.world.Translation) < clickRadius && p.active == true).ToList();

            foreach (Resource item in tmpRsrc)
            {
                player.resourcesCollected++;
                player.inventory.Add(item.type);
                // Deactivated pickups stay in Resources but are skipped by Draw, by the HUD
                // prompts and by later pickup checks.
                item.active = false;
                pickupSound.Play();
            }
        }

        void ShowInventory()
        {
            // Pushes an inventory screen over this one; while it covers the game, Update pauses
            // play, and gameplay input waits for A to be released.
            InventoryScreen invScreen = new InventoryScreen(tempcontent, this.ScreenManager.Font, player, _Viewport);
            ScreenManager.AddScreen(invScreen, ControllingPlayer);
        }

        /// <summary>
        /// Called every update while the state is NextWave. The first call starts the countdown,
        /// later calls wait until betweenWaveTimeSpan seconds have passed, and then the wave is
        /// spawned and play switches to Outside.
        /// </summary>
        void LoadNextWave(GameTime gameTime, Vector3 playerPos)
        {
            // Stays true for the whole countdown; it stops the spawner in Update and shows the
            // wave text on the HUD.
            waveManager.startNewWaveInProgress = true;

            // The initialize flag makes the wave increment, the start time and the sound happen
            // once per countdown rather than every frame.
            if (!waveManager.startNewWaveInitialize)
            {
                waveManager.startNewWaveInitialize = true;
                waveManager.startWaveTime = (float)gameTime.TotalGameTime.TotalSeconds;

                waveManager.wave += 1;

                waveSound.Play();
            }

            if (gameTime.TotalGameTime.TotalSeconds - waveManager.startWaveTime >= waveManager.betweenWaveTimeSpan)
            {
                // Each wave raises the total by half the on-map cap, using integer division.
                // Example with a cap of 20 and a previous total of 30: the total becomes 40 and 20
                // spawn at once. The spawner in Update then adds the other 20, one per update,
                // whenever fewer than 20 are alive.
                waveManager.totalEnemies += (waveManager.maxEnemiesOnMap / 2);
                waveManager.startNewWaveInProgress = false;
                waveManager.startNewWaveInitialize = false;


                // A fresh list drops the last wave's bodies, so Enemies.Count restarts from zero
                // against the new total.
                Enemies = new List<NPC>();

                // Spawns the smaller of the wave total and the on-map cap.
                for (int i = 0; i < (waveManager.totalEnemies < waveManager.maxEnemiesOnMap ? waveManager.totalEnemies : waveManager.maxEnemiesOnMap); i++)
                {
                    SpawnZombie(playerPos);
                }

                // Enemies start updating and dealing damage only from this point.
                gameState = GAMESTATE.Outside;
            }
        }

        /// <summary>
        /// Creates one enemy at a random X and Z within plus or minus 25000 and adds it to Enemies;
        /// the wave number and difficulty decide whether it is a zombie or a roach and set its
        /// stats.
        /// </summary>
        void SpawnZombie(Vector3 playerPos)
        {
            Vector3 pos = new Vector3();

            pos.X += r.Next(-25000, 25000);
            pos.Z += r.Next(-25000, 25000);

            NPC tmpNpc;

            // Roaches replace zombies more often as waves rise, because a zombie needs r.Next(10)
            // below 10 - 0.3*wave. Waves 1 to 3 give only zombies, wave 4 gives 90 percent
            // zombies, wave 10 gives 70 percent, wave 33 gives 10 percent, and from wave 34 on
            // only roaches spawn.
            if (r.Next(10) + waveManager.wave * 0.3f < 10)
            {
                // The stat expressions use integer arithmetic, multiplying before dividing. At
                // difficulty 2 and wave 3, the first becomes 100*2/2 + 3*23 = 169 and the second
                // scaled one 4*2/2 + 3*2 = 10; at difficulty 1 they start from 50 and 2.
                tmpNpc = new NPC(tempcontent,
                _Viewport,
                map.collision,
                    @"Models\NPC\Zombie\ZombieNew",
                    @"Models\NPC\Zombie\ZombieDyingNew",
                NPCTYPE.Zombie,
                pos,
                playerPos, 0,
                100 * currentDifficulty / 2 + waveManager.wave * 23,
                500,
                600,
                4 * currentDifficulty / 2 + waveManager.wave * 2,
                1050 + waveManager.wave * 3,
                100 + waveManager.wave * 40);


                pos.Y = 250;
            }
            else
            {
                // Roaches take the zombie formulas, scale them in float and then truncate: a
                // quarter of the first, a third of the second and one and a half times the third.
                // At difficulty 2, wave 3: 169/4 = 42.25 gives 42, 10/3 gives 3, and 1059*1.5 =
                // 1588.5 gives 1588. The last argument grows by 42 per wave instead of 40.
                tmpNpc = new NPC(tempcontent,
                _Viewport,
                map.collision,
                    @"Models\NPC\Roach\npcRoach",
                    @"Models\NPC\Roach\npcRoachDying",
                NPCTYPE.Other,
                pos,
                playerPos, 0,
                (int)((100 * currentDifficulty / 2 + waveManager.wave * 23) * 1f / 4f),
                500,
                500,
                (int)((4 * currentDifficulty / 2 + waveManager.wave * 2) * 1f / 3f),
                (int)((1050 + waveManager.wave * 3) * 3f / 2f),
                100 + waveManager.wave * 42);


                pos.Y = 250;
            }

            Enemies.Add(tmpNpc);
        }

        /// <summary>
        /// Called for each enemy on every Outside update. A living enemy within damageDistance (a
        /// 3D distance) of a vulnerable player deals its damage and opens an 800 ms invulnerability
        /// window, whose first 400 ms vibrate the controller. While that window lasts, no other
        /// enemy can hit.
        /// </summary>
        void CheckDamagePlayer(NPC enemy, GameTime gameTime)
        {
            if (Vector3.Distance(player.camera.world.Translation, enemy.modelPosition) < enemy.damageDistance && player.invulnerable == false && enemy.isAlive == true)
            {
                player.invulnerable = true;

                player.invulnerableStartTime = (float)gameTime.TotalGameTime.TotalMilliseconds;

                player.AdjustHealth(-enemy.damageDealt);

                vibrateCont = true;
            }
            else if (player.invulnerable == true)
            {
                // Both limits are measured in total game milliseconds from the hit: vibration
                // stops at 400 ms and invulnerability ends at 800 ms.
                if (gameTime.TotalGameTime.TotalMilliseconds - player.invulnerableStartTime >= 400)
                {
                    vibrateCont = false;
                }

                if (gameTime.TotalGameTime.TotalMilliseconds - player.invulnerableStartTime >= 800)
                {
                    player.invulnerable = false;
                }
            }
        }

        /// <summary>
        /// Unload graphics content for assets loaded by LoadContent().
        /// </summary>
        public override void UnloadContent()
        {
            // The render targets and instance vertex buffers are GPU resources created outside the
            // content manager, so they are disposed here by hand.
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

            // Music volume is set to 0.25 before stopping, so whatever plays next starts at that
            // level rather than at this screen's 0.13.
            MediaPlayer.Volume = 0.25f;
            MediaPlayer.Stop();
            // Unloading this content manager frees every model, effect and sound loaded through
            // it. The converted effects are clones it does not own, so they are disposed first.
            foreach (Effect effect in modelsWithSwitchedEffects.SelectMany(m => m.Meshes).SelectMany(m => m.Effects))
            {
                effect.Dispose();
            }
            tempcontent.Unload();
            tempcontent.Dispose();
            tempcontent = null;
            spriteBatch.Dispose();
            spriteBatch = null;

            // The instance buffers are created by the draw helpers during Draw and released here.
            grassinstanceVertexBuffer.Dispose();
            grassinstanceVertexBuffer = null;
            grassPatchinstanceVertexBuffer.Dispose();
            grassPatchinstanceVertexBuffer = null;
            wheatinstanceVertexBuffer.Dispose();
            wheatinstanceVertexBuffer = null;
            corninstanceVertexBuffer.Dispose();
            corninstanceVertexBuffer = null;
            bushinstanceVertexBuffer.Dispose();
            bushinstanceVertexBuffer = null;
        }

        /// <summary>
        /// Advances the game. It handles cover and pause, the switch after death, wave progression,
        /// spawning, enemy updates and particle cleanup, then caches gameTime for HandleInput.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            if (coveredByOtherScreen)
            {
                // Raises the pause dimming by 1/32 per update, capped at 1.
                pauseAlpha = Math.Min(pauseAlpha + 1f / 32, 1);

                pauseGame = true;

                // Marks input for suppression; HandleInput clears the flag only after it sees A
                // up.
                ignoreInputAfterMenuClose = true;

                if (MediaPlayer.State != MediaState.Paused)
                {
                    MediaPlayer.Pause();
                }

                // A hit's vibration stops while covered; the update after resuming sets it again.
                GamePad.SetVibration((PlayerIndex)ControllingPlayer, 0, 0);
            }
            else
            {
                // Uncovered, the dimming falls back at the same rate, floored at 0.
                pauseAlpha = Math.Max(pauseAlpha - 1f / 32, 0);

                // A dead player stays paused even when the screen is uncovered, so only the fade
                // and the switch to the lose screen move forward.
                if (player.isAlive == true)
                {
                    pauseGame = false;
                }

                if (MediaPlayer.State == MediaState.Paused)
                {
                    MediaPlayer.Resume();
                }
            }

            // Checked before the pause test, so the switch to the lose screen happens even though
            // a dead player is paused.
            if (isBlackFadeComplete)
            {
                player.waveReached = waveManager.wave;
                LoadingScreen.Load(ScreenManager, true, ControllingPlayer,
                           new BackgroundScreen(BACKGROUNDTYPE.Pause, true),
                           new LoseScreen(player.waveReached, player.zombiesKilled, player.resourcesCollected, ControllingPlayer, currentDifficulty, false));
            }

            if (!pauseGame)
            {

                // Counted before spawning and enemy updates, so the spawner and HUD see the deaths
                // from the previous update.
                zombiesLeftInWave = Enemies.Where(p => p.isAlive == true).ToList().Count;

                // Vibration is rewritten on every unpaused update from vibrateCont; the covered
                // branch and the death fade switch it off separately.
                if (vibrateCont)
                {
                    GamePad.SetVibration((PlayerIndex)ControllingPlayer, 0.15f, 0.2f);
                }
                else
                {
                    GamePad.SetVibration((PlayerIndex)ControllingPlayer, 0, 0);
                }

                // Death pauses the simulation from the next update on; once player.isAlive is
                // false, DrawHUD runs the black fade that ends in the lose screen.
                if (player.Health <= 0)
                {
                    pauseGame = true;
                }

                player.inventory.Update(player);

                #region WaveProgression
                // The wave ends when no enemy is still playing its death animation, or none exist;
                // the state then becomes InTransission, which stops enemy updates until the player
                // goes home. NextWave is left alone so its countdown can finish.
                if (gameState != GAMESTATE.NextWave)
                {
                    if (Enemies.Count == 0 || Enemies.Where(p => p.deathAnimationComplete == false).ToList().Count == 0)
                    {
                        gameState = GAMESTATE.InTransission;
                    }
                }

                if (gameState == GAMESTATE.NextWave)
                {

                    LoadNextWave(gameTime, player.camera.world.Translation);
                }
                #endregion

                #region zombieSpawner

                // Between countdowns the spawner adds at most one enemy per update, while fewer
                // than maxEnemiesOnMap are alive and the wave has not yet produced totalEnemies,
                // dead ones included.
                if (!waveManager.startNewWaveInProgress)
                {
                    if (zombiesLeftInWave < waveManager.maxEnemiesOnMap && Enemies.Count < waveManager.totalEnemies)
                    {
                        SpawnZombie(player.camera.world.Translation);
                    }
                }

                #endregion

                #region Insideinformation
                // Enemies move and hurt the player only in the Outside state.
                if (gameState == GAMESTATE.Outside)
                {
                    foreach (NPC zombie in Enemies)
                    {
                        zombie.Update(gameTime, map.collision, player.camera.world.Translation);
                        CheckDamagePlayer(zombie, gameTime);
                    }
                }
                #endregion

                // Emitters are updated first, and any left with no particles are then dropped.
                // They are gathered into a separate list, because removing from emitters inside
                // its own ForEach would throw.
                emitters.ForEach(p => p.Update(gameTime, player.camera.world.Translation));

                var emitterList = emitters.Where(p => p.particles.Count == 0).ToList();
                emitterList.ForEach(p => emitters.Remove(p));

                // The sky box is moved to the camera each update, so it stays centred on the
                // player.
                skyBox.modelPosition = player.camera.world.Translation;
            }
            // Cached after the pause branch, so HandleInput has the latest frame time whether or
            // not play is paused.
            _gameTime = gameTime;
            base.Update(gameTime, otherScreenHasFocus, false);
        }

        /// <summary>
        /// Reads the controlling player's gamepad and keyboard each frame. Pause and a gamepad
        /// disconnect are always handled; all other input waits until ignoreInputAfterMenuClose is
        /// cleared and play is not paused.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            // ControllingPlayer must be set, since Value throws on a null Nullable.
            int playerIndex = (int)ControllingPlayer.Value;
            newKeyboardState = input.CurrentKeyboardStates[playerIndex];

            GamePadState gamepadState = input.CurrentGamePadStates[playerIndex];



            // Gamepad object does not check for connectivity.  The following
            // line of code checks and sets the variable pauseGame accordingly.
            bool gamePadDisconnected = !gamepadState.IsConnected &&
                input.GamePadWasConnected[playerIndex];

            // Pausing adds two screens; the next Update then sees this screen covered and pauses
            // play and music.
            if (input.IsPauseGame(ControllingPlayer) || gamePadDisconnected)
            {
                ScreenManager.AddScreen(new BackgroundScreen(BACKGROUNDTYPE.Pause, true), ControllingPlayer);
                ScreenManager.AddScreen(new PauseMenuScreen(), ControllingPlayer);
            }
            else { 
                // True when the suppression flag is false.
                if (!ignoreInputAfterMenuClose == true)
                {
                    if (!pauseGame)
                    {

                        #region player
                        // Camera movement and look are resolved against map.collision with the
                        // invert settings applied.
                        player.camera.Update(_gameTime.ElapsedGameTime, map.collision, gamepadState, newKeyboardState, InvertX, InvertY);

                        if (gamepadState.IsButtonDown(Buttons.B))
                        {
                            holdToDropSpan += _gameTime.ElapsedGameTime;
                        }
                        else
                        {
                            holdToDropSpan = new TimeSpan(0, 0, 0);
                        }

                        // After B has been held for more than one second, the held weapon is sold
                        // for a third of its Cost (integer division, so a cost of 300 returns 100)
                        // and Fists take its place. Fists themselves cannot be dropped, so holding
                        // B longer does nothing more.
                        if (holdToDropSpan.TotalSeconds > 1 && player.activeWeapon.weaponName != WEAPONNAME.Fists)
                        {
                            player.AdjustMoney(player.activeWeapon.Cost / 3);
                            player.activeWeapon = null;
                            player.AddOrReplaceWeapon(Fists);
                            // If Fists were also the secondary weapon, that slot is cleared so the
                            // player does not carry them twice.
                            if (player.secondaryWeapon != null && player.secondaryWeapon.weaponName == WEAPONNAME.Fists)
                            {
                                player.secondaryWeapon = null;
                            }
                        }


                        #region Player+Weapons

                        // Attacks and reloads are considered only when there is ammo in the clip
                        // or in reserve, or when the clip count is -1, which lets this block run
                        // with no ammo at all.
                        if ((player.activeWeapon.TotalAmmo > 0 || player.activeWeapon.AmmoLeftInClip > 0) || player.activeWeapon.AmmoLeftInClip == -1)
                        {
                            // Set when this press starts a reload, so the same trigger press does
                            // not also fire in this frame.
                            bool reloadHandled = false;

                            // A reload starts on X, or on the right trigger when the clip is
                            // empty, so pulling the trigger on an empty clip reloads instead of
                            // firing.
                            if ((gamepadState.IsButtonDown(Buttons.RightTrigger) && player.activeWeapon.AmmoLeftInClip == 0) || gamepadState.IsButtonDown(Buttons.X))
                            {
                                // Needs no rigid animation in progress and some reserve ammo;
                                // otherwise reloadHandled stays false and the trigger can still
                                // reach the fire check below.
                                if (player.activeWeapon.playingRigidAnimation == false && player.activeWeapon.TotalAmmo > 0)
                                {
                                    reloadHandled = true;

                                    // A full clip skips the reload unless the weapon is the
                                    // Prosecutor, and a weapon whose rigidClipReload is null is
                                    // never reloaded here.
                                    if ((player.activeWeapon.AmmoLeftInClip != player.activeWeapon.ClipSize || player.activeWeapon.weaponName == WEAPONNAME.Prosecutor) && player.activeWeapon.rigidClipReload != null)
                                    {
                                        player.activeWeapon.weaponState = WEAPONSTATE.ReloadingIdle;
                                        player.activeWeapon.PlayAnimation(1, player.activeWeapon.weaponState);
                                        if (player.activeWeapon.reloadSound != null)
                                            player.activeWeapon.reloadSound.Play();

                                        // The Prosecutor loads one round per press, and its shots
                                        // per round become eight times the rounds loaded; for
                                        // example, 3 rounds give 24.
                                        if (player.activeWeapon.weaponName == WEAPONNAME.Prosecutor)
                                        {
                                            if (player.activeWeapon.TotalAmmo > 0)
                                            {
                                                player.activeWeapon.AmmoLeftInClip += 1;
                                                player.activeWeapon.TotalAmmo -= 1;
                                            }

                                            player.activeWeapon.shotsPerRound = player.activeWeapon.AmmoLeftInClip * 8;
                                        }
                                        else if (player.activeWeapon.TotalAmmo >= player.activeWeapon.ClipSize)
                                        {
                                            // The reserve covers a whole clip, so the clip is
                                            // topped up. Example: ClipSize 30, clip 10 and reserve
                                            // 100 load 20, leaving a clip of 30 and a reserve of
                                            // 80.
                                            int AmmoToLoad = (player.activeWeapon.ClipSize - player.activeWeapon.AmmoLeftInClip);

                                            player.activeWeapon.AmmoLeftInClip += AmmoToLoad;
                                            player.activeWeapon.AdjustTotalAmmo(-AmmoToLoad);
                                        }
                                        else if (player.activeWeapon.TotalAmmo < player.activeWeapon.ClipSize && player.activeWeapon.TotalAmmo > 0)
                                        {
                                            int AmmoToLoad;

                                            // The reserve is short of a whole clip, so only what
                                            // fits or what remains is loaded. Clip 20 of 30 with
                                            // reserve 15 loads 10 and leaves 5 in reserve; clip 10
                                            // of 30 with reserve 15 loads all 15, giving a clip of
                                            // 25 and an empty reserve.
                                            if (player.activeWeapon.AmmoLeftInClip + player.activeWeapon.TotalAmmo >= player.activeWeapon.ClipSize)
                                            {
                                                AmmoToLoad = player.activeWeapon.ClipSize - player.activeWeapon.AmmoLeftInClip;
                                            }
                                            else
                                            {
                                                AmmoToLoad = player.activeWeapon.TotalAmmo;
                                            }
                                            player.activeWeapon.AmmoLeftInClip += AmmoToLoad;
                                            player.activeWeapon.AdjustTotalAmmo(-AmmoToLoad);
                                        }
                                    }
                                }
                            }
                            // Fires while the trigger is held and no rigid animation is running;
                            // player.Attack resolves the shot against Enemies and the bullet
                            // collision mesh, and adds decals and particles.
                            if (!reloadHandled && gamepadState.IsButtonDown(Buttons.RightTrigger) && player.activeWeapon.playingRigidAnimation == false)
                            {
                                player.activeWeapon.weaponState = WEAPONSTATE.Shooting;
                                player.activeWeapon.PlayAnimation(1, player.activeWeapon.weaponState);
                                player.Attack(Enemies, decals, _gameTime, tempcontent, map.bulletCollision, _Viewport, emitters, useableParticles);
                            }
                        }

                        // A running shoot or reload animation advances only here, so it advances
                        // only while gameplay input is accepted.
                        if (player.activeWeapon.playingRigidAnimation == true)
                        {
                            player.activeWeapon.UpdateAnimation(_gameTime, player.activeWeapon.weaponState);
                        }


                        if (player.activeWeapon.weaponType == WEAPONTYPE.Gun)
                        {
                            if (player.activeWeapon.canADS)
                            {
                                if (gamepadState.IsButtonDown(Buttons.LeftTrigger))
                                {
                                    player.activeWeapon.isAimDownSight = true;

                                    // ToggleAimDownSights runs every frame, pressed or not, with
                                    // the current flag; DrawHUD hides the crosshair while the flag
                                    // is set.
                                    player.activeWeapon.ToggleAimDownSights(_gameTime);
                                }
                                else
                                {
                                    player.activeWeapon.isAimDownSight = false;

                                    player.activeWeapon.ToggleAimDownSights(_gameTime);
                                }
                            }
                        }

                        // A switch needs both slots filled and the latch set, and it clears the
                        // latch so holding Y switches only once.
                        if (_weaponSwitched && gamepadState.IsButtonDown(Buttons.Y) && player.activeWeapon != null && player.secondaryWeapon != null)
                        {
                            player.SwitchWeapons();
                            _weaponSwitched = false;
                        }

                        // Releasing Y re-arms the latch.
                        if (gamepadState.IsButtonUp(Buttons.Y) && _weaponSwitched == false)
                        {
                            _weaponSwitched = true;
                        }

                        #endregion

                        // LB takes every active resource in reach; holding it only repeats a check
                        // that finds nothing new.
                        if (gamepadState.IsButtonDown(Buttons.LeftShoulder))
                        {
                            CheckIfPlayerPickedUpResource();
                        }

                        if (gamepadState.IsButtonDown(Buttons.Back))
                        {
                            ShowInventory();
                        }

                        #endregion

                        // Entering home needs RB, the InTransission state (wave cleared) and a 3D
                        // distance to enterLocation under clickRadius.
                        if (gamepadState.IsButtonDown(Buttons.RightShoulder))
                        {
                            if (gameState == GAMESTATE.InTransission)
                            {
                                if (Vector3.Distance(enterLocation, player.camera.world.Translation) < clickRadius)
                                {
                                    // In trial mode, reaching wave 8 ends the run at the lose
                                    // screen, with its last argument true, instead of entering
                                    // home.
                                    if (waveManager.wave == 8 && Guide.IsTrialMode)
                                    {
                                        player.waveReached = waveManager.wave;
                                        LoadingScreen.Load(ScreenManager, true, ControllingPlayer,
                                                new BackgroundScreen(BACKGROUNDTYPE.Pause, true),
                                                new LoseScreen(player.waveReached, player.zombiesKilled, player.resourcesCollected, ControllingPlayer, currentDifficulty, true));
                                    }
                                    else
                                    {
                                        // Hands the live player, wave manager and current state to
                                        // the indoor screen; the outdoor screen built on return
                                        // resets the state to NextWave.
                                        LoadingScreen.Load(ScreenManager, true, ControllingPlayer,
                                              new IndoorGameplayScreen(new GameState(player, waveManager, gameState), currentDifficulty, InvertX, InvertY));
                                    }
                                }
                            }

                        }
                    }
                }
                else
                {
                    // While input is suppressed, nothing is handled until A is seen up, which
                    // clears the flag for the next frame.
                    if (gamepadState.IsButtonUp(Buttons.A))
                    {
                        ignoreInputAfterMenuClose = false;
                    }
                }
                
            }
        }

        /// <summary>
        /// Renders in three stages: the held weapon into the normal/depth target, the full scene
        /// into the colour target, then an edge pass that merges them onto the back buffer. The HUD
        /// and pause fade follow, and both targets must be complete before ApplyPostprocess runs.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            #region prerender
            // Resets the device states that SpriteBatch leaves changed after the previous frame's
            // post pass and HUD, so 3D drawing starts from opaque, depth-tested, back-face-culled
            // settings.
            ScreenManager.GraphicsDevice.BlendState = BlendState.Opaque;
            ScreenManager.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            ScreenManager.GraphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;
            ScreenManager.GraphicsDevice.SamplerStates[0] = SamplerState.LinearWrap;

            // Only the held weapon is drawn here, with the NormalDepth technique, so it is the
            // only geometry in this target; every other pixel reads as the black clear colour.
            ScreenManager.GraphicsDevice.SetRenderTarget(normalDepthRenderTarget);

            ScreenManager.GraphicsDevice.Clear(Color.Black);

            // Matched by reference, so the held weapon must be the HUDWeapons instance; it is
            // drawn only in the Shooting or ReloadingIdle state.
            foreach (Weapon wepHND in HUDWeapons)
            {
                if (player.activeWeapon == wepHND)
                {
                    if (wepHND.weaponState == WEAPONSTATE.Shooting)
                    {
                        wepHND.DrawRigidAnimationModel(wepHND.viewMatrix, player.camera.projection, wepHND.rigidPlayerShoot, wepHND.rigidRootPlayerShoot, NPCTYPE.Other, ANIMATIONTYPE.HUD, player.camera.world.Translation, false, "NormalDepth");
                    }
                    else if (wepHND.weaponState == WEAPONSTATE.ReloadingIdle)
                    {
                        wepHND.DrawRigidAnimationModel(wepHND.viewMatrix, player.camera.projection, wepHND.rigidPlayerReload, wepHND.rigidRootPlayerReload, NPCTYPE.Other, ANIMATIONTYPE.HUD, player.camera.world.Translation, false, "NormalDepth");
                    }
                }
            }
            #endregion

            ScreenManager.GraphicsDevice.SetRenderTarget(sceneRenderTarget);

            ScreenManager.GraphicsDevice.Clear(ClearOptions.Target,
                                 Color.CornflowerBlue, 0, 0);


            // Technique name passed to every scene draw, in place of the NormalDepth name used in
            // the prepass.
            string effectTechniqueName = "Toon";

            // Drawing order: scenery, active resources, the five foliage sets, enemies, particles,
            // decals, and the hand model last.
            foreach (GameObject item in GameModels)
            {

                item.DrawRigidAnimationModel(player.camera.view, player.camera.projection, null, null, NPCTYPE.Other, ANIMATIONTYPE.None, player.camera.world.Translation, true, effectTechniqueName);
            }

            foreach (Resource item in Resources)
            {
                if (item.active)
                {
                    item.DrawRigidAnimationModel(player.camera.view, player.camera.projection, null, null, NPCTYPE.Other, ANIMATIONTYPE.None, player.camera.world.Translation, true, effectTechniqueName);
                }
            }

            #region DependOnDraw
            #region billboard
            // Instance matrices are copied from the billboards every frame; Array.Resize allocates
            // only when the count differs, so after the first frame it leaves the array as it is.
            Array.Resize(ref grassinstanceTransforms, Billboards.Count);
            for (int i = 0; i < Billboards.Count; i++)
            {
                grassinstanceTransforms[i] = Billboards[i].Transform;
            }
            DrawGrassModelHardwareInstancing(grassbillboardModel, grassinstancedModelBones,
                                        grassinstanceTransforms,
                                        player.camera.view, player.camera.projection);


            Array.Resize(ref corninstanceTransforms, CornBillboards.Count);
            for (int i = 0; i < CornBillboards.Count; i++)
            {
                corninstanceTransforms[i] = CornBillboards[i].Transform;
            }
            DrawCornModelHardwareInstancing(cornbillboardModel, corninstancedModelBones,
                                        corninstanceTransforms,
                                        player.camera.view, player.camera.projection);


            Array.Resize(ref grassPatchinstanceTransforms, GrassPatchBillboards.Count);
            for (int i = 0; i < GrassPatchBillboards.Count; i++)
            {
                grassPatchinstanceTransforms[i] = GrassPatchBillboards[i].Transform;
            }
            DrawPatchModelHardwareInstancing(grassPatchbillboardModel, grassPatchinstancedModelBones,
                                        grassPatchinstanceTransforms,
                                        player.camera.view, player.camera.projection);


            Array.Resize(ref wheatinstanceTransforms, WheatBillboards.Count);
            for (int i = 0; i < WheatBillboards.Count; i++)
            {
                wheatinstanceTransforms[i] = WheatBillboards[i].Transform;
            }
            DrawWheatModelHardwareInstancing(wheatbillboardModel, wheatinstancedModelBones,
                                        wheatinstanceTransforms,
                                        player.camera.view, player.camera.projection);



            Array.Resize(ref bushinstanceTransforms, BushBillboards.Count);
            for (int i = 0; i < BushBillboards.Count; i++)
            {
                bushinstanceTransforms[i] = BushBillboards[i].Transform;
            }
            DrawBushModelHardwareInstancing(bushbillboardModel, bushinstancedModelBones,
                                        bushinstanceTransforms,
                                        player.camera.view, player.camera.projection);
            #endregion

            // Enemies whose death animation has finished are no longer drawn but stay in the list
            // until the next wave; the others use their alive or dying animation according to
            // npcState.
            foreach (NPC zombie in Enemies)
            {
                if (zombie.deathAnimationComplete == false)
                {
                    if (zombie.npcState == NPCSTATE.Alive)
                    {
                        zombie.DrawRigidAnimationModel(player.camera.view, player.camera.projection, zombie.rigidPlayer, zombie.rigidRootPlayer, zombie.npcType, ANIMATIONTYPE.Game, player.camera.world.Translation, false, effectTechniqueName);
                    }
                    else if (zombie.npcState == NPCSTATE.Dead)
                    {
                        zombie.DrawRigidAnimationModel(player.camera.view, player.camera.projection, zombie.rigidPlayerDead, zombie.rigidRootPlayerDead, zombie.npcType, ANIMATIONTYPE.Game, player.camera.world.Translation, false, effectTechniqueName);
                    }
                }
            }
            emitters.ForEach(p => p.DrawParticles(player.camera.view, player.camera.projection, player.camera.world.Translation, effectTechniqueName));

            foreach (Decal decal in decals)
            {
                decal.DrawDecal(player.camera.view, player.camera.projection, player.camera.world.Translation, true, effectTechniqueName);
            }
            #endregion
            #region HandModel

            // The hand model is drawn only in the Shooting or ReloadingIdle state; in any other
            // state nothing is drawn for it.
            if (player.activeWeapon.weaponState == WEAPONSTATE.Shooting)
            {
                player.activeWeapon.DrawRigidAnimationModel(player.activeWeapon.viewMatrix, player.camera.projection, player.activeWeapon.rigidPlayerShoot, player.activeWeapon.rigidRootPlayerShoot, NPCTYPE.Other, ANIMATIONTYPE.HUD, player.camera.world.Translation, false, effectTechniqueName);
            }
            else if (player.activeWeapon.weaponState == WEAPONSTATE.ReloadingIdle)
            {
                player.activeWeapon.DrawRigidAnimationModel(player.activeWeapon.viewMatrix, player.camera.projection, player.activeWeapon.rigidPlayerReload, player.activeWeapon.rigidRootPlayerReload, NPCTYPE.Other, ANIMATIONTYPE.HUD, player.camera.world.Translation, false, effectTechniqueName);
            }

            #endregion (Waar beide handen op 1 scherm)
            // Unbinding returns drawing to the back buffer and lets sceneRenderTarget be sampled
            // as a texture in the post pass.
            ScreenManager.GraphicsDevice.SetRenderTarget(null);

            #region post effect
            ApplyPostprocess();
            #endregion

            base.Draw(gameTime);

            // The HUD is drawn after the post pass, so its text and overlays do not go through the
            // edge effect.
            DrawHUD();

            #region pausemenu

            if (TransitionPosition > 0 || pauseAlpha > 0)
            {
                // Merges transition and pause darkening. A screen fully on and fully paused gives
                // Lerp(0, 1, 0.5) = 0.5, half black; with no pause the result is 1 -
                // TransitionAlpha.
                float alpha = MathHelper.Lerp(1f - TransitionAlpha, 1f, pauseAlpha / 2);

                ScreenManager.FadeBackBufferToBlack(alpha);
            }

            #endregion
        }

        /// <summary>
        /// Draws the HUD, the prompts, the hurt tint and the death fade in one SpriteBatch batch.
        /// It also advances the hurt tint and the fade, so both move once per drawn frame rather
        /// than per update.
        /// </summary>
        void DrawHUD()
        {
            #region HUD
            spriteBatch.Begin();
            spriteBatch.Draw(hudManager.HUDImage, hudManager.HUDPosition, null, Color.White, 0f,
                            hudManager.HUDOrigin, 1f, SpriteEffects.None, 0f);

            // The crosshair is hidden while aiming down sights.
            if (player.activeWeapon.isAimDownSight == false)
            {
                spriteBatch.Draw(hudManager.CrosshairImage, hudManager.CrosshairPosition, null, Color.White, 0f,
                                hudManager.CrosshairOrigin, 1f, SpriteEffects.None, 0f);
            }

            spriteBatch.DrawString(gameFont, "Health: " +
                                    (player.Health),
                                    hudManager.HealthPosition, Color.White);

            // Melee weapons show no ammo line.
            if (player.activeWeapon.weaponType != WEAPONTYPE.Melee)
            {
                spriteBatch.DrawString(gameFont, "Ammo: " +
                                        (player.activeWeapon.AmmoLeftInClip) + " / " + (player.activeWeapon.TotalAmmo),
                                        hudManager.AmmoPosition, Color.White);
            }
            if (waveManager.startNewWaveInProgress)
            {
                spriteBatch.DrawString(gameFont, waveManager.waveText + waveManager.wave,
                                        hudManager.WaveCounterPosition, Color.White);
            }

            if (gameState == GAMESTATE.InTransission)
            {
                spriteBatch.DrawString(gameFont, "Return Home",
                                            hudManager.WavestatsPosition, Color.White);
            }
            else
            {
                spriteBatch.DrawString(gameFont, "Wave: " + waveManager.wave,
                                        hudManager.WavestatsPosition, Color.White);

            }
            // Counts above 15 are shown as >15.
            spriteBatch.DrawString(gameFont, "Zombies left: " +
                                    (zombiesLeftInWave > 15 ? ">15" : zombiesLeftInWave.ToString()),
                                    hudManager.ZombieamountPosition, Color.White);


            Vector2 stringBounds;

            // Centres the prompt on PickupTextPosition.X by shifting it left by half its measured
            // width.
            stringBounds = new Vector2(hudManager.PickupTextPosition.X - gameFont.MeasureString("Press [RB] to enter home").X / 2,
                                                    hudManager.PickupTextPosition.Y);

            // Uses XZ distance, where the RB check in HandleInput uses a 3D distance.
            if(Node.XZDistance(enterLocation, player.camera.world.Translation) < clickRadius && gameState == GAMESTATE.InTransission)
                spriteBatch.DrawString(gameFont, "Press [RB] to enter home", stringBounds
                                    , Color.White);

            // Each active resource within reach draws its prompt at the same centred spot, so
            // prompts for several resources in reach overlap.
            foreach (Resource resource in Resources)
            {
                if (resource.active)
                {
                    stringBounds = new Vector2(hudManager.PickupTextPosition.X - gameFont.MeasureString("Press [LB] to pick up " + resource.type.ToString()).X / 2,
                                                    hudManager.PickupTextPosition.Y);
                    if (Node.XZDistance(player.camera.world.Translation, resource.modelPosition) < clickRadius)
                        spriteBatch.DrawString(gameFont, "Press [LB] to pick up " + resource.type.ToString(), stringBounds
                                        , Color.White);

                }
            }

            // While invulnerable, red rises by 40 per frame up to 200 (0, 40, 80, 120, 160, 200).
            // A rise from a value such as 195 overshoots to 235 for one frame before being set
            // back to 200.
            if (player.invulnerable == true)
            {
                if (hurtColor.R < 200)
                {
                    hurtColor.R += 40;
                }
                else
                {
                    hurtColor.R = 200;
                }
            }
            else
            {
                // Afterwards it falls by 5 per frame, taking 40 frames from 200 to 0.
                if (hurtColor.R > 0)
                {
                    hurtColor.R -= 5;
                }
                else
                {
                    hurtColor.R = 0;
                }
            }

            // hurtColor has zero alpha, so under SpriteBatch's default premultiplied alpha
            // blending the tinted texture is added over the scene rather than covering it, growing
            // redder as R rises.
            spriteBatch.Draw(hudManager.HurtFadeTexture, new Rectangle(0, 0, _Viewport.Width, _Viewport.Height), hurtColor);


            // Death switches off vibration every frame and draws the black fade with rising alpha.
            if (player.isAlive == false)
            {
                GamePad.SetVibration((PlayerIndex)ControllingPlayer, 0, 0);
                spriteBatch.Draw(hudManager.BlackFadeTexture, new Rectangle(0, 0, _Viewport.Width, _Viewport.Height), fadeColor);

                // One step per drawn frame: from 0, the alpha passes 250 after 251 frames, and
                // Update then loads the lose screen.
                fadeColor.A += 1;

                if (fadeColor.A > 250)
                {
                    isBlackFadeComplete = true;
                }
            }

            spriteBatch.End();
            #endregion
        }

        /// <summary>
        /// Draws every instance of a model with one DrawInstancedPrimitives call per mesh part and
        /// pass. The four helpers below repeat this code, each bound to its own buffer field.
        /// </summary>
        private void DrawGrassModelHardwareInstancing(Model model, Matrix[] modelBones, Matrix[] instances, Matrix view, Matrix projection)
        {
            // An empty instance array draws nothing and leaves the buffer untouched.
            if (instances.Length == 0)
                return;

            // The buffer only grows: it is rebuilt when more instances arrive than it holds, and
            // otherwise reused with a partial write. Its elements follow
            // instanceVertexDeclaration, one 64-byte matrix per instance.
            if (grassinstanceVertexBuffer == null || instances.Length > grassinstanceVertexBuffer.VertexCount)
            {
                // Dispose the vertex buffer if it already exists.
                if (grassinstanceVertexBuffer != null)
                    grassinstanceVertexBuffer.Dispose();

                // Create the vertex buffer.
                grassinstanceVertexBuffer = new DynamicVertexBuffer(ScreenManager.GraphicsDevice,
                    instanceVertexDeclaration, instances.Length, BufferUsage.WriteOnly);
            }

            // Set transform matrices to the vertex buffer. Discarding the old data if any.
            grassinstanceVertexBuffer.SetData(instances, 0, instances.Length, SetDataOptions.Discard);

            // Render the mesh
            foreach (ModelMesh mesh in model.Meshes)
            {
                // Stream 0 carries the mesh vertices per vertex (frequency 0), and stream 1
                // carries the instance matrices, advancing once per instance (frequency 1). The
                // vertex offset is applied in the binding, so the draw call uses base vertex 0.
                foreach (ModelMeshPart meshPart in mesh.MeshParts)
                {
                    // Set streams to render a model using instancing.
                    ScreenManager.GraphicsDevice.SetVertexBuffers(
                        new VertexBufferBinding(meshPart.VertexBuffer, meshPart.VertexOffset, 0),
                        new VertexBufferBinding(grassinstanceVertexBuffer, 0, 1));

                    // The part's own index buffer is bound; StartIndex and PrimitiveCount below
                    // select its range.
                    ScreenManager.GraphicsDevice.Indices = meshPart.IndexBuffer;

                    Effect effect = meshPart.Effect;

                    // The mesh part's effect must offer a HardwareInstancing technique and World,
                    // View and Projection parameters; World gets the bone transform copied at
                    // load, shared by all instances.
                    effect.CurrentTechnique = effect.Techniques["HardwareInstancing"];
                    effect.Parameters["World"].SetValue(modelBones[mesh.ParentBone.Index]);
                    effect.Parameters["View"].SetValue(view);
                    effect.Parameters["Projection"].SetValue(projection);

                    foreach (EffectPass pass in effect.CurrentTechnique.Passes)
                    {
                        pass.Apply();

                        // Draws instances.Length copies of the part in one call.
                        ScreenManager.GraphicsDevice.DrawInstancedPrimitives(
                            PrimitiveType.TriangleList, 0, 0,
                            meshPart.NumVertices, meshPart.StartIndex, meshPart.PrimitiveCount, instances.Length);
                    }
                }
            }
        }

        /// <summary>
        /// Same steps as DrawGrassModelHardwareInstancing, using corninstanceVertexBuffer.
        /// </summary>
        private void DrawCornModelHardwareInstancing(Model model, Matrix[] modelBones, Matrix[] instances, Matrix view, Matrix projection)
        {
            if (instances.Length == 0)
                return;

            if (corninstanceVertexBuffer == null || instances.Length > corninstanceVertexBuffer.VertexCount)
            {
                // Dispose the vertex buffer if it already exists.
                if (corninstanceVertexBuffer != null)
                    corninstanceVertexBuffer.Dispose();

                // Create the vertex buffer.
                corninstanceVertexBuffer = new DynamicVertexBuffer(ScreenManager.GraphicsDevice,
                    instanceVertexDeclaration, instances.Length, BufferUsage.WriteOnly);
            }

            // Set transform matrices to the vertex buffer. Discarding the old data if any.
            corninstanceVertexBuffer.SetData(instances, 0, instances.Length, SetDataOptions.Discard);

            // Render the mesh
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (ModelMeshPart meshPart in mesh.MeshParts)
                {
                    // Set streams to render a model using instancing.
                    ScreenManager.GraphicsDevice.SetVertexBuffers(
                        new VertexBufferBinding(meshPart.VertexBuffer, meshPart.VertexOffset, 0),
                        new VertexBufferBinding(corninstanceVertexBuffer, 0, 1));

                    ScreenManager.GraphicsDevice.Indices = meshPart.IndexBuffer;

                    Effect effect = meshPart.Effect;

                    effect.CurrentTechnique = effect.Techniques["HardwareInstancing"];
                    effect.Parameters["World"].SetValue(modelBones[mesh.ParentBone.Index]);
                    effect.Parameters["View"].SetValue(view);
                    effect.Parameters["Projection"].SetValue(projection);

                    foreach (EffectPass pass in effect.CurrentTechnique.Passes)
                    {
                        pass.Apply();

                        ScreenManager.GraphicsDevice.DrawInstancedPrimitives(
                            PrimitiveType.TriangleList, 0, 0,
                            meshPart.NumVertices, meshPart.StartIndex, meshPart.PrimitiveCount, instances.Length);
                    }
                }
            }
        }

        /// <summary>
        /// Same steps as DrawGrassModelHardwareInstancing, using grassPatchinstanceVertexBuffer.
        /// </summary>
        private void DrawPatchModelHardwareInstancing(Model model, Matrix[] modelBones, Matrix[] instances, Matrix view, Matrix projection)
        {
            if (instances.Length == 0)
                return;

            if (grassPatchinstanceVertexBuffer == null || instances.Length > grassPatchinstanceVertexBuffer.VertexCount)
            {
                // Dispose the vertex buffer if it already exists.
                if (grassPatchinstanceVertexBuffer != null)
                    grassPatchinstanceVertexBuffer.Dispose();

                // Create the vertex buffer.
                grassPatchinstanceVertexBuffer = new DynamicVertexBuffer(ScreenManager.GraphicsDevice,
                    instanceVertexDeclaration, instances.Length, BufferUsage.WriteOnly);
            }

            // Set transform matrices to the vertex buffer. Discarding the old data if any.
            grassPatchinstanceVertexBuffer.SetData(instances, 0, instances.Length, SetDataOptions.Discard);

            // Render the mesh
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (ModelMeshPart meshPart in mesh.MeshParts)
                {
                    // Set streams to render a model using instancing.
                    ScreenManager.GraphicsDevice.SetVertexBuffers(
                        new VertexBufferBinding(meshPart.VertexBuffer, meshPart.VertexOffset, 0),
                        new VertexBufferBinding(grassPatchinstanceVertexBuffer, 0, 1));

                    ScreenManager.GraphicsDevice.Indices = meshPart.IndexBuffer;

                    Effect effect = meshPart.Effect;

                    effect.CurrentTechnique = effect.Techniques["HardwareInstancing"];
                    effect.Parameters["World"].SetValue(modelBones[mesh.ParentBone.Index]);
                    effect.Parameters["View"].SetValue(view);
                    effect.Parameters["Projection"].SetValue(projection);

                    foreach (EffectPass pass in effect.CurrentTechnique.Passes)
                    {
                        pass.Apply();

                        ScreenManager.GraphicsDevice.DrawInstancedPrimitives(
                            PrimitiveType.TriangleList, 0, 0,
                            meshPart.NumVertices, meshPart.StartIndex, meshPart.PrimitiveCount, instances.Length);
                    }
                }
            }
        }

        /// <summary>
        /// Same steps as DrawGrassModelHardwareInstancing, using wheatinstanceVertexBuffer.
        /// </summary>
        private void DrawWheatModelHardwareInstancing(Model model, Matrix[] modelBones, Matrix[] instances, Matrix view, Matrix projection)
        {
            if (instances.Length == 0)
                return;

            if (wheatinstanceVertexBuffer == null || instances.Length > wheatinstanceVertexBuffer.VertexCount)
            {
                // Dispose the vertex buffer if it already exists.
                if (wheatinstanceVertexBuffer != null)
                    wheatinstanceVertexBuffer.Dispose();

                // Create the vertex buffer.
                wheatinstanceVertexBuffer = new DynamicVertexBuffer(ScreenManager.GraphicsDevice,
                    instanceVertexDeclaration, instances.Length, BufferUsage.WriteOnly);
            }

            // Set transform matrices to the vertex buffer. Discarding the old data if any.
            wheatinstanceVertexBuffer.SetData(instances, 0, instances.Length, SetDataOptions.Discard);

            // Render the mesh
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (ModelMeshPart meshPart in mesh.MeshParts)
                {
                    // Set streams to render a model using instancing.
                    ScreenManager.GraphicsDevice.SetVertexBuffers(
                        new VertexBufferBinding(meshPart.VertexBuffer, meshPart.VertexOffset, 0),
                        new VertexBufferBinding(wheatinstanceVertexBuffer, 0, 1));

                    ScreenManager.GraphicsDevice.Indices = meshPart.IndexBuffer;

                    Effect effect = meshPart.Effect;

                    effect.CurrentTechnique = effect.Techniques["HardwareInstancing"];
                    effect.Parameters["World"].SetValue(modelBones[mesh.ParentBone.Index]);
                    effect.Parameters["View"].SetValue(view);
                    effect.Parameters["Projection"].SetValue(projection);

                    foreach (EffectPass pass in effect.CurrentTechnique.Passes)
                    {
                        pass.Apply();

                        ScreenManager.GraphicsDevice.DrawInstancedPrimitives(
                            PrimitiveType.TriangleList, 0, 0,
                            meshPart.NumVertices, meshPart.StartIndex, meshPart.PrimitiveCount, instances.Length);
                    }
                }
            }
        }

        /// <summary>
        /// Same steps as DrawGrassModelHardwareInstancing, using bushinstanceVertexBuffer.
        /// </summary>
        private void DrawBushModelHardwareInstancing(Model model, Matrix[] modelBones, Matrix[] instances, Matrix view, Matrix projection)
        {
            if (instances.Length == 0)
                return;

            if (bushinstanceVertexBuffer == null || instances.Length > bushinstanceVertexBuffer.VertexCount)
            {
                // Dispose the vertex buffer if it already exists.
                if (bushinstanceVertexBuffer != null)
                    bushinstanceVertexBuffer.Dispose();

                // Create the vertex buffer.
                bushinstanceVertexBuffer = new DynamicVertexBuffer(ScreenManager.GraphicsDevice,
                    instanceVertexDeclaration, instances.Length, BufferUsage.WriteOnly);
            }

            // Set transform matrices to the vertex buffer. Discarding the old data if any.
            bushinstanceVertexBuffer.SetData(instances, 0, instances.Length, SetDataOptions.Discard);

            // Render the mesh
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (ModelMeshPart meshPart in mesh.MeshParts)
                {
                    // Set streams to render a model using instancing.
                    ScreenManager.GraphicsDevice.SetVertexBuffers(
                        new VertexBufferBinding(meshPart.VertexBuffer, meshPart.VertexOffset, 0),
                        new VertexBufferBinding(bushinstanceVertexBuffer, 0, 1));

                    ScreenManager.GraphicsDevice.Indices = meshPart.IndexBuffer;

                    Effect effect = meshPart.Effect;

                    effect.CurrentTechnique = effect.Techniques["HardwareInstancing"];
                    effect.Parameters["World"].SetValue(modelBones[mesh.ParentBone.Index]);
                    effect.Parameters["View"].SetValue(view);
                    effect.Parameters["Projection"].SetValue(projection);

                    foreach (EffectPass pass in effect.CurrentTechnique.Passes)
                    {
                        pass.Apply();

                        ScreenManager.GraphicsDevice.DrawInstancedPrimitives(
                            PrimitiveType.TriangleList, 0, 0,
                            meshPart.NumVertices, meshPart.StartIndex, meshPart.PrimitiveCount, instances.Length);
                    }
                }
            }
        }

        /// <summary>
        /// Replaces every mesh part's effect with a clone of replacementEffect that carries over
        /// the old texture and its enabled flag. Parts that shared an effect share one clone
        /// through effectMapping, which is rebuilt for each model.
        /// </summary>
        private void ChangeEffectUsedByModel(Model model, Effect replacementEffect)
        {
            // Without this check a second call would fail: the parts no longer hold BasicEffect
            // instances, so the typed foreach below would throw an InvalidCastException.
            if (!modelsWithSwitchedEffects.Contains(model))
            {
                Dictionary<Effect, Effect> effectMapping = new Dictionary<Effect, Effect>();
                foreach (ModelMesh mesh in model.Meshes)
                {
                    // Every effect on the model must be a BasicEffect for this cast to succeed.
                    foreach (BasicEffect oldEffect in mesh.Effects)
                    {
                        if (!effectMapping.ContainsKey(oldEffect))
                        {
                            // The replacement effect must define Texture and TextureEnabled
                            // parameters.
                            Effect newEffect = replacementEffect.Clone();
                            newEffect.Parameters["Texture"].SetValue(oldEffect.Texture);
                            newEffect.Parameters["TextureEnabled"].SetValue(oldEffect.TextureEnabled);
                            effectMapping.Add(oldEffect, newEffect);
                        }
                    }

                    foreach (ModelMeshPart part in mesh.MeshParts)
                    {
                        // Every part's current effect is already a key, because mesh.Effects lists
                        // exactly the effects the parts use.
                        part.Effect = effectMapping[part.Effect];
                    }
                }

                // Track this model to make sure we don't try to switch its effects more than once.
                modelsWithSwitchedEffects.Add(model);
            }
        }





        /// <summary>
        /// Draws sceneRenderTarget full-screen through the EdgeDetect technique, supplying the
        /// normal/depth target, the edge settings and the target size as ScreenResolution.
        /// </summary>
        private void ApplyPostprocess()
        {
            // This postprocess combines the renderTargetContent from the base scene with
            // the depth and normal map that we have created in preprocess.

            // Parameters for both techniques in the effect
            EffectParameterCollection parameters = postprocessEffect.Parameters;
            string currentTechnique = "EdgeDetect";
            Vector2 resolution = new Vector2(sceneRenderTarget.Width,
                                     sceneRenderTarget.Height);
            // A RenderTarget2D is a Texture2D, so the prepass target is passed straight in without
            // copying.
            Texture2D normalDepthTexture = normalDepthRenderTarget;

            parameters["EdgeWidth"].SetValue(2);
            parameters["EdgeIntensity"].SetValue(1);
            parameters["ScreenResolution"].SetValue(resolution);
            parameters["NormalDepthTexture"].SetValue(normalDepthTexture);

            // The technique is chosen after the parameters are set and before SpriteBatch applies
            // the effect in Begin.
            postprocessEffect.CurrentTechnique = postprocessEffect.Techniques[currentTechnique];

            // Draw a fullscreen sprite to apply the postprocessing effect.
            spriteBatch.Begin(SpriteSortMode.Deferred,
                              BlendState.Opaque,
                              null, null, null,
                              postprocessEffect);

            // Drawn at the origin at native size, one texel per screen pixel, since the target
            // matches the back buffer; BlendState.Opaque replaces what the back buffer held.
            spriteBatch.Draw(sceneRenderTarget, Vector2.Zero, Color.White);

            spriteBatch.End();
        }

        /// <summary>
        /// Per-instance layout of one Matrix: four Vector4 rows at byte offsets 0, 16, 32 and 48,
        /// exposed to the shader as BlendWeight usages 0 to 3. It is static and shared by all five
        /// instance buffers.
        /// </summary>
        static VertexDeclaration instanceVertexDeclaration = new VertexDeclaration
            (
                        new VertexElement(0, VertexElementFormat.Vector4, VertexElementUsage.BlendWeight, 0),
                        new VertexElement(16, VertexElementFormat.Vector4, VertexElementUsage.BlendWeight, 1),
                        new VertexElement(32, VertexElementFormat.Vector4, VertexElementUsage.BlendWeight, 2),
                        new VertexElement(48, VertexElementFormat.Vector4, VertexElementUsage.BlendWeight, 3)
            );
    }
}
