/*
 * Lists the phases a game session can be in, from card distribution and waiting for a player,
 * through zoom, board movement, objective and train card picking, up to game over.
 */
namespace Assets.Code.Manager
{
    public enum GameState
    {
        Distribution = 0,
        WaitingPlayer = 1,
        PathSelectedZoomIn_Anim = 2,
        PathSelected = 3,
        PathSelected_CardHandAnim = 4,
        CardHand_Picked = 5,
        ZoomIn = 6,
        ZoomOut = 7,
        ZoomIn_Anim = 8,
        ZoomOut_Anim = 9,
        MoveBoard = 10,
        PickObjective = 11,
        PickNewObjective = 12,
        PickTrainCards = 13,
        ObjectiveCompleted = 14,
        GameOver = 15,
    }
}
