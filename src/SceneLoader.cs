using UnityEngine.SceneManagement;
using UnityEngine;

public class SceneLoader : MonoBehaviour{
    public void LoadScene(string sn)
    {
        SceneManager.LoadSceneAsync(sn);
    }
}
