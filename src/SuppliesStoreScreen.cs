/*
 * A store menu where the player spends money on health, a health upgrade and ammo for each weapon.
 * The constructor builds two static rows, the balance and a column header, followed by priced
 * StoreMenuEntry rows. Each purchase handler checks the player's money, changes the Player
 * directly and then rewrites the balance row. When the money is short, an InsufficientFundScreen
 * showing the required amount is pushed over this menu. Done closes the menu through OnCancel.
 */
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
    /// Store Screen
    /// </summary>
    class SuppliesStoreScreen : MenuScreen
    {
        #region Fields

        StaticMenuEntry PlayerInfoMenuEntry;
        StaticMenuEntry HeaderMenuEntry;

        StoreMenuEntry AddHealthMenuEntry;
        StoreMenuEntry UpgradeHealthMenuEntry;
        StoreMenuEntry AddPrimaryAmmoMenuEntry;
        StoreMenuEntry AddSecondaryAmmoMenuEntry;
  
        StoreMenuEntry FinishSelectionMenuEntry;

        /// <summary>
        /// Kept so the selection handlers can act on the same player and build
        /// InsufficientFundScreen with the same content and viewport.
        /// </summary>
        Player _player;
        ContentManager _content;
        Viewport _viewport;

        #endregion

        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public SuppliesStoreScreen(Player player, ContentManager content, Viewport viewport, int controllingIndex)
            : base("Supplies")
        {
            _player = player;
            _content = content;
            _viewport = viewport;

            // Within this screen, the balance text changes only through AdjustPlayerMoneyAmount,
            // which the purchase handlers call.
            PlayerInfoMenuEntry = new StaticMenuEntry("Store", "$" + player.Money.ToString(), "");
            HeaderMenuEntry = new StaticMenuEntry("Supplies", "Cost", "");

            // These labels hard-code 200 and 30000, and the handlers below test the same literals,
            // so a price change must update both places.
            AddHealthMenuEntry = new StoreMenuEntry("Add Health", content, viewport, "$" + 200, "", "");
            UpgradeHealthMenuEntry = new StoreMenuEntry("Upgrade Health", content, viewport, "$" + 30000, "", "");
            // player.activeWeapon must be non-null here, because its ammoCost is read without a
            // check.
            AddPrimaryAmmoMenuEntry = new StoreMenuEntry("Add Primary Ammo", content, viewport, "$" + player.activeWeapon.ammoCost.ToString(), "", "");
            // Without a secondary weapon the row shows $0, and selecting it does nothing.
            if (player.secondaryWeapon != null)
            {
                AddSecondaryAmmoMenuEntry = new StoreMenuEntry("Add Secondary Ammo", content, viewport, "$" + player.secondaryWeapon.ammoCost.ToString(), "", "");
            }
            else
            {
                AddSecondaryAmmoMenuEntry = new StoreMenuEntry("Add Secondary Ammo", content, viewport, "$0", "", "");
            }

            FinishSelectionMenuEntry = new StoreMenuEntry("Done", content, viewport, "", "", "");

            // Hook up menu event handlers
            AddHealthMenuEntry.Selected += AddHealthMenuEntrySelected;
            UpgradeHealthMenuEntry.Selected += UpgradeHealthMenuEntrySelected;
            AddPrimaryAmmoMenuEntry.Selected += AddPrimaryAmmoMenuEntrySelected;
            AddSecondaryAmmoMenuEntry.Selected += AddSecondaryAmmoMenuEntrySelected;

            // Done follows the same path as cancelling the menu.
            FinishSelectionMenuEntry.Selected += OnCancel;

            // Add entries to the menu
      
            MenuEntries.Add(PlayerInfoMenuEntry);
            MenuEntries.Add(HeaderMenuEntry);
            MenuEntries.Add(AddHealthMenuEntry);
            MenuEntries.Add(UpgradeHealthMenuEntry);

            MenuEntries.Add(AddPrimaryAmmoMenuEntry);
            MenuEntries.Add(AddSecondaryAmmoMenuEntry);


            MenuEntries.Add(FinishSelectionMenuEntry);
        }

        #endregion

        #region Handle Input ///////////////////////

        /// <summary>
        /// Event handler for when the Add Health menu entry is selected.
        /// </summary>
        void AddHealthMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Money is spent only while health is below the maximum. At full health neither branch
            // runs, so nothing happens and no message appears.
            if (_player.Money >= 200 && _player.Health < _player.maxHealth)
            {
                _player.AdjustMoney(-200);
                // Heals by 40, capped at maxHealth. With maxHealth 100 and Health 70, 110 would
                // reach the cap, so Health is set to 100 directly. At Health 50 the sum of 90 is
                // below the cap, so AdjustHealth(40) is called instead.
                if (_player.Health + 40 >= _player.maxHealth)
                {
                    _player.Health = _player.maxHealth;
                }
                else
                {
                    _player.AdjustHealth(40);
                }

                PlayerInfoMenuEntry.AdjustPlayerMoneyAmount("$" + _player.Money.ToString());

            }
            else if (_player.Health < _player.maxHealth)
            {
                InsufficientFundScreen insufficientFundScreen = new InsufficientFundScreen(_content, this.ScreenManager.Font, 200, _player, _viewport);

                ScreenManager.AddScreen(insufficientFundScreen, ControllingPlayer);
            }
        }

        /// <summary>
        /// Event handler for when the Upgrade Health menu entry is selected.
        /// </summary>
        void UpgradeHealthMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // There is no upper limit here: each 30000 purchase doubles maxHealth again, e.g. 100
            // to 200 to 400, and refills Health to the new maximum.
            if (_player.Money >= 30000)
            {
                _player.AdjustMoney(-30000);

                _player.maxHealth *= 2;
                _player.Health = _player.maxHealth;
              
                PlayerInfoMenuEntry.AdjustPlayerMoneyAmount("$" + _player.Money.ToString());

            }
            else
            {
                InsufficientFundScreen insufficientFundScreen = new InsufficientFundScreen(_content, this.ScreenManager.Font, 30000, _player, _viewport);

                ScreenManager.AddScreen(insufficientFundScreen, ControllingPlayer);
            }
        }

        /// <summary>
        /// Event handler for when the Add Primary Ammo menu entry is selected.
        /// </summary>
        void AddPrimaryAmmoMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Melee weapons never buy ammo, and for them neither branch runs, even when money is
            // short.
            if (_player.Money >= _player.activeWeapon.ammoCost && _player.activeWeapon.weaponType != WEAPONTYPE.Melee)
            {
                _player.AdjustMoney(-_player.activeWeapon.ammoCost);
                // One purchase adds a full ClipSize to the weapon's total ammo.
                _player.activeWeapon.AdjustTotalAmmo(_player.activeWeapon.ClipSize);

                PlayerInfoMenuEntry.AdjustPlayerMoneyAmount("$" + _player.Money.ToString());

            }
            else if (_player.activeWeapon.weaponType != WEAPONTYPE.Melee)
            {
                InsufficientFundScreen insufficientFundScreen = new InsufficientFundScreen(_content, this.ScreenManager.Font, _player.activeWeapon.ammoCost, _player, _viewport);

                ScreenManager.AddScreen(insufficientFundScreen, ControllingPlayer);
            }
        }
        /// <summary>
        /// Event handler for when the Add Secondary Ammo menu entry is selected.
        /// </summary>
        void AddSecondaryAmmoMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // A missing secondary weapon makes the selection do nothing, which matches the $0
            // label.
            if (_player.secondaryWeapon != null)
            {
                // The same rules as for primary ammo apply: melee weapons are skipped, and a
                // shortfall pushes InsufficientFundScreen with the secondary weapon's ammoCost.
                if (_player.Money >= _player.secondaryWeapon.ammoCost && _player.secondaryWeapon.weaponType != WEAPONTYPE.Melee)
                {
                    _player.AdjustMoney(-_player.secondaryWeapon.ammoCost);

                    PlayerInfoMenuEntry.AdjustPlayerMoneyAmount("$" + _player.Money.ToString());

                    _player.secondaryWeapon.AdjustTotalAmmo(_player.secondaryWeapon.ClipSize);
                }
                else if (_player.secondaryWeapon.weaponType != WEAPONTYPE.Melee)
                {
                    InsufficientFundScreen insufficientFundScreen = new InsufficientFundScreen(_content, this.ScreenManager.Font, _player.secondaryWeapon.ammoCost, _player, _viewport);

                    ScreenManager.AddScreen(insufficientFundScreen, ControllingPlayer);
                }
            }   }

     
        #endregion
   
    }
}
