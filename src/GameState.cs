/*
 * Bundles a player, a wave manager and a GAMESTATE value in public fields set by the constructor.
 */
namespace Blockhead
{
    public class GameState
    {
        public Player player;
        public WaveManager wave;
        public GAMESTATE _gameState;

        public GameState(Player _player, WaveManager _wave, GAMESTATE state)
        {
            player = _player;
            wave = _wave;
            _gameState = state;
        }
    }
}
