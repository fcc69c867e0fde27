/*
 * In Awake, builds one child UI Image per sprite in icons, named icon0, icon1 and so on. The icon
 * field keeps only the last one created.
 */
using UnityEngine;
using UnityEngine.UI;

public class IconPreview : MonoBehaviour
{
    public Sprite[] icons;
    GameObject icon;

    void Awake()
    {
        for (int i = 0; i < icons.Length; ++i)
        {
            icon = new GameObject("icon" + i);
            icon.transform.SetParent(gameObject.transform);
            icon.AddComponent<RectTransform>();
            icon.AddComponent<Image>();
            icon.GetComponent<Image>().sprite = icons[i];
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
