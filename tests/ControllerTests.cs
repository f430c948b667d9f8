using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Blockhead.Tests
{
    /// <summary>
    /// The keyboard-to-controller table of the virtual controller (stubs/Controller).
    /// </summary>
    public class ControllerTests
    {
        [Fact]
        public void Keys_PressTheirButtons_AndPullTheTriggers_ForTheGamesInput()
        {
            (Keys, Buttons)[] table =
            {
                (Keys.Enter, Buttons.A), (Keys.Back, Buttons.B), (Keys.R, Buttons.X), (Keys.Y, Buttons.Y),
                (Keys.Q, Buttons.LeftShoulder), (Keys.E, Buttons.RightShoulder), (Keys.Tab, Buttons.Back),
                (Keys.P, Buttons.Start),
            };
            foreach ((Keys key, Buttons button) in table)
            {
                GamePadState pad = VirtualGamePad.ToGamePadState(new KeyboardState(key));
                Assert.Equal(new GamePadButtons(button), pad.Buttons);
                Assert.Equal(new GamePadTriggers(0, 0), pad.Triggers);
            }

            Assert.Equal(new GamePadTriggers(1, 0), VirtualGamePad.ToGamePadState(new KeyboardState(Keys.Z)).Triggers);
            Assert.Equal(new GamePadTriggers(0, 1), VirtualGamePad.ToGamePadState(new KeyboardState(Keys.F)).Triggers);
            GamePadState none = VirtualGamePad.ToGamePadState(new KeyboardState(Keys.W, Keys.Escape, Keys.Space));
            Assert.Equal(new GamePadButtons(0), none.Buttons);
            Assert.Equal(new GamePadTriggers(0, 0), none.Triggers);

            // P pauses only through the controller's Start.
            InputState input = new InputState();
            input.CurrentGamePadStates[0] = VirtualGamePad.ToGamePadState(new KeyboardState(Keys.P));
            Assert.True(input.IsPauseGame(PlayerIndex.One));
        }
    }
}
