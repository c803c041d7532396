// Stand-in for the HSVPicker colour picker plug-in: holds the colour and raises onValueChanged;
// the host's "pick" command plays a drag on it.
using UnityEngine;
using UnityEngine.Events;

public class HSVPicker : MonoBehaviour
{
    public UnityEvent<Color> onValueChanged = new UnityEvent<Color>();

    public Color CurrentColor { get; private set; }

    public void AssignColor(Color color)
    {
        CurrentColor = color;
        onValueChanged.Invoke(color);
    }

    /// <summary>The picker's sliders and fields would follow CurrentColor; none is drawn here.</summary>
    public void UpdateInputs()
    {
    }
}
