/*
 * Runs the weapons bench menu. The constructor looks up nine Weapon objects in the shared list by
 * WEAPONNAME, builds a buy entry for each, sets each entry's clickable flag against the player,
 * and wires every entry to its own Selected handler. Outside trial mode, a handler either buys
 * through PurchaseWeapon or, when its entry is not clickable, pushes an InsufficientFundScreen for
 * that weapon. The baseball bat, machete and combat knife handlers have no trial-mode test.
 * PurchaseWeapon changes the player's items, money and weapons, then re-checks all nine entries,
 * because one purchase can change what else is affordable.
 */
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
    /// <summary>
    /// A MenuScreen with the title "Weapons". It holds two static rows, nine buy rows and a Done
    /// row, and changes the Player it was given directly.
    /// </summary>
    class WeaponsBenchScreen : MenuScreen
    {
        /// <summary>
        /// Shows the player's money. After each purchase, PurchaseWeapon rewrites its text through
        /// AdjustPlayerMoneyAmount.
        /// </summary>
        StaticMenuEntry PlayerInfoMenuEntry;
        StaticMenuEntry HeaderMenuEntry;
        /// <summary>
        /// Each StoreMenuEntry below pairs with the Weapon field of the same name. Its clickable
        /// flag comes only from CheckIfClickable and decides whether selecting it buys the weapon.
        /// </summary>
        StoreMenuEntry AABLMenuEntry;
        StoreMenuEntry nailGunMenuEntry;
        StoreMenuEntry BaseballBatMenuEntry;
        StoreMenuEntry NailBatMenuEntry;
        StoreMenuEntry IronRainMenuEntry;
        StoreMenuEntry DualPistolasMenuEntry;
        StoreMenuEntry MacheteMenuEntry;
        StoreMenuEntry CombatKnifeMenuEntry;
        StoreMenuEntry ATec70MenuEntry;
        /// <summary>
        /// The Done row has no bio asset path and is wired to OnCancel instead of a purchase
        /// handler.
        /// </summary>
        StoreMenuEntry FinishSelectionMenuEntry;

        /// <summary>
        /// The live player object; purchases change its inventory, money and weapon slots in place.
        /// </summary>
        Player _player;
        /// <summary>
        /// _content and _viewport are kept so handlers can pass them on to InsufficientFundScreen.
        /// </summary>
        ContentManager _content;
        Viewport _viewport;
        List<Weapon> _weapons;

        //defined weapons
        Weapon AABL;
        /// <summary>
        /// These are references taken from the weapons list, so PurchaseWeapon hands the player the
        /// same Weapon instance that this list holds.
        /// </summary>
        Weapon nailGun;
        Weapon BaseballBat;
        Weapon NailBat;
        Weapon IronRain;
        Weapon DualPistolas;
        Weapon Machete;
        Weapon CombatKnife;
        Weapon ATec70;


        /// <summary>
        /// The constructor relies on the list holding each of the nine names; a missing one leaves
        /// its field null, and the "Buy " line for it then throws.
        /// </summary>
        public WeaponsBenchScreen(Player player, ContentManager content, Viewport viewport, List<Weapon> weapons, Inventory playerInventory, int controllingIndex) : base("Weapons")
        {
            _player = player;
            _content = content;
            _viewport = viewport;
            _weapons = weapons;

            // Where plus FirstOrDefault takes the first match, so with duplicate names only the
            // earliest weapon in the list is sold.
            AABL = _weapons.Where(p => p.weaponName == WEAPONNAME.AABL).FirstOrDefault();
            nailGun = _weapons.Where(p => p.weaponName == WEAPONNAME.Nailgun).FirstOrDefault();
            BaseballBat = _weapons.Where(p => p.weaponName == WEAPONNAME.BaseballBat).FirstOrDefault();
            NailBat = _weapons.Where(p => p.weaponName == WEAPONNAME.NailBat).FirstOrDefault();
            IronRain = _weapons.Where(p => p.weaponName == WEAPONNAME.IronRain).FirstOrDefault();
            DualPistolas = _weapons.Where(p => p.weaponName == WEAPONNAME.DualPistolas).FirstOrDefault();
            Machete = _weapons.Where(p => p.weaponName == WEAPONNAME.Machete).FirstOrDefault();
            CombatKnife = _weapons.Where(p => p.weaponName == WEAPONNAME.CombatKnife).FirstOrDefault();
            ATec70 = _weapons.Where(p => p.weaponName == WEAPONNAME.ATec70).FirstOrDefault();

            //store entries
            PlayerInfoMenuEntry = new StaticMenuEntry("Work Bench", "$" + player.Money, "");
            HeaderMenuEntry = new StaticMenuEntry("Weapon", "", "");
            // The label joins "Buy " with the enum name, giving for example "Buy AABL". The last
            // argument is a content path under WeaponBios for the entry's bio asset.
            AABLMenuEntry = new StoreMenuEntry("Buy " + AABL.weaponName, content, viewport, "", "", "WeaponBios\\aablBio");
            nailGunMenuEntry = new StoreMenuEntry("Buy " + nailGun.weaponName, content, viewport, "", "", "WeaponBios\\nailgunBio");
            BaseballBatMenuEntry = new StoreMenuEntry("Buy " + BaseballBat.weaponName, content, viewport, "", "", "WeaponBios\\batBio");
            NailBatMenuEntry = new StoreMenuEntry("Buy " + NailBat.weaponName, content, viewport, "", "", "WeaponBios\\nailbatBio");
            IronRainMenuEntry = new StoreMenuEntry("Buy " + IronRain.weaponName, content, viewport, "", "", "WeaponBios\\ironrainBio");
            DualPistolasMenuEntry = new StoreMenuEntry("Buy " + DualPistolas.weaponName, content, viewport, "", "", "WeaponBios\\dualpistolasBio");
            MacheteMenuEntry = new StoreMenuEntry("Buy " + Machete.weaponName, content, viewport, "", "", "WeaponBios\\macheteBio");
            CombatKnifeMenuEntry = new StoreMenuEntry("Buy " + CombatKnife.weaponName, content, viewport, "", "", "WeaponBios\\combatknifeBio");
            ATec70MenuEntry = new StoreMenuEntry("Buy " + ATec70.weaponName, content, viewport, "", "", "WeaponBios\\atec70Bio");
            FinishSelectionMenuEntry = new StoreMenuEntry("Done", content, viewport, "", "", "");

            // The entries are checked once here so their clickable state is correct before the
            // first selection; PurchaseWeapon repeats these same nine calls.
            AABLMenuEntry.CheckIfClickable(AABL, player);
            nailGunMenuEntry.CheckIfClickable(nailGun, player);
            BaseballBatMenuEntry.CheckIfClickable(BaseballBat, player);
            NailBatMenuEntry.CheckIfClickable(NailBat, player);
            IronRainMenuEntry.CheckIfClickable(IronRain, player);
            DualPistolasMenuEntry.CheckIfClickable(DualPistolas, player);
            MacheteMenuEntry.CheckIfClickable(Machete, player);
            CombatKnifeMenuEntry.CheckIfClickable(CombatKnife, player);
            ATec70MenuEntry.CheckIfClickable(ATec70, player);

            // Hook up menu event handlers.
            AABLMenuEntry.Selected += AABLMenuEntrySelected;
            nailGunMenuEntry.Selected += nailGunMenuEntrySelected;
            BaseballBatMenuEntry.Selected += BaseballBatMenuEntrySelected;
            NailBatMenuEntry.Selected += NailBatMenuEntrySelected;
            IronRainMenuEntry.Selected += IronRainMenuEntrySelected;
            DualPistolasMenuEntry.Selected += DualPistolasMenuEntrySelected;
            MacheteMenuEntry.Selected += MacheteMenuEntrySelected;
            CombatKnifeMenuEntry.Selected += combatKnifeMenuEntrySelected;
            ATec70MenuEntry.Selected += ATec70MenuEntrySelected;
            // Done reuses OnCancel, so it leaves the screen the same way a cancel does.
            FinishSelectionMenuEntry.Selected += OnCancel;

            // Add entries to the menu.
            MenuEntries.Add(PlayerInfoMenuEntry);
            MenuEntries.Add(HeaderMenuEntry);
            MenuEntries.Add(MacheteMenuEntry);
            MenuEntries.Add(BaseballBatMenuEntry);
            MenuEntries.Add(CombatKnifeMenuEntry);
            MenuEntries.Add(NailBatMenuEntry);
            MenuEntries.Add(nailGunMenuEntry);
            MenuEntries.Add(DualPistolasMenuEntry);
            MenuEntries.Add(AABLMenuEntry);
            MenuEntries.Add(IronRainMenuEntry);
            MenuEntries.Add(ATec70MenuEntry);
            MenuEntries.Add(FinishSelectionMenuEntry);
        }   



        /// <summary>
        /// PurchaseWeapon does no checks of its own. Callers must first confirm the entry is
        /// clickable and that the weapon isn't already held in either slot.
        /// </summary>
        void PurchaseWeapon(Weapon weapon)
        {
                // Build items are removed before the weapon is added, and the money is adjusted
                // after that.
                _player.inventory.SubtractInventory(weapon.itemsReqForBuild, _player);
                _player.AddOrReplaceWeapon(weapon);
                // A negative adjustment spends the cost; for example, 300 money and a cost of 120
                // leaves 180, shown as "$180" on the next line.
                _player.AdjustMoney(-weapon.Cost);
                PlayerInfoMenuEntry.AdjustPlayerMoneyAmount("$" + _player.Money);
                // The inventory refresh runs after the items are subtracted, so the later
                // clickable checks see the reduced counts.
                _player.inventory.Update(_player);
                //Update the clickablness of items here in case first one affected others
                AABLMenuEntry.CheckIfClickable(AABL, _player);
                nailGunMenuEntry.CheckIfClickable(nailGun, _player);
                BaseballBatMenuEntry.CheckIfClickable(BaseballBat, _player);
                NailBatMenuEntry.CheckIfClickable(NailBat, _player);
                IronRainMenuEntry.CheckIfClickable(IronRain, _player);
                DualPistolasMenuEntry.CheckIfClickable(DualPistolas, _player);
                MacheteMenuEntry.CheckIfClickable(Machete, _player);
                CombatKnifeMenuEntry.CheckIfClickable(CombatKnife, _player);
                ATec70MenuEntry.CheckIfClickable(ATec70, _player);
            


        }


        #region Handle Input


        /// <summary>
        /// Event handler for AABL purchase item.
        /// </summary>
        void AABLMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // In trial mode this weapon can't be bought at all; only the unlock message is shown.
            if (Guide.IsTrialMode == false)
            {
                // A clickable entry tries to buy. Otherwise the player gets the
                // InsufficientFundScreen for the AABL, and nothing is spent.
                if (AABLMenuEntry.clickable)
                {
                    // The weapon is bought when there is no active weapon, or no secondary and the
                    // active one isn't an AABL, or neither slot holds an AABL. Short-circuiting
                    // never reads a null secondary: with a null secondary and an AABL active, the
                    // third test stops at its first part. If an AABL is already held, nothing
                    // happens and no message is shown.
                    if ((_player.activeWeapon == null) || (_player.secondaryWeapon == null && _player.activeWeapon.weaponName != WEAPONNAME.AABL) || (_player.activeWeapon.weaponName != WEAPONNAME.AABL && _player.secondaryWeapon.weaponName != WEAPONNAME.AABL))
                        PurchaseWeapon(AABL);
                }
                else
                {
                    // The weapon and the player are passed so the pushed screen can report on this
                    // specific purchase.
                    InsufficientFundScreen insufficientFundScreen = new InsufficientFundScreen(_content, ScreenManager.Font, AABL, _player, _viewport);

                    ScreenManager.AddScreen(insufficientFundScreen, ControllingPlayer);
                }
            }
            else
            {
                // The message box is pushed for the same controlling player, on top of this menu.
                ScreenManager.AddScreen(new Blockhead.MessageBoxScreen("Unlock full game for this item"), ControllingPlayer);
            }

        }

        /// <summary>
        /// Event handler for nail gun purchase item.
        /// </summary>
        void nailGunMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // The nail gun handler follows the AABL pattern: a trial check, then a clickable
            // check, then a held-in-slot check.
            if (Guide.IsTrialMode == false)
            {
                if (nailGunMenuEntry.clickable)
                {
                    // The same slot test as the AABL handler; owning a nail gun in either slot
                    // makes selection do nothing.
                    if ((_player.activeWeapon == null) || (_player.secondaryWeapon == null && _player.activeWeapon.weaponName != WEAPONNAME.Nailgun) || (_player.activeWeapon.weaponName != WEAPONNAME.Nailgun && _player.secondaryWeapon.weaponName != WEAPONNAME.Nailgun))
                        PurchaseWeapon(nailGun);
                }
                else
                {
                    // A non-clickable entry shows the fund screen for the nail gun.
                    InsufficientFundScreen insufficientFundScreen = new InsufficientFundScreen(_content, ScreenManager.Font, nailGun, _player, _viewport);

                    ScreenManager.AddScreen(insufficientFundScreen, ControllingPlayer);
                }
            }
            else
            {
                ScreenManager.AddScreen(new Blockhead.MessageBoxScreen("Unlock full game for this item"), ControllingPlayer);
            }
        }


        /// <summary>
        /// Event handler for baseball bat purchase item.
        /// </summary>
        void BaseballBatMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // This handler has no trial-mode test, so the baseball bat can be bought in trial mode
            // whenever its entry is clickable.
            if (BaseballBatMenuEntry.clickable)
            {
                // The slot test is the same one used throughout, with WEAPONNAME.BaseballBat.
                if ((_player.activeWeapon == null)  || (_player.secondaryWeapon == null && _player.activeWeapon.weaponName != WEAPONNAME.BaseballBat) || (_player.activeWeapon.weaponName != WEAPONNAME.BaseballBat && _player.secondaryWeapon.weaponName != WEAPONNAME.BaseballBat))
                    PurchaseWeapon(BaseballBat);
            }
            else
            {
                // The fund screen is shown even in trial mode when the entry is not clickable.
                InsufficientFundScreen insufficientFundScreen = new InsufficientFundScreen(_content, ScreenManager.Font, BaseballBat, _player, _viewport);

                ScreenManager.AddScreen(insufficientFundScreen, ControllingPlayer);
            }


        }

        /// <summary>
        /// Event handler for nail bat purchase item.
        /// </summary>
        void NailBatMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // The nail bat handler has the full trial, clickable and slot checks.
            if (Guide.IsTrialMode == false)
            {
                if (NailBatMenuEntry.clickable)
                {
                    // No purchase happens if a nail bat already sits in the active or secondary
                    // slot.
                    if ((_player.activeWeapon == null) || (_player.secondaryWeapon == null && _player.activeWeapon.weaponName != WEAPONNAME.NailBat) || (_player.activeWeapon.weaponName != WEAPONNAME.NailBat && _player.secondaryWeapon.weaponName != WEAPONNAME.NailBat))
                        PurchaseWeapon(NailBat);
                }
                else
                {
                    InsufficientFundScreen insufficientFundScreen = new InsufficientFundScreen(_content, ScreenManager.Font, NailBat, _player, _viewport);

                    ScreenManager.AddScreen(insufficientFundScreen, ControllingPlayer);
                }
            }
            else
            {
                ScreenManager.AddScreen(new Blockhead.MessageBoxScreen("Unlock full game for this item"), ControllingPlayer);
            }
        }

        /// <summary>
        /// Event handler for iron rain purchase item.
        /// </summary>
        void IronRainMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Iron Rain is blocked in trial mode.
            if (Guide.IsTrialMode == false)
            {
                if (IronRainMenuEntry.clickable)
                {
                    // The slot test uses WEAPONNAME.IronRain; a purchase fills whichever slot
                    // AddOrReplaceWeapon chooses.
                    if ((_player.activeWeapon == null) || (_player.secondaryWeapon == null && _player.activeWeapon.weaponName != WEAPONNAME.IronRain) || (_player.activeWeapon.weaponName != WEAPONNAME.IronRain && _player.secondaryWeapon.weaponName != WEAPONNAME.IronRain))
                        PurchaseWeapon(IronRain);
                }
                else
                {
                    InsufficientFundScreen insufficientFundScreen = new InsufficientFundScreen(_content, ScreenManager.Font, IronRain, _player, _viewport);

                    ScreenManager.AddScreen(insufficientFundScreen, ControllingPlayer);
                }
            }
            else
            {
                ScreenManager.AddScreen(new Blockhead.MessageBoxScreen("Unlock full game for this item"), ControllingPlayer);
            }
        }

        /// <summary>
        /// Event handler for dual pistolas purchase item.
        /// </summary>
        void DualPistolasMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Dual pistolas are blocked in trial mode.
            if (Guide.IsTrialMode == false)
            {
                if (DualPistolasMenuEntry.clickable)
                {
                    // The slot test uses WEAPONNAME.DualPistolas; if the weapon is already held,
                    // the selection is ignored.
                    if ((_player.activeWeapon == null) || (_player.secondaryWeapon == null && _player.activeWeapon.weaponName != WEAPONNAME.DualPistolas) || (_player.activeWeapon.weaponName != WEAPONNAME.DualPistolas && _player.secondaryWeapon.weaponName != WEAPONNAME.DualPistolas))
                        PurchaseWeapon(DualPistolas);
                }
                else
                {
                    InsufficientFundScreen insufficientFundScreen = new InsufficientFundScreen(_content, ScreenManager.Font, DualPistolas, _player, _viewport);

                    ScreenManager.AddScreen(insufficientFundScreen, ControllingPlayer);
                }
            }
            else
            {
                ScreenManager.AddScreen(new Blockhead.MessageBoxScreen("Unlock full game for this item"), ControllingPlayer);
            }
        }

        /// <summary>
        /// Event handler for machete purchase item.
        /// </summary>
        void MacheteMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Like the baseball bat, the machete handler skips the trial-mode test.
            if (MacheteMenuEntry.clickable)
            {
                // The machete is bought only if it isn't already in either slot.
                if ((_player.activeWeapon == null) || (_player.secondaryWeapon == null && _player.activeWeapon.weaponName != WEAPONNAME.Machete) || (_player.activeWeapon.weaponName != WEAPONNAME.Machete && _player.secondaryWeapon.weaponName != WEAPONNAME.Machete))
                    PurchaseWeapon(Machete);
            }
            else
            {
                InsufficientFundScreen insufficientFundScreen = new InsufficientFundScreen(_content, ScreenManager.Font, Machete, _player, _viewport);

                ScreenManager.AddScreen(insufficientFundScreen, ControllingPlayer);
            }

        }

        /// <summary>
        /// Event handler for combat knife purchase item.
        /// </summary>
        void combatKnifeMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // The combat knife handler also skips the trial-mode test; it is wired as
            // combatKnifeMenuEntrySelected with a lowercase first letter.
            if (CombatKnifeMenuEntry.clickable)
            {
                // The slot test uses WEAPONNAME.CombatKnife and short-circuits the same way as the
                // others.
                if ((_player.activeWeapon == null) || (_player.secondaryWeapon == null && _player.activeWeapon.weaponName != WEAPONNAME.CombatKnife) || (_player.activeWeapon.weaponName != WEAPONNAME.CombatKnife && _player.secondaryWeapon.weaponName != WEAPONNAME.CombatKnife))
                    PurchaseWeapon(CombatKnife);
            }
            else
            {
                // A non-clickable entry shows the combat knife fund screen, which sits above this
                // menu.
                InsufficientFundScreen insufficientFundScreen = new InsufficientFundScreen(_content, ScreenManager.Font, CombatKnife, _player, _viewport);

                ScreenManager.AddScreen(insufficientFundScreen, ControllingPlayer);
            }
        }

        /// <summary>
        /// Event handler for a tec 70 purchase item.
        /// </summary>
        void ATec70MenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // The ATec70 is blocked in trial mode, like the other guns.
            if (Guide.IsTrialMode == false)
            {
                if (ATec70MenuEntry.clickable)
                {
                    // The slot test uses WEAPONNAME.ATec70; a successful buy re-checks every entry
                    // through PurchaseWeapon.
                    if ((_player.activeWeapon == null) || (_player.secondaryWeapon == null && _player.activeWeapon.weaponName != WEAPONNAME.ATec70) || (_player.activeWeapon.weaponName != WEAPONNAME.ATec70 && _player.secondaryWeapon.weaponName != WEAPONNAME.ATec70))
                        PurchaseWeapon(ATec70);
                }
                else
                {
                    // The fund screen for the ATec70 is passed the current player state.
                    InsufficientFundScreen insufficientFundScreen = new InsufficientFundScreen(_content, ScreenManager.Font, ATec70, _player, _viewport);

                    ScreenManager.AddScreen(insufficientFundScreen, ControllingPlayer);
                }
            }
            else
            {
                // This is the same unlock message the other trial-gated handlers show.
                ScreenManager.AddScreen(new Blockhead.MessageBoxScreen("Unlock full game for this item"), ControllingPlayer);
            }
        }

        #endregion
    }
}
