/*
 * Player actions as bit flags; the power-of-two values let several actions combine in one value.
 */
using System;

namespace Assets.Code.Model
{
    [Flags]
    public enum ActionType
    {
        None = 0,
        PickNewWagonCards = 1,
        PutWagonOnBoard = 2,
        PickNewObjectives = 4,
        CompletedObjective = 8,
    }
}
