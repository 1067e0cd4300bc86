/*
 * Card colours numbered from 1, so the default value 0 matches no named colour.
 */
namespace Assets.Code.Model
{
    public enum CardColor
    {
        White = 1,
        Red = 2,
        Green = 3,
        Blue = 4,
        Yellow = 5,
        Black = 6,
        Joker = 7,
    }
}
