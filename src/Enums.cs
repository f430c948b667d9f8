/*
 * Holds shared state and category enums. Running equals Alive and Lurker equals Zombie, both 0, so
 * Dead becomes 1, Other 1 and Cheerleader 2.
 */
namespace Blockhead
{
    public enum ANIMATIONTYPE { HUD, Game, None, Editor }

    public enum CameraType { Player, NPC, FirstPerson }

    public enum GAMESTATE { Outside, InTransission, Inside, NextWave }

    enum MENUENTRYTYPE { Interactive, Static }

    public enum NPCSTATE { Alive, Running = Alive, Dead }

    public enum NPCTYPE { Zombie, Lurker = Zombie, Other, Cheerleader }

    public enum RESOURCETYPE { Wood, Iron, Glass, Plastic, Rubber, Gunpowder }

    public enum ScreenState { TransitionOn, Active, TransitionOff, Hidden }
}
