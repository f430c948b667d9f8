/*
 * Builds a store menu that sells eight weapons, each looked up by name in the supplied list, under
 * a header showing the player's money. Each weapon entry is checked through CheckIfClickable. A
 * clickable entry buys its weapon through PurchaseWeapon unless the player already holds it. An
 * entry that is not clickable opens an InsufficientFundScreen for that weapon. Three weapons are
 * refused in trial mode with an unlock prompt. PurchaseWeapon updates the player, the money label
 * and the inventory names, then re-checks every entry.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Blockhead
{
    internal class WeaponsStoreScreen : MenuScreen
    {
        StaticMenuEntry PlayerInfoMenuEntry;
        StaticMenuEntry HeaderMenuEntry;
        StoreMenuEntry BoltShotMenuEntry;
        StoreMenuEntry EliminatorMenuEntry;
        StoreMenuEntry AT12MenuEntry;
        StoreMenuEntry persecutorMenuEntry;
        StoreMenuEntry g18MenuEntry;
        StoreMenuEntry desertEagleMenuEntry;
        StoreMenuEntry vectorMenuEntry;
        StoreMenuEntry atec50MenuEntry;
        StoreMenuEntry FinishSelectionMenuEntry;

        Player _player;
        ContentManager _content;
        Viewport _viewport;
        /// <summary>
        /// The full weapon list; only the eight weapons found by name in the constructor are used.
        /// </summary>
        List<Weapon> _weapons;

        /// <summary>
        /// Resolved once in the constructor, then passed by the handlers to CheckIfClickable,
        /// PurchaseWeapon and InsufficientFundScreen.
        /// </summary>
        Weapon boltShot;
        Weapon eliminator;
        Weapon AT12;
        Weapon prosecutor;
        Weapon g18;
        Weapon desertEagle;
        Weapon vector;
        Weapon atec50;

        public WeaponsStoreScreen(Player player, ContentManager content, Viewport viewport, List<Weapon> weapons, int controllingIndex)
            : base("Weapons")
        {
            _player = player;
            _content = content;
            _viewport = viewport;
            _weapons = weapons;

            // FirstOrDefault yields null when no weapon of that name is in the list, and the
            // captions below read weaponName from each result. The list must therefore hold all
            // eight names, or construction throws a NullReferenceException. If a name appears
            // twice, the first match wins.
            boltShot = _weapons.Where(p => p.weaponName == WEAPONNAME.BoltShot).FirstOrDefault();
            eliminator = _weapons.Where(p => p.weaponName == WEAPONNAME.Eliminator).FirstOrDefault();
            AT12 = _weapons.Where(p => p.weaponName == WEAPONNAME.AT12).FirstOrDefault();
            prosecutor = _weapons.Where(p => p.weaponName == WEAPONNAME.Prosecutor).FirstOrDefault();
            g18 = _weapons.Where(p => p.weaponName == WEAPONNAME.G18).FirstOrDefault();
            desertEagle = _weapons.Where(p => p.weaponName == WEAPONNAME.DesertEagle).FirstOrDefault();
            vector = _weapons.Where(p => p.weaponName == WEAPONNAME.Vector).FirstOrDefault();
            atec50 = _weapons.Where(p => p.weaponName == WEAPONNAME.ATec50).FirstOrDefault();

            // The balance is read once here; PurchaseWeapon refreshes the label later through
            // AdjustPlayerMoneyAmount.
            PlayerInfoMenuEntry = new StaticMenuEntry("Store", "$" + player.Money.ToString(), "");
            HeaderMenuEntry = new StaticMenuEntry("Weapon", "", "");
            // Captions come from the enum name, so this entry reads "Buy BoltShot". The last
            // argument is a path under WeaponBios, left empty for Done.
            BoltShotMenuEntry = new StoreMenuEntry("Buy " + boltShot.weaponName.ToString(), content, viewport, "", "", @"WeaponBios\boltshotBio");
            EliminatorMenuEntry = new StoreMenuEntry("Buy " + eliminator.weaponName.ToString(), content, viewport, "", "", @"WeaponBios\eliminatorBio");
            AT12MenuEntry = new StoreMenuEntry("Buy " + AT12.weaponName.ToString(), content, viewport, "", "", @"WeaponBios\at12Bio");
            persecutorMenuEntry = new StoreMenuEntry("Buy " + prosecutor.weaponName.ToString(), content, viewport, "", "", @"WeaponBios\prosecutorBio");
            g18MenuEntry = new StoreMenuEntry("Buy " + g18.weaponName.ToString(), content, viewport, "", "", @"WeaponBios\g18Bio");
            desertEagleMenuEntry = new StoreMenuEntry("Buy " + desertEagle.weaponName.ToString(), content, viewport, "", "", @"WeaponBios\deagleBio");
            vectorMenuEntry = new StoreMenuEntry("Buy " + vector.weaponName.ToString(), content, viewport, "", "", @"WeaponBios\vectorBio");
            atec50MenuEntry = new StoreMenuEntry("Buy " + atec50.weaponName.ToString(), content, viewport, "", "", @"WeaponBios\atec50Bio");
            FinishSelectionMenuEntry = new StoreMenuEntry("Done", content, viewport, "", "", "");

            // Clickable state is set before the menu is shown because every purchase handler reads
            // the clickable field to choose between buying and the insufficient-fund popup.
            BoltShotMenuEntry.CheckIfClickable(boltShot, player);
            EliminatorMenuEntry.CheckIfClickable(eliminator, player);
            AT12MenuEntry.CheckIfClickable(AT12, player);
            persecutorMenuEntry.CheckIfClickable(prosecutor, player);
            g18MenuEntry.CheckIfClickable(g18, player);
            desertEagleMenuEntry.CheckIfClickable(desertEagle, player);
            vectorMenuEntry.CheckIfClickable(vector, player);
            atec50MenuEntry.CheckIfClickable(atec50, player);

            BoltShotMenuEntry.Selected += BoltShotMenuEntrySelected;
            EliminatorMenuEntry.Selected += EliminatorMenuEntrySelected;
            AT12MenuEntry.Selected += AT12MenuEntrySelected;
            persecutorMenuEntry.Selected += persecutorMenuEntrySelected;
            g18MenuEntry.Selected += g18MenuEntrySelected;
            desertEagleMenuEntry.Selected += desertEagleMenuEntrySelected;
            vectorMenuEntry.Selected += vectorMenuEntrySelected;
            atec50MenuEntry.Selected += atec50MenuEntrySelected;
            // Done has no handler of its own and uses the base menu's OnCancel.
            FinishSelectionMenuEntry.Selected += OnCancel;

            // Adding order sets the on-screen order, so Eliminator is listed above BoltShot even
            // though BoltShot is built first.
            MenuEntries.Add(PlayerInfoMenuEntry);
            MenuEntries.Add(HeaderMenuEntry);
            MenuEntries.Add(EliminatorMenuEntry);
            MenuEntries.Add(BoltShotMenuEntry);
            MenuEntries.Add(AT12MenuEntry);
            MenuEntries.Add(persecutorMenuEntry);
            MenuEntries.Add(g18MenuEntry);
            MenuEntries.Add(desertEagleMenuEntry);
            MenuEntries.Add(vectorMenuEntry);
            MenuEntries.Add(atec50MenuEntry);
            MenuEntries.Add(FinishSelectionMenuEntry);
            
        }

        /// <summary>
        /// The weapon is added and its negated Cost passed to AdjustMoney first. Only then are the
        /// money label redrawn and the player's weapon names copied into the inventory, so both
        /// reflect the state after the purchase.
        /// </summary>
        private void PurchaseWeapon(Weapon weapon)
        {
            _player.AddOrReplaceWeapon(weapon);
            _player.AdjustMoney(-weapon.Cost);
            PlayerInfoMenuEntry.AdjustPlayerMoneyAmount("$" + _player.Money.ToString());
            _player.inventory.Update(_player);

            // Every entry is re-checked, not just the one bought, because the player's money and
            // weapons have changed for all of them.
            BoltShotMenuEntry.CheckIfClickable(boltShot, _player);
            EliminatorMenuEntry.CheckIfClickable(eliminator, _player);
            AT12MenuEntry.CheckIfClickable(AT12, _player);
            persecutorMenuEntry.CheckIfClickable(prosecutor, _player);
            g18MenuEntry.CheckIfClickable(g18, _player);
            desertEagleMenuEntry.CheckIfClickable(desertEagle, _player);
            vectorMenuEntry.CheckIfClickable(vector, _player);
            atec50MenuEntry.CheckIfClickable(atec50, _player);
        }

        /// <summary>
        /// The guard passes when there is no active weapon, when there is no secondary and the
        /// active weapon is different, or when neither slot holds BoltShot. Example: active AT12
        /// and secondary BoltShot fails all three tests, so the click buys nothing and shows
        /// nothing.
        /// </summary>
        void BoltShotMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            if (BoltShotMenuEntry.clickable)
            {
                if (_player.activeWeapon == null ||
                    (_player.secondaryWeapon == null && _player.activeWeapon.weaponName != WEAPONNAME.BoltShot) ||
                    (_player.activeWeapon.weaponName != WEAPONNAME.BoltShot && _player.secondaryWeapon.weaponName != WEAPONNAME.BoltShot))
                {
                    PurchaseWeapon(boltShot);
                }
            }
            else
            {
                // The popup receives the weapon and the player and is added under this screen's
                // ControllingPlayer.
                InsufficientFundScreen messageBox = new InsufficientFundScreen(_content, ScreenManager.Font, boltShot, _player, _viewport);
                ScreenManager.AddScreen(messageBox, ControllingPlayer);
            }
        }

        /// <summary>
        /// Same flow for Eliminator. With both slots filled and one holding Eliminator, the guard
        /// fails and nothing is bought.
        /// </summary>
        void EliminatorMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            if (EliminatorMenuEntry.clickable)
            {
                if (_player.activeWeapon == null ||
                    (_player.secondaryWeapon == null && _player.activeWeapon.weaponName != WEAPONNAME.Eliminator) ||
                    (_player.activeWeapon.weaponName != WEAPONNAME.Eliminator && _player.secondaryWeapon.weaponName != WEAPONNAME.Eliminator))
                {
                    PurchaseWeapon(eliminator);
                }
            }
            else
            {
                InsufficientFundScreen messageBox = new InsufficientFundScreen(_content, ScreenManager.Font, eliminator, _player, _viewport);
                ScreenManager.AddScreen(messageBox, ControllingPlayer);
            }
        }

        /// <summary>
        /// Same flow for AT12. Example: active G18 with no secondary passes the second test, so
        /// AT12 is bought.
        /// </summary>
        void AT12MenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            if (AT12MenuEntry.clickable)
            {
                if (_player.activeWeapon == null ||
                    (_player.secondaryWeapon == null && _player.activeWeapon.weaponName != WEAPONNAME.AT12) ||
                    (_player.activeWeapon.weaponName != WEAPONNAME.AT12 && _player.secondaryWeapon.weaponName != WEAPONNAME.AT12))
                {
                    PurchaseWeapon(AT12);
                }
            }
            else
            {
                InsufficientFundScreen messageBox = new InsufficientFundScreen(_content, ScreenManager.Font, AT12, _player, _viewport);
                ScreenManager.AddScreen(messageBox, ControllingPlayer);
            }
        }

        /// <summary>
        /// Same flow for the entry backed by prosecutor; the guard compares against
        /// WEAPONNAME.Prosecutor.
        /// </summary>
        void persecutorMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            if (persecutorMenuEntry.clickable)
            {
                if (_player.activeWeapon == null ||
                    (_player.secondaryWeapon == null && _player.activeWeapon.weaponName != WEAPONNAME.Prosecutor) ||
                    (_player.activeWeapon.weaponName != WEAPONNAME.Prosecutor && _player.secondaryWeapon.weaponName != WEAPONNAME.Prosecutor))
                {
                    PurchaseWeapon(prosecutor);
                }
            }
            else
            {
                InsufficientFundScreen messageBox = new InsufficientFundScreen(_content, ScreenManager.Font, prosecutor, _player, _viewport);
                ScreenManager.AddScreen(messageBox, ControllingPlayer);
            }
        }

        /// <summary>
        /// Same flow for G18. With no active weapon the first test passes at once, before any slot
        /// name is read.
        /// </summary>
        void g18MenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            if (g18MenuEntry.clickable)
            {
                if (_player.activeWeapon == null ||
                    (_player.secondaryWeapon == null && _player.activeWeapon.weaponName != WEAPONNAME.G18) ||
                    (_player.activeWeapon.weaponName != WEAPONNAME.G18 && _player.secondaryWeapon.weaponName != WEAPONNAME.G18))
                {
                    PurchaseWeapon(g18);
                }
            }
            else
            {
                InsufficientFundScreen messageBox = new InsufficientFundScreen(_content, ScreenManager.Font, g18, _player, _viewport);
                ScreenManager.AddScreen(messageBox, ControllingPlayer);
            }
        }

        /// <summary>
        /// Outside trial mode this follows the BoltShot flow for DesertEagle. In trial mode there
        /// is no purchase and no fund check; a MessageBoxScreen asks the player to unlock the full
        /// game.
        /// </summary>
        void desertEagleMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            if(!Guide.IsTrialMode)
            {
                if (desertEagleMenuEntry.clickable)
                {
                    if (_player.activeWeapon == null ||
                        (_player.secondaryWeapon == null && _player.activeWeapon.weaponName != WEAPONNAME.DesertEagle) ||
                        (_player.activeWeapon.weaponName != WEAPONNAME.DesertEagle && _player.secondaryWeapon.weaponName != WEAPONNAME.DesertEagle))
                    {
                        PurchaseWeapon(desertEagle);
                    }
                }
                else
                {
                    InsufficientFundScreen messageBox = new InsufficientFundScreen(_content, ScreenManager.Font, desertEagle, _player, _viewport);
                    ScreenManager.AddScreen(messageBox, ControllingPlayer);
                }
            }
            else
            {
                // The one-argument constructor appends the A/B usage text, and no Accepted or
                // Cancelled handler is attached, so either button only closes the box.
                MessageBoxScreen unlockFullGameScreen = new MessageBoxScreen("Unlock full game for this item");
                ScreenManager.AddScreen(unlockFullGameScreen, ControllingPlayer);
            }
        }

        /// <summary>
        /// Same trial gate as DesertEagle, followed by the standard flow for Vector.
        /// </summary>
        void vectorMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            if (!Guide.IsTrialMode)
            {
                if (vectorMenuEntry.clickable)
                {
                    if (_player.activeWeapon == null ||
                        (_player.secondaryWeapon == null && _player.activeWeapon.weaponName != WEAPONNAME.Vector) ||
                        (_player.activeWeapon.weaponName != WEAPONNAME.Vector && _player.secondaryWeapon.weaponName != WEAPONNAME.Vector))
                    {
                        PurchaseWeapon(vector);
                    }
                }
                else
                {
                    InsufficientFundScreen messageBox = new InsufficientFundScreen(_content, ScreenManager.Font, vector, _player, _viewport);
                    ScreenManager.AddScreen(messageBox, ControllingPlayer);
                }
            }
            else
            {
                MessageBoxScreen unlockFullGameScreen = new MessageBoxScreen("Unlock full game for this item");
                ScreenManager.AddScreen(unlockFullGameScreen, ControllingPlayer);
            }
        }

        /// <summary>
        /// Same trial gate and flow for ATec50. The trial check runs before clickable is read, so a
        /// trial player never sees the insufficient-fund popup for these three weapons.
        /// </summary>
        void atec50MenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            if (!Guide.IsTrialMode)
            {
                if (atec50MenuEntry.clickable)
                {
                    if (_player.activeWeapon == null ||
                        (_player.secondaryWeapon == null && _player.activeWeapon.weaponName != WEAPONNAME.ATec50) ||
                        (_player.activeWeapon.weaponName != WEAPONNAME.ATec50 && _player.secondaryWeapon.weaponName != WEAPONNAME.ATec50))
                    {
                        PurchaseWeapon(atec50);
                    }
                }
                else
                {
                    InsufficientFundScreen messageBox = new InsufficientFundScreen(_content, ScreenManager.Font, atec50, _player, _viewport);
                    ScreenManager.AddScreen(messageBox, ControllingPlayer);
                }
            }
            else
            {
                MessageBoxScreen unlockFullGameScreen = new MessageBoxScreen("Unlock full game for this item");
                ScreenManager.AddScreen(unlockFullGameScreen, ControllingPlayer);
            }
        }
    }
}
