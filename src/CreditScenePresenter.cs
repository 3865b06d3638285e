/*
 * Loads the setting scene whenever the credit view reports a back-button click.
 */
using System;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

public class CreditScenePresenter : MonoBehaviour
{
    private void Start()
    {
        var view = GetComponent<CreditSceneView>();
        view.OnClickBackButton
            .Subscribe(_ => SceneTransitionUtility.LoadSettingScene());
    }
}
