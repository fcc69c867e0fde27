/*
 * Starts loading the named scene asynchronously, without waiting for completion.
 */
using UnityEngine.SceneManagement;
using UnityEngine;

public class SceneLoader : MonoBehaviour{
    public void LoadScene(string sceneName)
    {
        SceneManager.LoadSceneAsync(sceneName);
    }
}
