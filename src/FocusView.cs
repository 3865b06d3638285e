/*
 * Spawns a highlight effect as a child of the given object and scales it from the object's larger
 * lossy axis. A RectTransform selects the UI prefab with a 0.4 margin; any other object gets the
 * world prefab with no margin. Unfocus only logs, because FocusController destroys the effects.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class FocusView : MonoBehaviour {
    [SerializeField] GameObject effPref;
    [SerializeField] GameObject effPrefUI;

    public GameObject Focus(GameObject obj) {
        RectTransform rt = obj.transform as RectTransform;
        float scale = 0;
        GameObject target;
        if (rt) {
            target = Instantiate(effPrefUI, obj.transform);
            // The child's lossy scale already includes the parent's scale. For a UI object with
            // lossy scale (2, 1) and a prefab of local scale 1, the child's lossy x is 2, so scale
            // = 2 / 2 + 0.4 = 1.4.
            scale = (System.Math.Max(obj.transform.lossyScale.x, obj.transform.lossyScale.y) / target.transform.lossyScale.x) + 0.4f;
        }
        else {
            target = Instantiate(effPref, obj.transform);
            scale = (System.Math.Max(obj.transform.lossyScale.x, obj.transform.lossyScale.y) / target.transform.lossyScale.x) - 0f;
        }
        target.transform.localScale = new Vector3(scale, scale, 1);
        Debug.Log("Focus " + obj.name);
        return target;
    }

    public void Unfocus(GameObject obj) {
        Debug.Log("Unfocus " + obj.name);
    }
}
