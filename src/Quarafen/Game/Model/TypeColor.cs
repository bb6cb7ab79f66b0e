/*
 * Declares two plain enums, four directions and six colors, each numbered from zero in declaration
 * order.
 */
namespace Quarafen.Game.Model
{
    public enum Direction
    {
        Left,
        Right,
        Top,
        Bottom
    }

    public enum TypeColor
    {
        Purple,
        Green,
        White,
        Red,
        Blue,
        Yellow
    }
}
