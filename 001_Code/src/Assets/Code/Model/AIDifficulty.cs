/*
 * Robot skill levels; their values 0 to 2 index difficulty icons, terms and sprites in PlayerSlot.
 */
using System;

namespace Assets.Code.Model
{
    [Serializable]
    public enum AIDifficulty
    {
        Easy = 0,
        Normal = 1,
        Expert = 2,
    }
}
