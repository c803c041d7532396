using UnityEngine;

public static class Unity3dUtils {

    /// <summary>
    /// Destroys the objects of the non-null items and sets the array to null; a null array stays
    /// null.
    /// </summary>
    public static void DestroyAndNullifyArray<T>(ref T[] array) where T : Component {
        if (array == null) {
            return;
        }
        foreach (T item in array) {
            if (item != null) {
                Object.Destroy(item.gameObject);
            }
        }
        array = null;
    }
}
