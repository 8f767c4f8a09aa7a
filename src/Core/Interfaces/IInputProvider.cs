/*
 * Input source: a movement vector and the jump state, read on demand.
 */
using UnityEngine;

namespace Core.Interfaces
{
    public interface IInputProvider
    {
        Vector2 GetMovementInput();
        bool GetJumpInput();
    }
}
