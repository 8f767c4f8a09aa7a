/*
 * Wraps Unity's legacy Input class in static polls meant to be read once per frame. The named axes
 * and buttons must be defined in the project's Input Manager settings.
 */
using UnityEngine;

namespace Core.Implementations
{
    /// <summary>
    /// Using Legacy Input System, New Input System should be used for Better Fine-grained Control, Multi-platform Support
    /// </summary>
    public static class InputReader
    {
        public static Vector2 GetMovementInput()
        {
            float horizontal = Input.GetAxisRaw("Horizontal");
            float vertical = Input.GetAxisRaw("Vertical");
            // Raw axes give -1, 0 or 1 for keys, and normalizing keeps diagonals from being
            // faster: (1, 1) becomes about (0.707, 0.707), while (0, 0) stays zero.
            return new Vector2(horizontal, vertical).normalized;
        }

        /// <summary>
        /// GetButton reports a held button every frame; GetButtonDown and GetButtonUp report only
        /// the single frame of press or release.
        /// </summary>
        public static bool IsRunPressed()
        {
            return Input.GetButton("Running");
        }

        public static bool IsInventoryPressed()
        {
            return Input.GetButtonDown("Inventory");
        }

        public static bool IsAttackPressed()
        {
            return Input.GetButtonDown("Fire1");
        }

        public static bool IsAimPressed()
        {
            return Input.GetButton("Fire2");
        }

        public static bool IsAimReleased()
        {
            return Input.GetButtonUp("Fire2");
        }

        public static bool IsCancelPressed()
        {
            return Input.GetKeyDown(KeyCode.R);
        }

        public static bool IsDashPressed()
        {
            return Input.GetButtonDown("Dash");
        }
        
        public static bool GetJumpInput()
        {
            return Input.GetButtonDown("Jump");
        }
    }
}
