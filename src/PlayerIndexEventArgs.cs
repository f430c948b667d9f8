using System;
using Microsoft.Xna.Framework;

namespace Blockhead
{
    /// <summary>
    /// Custom EventArgs type which includes the index of the player who is
    /// associated with this event.
    /// </summary>
    class PlayerIndexEventArgs : EventArgs
    {
        PlayerIndex playerIndex;

        public PlayerIndexEventArgs(PlayerIndex playerIndex)
        {
            this.playerIndex = playerIndex;
        }

        /// <summary>
        /// Read-only, so every handler sees the player index fixed when the event was raised.
        /// </summary>
        public PlayerIndex PlayerIndex
        {
            get { return playerIndex; }
        }
    }
}
