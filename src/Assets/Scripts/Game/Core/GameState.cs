/*
 * Enums for the game phase, the screen shown, and a target line's side.
 */
namespace Assets.Scripts.Game.Core {
    /**游戏状态*/
    public enum GameState {
        None, Run, GameOver
    }

    /**屏幕状态*/
    public enum ScreenState {
        Menu, Main
    }

    /**靶子线的方向*/
    public enum TargetDir {
        Top, Bottom, Left, Right
    }
}
