using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// A prefab from Resources, instantiated on first use and kept over scene loads.
/// </summary>
public class SingletonPrefab : MonoBehaviour {

    static Dictionary<string, SingletonPrefab> instances = new Dictionary<string, SingletonPrefab>();

    protected static T GetSingletonPrefabComponent<T>(string prefabName) where T : SingletonPrefab {
        SingletonPrefab instance;
        if (!instances.TryGetValue(prefabName, out instance)) {
            GameObject instanceObject = Instantiate(Resources.Load(prefabName) as GameObject);
            DontDestroyOnLoad(instanceObject);
            instance = instanceObject.GetComponent<T>();
            instances[prefabName] = instance;
        }
        return (T)instance;
    }
}
