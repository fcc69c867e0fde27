// Stand-in of the Unity engine: Sprite (a named placeholder for art).
namespace UnityEngine
{
    public class Sprite : Object
    {
    }
}
