/*
 * Hides or shows the game object carrying this component by switching its active flag.
 */
using UnityEngine;

public class EditButtonView : MonoBehaviour
{
    // 編集ボタン(プレイ状態で最前面に固定されたボタン)
    GameObject editButton;

    public void HideEditButton()
    {
        gameObject.SetActive(false);
    }

    public void ShowEditButton()
    {
        gameObject.SetActive(true);
    }
}
