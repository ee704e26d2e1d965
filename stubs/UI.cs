// Stand-in for the Unity engine's UI (UnityEngine.UI's Image, Text and Button, and Canvas and
// RectTransform): they hold the values that the scripts set and read; nothing is drawn.
namespace UnityEngine.UI
{
    public class Image : Component
    {
        public Color color = Color.white;
    }

    public class Text : Component
    {
        public string text = "";
    }

    // What its onClick would call, the host calls.
    public class Button : Component
    {
    }
}

namespace UnityEngine
{
    public class Canvas : Component
    {
        public int sortingOrder;
    }

    public class RectTransform : Component
    {
        public Vector2 anchoredPosition;
    }
}
