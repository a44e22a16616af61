/*
 * Spy gives its object a hidden Cleaner at the end of the frame, replacing any existing one. When
 * the object is destroyed, Cleaner nulls the reference fields of each of its components through
 * MRelease.
 */
using System.Collections;
using UnityEngine;


public class Spy : MonoBehaviour {
    public static bool autoAdd = true;

    bool addingCleaner = false;
    public void AddCleaner () {
        // addingCleaner stops a second call from starting another coroutine while one is pending.
        if (!addingCleaner) {
            CDaemon<CDaemon>.Instance.StartCoroutine(_AddCleaner());
        }
    }

    IEnumerator _AddCleaner () {
        addingCleaner = true;

        yield return CDaemon.waitForEndOfFrame;
        // The object may be destroyed by the end of the frame, and Unity's bool test is false
        // then.
        if (!this) yield break;

        var oldCleaner = gameObject.GetComponent<Cleaner>();
        if (oldCleaner) {
            // Switched off so that removing the old Cleaner does not clear the components' fields.
            oldCleaner.cleanup = false;
            Destroy(oldCleaner);
        }
        gameObject.AddComponent<Cleaner>().hideFlags = HideFlags.HideInInspector;

        addingCleaner = false;
    }
}


public class Cleaner : MonoBehaviour {
    public bool cleanup = true;

    void OnDestroy () {
        if (cleanup) {
            foreach (Component component in gameObject.GetComponents<Component>()) {
                MRelease.ClearAllObjectPoint(component);
            }
        }
    }
}
