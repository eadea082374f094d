/*
 * Keeps its GameObject alive across scene loads; when exclusive, a static name-keyed registry lets
 * only the first object with a given name survive, and later duplicates destroy themselves in
 * Awake.
 */
using UnityEngine;
using System.Collections.Generic;

public class DontDestroyOnLoadHelper : MonoBehaviour {

    private static Dictionary<string, GameObject> mInstances = new Dictionary<string, GameObject>();

    public bool exclusive;

    void OnDestroy() {
        GameObject go;
        // Removes the entry only when the registered object is this one, so a destroyed duplicate
        // never unregisters the surviving original.
        if(exclusive && mInstances.TryGetValue(name, out go) && gameObject == go) {
            mInstances.Remove(name);
        }
    }

    void Awake() {
        if(exclusive) {
            if(mInstances.ContainsKey(name)) {
                DestroyImmediate(gameObject);
                return;
            }
            else
                mInstances.Add(name, gameObject);
        }

        DontDestroyOnLoad(gameObject);
    }
}
