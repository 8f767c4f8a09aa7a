/*
 * Spins the object around its Y axis, adding 0.1 degrees of yaw each frame and keeping pitch and
 * roll.
 */
using UnityEngine;

namespace Assets.Scenes.Trash
{
    public class TestRotateComponent : MonoBehaviour
    {
        private float _rotation = 0f;
        private void Update()
        {
            _rotation += 0.1f;
            transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles.x, _rotation, transform.rotation.eulerAngles.z);
        }
    }
}
