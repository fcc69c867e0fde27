// Stand-in of the Unity engine: SpriteRenderer (draws nothing; keeps its settings).
namespace UnityEngine
{
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = new Color(1f, 1f, 1f, 1f);
        public bool flipX;
        public bool flipY;
    }
}
