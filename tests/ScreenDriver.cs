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
    /// What the screen tests share: key presses, pad states, menus, the top screen and the
    /// game's private fields.
    /// </summary>
    static class ScreenDriver
    {
        /// <summary>
        /// A menu's entries, as the menu holds them.
        /// </summary>
        public static IList<MenuEntry> Entries(MenuScreen menu)
        {
            return (IList<MenuEntry>)typeof(MenuScreen).GetProperty("MenuEntries", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(menu);
        }

        /// <summary>
        /// A main menu on a fresh, initialised manager, once the trial thread has inserted Unlock.
        /// </summary>
        public static MainMenuScreen OpenMainMenu(Game game, out ScreenManager manager)
        {
            manager = new ScreenManager(game);
            manager.Initialize();
            MainMenuScreen main = new MainMenuScreen();
            manager.AddScreen(main, null);
            Assert.True(SpinWait.SpinUntil(() => Entries(main).Count == 7, 5000));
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

        /// <summary>
        /// Player one's pad holding the given buttons.
        /// </summary>
        public static InputState Pad(Buttons buttons)
        {
            InputState input = new InputState();
            input.CurrentGamePadStates[0] = new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0, buttons);
            return input;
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
