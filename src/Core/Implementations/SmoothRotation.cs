/*
 * Turns horizontal movement into a facing of +1 or -1 and eases toward it each frame. It mirrors
 * the Transform by flipping the sign of its x scale while keeping the scale's size.
 */
using UnityEngine;
using Core.Interfaces;
namespace Core.Implementations
{
    public class SmoothRotation : IRotate
    {
        public float CurrentDirection { get; private set; } = 1f;
        private float _targetDirection = 1f;
        private float _rotationSpeed;

        public SmoothRotation(float rotationSpeed = 10f)
        {
            _rotationSpeed = rotationSpeed;
        }

        public void Rotate(Vector2 moveDirection)
        {
            // Inputs within 0.1 of zero keep the previous target, so stopping keeps the last
            // facing.
            if (moveDirection.x > 0.1f)
            {
                _targetDirection = 1f;
            }
            else if (moveDirection.x < -0.1f)
            {
                _targetDirection = -1f;
            }
        }

        public void UpdateRotation(Transform transform)
        {
            // Smoothly interpolate current direction towards target
            CurrentDirection = Mathf.Lerp(CurrentDirection, _targetDirection, _rotationSpeed * Time.deltaTime);
            
            // Apply the scale based on current direction
            Vector3 newScale = transform.localScale;
            // The flip happens when the eased value crosses zero. With speed 10 at 0.016 seconds
            // per frame, turning from 1 toward -1 flips on the fourth frame.
            newScale.x = Mathf.Sign(CurrentDirection) * Mathf.Abs(newScale.x);
            transform.localScale = newScale;
        }
    }
}
