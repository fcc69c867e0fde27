using UnityEngine;

/// <summary>
/// Empty behaviour kept as a slot in GameLibrary.
/// </summary>
public class ExtraStageLibrary : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
