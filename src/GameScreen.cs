using System;
using Microsoft.Xna.Framework;

namespace Blockhead
{
    /// <summary>
    /// A layer of the game (menu, popup, gameplay) driven by the ScreenManager. A screen fades on
    /// over TransitionOnTime when added, and fades off over TransitionOffTime when it exits or
    /// when a screen that is not a popup covers it.
    /// </summary>
    abstract class GameScreen
    {
        #region Properties

        /// <summary>
        /// A popup leaves the screens beneath it visible, so they are not hidden under it.
        /// </summary>
        public bool IsPopup
        {
            get { return isPopup; }
            protected set { isPopup = value; }
        }
        bool isPopup = false;

        /// <summary>
        /// How long the screen takes to fade on when it is added.
        /// </summary>
        public TimeSpan TransitionOnTime
        {
            get { return transitionOnTime; }
            protected set { transitionOnTime = value; }
        }
        TimeSpan transitionOnTime = TimeSpan.Zero;

        /// <summary>
        /// How long the screen takes to fade off when it exits or is covered.
        /// </summary>
        public TimeSpan TransitionOffTime
        {
            get { return transitionOffTime; }
            protected set { transitionOffTime = value; }
        }
        TimeSpan transitionOffTime = TimeSpan.Zero;

        /// <summary>
        /// Position of the fade, from 0 (fully on) to 1 (fully off).
        /// </summary>
        public float TransitionPosition
        {
            get { return transitionPosition; }
            protected set { transitionPosition = value; }
        }
        float transitionPosition = 1;

        /// <summary>
        /// Opacity of the screen: 1 when fully on, 0 when fully off.
        /// </summary>
        public float TransitionAlpha
        {
            get { return 1f - TransitionPosition; }
        }

        /// <summary>
        /// Where the screen is in its life: fading on, active, fading off or hidden.
        /// </summary>
        public ScreenState ScreenState
        {
            get { return screenState; }
            protected set { screenState = value; }
        }
        ScreenState screenState = ScreenState.TransitionOn;

        /// <summary>
        /// True once ExitScreen was called: the screen fades off and then removes itself.
        /// </summary>
        public bool IsExiting
        {
            get { return isExiting; }
            protected internal set { isExiting = value; }
        }
        bool isExiting = false;

        /// <summary>
        /// True while the screen is on (or fading on) and no screen above it has the input.
        /// </summary>
        public bool IsActive
        {
            get
            {
                return !otherScreenHasFocus &&
                       (screenState == ScreenState.TransitionOn ||
                        screenState == ScreenState.Active);
            }
        }
        bool otherScreenHasFocus;

        /// <summary>
        /// The manager this screen belongs to, set by ScreenManager.AddScreen.
        /// </summary>
        public ScreenManager ScreenManager
        {
            get { return screenManager; }
            internal set { screenManager = value; }
        }
        ScreenManager screenManager;

        /// <summary>
        /// The player whose input this screen reads, or null to accept input from any player.
        /// </summary>
        public PlayerIndex? ControllingPlayer
        {
            get { return controllingPlayer; }
            internal set { controllingPlayer = value; }
        }
        PlayerIndex? controllingPlayer;

        #endregion

        #region Initialization

        /// <summary>
        /// Loads the screen's content; called when the screen is added to an initialised manager,
        /// or when the manager initialises.
        /// </summary>
        public virtual void LoadContent() { }

        /// <summary>
        /// Releases the screen's content; called when the screen is removed.
        /// </summary>
        public virtual void UnloadContent() { }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Advances the screen's fade. Called every frame for every screen, even covered or
        /// inactive ones; HandleInput is only called for the active screen on top.
        /// </summary>
        public virtual void Update(GameTime gameTime, bool otherScreenHasFocus,
                                   bool coveredByOtherScreen)
        {
            this.otherScreenHasFocus = otherScreenHasFocus;

            if (isExiting)
            {
                // Fading off to die; once the fade is over the screen removes itself.
                screenState = ScreenState.TransitionOff;

                if (!UpdateTransition(gameTime, transitionOffTime, 1))
                {
                    ScreenManager.RemoveScreen(this);
                }
            }
            else if (coveredByOtherScreen)
            {
                // Fading off under another screen, then hidden.
                if (UpdateTransition(gameTime, transitionOffTime, 1))
                {
                    screenState = ScreenState.TransitionOff;
                }
                else
                {
                    screenState = ScreenState.Hidden;
                }
            }
            else
            {
                // Fading on, then active.
                if (UpdateTransition(gameTime, transitionOnTime, -1))
                {
                    screenState = ScreenState.TransitionOn;
                }
                else
                {
                    screenState = ScreenState.Active;
                }
            }
        }

        /// <summary>
        /// Moves the fade one frame in the given direction; returns false once it reaches its end.
        /// </summary>
        bool UpdateTransition(GameTime gameTime, TimeSpan time, int direction)
        {
            float transitionDelta;

            if (time == TimeSpan.Zero)
            {
                transitionDelta = 1;
            }
            else
            {
                transitionDelta = (float)(gameTime.ElapsedGameTime.TotalMilliseconds /
                                          time.TotalMilliseconds);
            }

            transitionPosition += transitionDelta * direction;

            if ((direction < 0 && transitionPosition <= 0) ||
                (direction > 0 && transitionPosition >= 1))
            {
                transitionPosition = MathHelper.Clamp(transitionPosition, 0, 1);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reads the input; only called for the active screen on top.
        /// </summary>
        public virtual void HandleInput(InputState input) { }

        /// <summary>
        /// Draws the screen.
        /// </summary>
        public virtual void Draw(GameTime gameTime) { }

        #endregion

        #region Public Methods

        /// <summary>
        /// Fades the screen off and then removes it; with no off time it is removed at once.
        /// </summary>
        public void ExitScreen()
        {
            if (TransitionOffTime == TimeSpan.Zero)
            {
                ScreenManager.RemoveScreen(this);
            }
            else
            {
                isExiting = true;
            }
        }

        #endregion
    }
}
