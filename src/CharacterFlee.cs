/*
 * Drives a fleeing body: it triggers the Moving animation once, then each frame mirrors every
 * child sprite and moves 2 units per second along local x.
 */
using UnityEngine;

public class CharacterFlee : MonoBehaviour
{
    private void Start()
    {
        GetComponent<Animator>().SetTrigger("Moving");
    }
    private void Update()
    {
        foreach (SpriteRenderer _sr in GetComponentsInChildren<SpriteRenderer>())
        {
            _sr.flipX = true;
        }
        transform.Translate(2f * Time.deltaTime, 0f, 0f);
    }
}
