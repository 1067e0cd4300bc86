/*
 * Names how a game is started; the map selection screen sets Tutorial before loading the loading
 * scene.
 */
namespace Assets.Code.Manager
{
    public enum InitGameState
    {
        None = 0,
        Load = 1,
        NewGame = 2,
        Tutorial = 3,
        Debug = 4,
    }
}
