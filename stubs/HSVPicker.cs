// Stand-in for the HSVPicker colour picker plug-in: AssignColor raises onValueChanged;
// the host's "pick" command plays a drag on it.
using UnityEngine;
using UnityEngine.Events;

public class HSVPicker : MonoBehaviour
{
    public UnityEvent<Color> onValueChanged = new UnityEvent<Color>();

    public void AssignColor(Color color)
    {
        onValueChanged.Invoke(color);
    }

    /// <summary>The picker's sliders and fields would follow the colour; none is drawn here.</summary>
    public void UpdateInputs()
    {
    }
}
