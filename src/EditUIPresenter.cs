/*
 * Wires the edit screen's buttons to the shared GameModel. Each click plays a sound effect,
 * changes CurrentState or calls the operation history (undo, delete all). Leaving for stage select
 * goes straight to the Select scene when there are no recorded operations; otherwise it spawns the
 * save-confirmation canvas. A subscription to CurrentState keeps the delete button's check mark in
 * step with the Delete state. Every lookup uses GameObject.Find in Start, so the named objects
 * must exist and be active then.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class EditUIPresenter : MonoBehaviour
{
    GameModel model;

    [SerializeField] GameObject saveCanvas; //ステージ情報を保存するか確認するパネルのキャンバス

    AudioPlayer audioPlayer;

    IObservable<Unit> OnClick; //UIボタンに対するクリックイベント

    void Start()
    {
        model = GameObject.Find("GameManager").GetComponent<GameModel>();
        audioPlayer = AudioPlayer.Get();
        // The check mark is the Image on the first child of DeleteButton; it is looked up once and
        // captured by the state subscription below.
        Image deleteCheckMark = GameObject.Find("DeleteButton").transform.GetChild(0).GetComponent<Image>();

        // ステージセレクト画面に戻るボタン
        GameObject.Find("StageSelectButton").GetComponent<Button>()
        .OnClickAsObservable()
        .Subscribe(_ =>
        {
            // Only a non-empty history brings up the save prompt; with no operations there is
            // nothing to save, so the scene changes at once.
            if (!model.OperationModel.IsEmpty())
            {
                audioPlayer.PlaySE(AudioPlayer.NameOfSE.Decision);
                Instantiate(saveCanvas);
            }
            else
            {
                model.MoveScene("Select");
            }
        });

        // 再生ボタン
        GameObject.Find("PlayButton").GetComponent<Button>()
        .OnClickAsObservable()
        .Subscribe(_ =>
        {
            model.CurrentState.Value = ZENDENIA.Core.Model.State.PrePlaying;
        });

        // 編集ボタン
        GameObject.Find("EditButton").GetComponent<Button>()
        .OnClickAsObservable()
        .Subscribe(_ =>
        {
            model.CurrentState.Value = ZENDENIA.Core.Model.State.PreEditing;
        });

        // アンドゥボタン
        GameObject.Find("UndoButton").GetComponent<Button>()
        .OnClickAsObservable()
        .Subscribe(_ =>
        {
            audioPlayer.PlaySE(AudioPlayer.NameOfSE.Delete);
            model.OperationModel.Undo();
        });

        // 全消去ボタン
        GameObject.Find("DeleteAllButton").GetComponent<Button>()
        .OnClickAsObservable()
        .Subscribe(_ =>
        {
            // Outside Placing, the state is forced back to Editing before deleting, which also
            // leaves Delete mode; Placing is kept as it is.
            if (model.CurrentState.Value != ZENDENIA.Core.Model.State.Placing)
            {
                model.CurrentState.Value = ZENDENIA.Core.Model.State.Editing;
            }
            audioPlayer.PlaySE(AudioPlayer.NameOfSE.Delete);
            model.OperationModel.Execute(ZENDENIA.Operation.OperationName.DeleteAll);
        });

        // 削除ボタン
        GameObject.Find("DeleteButton").GetComponent<Button>()
        .OnClickAsObservable()
        .Subscribe(_ =>
        {
            audioPlayer.PlaySE(AudioPlayer.NameOfSE.Decision);
            model.ToggleDeleteMode();
        });

        // 状態の変化に応じてレイアウトを変更
        model.CurrentState
        .Subscribe(state =>
        {
            //削除モードなら、チェックマークをアクティブにする
            //削除モード以外なら、チェックマークを非アクティブにする
            if (state == ZENDENIA.Core.Model.State.Delete)
            {
                deleteCheckMark.enabled = true;
            }
            else
            {
                deleteCheckMark.enabled = false;
            }
        });
    }
}
