using UnityEngine;

public static class GFXUtils {

    /// <summary>
    /// The active sprite whose bounds hold the tapped point: highest sortingOrder first, then
    /// nearest the camera; null where none.
    /// </summary>
    public static SpriteRenderer GetFrontmostSpriteAtTapPos(Camera camera, Vector3 screenPos) {
        Vector3 tapPos = camera.ScreenToWorldPoint(screenPos);
        SpriteRenderer frontmost = null;
        foreach (SpriteRenderer sprite in Object.FindObjectsOfType<SpriteRenderer>()) {
            // Sprites are flat, so the tap is compared at the sprite's own depth.
            tapPos.z = sprite.bounds.center.z;
            if (!sprite.bounds.Contains(tapPos)) {
                continue;
            }
            if (frontmost == null || sprite.sortingOrder > frontmost.sortingOrder
                    || (sprite.sortingOrder == frontmost.sortingOrder && DistanceToCamera(camera, sprite) < DistanceToCamera(camera, frontmost))) {
                frontmost = sprite;
            }
        }
        return frontmost;
    }

    static float DistanceToCamera(Camera camera, SpriteRenderer sprite) {
        return Mathf.Abs(sprite.transform.position.z - camera.transform.position.z);
    }
}
