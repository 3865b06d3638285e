/*
 * Keeps one highlight effect per focused object. Focus asks the FocusView on the same GameObject
 * to spawn the effect and records it, and Unfocus destroys the effect and forgets the object.
 * Initialize must run before Focus.
 */
using System.Collections.Generic;
using UnityEngine;

public class FocusController : MonoBehaviour
{
    FocusView focusView;
    Dictionary<GameObject, GameObject> targets = new Dictionary<GameObject, GameObject>();

    public void Initialize() {
        focusView = GetComponent<FocusView>();
    }

    public void Focus(GameObject obj) {
        // An object already focused keeps its one effect.
        if (targets.ContainsKey(obj)) return;
        GameObject target = focusView.Focus(obj);
        targets.Add(obj, target);
    }

    public void Unfocus(GameObject obj) {
        // Unfocus on an object that was never focused throws KeyNotFoundException.
        GameObject target = targets[obj];
        if (target) {
            Destroy(target);
            targets.Remove(obj);
        }
    }
}
