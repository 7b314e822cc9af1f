/*
 * Holds one direction step: a Direction value with instruction and distance text.
 */
namespace Qualavo.Mobile.Shared;
public struct DirectionStep
{
    public Direction Direction { get; set; }
    public string Instructions { get; set; }
    public string Distance { get; set; }
}
