/*
 * Loads the configured scene after _maxTime seconds (4 by default), or immediately when any key is
 * pressed. Either path triggers the same load.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneChangerTimer : MonoBehaviour
{
    [SerializeField] private string _nextSceneName;
    [SerializeField] private float _maxTime = 4f;

    private void Start()
    {
        StartCoroutine(Timer());
    }

    private void Update()
    {
        Skip();
    }

    private void Skip()
    {
        if (Input.anyKeyDown)
        {
            SceneManager.LoadScene(_nextSceneName);
            return;
        }
    }

    private IEnumerator Timer()
    {
        yield return new WaitForSeconds(_maxTime);
        SceneManager.LoadScene(_nextSceneName);
    }
}
