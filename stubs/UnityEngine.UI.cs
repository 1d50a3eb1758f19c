// Stand-in for Unity UI (UnityEngine.UI, and Canvas): nothing is drawn; the host prints what these hold.
namespace UnityEngine
{
    public class Canvas : Behaviour { }
}

namespace UnityEngine.UI
{
    public class Button : Behaviour
    {
        public bool interactable = true;
    }

    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Image : Behaviour
    {
        public Color color = new Color(1, 1, 1);
    }

    public class Slider : Behaviour
    {
        public float minValue;
        public float maxValue = 1;
        float current;
        public float value { get { return current; } set { current = System.Math.Clamp(value, minValue, maxValue); } }
    }
}
