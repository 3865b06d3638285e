/*
 * Sets up one stage button. It shows the name, tints the child image with the given color when
 * isActive or with unclearColor otherwise, exposes the click stream and activates the object.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class StageButtonView : MonoBehaviour
{
    public IObservable<Unit> OnClickObservable;
    Color unclearColor = new Color(0.764f, 0.792f, 0.843f, 1.0f);

    public void Initialize(string name, Color color, bool isActive)
    {

        GetComponentInChildren<Text>().text = name;
        if(isActive)
        {
            GetComponentInChildren<Image>().color = color;

        }
        else
        {
            GetComponentInChildren<Image>().color = unclearColor;

        }
        OnClickObservable = GetComponent<Button>().OnClickAsObservable();
        gameObject.SetActive(true);
    }

}
