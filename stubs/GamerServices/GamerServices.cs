// Stand-in for XNA's Microsoft.Xna.Framework.GamerServices (Xbox LIVE sign-in and billing), which
// MonoGame lacks: one local profile signed in on PlayerIndex.One, and a game that is never bought.
using System;
using Microsoft.Xna.Framework;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// Billing: the game runs as a trial and the marketplace sells nothing.
    /// </summary>
    public static class Guide
    {
        #region Properties

        /// <summary>
        /// True: the game has not been bought. Only a test may change it.
        /// </summary>
        public static bool IsTrialMode { get; internal set; } = true;

        #endregion

        #region Methods

        /// <summary>
        /// Opens no store and completes no purchase; says so on the console.
        /// </summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
            Console.WriteLine("Marketplace unavailable: no purchase made, the game stays in trial mode.");
        }

        #endregion
    }

    /// <summary>
    /// A player profile.
    /// </summary>
    public abstract class Gamer
    {
        #region Properties

        /// <summary>
        /// The profiles signed in on this machine, by player index.
        /// </summary>
        public static SignedInGamerCollection SignedInGamers { get; } = new SignedInGamerCollection();

        #endregion
    }

    /// <summary>
    /// A profile signed in on a local player index.
    /// </summary>
    public class SignedInGamer : Gamer
    {
        #region Properties

        /// <summary>
        /// Whether the profile is signed in to Live: always true here.
        /// </summary>
        public bool IsSignedInToLive
        {
            get { return true; }
        }

        #endregion
    }

    /// <summary>
    /// The signed-in profiles: one signed in to Live on PlayerIndex.One, none elsewhere.
    /// </summary>
    public class SignedInGamerCollection
    {
        #region Fields

        readonly SignedInGamer playerOne = new SignedInGamer();

        #endregion

        #region Properties

        /// <summary>
        /// The profile on the given index, or null when none is signed in there.
        /// </summary>
        public SignedInGamer this[PlayerIndex index]
        {
            get { return index == PlayerIndex.One ? playerOne : null; }
        }

        #endregion
    }

    /// <summary>
    /// The component that runs the gamer services; here it has nothing to do.
    /// </summary>
    public class GamerServicesComponent : GameComponent
    {
        #region Initialization

        /// <summary>
        /// Creates the component for the game.
        /// </summary>
        public GamerServicesComponent(Game game)
            : base(game)
        {
        }

        #endregion
    }
}
