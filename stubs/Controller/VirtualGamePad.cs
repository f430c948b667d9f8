// Stand-in for the Xbox 360 controller: when none is connected, an SDL2 virtual game controller on
// PlayerIndex.One whose buttons and triggers follow keys of the keyboard.
using System;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Blockhead
{
    /// <summary>
    /// Presents a virtual controller driven by the keyboard, so GamePad.GetState reports the keys
    /// as controller buttons. A controller already connected on PlayerIndex.One wins: then nothing
    /// is attached.
    /// </summary>
    public class VirtualGamePad : GameComponent
    {
        #region Mapping

        /// <summary>
        /// Key, controller button it presses, and SDL's index for it on the virtual controller
        /// (an axis index for the two triggers, a button index for the rest). A trigger's raw axis
        /// runs from short.MinValue (released) to short.MaxValue (pulled).
        /// </summary>
        static readonly (Keys Key, Buttons Button, int SdlIndex)[] Mapping =
        {
            (Keys.Enter, Buttons.A, 0),
            (Keys.Back, Buttons.B, 1),
            (Keys.R, Buttons.X, 2),
            (Keys.Y, Buttons.Y, 3),
            (Keys.Q, Buttons.LeftShoulder, 9),
            (Keys.E, Buttons.RightShoulder, 10),
            (Keys.Z, Buttons.LeftTrigger, 4),
            (Keys.F, Buttons.RightTrigger, 5),
            (Keys.Tab, Buttons.Back, 4),
            (Keys.P, Buttons.Start, 6),
        };

        /// <summary>
        /// The controller state the keys give: mapped buttons pressed, a trigger fully pulled
        /// while its key is down.
        /// </summary>
        public static GamePadState ToGamePadState(KeyboardState keyboard)
        {
            Buttons buttons = 0;
            foreach (var entry in Mapping)
            {
                if (keyboard.IsKeyDown(entry.Key))
                {
                    buttons |= entry.Button;
                }
            }
            float left = (buttons & Buttons.LeftTrigger) != 0 ? 1f : 0f;
            float right = (buttons & Buttons.RightTrigger) != 0 ? 1f : 0f;
            return new GamePadState(Vector2.Zero, Vector2.Zero, left, right, buttons);
        }

        #endregion

        #region SDL

        const string Sdl = "libSDL2-2.0.so.0";

        [StructLayout(LayoutKind.Sequential)]
        struct VirtualJoystickDesc
        {
            public ushort version;
            public ushort type;
            public ushort naxes;
            public ushort nbuttons;
            public ushort nhats;
            public ushort vendorId;
            public ushort productId;
            public ushort padding;
            public uint buttonMask;
            public uint axisMask;
            public IntPtr name;
            public IntPtr userdata;
            public IntPtr update;
            public IntPtr setPlayerIndex;
            public IntPtr rumble;
            public IntPtr rumbleTriggers;
            public IntPtr setLED;
            public IntPtr sendEffect;
        }

        [DllImport(Sdl)]
        static extern int SDL_JoystickAttachVirtualEx(ref VirtualJoystickDesc desc);

        [DllImport(Sdl)]
        static extern IntPtr SDL_JoystickOpen(int deviceIndex);

        [DllImport(Sdl)]
        static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);

        [DllImport(Sdl)]
        static extern int SDL_JoystickSetVirtualAxis(IntPtr joystick, int axis, short value);

        [DllImport(Sdl)]
        static extern void SDL_JoystickUpdate();

        #endregion

        #region Fields

        IntPtr joystick;

        #endregion

        #region Initialization

        /// <summary>
        /// Creates the component. It updates before the game's other components, so the screens
        /// see a key on the controller in the same frame as on the keyboard.
        /// </summary>
        public VirtualGamePad(Game game)
            : base(game)
        {
            UpdateOrder = -1;
        }

        /// <summary>
        /// Attaches and opens the virtual controller unless a real one is connected on
        /// PlayerIndex.One.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            if (GamePad.GetState(PlayerIndex.One).IsConnected)
            {
                return;
            }

            VirtualJoystickDesc desc = new VirtualJoystickDesc
            {
                version = 1,
                type = 1,
                naxes = 6,
                nbuttons = 15,
                buttonMask = 0x7fff,
                axisMask = 0x3f,
            };
            int index = SDL_JoystickAttachVirtualEx(ref desc);
            if (index >= 0)
            {
                joystick = SDL_JoystickOpen(index);
            }
        }

        #endregion

        #region Update

        /// <summary>
        /// Sets the virtual controller's buttons and triggers from the keyboard.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            if (joystick == IntPtr.Zero)
            {
                return;
            }

            GamePadState state = ToGamePadState(Keyboard.GetState());
            foreach (var entry in Mapping)
            {
                bool down = state.IsButtonDown(entry.Button);
                if (entry.Button == Buttons.LeftTrigger || entry.Button == Buttons.RightTrigger)
                {
                    SDL_JoystickSetVirtualAxis(joystick, entry.SdlIndex, down ? short.MaxValue : short.MinValue);
                }
                else
                {
                    SDL_JoystickSetVirtualButton(joystick, entry.SdlIndex, down ? (byte)1 : (byte)0);
                }
            }
            // Applies the new values now rather than at the next event poll.
            SDL_JoystickUpdate();
        }

        #endregion
    }
}
