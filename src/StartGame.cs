/*
 * Loads the hub scene by name on any key press.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class StartGame : MonoBehaviour
{
    private void Update()
    {
        if (Input.anyKeyDown)
        {
            SceneManager.LoadScene("[4] HUB [4] Outside_Preview");
        }
    }
}
