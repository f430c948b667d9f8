/*
 * Builds the work bench menu from a static header, a Weapons entry and a Done entry, shown in that
 * order. Selecting Weapons pushes a WeaponsBenchScreen built from the same player, content,
 * viewport, weapon list and controlling index this screen received, plus the player's inventory.
 * Done is wired to the base menu's OnCancel.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Blockhead
{
    internal class BenchScreen : MenuScreen
    {
        StaticMenuEntry PlayerInfoMenuEntry;
        StoreMenuEntry WeaponsMenuEntry;
        StoreMenuEntry FinishSelectionMenuEntry;

        Player _player;
        ContentManager _content;
        Viewport _viewport;
        List<Weapon> storeWeapons;
        int controllingIndex;

        public BenchScreen(Player player, ContentManager content, Viewport viewport, List<Weapon> weapons, int controllingIndex)
            : base("Bench")
        {
            _player = player;
            _content = content;
            _viewport = viewport;
            storeWeapons = weapons;
            this.controllingIndex = controllingIndex;

            PlayerInfoMenuEntry = new StaticMenuEntry("Work Bench", "", "");
            WeaponsMenuEntry = new StoreMenuEntry("Weapons", content, viewport, "", "", "");
            FinishSelectionMenuEntry = new StoreMenuEntry("Done", content, viewport, "", "", "");

            WeaponsMenuEntry.Selected += WeaponsMenuEntrySelected;
            FinishSelectionMenuEntry.Selected += OnCancel;

            MenuEntries.Add(PlayerInfoMenuEntry);
            MenuEntries.Add(WeaponsMenuEntry);
            MenuEntries.Add(FinishSelectionMenuEntry);
            
        }

        void WeaponsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // The pushed screen gets _player.inventory as it stands when the entry is selected,
            // and it is added under this screen's ControllingPlayer.
            ScreenManager.AddScreen(new WeaponsBenchScreen(_player, _content, _viewport, storeWeapons, _player.inventory, controllingIndex), ControllingPlayer);
        }
    }
}
