/*
 * Connects the stage-clear panel, the pack-unlocked panel and the edit button to the GameModel on
 * the same GameObject. Start finds the views by scene object name and fills the clear panel. It
 * then subscribes both ways: button clicks drive the model, and model events show or hide the
 * views. It needs the model's pack and stage data already loaded.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using ZENDENIA.Core.Model;

/// <summary>
/// ステージクリア時に表示するパネルを管理するプレゼンター
/// </summary>
public class ClearPanelPresenter : MonoBehaviour
{
    private GameModel model;
    private ClearPanelView view;
    private UnlockedPanelView unlockedView;

    private EditButtonView editButtonView;

    private void Start()
    {
        model = GetComponent<GameModel>();
        view = GameObject.Find("ClearPanel").GetComponent<ClearPanelView>();
        view.Initialize(model.GetStageName(), model.PackNumber.Value, model.GetSprites(), model.CanMoveNextStage());

        unlockedView = GameObject.Find("UnlockedPanel").GetComponent<UnlockedPanelView>();
        unlockedView.Initialize(model.PackNumber.Value+1);

        editButtonView = GameObject.Find("EditButton").GetComponent<EditButtonView>();

        //Reload
        view.OnClickRetryButton.Subscribe(_ =>
        {
            model.ReloadStage();
            // ReloadStage reloads the saved data first, so GameModel's Init handler then copies
            // the fresh map into the operation model and resets the block counts.
            model.CurrentState.Value = ZENDENIA.Core.Model.State.Init;
            editButtonView.ShowEditButton();
        });

        //Next Control
        view.OnClickNextStageButton.Subscribe(_ =>
        {
            // Incrementing makes GameModel load the next stage and set the state to Init, which in
            // turn hides this panel through the handler below.
            model.StageNumber.Value++;
            editButtonView.ShowEditButton();
        });
        //Menu
        view.OnClickMenuButton.Subscribe(_ =>
        {
            model.MoveScene("Select");
        });

        view.HidePanel();
        
        //unlocked認識
        unlockedView.OnClickOkButton.Subscribe(_ =>
        {
            Debug.Log("pi");
            unlockedView.HidePanel();
        });

        model.FirstClear.Subscribe(_ =>
        {
            model.MoveScene("Clear");
        });
        model.OnUnlockedNextPack.Subscribe(_ =>
        {
            unlockedView.ShowPanel();
        });

        model.CurrentState.Where(state => state == ZENDENIA.Core.Model.State.Clear).Subscribe(_ =>
        {
            view.ShowPanel();
            view.Initialize(model.GetStageName(), model.PackNumber.Value, model.GetSprites(), model.CanMoveNextStage());
            editButtonView.HideEditButton();
            model.ClearStackEmpty();
        });

        model.CurrentState.Where(state => (state != ZENDENIA.Core.Model.State.Clear)&&(view!=null)).Subscribe(_ =>
        {
            view.HidePanel();
        });

    }
}
