using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Blockhead
{
    /// <summary>
    /// The store menu comes up over the top of the game,
    /// giving the player access to the weapons and supplies stores.
    /// </summary>
    class StoreScreen : MenuScreen
    {
        /// <summary>
        /// Kept only to hand on to the weapons and supplies sub-screens.
        /// </summary>
        Player _player;
        ContentManager _content;
        Viewport _viewport;
        List<Weapon> storeWeapons;
        /// <summary>
        /// Controlling player index passed through to every sub-store.
        /// </summary>
        int controllingIndex;

        StaticMenuEntry PlayerInfoMenuEntry;
        StoreMenuEntry WeaponsMenuEntry;
        StoreMenuEntry SuppliesMenuEntry;
        StoreMenuEntry FinishSelectionMenuEntry;


        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public StoreScreen(Player player, ContentManager content, Viewport viewport, List<Weapon> weapons, int controllingIndex)
            : base("Store")
        {
            // Create our menu entries.
            _player = player;
            _content = content;
            _viewport = viewport;
            storeWeapons = weapons;
            this.controllingIndex = controllingIndex;

            // Entries show in the order they are added below; this first one only displays the
            // "Store" heading.
            PlayerInfoMenuEntry = new StaticMenuEntry("Store", "", "");
            WeaponsMenuEntry = new StoreMenuEntry("Weapons", content, viewport, "", "", "");
            SuppliesMenuEntry = new StoreMenuEntry("Supplies", content, viewport, "", "", "");
            FinishSelectionMenuEntry = new StoreMenuEntry("Done", content, viewport, "", "", "");

            // Hook up menu event handlers.
            WeaponsMenuEntry.Selected += WeaponsMenuEntrySelected;
            SuppliesMenuEntry.Selected += SuppliesMenuEntrySelected;
            // "Done" reuses OnCancel, so it closes the store exactly as the cancel input does.
            FinishSelectionMenuEntry.Selected += OnCancel;

            // Add entries to the menu.
            MenuEntries.Add(PlayerInfoMenuEntry);
            MenuEntries.Add(WeaponsMenuEntry);
            MenuEntries.Add(SuppliesMenuEntry);
            MenuEntries.Add(FinishSelectionMenuEntry);


        }


        #endregion

        #region Handle Input

        /// <summary>
        /// Event handler for when the Weapons menu entry is selected.
        /// </summary>
        void WeaponsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // The sub-store is added on top and the store stays underneath, under the same
            // ControllingPlayer.
            ScreenManager.AddScreen(new WeaponsStoreScreen(_player, _content, _viewport, storeWeapons, controllingIndex), ControllingPlayer);
        }

        /// <summary>
        /// Event handler for when the Supplies menu entry is selected.
        /// </summary>
        void SuppliesMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new SuppliesStoreScreen(_player, _content, _viewport, controllingIndex), ControllingPlayer);
        }      

        #endregion
    }
}
