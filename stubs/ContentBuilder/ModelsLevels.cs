// Stand-in for the game's level art (farm, home interior, sky box, billboards, pickups and small
// props): placeholder boxes and planes placed where the game's fixed positions need them.
using System.Collections.Generic;

namespace ContentBuilder
{
    public static partial class ModelBuilder
    {
        #region Levels

        /// <summary>
        /// Farm: ground at y = 50 over +-30000 in x and z (the player's eye stands 380 above it),
        /// a house east of the home door at (25268, ., 487) with the door on its west wall, and a
        /// few walls and boxes well away from the door. Indoors: a closed room with its floor at
        /// y = 1480 (exit and bench), a ramp up to a platform at y = 2490 (store), boxes for the
        /// store, the bench and the exit door. The collision models are the drawn geometry.
        /// </summary>
        static void AddLevels(Dictionary<string, ModelDef> models)
        {
            models["Models/Level/Farm/FarmLevel"] = Farm();
            models["Models/Level/Collision/FarmCollision"] = Farm();
            models["Models/Level/Collision/FarmBulletCollision"] = Farm();
            models["Models/Level/Town/Indoors"] = Indoors();
            models["Models/Level/Collision/IndoorsCollision"] = Indoors();
            models["Models/Level/Collision/IndoorsBulletCollision"] = Indoors();
            models["Models/Level/SkyBox/OvercastSkyBox"] = SkyBox();
        }

        static ModelDef Farm()
        {
            ModelDef def = new ModelDef();

            // Ground in 12 x 12 tiles of 5000.
            Mesh ground = def.AddMesh("Ground", "Grass");
            for (int i = 0; i < 12; i++)
            {
                for (int j = 0; j < 12; j++)
                {
                    float x0 = -30000 + i * 5000, z0 = -30000 + j * 5000;
                    Quad(ground, new V(x0, 50, z0), new V(x0 + 5000, 50, z0), new V(x0 + 5000, 50, z0 + 5000), new V(x0, 50, z0 + 5000), new V(0, 1, 0));
                }
            }

            // The house's west wall is at x = 25600, 332 from the door point, and the door stands
            // 20 proud of it; the player (box half width 250) fits in front of it.
            Mesh house = def.AddMesh("House", "House");
            Box(house, new V(25600, 50, -600), new V(27600, 1250, 1600));
            Mesh obstacles = def.AddMesh("Obstacles", "Dirt");
            Box(obstacles, new V(8000, 50, -12000), new V(11000, 1550, -9000));
            Box(obstacles, new V(15000, 50, 6000), new V(16500, 850, 7500));
            Box(obstacles, new V(18000, 50, -6000), new V(18060, 450, -1000));
            Box(obstacles, new V(-2000, 50, -20030), new V(6000, 300, -19970));
            Box(obstacles, new V(20850, 50, -3150), new V(21150, 350, -2850));
            Box(obstacles, new V(19800, 50, 3800), new V(20200, 450, 4200));
            Box(obstacles, new V(-8300, 50, -5300), new V(-7700, 550, -4700));
            Box(obstacles, new V(2000, 50, 8000), new V(2400, 350, 8400));
            Mesh door = def.AddMesh("Door", "Door");
            Box(door, new V(25580, 50, 287), new V(25600, 750, 687));
            Mesh roof = def.AddMesh("Roof", "Roof");
            Box(roof, new V(25500, 1250, -700), new V(27700, 1450, 1700));
            return def;
        }

        static ModelDef Indoors()
        {
            ModelDef def = new ModelDef();

            // The room spans x -2600..2600, z -2600..1200, floor 1480, ceiling 3700, seen from inside.
            Mesh floor = def.AddMesh("Floor", "Floor");
            Quad(floor, new V(-2600, 1480, -2600), new V(2600, 1480, -2600), new V(2600, 1480, 1200), new V(-2600, 1480, 1200), new V(0, 1, 0));
            Quad(floor, new V(-2600, 3700, -2600), new V(2600, 3700, -2600), new V(2600, 3700, 1200), new V(-2600, 3700, 1200), new V(0, -1, 0));
            Mesh walls = def.AddMesh("Walls", "Wall");
            Quad(walls, new V(-2600, 1480, -2600), new V(-2600, 3700, -2600), new V(-2600, 3700, 1200), new V(-2600, 1480, 1200), new V(1, 0, 0));
            Quad(walls, new V(2600, 1480, -2600), new V(2600, 3700, -2600), new V(2600, 3700, 1200), new V(2600, 1480, 1200), new V(-1, 0, 0));
            Quad(walls, new V(-2600, 1480, -2600), new V(2600, 1480, -2600), new V(2600, 3700, -2600), new V(-2600, 3700, -2600), new V(0, 0, 1));
            Quad(walls, new V(-2600, 1480, 1200), new V(2600, 1480, 1200), new V(2600, 3700, 1200), new V(-2600, 3700, 1200), new V(0, 0, -1));

            // Ramp along +x from (-1500, 1480) to (500, 2490), z -2600..-1700: 1010 up over 2000
            // (27 degrees); the platform's top is x 500..2600, z -2600..400.
            Mesh platform = def.AddMesh("Platform", "Wood");
            V rampNormal = new V(-1010, 2000, 0);
            rampNormal = new V(rampNormal.X / rampNormal.Length(), rampNormal.Y / rampNormal.Length(), 0);
            Quad(platform, new V(-1500, 1480, -2600), new V(500, 2490, -2600), new V(500, 2490, -1700), new V(-1500, 1480, -1700), rampNormal);
            Triangle(platform, new V(-1500, 1480, -1700), new V(500, 1480, -1700), new V(500, 2490, -1700), new V(0, 0, 1));
            Quad(platform, new V(500, 2490, -2600), new V(2600, 2490, -2600), new V(2600, 2490, 400), new V(500, 2490, 400), new V(0, 1, 0));
            Quad(platform, new V(500, 1480, -1700), new V(500, 2490, -1700), new V(500, 2490, 400), new V(500, 1480, 400), new V(-1, 0, 0));
            Quad(platform, new V(500, 1480, 400), new V(2600, 1480, 400), new V(2600, 2490, 400), new V(500, 2490, 400), new V(0, 0, 1));

            // Store 386 east of its point (714, ., -369), bench 340 south of (-1670, ., 160),
            // exit door on the west wall 470 from (-2100, ., -1000).
            Mesh store = def.AddMesh("Store", "Store");
            Box(store, new V(1100, 2490, -800), new V(1600, 2990, 0));
            Mesh bench = def.AddMesh("Bench", "Bench");
            Box(bench, new V(-1900, 1480, 500), new V(-1440, 1930, 900));
            Mesh door = def.AddMesh("Door", "Door");
            Box(door, new V(-2600, 1480, -1250), new V(-2570, 2480, -750));
            return def;
        }

        /// <summary>
        /// A box of +-40000 around the model origin (the game moves it with the player), seen
        /// from inside, in three meshes.
        /// </summary>
        static ModelDef SkyBox()
        {
            ModelDef def = new ModelDef();
            const float s = 40000;
            Mesh top = def.AddMesh("SkyTop", "Sky");
            Quad(top, new V(-s, s, -s), new V(s, s, -s), new V(s, s, s), new V(-s, s, s), new V(0, -1, 0));
            Mesh sides = def.AddMesh("SkySides", "Sky");
            Quad(sides, new V(-s, -s, -s), new V(-s, s, -s), new V(-s, s, s), new V(-s, -s, s), new V(1, 0, 0));
            Quad(sides, new V(s, -s, -s), new V(s, s, -s), new V(s, s, s), new V(s, -s, s), new V(-1, 0, 0));
            Quad(sides, new V(-s, -s, -s), new V(s, -s, -s), new V(s, s, -s), new V(-s, s, -s), new V(0, 0, 1));
            Quad(sides, new V(-s, -s, s), new V(s, -s, s), new V(s, s, s), new V(-s, s, s), new V(0, 0, -1));
            Mesh bottom = def.AddMesh("SkyBottom", "Grass");
            Quad(bottom, new V(-s, -s, -s), new V(s, -s, -s), new V(s, -s, s), new V(-s, -s, s), new V(0, 1, 0));
            return def;
        }

        #endregion

        #region Billboards

        /// <summary>
        /// Billboards stand at y = 250: a two-sided quad in the XY plane from y = -200 (the
        /// ground) up to its height, drawn with the billboard effect.
        /// </summary>
        static void AddBillboards(Dictionary<string, ModelDef> models)
        {
            models["Models/Level/Farm/Billboard_grassPatchLarge"] = Billboard(300, 150);
            models["Models/Level/Farm/Billboard_cornStalk"] = Billboard(200, 700);
            models["Models/Level/Farm/Billboard_grassPatchBush"] = Billboard(400, 250);
            models["Models/Level/Farm/Billboard_wheat"] = Billboard(250, 400);
            models["Models/Level/Farm/Billboard_bush"] = Billboard(450, 350);
        }

        static ModelDef Billboard(float width, float height)
        {
            ModelDef def = new ModelDef();
            Mesh quad = def.AddMesh("Billboard", null);
            float w = width / 2, top = -200 + height;
            Quad(quad, new V(-w, -200, 0), new V(w, -200, 0), new V(w, top, 0), new V(-w, top, 0), new V(0, 0, 1));
            Quad(quad, new V(-w, -200, 0), new V(w, -200, 0), new V(w, top, 0), new V(-w, top, 0), new V(0, 0, -1));
            return def;
        }

        #endregion

        #region Pickups and props

        /// <summary>
        /// Resources (placed at y = 250, so resting on the ground at -200) are three stacked boxes,
        /// one mesh each; particles and projectiles are single small boxes.
        /// </summary>
        static void AddSmallModels(Dictionary<string, ModelDef> models)
        {
            foreach (string name in new[] { "Wood", "Iron", "Glass", "Plastic", "Rubber", "Gunpowder" })
            {
                ModelDef def = new ModelDef();
                BoxAt(def.AddMesh("Base", name), 0, -170, 0, 160, 60, 120);
                BoxAt(def.AddMesh("Middle", name), 0, -110, 0, 120, 60, 90);
                BoxAt(def.AddMesh("Top", name), 0, -55, 0, 80, 50, 60);
                models["Models/Level/Farm/Resource_" + name] = def;
            }

            models["Models/Particles/Blood/Blood01"] = SmallBox("Blood", 16, 16, 16);
            models["Models/Particles/Blood/Blood02"] = SmallBox("Blood", 10, 20, 10);
            models["Models/Particles/Rain/drop"] = SmallBox("Water", 3, 12, 3);
            models["Models/Projectiles/Nail/Nail"] = SmallBox("Metal", 2, 2, 16);
            models["Models/Projectiles/Brick/Brick"] = SmallBox("Brick", 24, 12, 12);
        }

        static ModelDef SmallBox(string texture, float sx, float sy, float sz)
        {
            ModelDef def = new ModelDef();
            BoxAt(def.AddMesh("Box", texture), 0, 0, 0, sx, sy, sz);
            return def;
        }

        #endregion
    }
}
