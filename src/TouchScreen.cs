using System;

using UnityEngine;

/// <summary>
/// Raises OnTouchDownEvent for each touch that began and OnTapEvent for each that ended, with its
/// screen position.
/// </summary>
public class TouchScreen : MonoBehaviour {

    public event Action<Vector3> OnTouchDownEvent;
    public event Action<Vector3> OnTapEvent;

    void Update() {
        foreach (Touch touch in Input.touches) {
            if (touch.phase == TouchPhase.Began && OnTouchDownEvent != null) {
                OnTouchDownEvent(touch.position);
            } else if (touch.phase == TouchPhase.Ended && OnTapEvent != null) {
                OnTapEvent(touch.position);
            }
        }
    }
}
