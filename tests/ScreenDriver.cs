using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Blockhead.Tests
{
    /// <summary>
    /// What the screen tests share: key presses, the main menu, the top screen and the game's
    /// private fields.
    /// </summary>
    static class ScreenDriver
    {
        /// <summary>
        /// The main menu with its entries in view.
        /// </summary>
        public class MainMenuProbe : MainMenuScreen
        {
            public IList<MenuEntry> Entries { get { return MenuEntries; } }
        }

        /// <summary>
        /// A main menu on a fresh manager, once the trial thread has inserted Unlock.
        /// </summary>
        public static MainMenuProbe OpenMainMenu(Game game, out ScreenManager manager)
        {
            manager = new ScreenManager(game);
            MainMenuProbe main = new MainMenuProbe();
            manager.AddScreen(main, null);
            Assert.True(SpinWait.SpinUntil(() => main.Entries.Count == 7, 5000));
            return main;
        }

        /// <summary>
        /// One frame with the key down for every player.
        /// </summary>
        public static void Press(GameScreen screen, Keys key)
        {
            InputState input = new InputState();
            for (int i = 0; i < InputState.MaxInputs; i++)
                input.CurrentKeyboardStates[i] = new KeyboardState(key);
            screen.HandleInput(input);
        }

        public static GameScreen Top(ScreenManager manager)
        {
            return manager.GetScreens().Last();
        }

        static FieldInfo FieldOf(object target, string name)
        {
            return target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);
        }

        public static object Field(object target, string name)
        {
            return FieldOf(target, name).GetValue(target);
        }

        public static void SetField(object target, string name, object value)
        {
            FieldOf(target, name).SetValue(target, value);
        }
    }
}
