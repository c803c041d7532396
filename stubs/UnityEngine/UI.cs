// Stand-in for Unity's UI module (UnityEngine.UI, RectTransform, UnityEngine.Events): plain
// holders of the values that the game's code sets and reads. Nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>The host sets rect; offsets are kept as set.</summary>
    public sealed class RectTransform : Transform
    {
        /// <summary>
        /// Unlike Unity, which derives rect from anchors and offsets, this rect never follows
        /// offsetMin or offsetMax.
        /// </summary>
        public Rect rect;
        public Vector2 offsetMin, offsetMax;
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : MonoBehaviour
    {
        public Color color = Color.white;

        public RectTransform rectTransform { get { return (RectTransform)transform; } }
    }

    public sealed class Image : Graphic
    {
        public Sprite sprite;
    }

    public sealed class Text : Graphic
    {
        public string text = "";
    }

    public struct ColorBlock
    {
        public Color normalColor, highlightedColor, pressedColor;
    }

    public abstract class Selectable : MonoBehaviour
    {
        public ColorBlock colors;
    }

    public sealed class Button : Selectable
    {
    }

    public sealed class Toggle : Selectable
    {
    }

    public sealed class ScrollRect : MonoBehaviour
    {
        public float horizontalNormalizedPosition, verticalNormalizedPosition;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }

        public void RemoveListener(UnityAction<T0> call) { listeners.Remove(call); }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> listener in listeners.ToArray())
            {
                listener(arg0);
            }
        }
    }
}
