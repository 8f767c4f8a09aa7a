/*
 * Facing contract: derive the direction from movement, then apply it to a Transform.
 */
using UnityEngine;

namespace Core.Interfaces
{
    public interface IRotate
    {
        float CurrentDirection { get; }

        void Rotate(Vector2 moveDirection);
        void UpdateRotation(Transform transform);
    }


}
