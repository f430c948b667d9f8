namespace Blockhead
{
    public enum ANIMATIONTYPE { HUD, Game, None }

    public enum CameraType { Player, NPC }

    public enum GAMESTATE { Outside, InTransission, Inside, NextWave }

    enum MENUENTRYTYPE { Interactive, Static }

    public enum NPCSTATE { Alive, Dead }

    public enum NPCTYPE { Zombie, Other }

    /// <summary>
    /// Declaration order fixes the values 0 to 5. Reordering changes any stored value or any index
    /// based on these numbers.
    /// </summary>
    public enum RESOURCETYPE { Wood, Iron, Glass, Plastic, Rubber, Gunpowder }

    public enum ScreenState { TransitionOn, Active, TransitionOff, Hidden }
}
