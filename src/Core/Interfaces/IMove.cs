/*
 * Movement contract: tunable speed, run speed, acceleration and deceleration; flags for allowed,
 * moving and running; current and target velocity; a dash direction; and Move with an optional run
 * flag.
 */
using UnityEngine;

namespace Core.Interfaces
{
    public interface IMove
    {
        float Speed { get; }
        float RunSpeed { get; }
        float Acceleration { get; }
        float Deceleration { get; }
        bool CanMove { get; }
        bool IsMoving { get; }
        bool IsRunning { get; }
        Vector2 DashDirection { get; }
        Vector2 CurrentVelocity { get; }
        Vector2 TargetVelocity { get; }
        void Move(Vector2 direction, bool run = false);
        void Stop();
        void SetSpeed(float speed);
        void SetRunSpeed(float runSpeed);
        void SetAcceleration(float acceleration);
        void SetDeceleration(float deceleration);
        void SetCanMove(bool value);
    }
}
