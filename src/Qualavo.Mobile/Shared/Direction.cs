/*
 * Three-way direction value: left, right or straight, with no others.
 */
namespace Qualavo.Mobile.Shared;

public enum Direction
{
    Left,
    Right,
    Straight,
}
