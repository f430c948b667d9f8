/*
 * Tests the Weapons store, the Supplies store and the Work Bench by selecting menu entries and
 * checking the player's money, health, weapons and inventory. Every test gets a fresh, initialized
 * ScreenManager on the shared game, so the screen an action opens can be read from the top of the
 * stack. Weapons are built here from one model with costs chosen per test. Stock fills in every
 * other weapon name so the store screens receive a complete list. Tests that switch trial mode
 * restore it afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;
using static Blockhead.Tests.ScreenDriver;

namespace Blockhead.Tests
{
    /// <summary>
    /// The home's Weapons and Supplies stores and the Work Bench, driven by menu input, with
    /// weapons made here (one shared model, costs chosen per test).
    /// </summary>
    [Collection("Graphics")]
    public class StoreTests
    {
        readonly GraphicsFixture fixture;
        readonly ScreenManager manager;

        public StoreTests(GraphicsFixture fixture)
        {
            this.fixture = fixture;
            // A new manager per test keeps screens opened by earlier tests off the stack.
            manager = new ScreenManager(fixture.Game);
            manager.Initialize();
        }

        #region Helpers

        const BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Instance;
        ContentManager Content { get { return fixture.Game.Content; } }
        Viewport View { get { return fixture.GraphicsDevice.Viewport; } }

        Player NewPlayer(int money)
        {
            return new Player(View, Vector3.Zero) { Money = money };
        }

        /// <summary>Clip 8, ammo $300 a clip.</summary>
        Weapon Make(Player player, WEAPONNAME name, int cost, WEAPONTYPE type = WEAPONTYPE.Gun, Inventory required = null)
        {
            // Every weapon loads the same model, so weapons differ only in name, type, cost and
            // required inventory.
            return new Weapon(Content, View, player.camera, @"Models\Weapons\Machete\MacheteWHands",
                              "", 0, type, name, "", "", "", "", 10, cost, 8, 1, 0f, false, required, 300, 1);
        }

        /// <summary>The given weapons plus every other one at $1000.</summary>
        List<Weapon> Stock(Player player, params Weapon[] given)
        {
            List<Weapon> stock = given.ToList();
            // Adds one $1000 weapon for each name except None that the test did not supply, so
            // every name appears exactly once.
            foreach (WEAPONNAME name in Enum.GetValues<WEAPONNAME>().Where(n => n != WEAPONNAME.None && given.All(w => w.weaponName != n)))
            {
                stock.Add(Make(player, name, 1000));
            }
            return stock;
        }

        T Open<T>(T screen) where T : GameScreen
        {
            manager.AddScreen(screen, null);
            return screen;
        }

        /// <summary>Moves down to the entry with this text and selects it.</summary>
        static void Choose(MenuScreen menu, string text)
        {
            IList<MenuEntry> entries = Entries(menu);
            FieldInfo selected = typeof(MenuScreen).GetField("selectedEntry", Hidden);
            // At most twice the entry count in Down presses. Wrapping makes any entry reachable
            // within that, and an entry that is missing ends the loop and fails the assert instead
            // of looping forever.
            for (int i = 0; i < 2 * entries.Count && entries[(int)selected.GetValue(menu)].Text != text; i++)
            {
                Press(menu, Keys.Down);
            }
            Assert.Equal(text, entries[(int)selected.GetValue(menu)].Text);
            Press(menu, Keys.Enter);
        }

        /// <summary>The insufficient-funds panel's rows, "name have / need", marked when short.</summary>
        static string[] Shortfall(GameScreen panel)
        {
            List<MenuLine> lines = (List<MenuLine>)Field(panel, "menuLines");
            // A row whose check is false gets " short" appended, for example "Funds 450 / 600
            // short".
            return lines.Select(l => l.text1 + " " + l.text2 + (l.check ? "" : " short")).ToArray();
        }

        /// <summary>Gives the player this stock of resources (and its held weapons), opens the Work
        /// Bench in the full game and selects the NailBat.</summary>
        void OpenBench(Player player, Inventory resources, List<Weapon> stock)
        {
            bool wasTrial = Guide.IsTrialMode;
            player.inventory = resources;
            player.inventory.Update(player);
            try
            {
                // The bench is opened in the full game, so the trial check does not stand in the
                // way of the build.
                Guide.IsTrialMode = false;
                Choose(Open(new WeaponsBenchScreen(player, Content, View, stock, player.inventory, 0)), "Buy NailBat");
            }
            finally
            {
                Guide.IsTrialMode = wasTrial;
            }
        }

        #endregion

        [Fact]
        public void BuyingAGun_TakesItsCost_GivesItWithFiveClips_AndNeverTwice()
        {
            Player player = NewPlayer(5000);
            Weapon boltShot = Make(player, WEAPONNAME.BoltShot, 1050);
            WeaponsStoreScreen store = Open(new WeaponsStoreScreen(player, Content, View, Stock(player, boltShot), 0));

            // The second purchase must change nothing, since the gun is already owned.
            Choose(store, "Buy BoltShot");
            Choose(store, "Buy BoltShot");

            Assert.Same(boltShot, player.activeWeapon);
            Assert.Null(player.secondaryWeapon);
            // 5000 - 1050 = 3950. The money is charged once, and the ammo count of 40 is five
            // clips of 8.
            Assert.Equal(3950, player.Money);
            Assert.Equal(40, boltShot.TotalAmmo);
            Assert.Equal(WEAPONNAME.BoltShot, player.inventory.Primary);
        }

        [Fact]
        public void AGunThePurchaseMadeUnaffordable_OpensTheFundsPanel_AndIsNotBought()
        {
            Player player = NewPlayer(1500);
            WeaponsStoreScreen store = Open(new WeaponsStoreScreen(player, Content, View,
                                                                   Stock(player, Make(player, WEAPONNAME.BoltShot, 1050), Make(player, WEAPONNAME.Eliminator, 600)), 0));

            // After the BoltShot, 1500 - 1050 = 450 is left, less than the Eliminator's 600.
            Choose(store, "Buy BoltShot");
            Choose(store, "Buy Eliminator");

            Assert.Equal(new[] { "Funds 450 / 600 short" }, Shortfall(Assert.IsType<InsufficientFundScreen>(Top(manager))));
            Assert.Equal(WEAPONNAME.BoltShot, player.activeWeapon.weaponName);
            Assert.Equal(450, player.Money);
        }

        [Fact]
        public void FullGameOnlyGun_InTrialShowsTheUnlockBox_InTheFullGameIsSold()
        {
            bool wasTrial = Guide.IsTrialMode;
            Player player = NewPlayer(50000);
            Weapon deagle = Make(player, WEAPONNAME.DesertEagle, 20000);
            WeaponsStoreScreen store = Open(new WeaponsStoreScreen(player, Content, View, Stock(player, deagle), 0));
            try
            {
                Guide.IsTrialMode = true;
                // In trial mode the unlock box opens, and neither a weapon nor money changes
                // hands.
                Choose(store, "Buy DesertEagle");
                GameScreen box = Assert.IsType<MessageBoxScreen>(Top(manager));
                Assert.StartsWith("Unlock full game for this item", (string)Field(box, "message"));
                Assert.Null(player.activeWeapon);
                Assert.Equal(50000, player.Money);

                Guide.IsTrialMode = false;
                Choose(store, "Buy DesertEagle");
                Assert.Same(deagle, player.activeWeapon);
                // In the full game the same entry sells: 50000 - 20000 = 30000.
                Assert.Equal(30000, player.Money);
            }
            finally
            {
                Guide.IsTrialMode = wasTrial;
            }
        }

        [Fact]
        public void AddHealth_HealsFortyForTwoHundred_CappedAtMax_NotSoldAtFullHealth()
        {
            Player player = NewPlayer(1000);
            player.activeWeapon = Make(player, WEAPONNAME.G18, 1000);
            player.Health = 30;
            SuppliesStoreScreen supplies = Open(new SuppliesStoreScreen(player, Content, View, 0));

            // 30 + 40 = 70 health for 200, leaving 800. The second heal would reach 110 but is
            // capped at 100, leaving 600. At full health the third selection charges nothing and
            // opens no panel.
            Choose(supplies, "Add Health");
            Assert.Equal(new[] { 70, 800 }, new[] { player.Health, player.Money });
            Choose(supplies, "Add Health");
            Assert.Equal(new[] { 100, 600 }, new[] { player.Health, player.Money });
            Choose(supplies, "Add Health");
            Assert.Equal(new[] { 100, 600 }, new[] { player.Health, player.Money });
            Assert.Same(supplies, Top(manager));
        }

        [Fact]
        public void UpgradeHealth_DoublesMaxAndHealsForThirtyThousand_ElseShowsTheShortfall()
        {
            Player player = NewPlayer(30000);
            player.activeWeapon = Make(player, WEAPONNAME.G18, 1000);
            player.Health = 40;
            SuppliesStoreScreen supplies = Open(new SuppliesStoreScreen(player, Content, View, 0));

            Choose(supplies, "Upgrade Health");
            // The upgrade doubles max health to 200, heals to that new maximum, and takes all
            // 30000. The next attempt finds 0 funds.
            Assert.Equal(new[] { 200, 200, 0 }, new[] { player.maxHealth, player.Health, player.Money });

            Choose(supplies, "Upgrade Health");
            Assert.Equal(new[] { "Funds 0 / 30000 short" }, Shortfall(Assert.IsType<InsufficientFundScreen>(Top(manager))));
            Assert.Equal(200, player.maxHealth);
        }

        [Fact]
        public void Ammo_AddsOneClipForTheGunsAmmoCost_MeleeWeaponsGetNone()
        {
            Player player = NewPlayer(1000);
            Weapon gun = Make(player, WEAPONNAME.G18, 1000);
            player.activeWeapon = gun;
            player.secondaryWeapon = Make(player, WEAPONNAME.Machete, 300, WEAPONTYPE.Melee);
            SuppliesStoreScreen supplies = Open(new SuppliesStoreScreen(player, Content, View, 0));

            Choose(supplies, "Add Primary Ammo");
            Choose(supplies, "Add Secondary Ammo");

            // One clip of 8 for 300 leaves 700. The melee secondary gets no ammo and costs
            // nothing, and no funds panel opens.
            Assert.Equal(new[] { 8, 700 }, new[] { gun.TotalAmmo, player.Money });
            Assert.Equal(0, player.secondaryWeapon.TotalAmmo);
            Assert.Same(supplies, Top(manager));
        }

        [Fact]
        public void Bench_BuildsFromMoneyResourcesAndAHeldWeapon_UsingThemUp()
        {
            Player player = NewPlayer(5000);
            Weapon bat = Make(player, WEAPONNAME.BaseballBat, 1000, WEAPONTYPE.Melee);
            Weapon nailBat = Make(player, WEAPONNAME.NailBat, 3000, WEAPONTYPE.Melee, new Inventory(0, 10, 0, 0, 1, 0, WEAPONNAME.BaseballBat));
            Weapon gun = Make(player, WEAPONNAME.G18, 1000);
            player.activeWeapon = gun;
            player.secondaryWeapon = bat;

            // The player holds 12 iron and 1 rubber. The NailBat needs 10 iron, 1 rubber, the
            // BaseballBat and 3000.
            OpenBench(player, new Inventory(0, 12, 0, 0, 1, 0), Stock(player, bat, nailBat));

            Assert.Same(gun, player.activeWeapon);
            Assert.Same(nailBat, player.secondaryWeapon);
            // 5000 - 3000 = 2000, 12 - 10 = 2 iron and 1 - 1 = 0 rubber. The bat's slot now holds
            // the NailBat, and the bat is gone from the inventory.
            Assert.Equal(new[] { 2000, 2, 0 }, new[] { player.Money, player.inventory.Iron, player.inventory.Rubber });
            Assert.False(player.inventory.ContainsWeapon(WEAPONNAME.BaseballBat));
        }

        [Fact]
        public void Bench_MissingTheWeaponOrAResource_ThePanelListsEachNeedAndWhatIsShort()
        {
            Player player = NewPlayer(5000);
            Weapon nailBat = Make(player, WEAPONNAME.NailBat, 3000, WEAPONTYPE.Melee, new Inventory(0, 10, 0, 0, 1, 0, WEAPONNAME.BaseballBat));
            player.activeWeapon = Make(player, WEAPONNAME.G18, 1000);

            OpenBench(player, new Inventory(0, 10, 0, 0, 1, 0), Stock(player, nailBat));
            // Without a BaseballBat, the panel lists every need, and only the bat row is marked
            // short.
            Assert.Equal(new[] { "Funds 5000 / 3000", "Iron 10 / 10", "Rubber 1 / 1", "BaseballBat 0 / 1 short" },
                         Shortfall(Assert.IsType<InsufficientFundScreen>(Top(manager))));

            player.activeWeapon = Make(player, WEAPONNAME.BaseballBat, 1000, WEAPONTYPE.Melee);
            // Now the bat is held but iron is one short. Nothing is spent, so money and iron stay
            // as they were.
            OpenBench(player, new Inventory(0, 9, 0, 0, 1, 0), Stock(player, nailBat));
            Assert.Equal(new[] { "Funds 5000 / 3000", "Iron 9 / 10 short", "Rubber 1 / 1", "BaseballBat 1 / 1" },
                         Shortfall(Assert.IsType<InsufficientFundScreen>(Top(manager))));
            Assert.Equal(new[] { 5000, 9 }, new[] { player.Money, player.inventory.Iron });
        }
    }
}
