/*
 * Whether checkpoints may be visited in any order or in sequence.
 */
namespace Qualavo.GuardTours.Contract.Model;

public enum CheckpointOrder
{
    NoOrderRequired,
    Sequential
}
