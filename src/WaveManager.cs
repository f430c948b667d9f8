using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using BoxCollider;


namespace Blockhead
{
    /// <summary>
    /// A plain holder of wave state and limits with no logic of its own. Whatever reads these
    /// fields must enforce them.
    /// </summary>
    public class WaveManager
    {
        /// <summary>
        /// Variables dealing with beginning and starting and ending the waves
        /// </summary>
        public int wave = 0;
        public int totalEnemies = 0;
        public float betweenWaveTimeSpan = 5;
        public bool startNewWaveInProgress = false;
        public bool startNewWaveInitialize = false;
        public float startWaveTime = 0.0f;
        public string waveText = "Wave ";

        /// <summary>
        /// Determines the limit for the amount of enemies allowed on the map
        /// </summary>
        public int maxEnemiesOnMap =18;
    }
}
