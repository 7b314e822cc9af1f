/*
 * Whether a route's checkpoints may be visited in any order or in sequence.
 */
namespace Qualavo.GuardTours.Contract.Common.Enums;

public enum CheckpointOrder
{
    NoOrderRequired,
    Sequential
}
