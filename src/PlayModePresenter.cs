/*
 * Runs play mode on top of the edit scene. Start gathers GameModel, PlayModel, MapView and the
 * camera, binds the player, goal and check points, and reacts to CurrentState. PrePlaying switches
 * the play objects into play mode and then sets Playing; PreEditing returns them to edit mode;
 * CompleteLoadStage reloads PlayModel and rebinds the objects; Clear cuts the electricity.
 * Electricity_On and IsGoalAvailable are passed on to the blocks and the goal. A player death runs
 * the miss effect and a delayed stage reset, and the player respawns once the effect finishes.
 */
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using ZENDENIA.Core.Model;

public class PlayModePresenter : MonoBehaviour
{
    //-----------Model-------------

    PlayModel playModel;

    GameModel model;    //データモデル

    GoalObject goal;    //ゴールエリア

    //----------Block-------------

    GameObject blocks;  //blocksオブジェクト
                        //実行中に生成されたブロックがこのオブジェクトの子要素になる

    //----------Player-------------
    PlayerPresenter player;

    //----------check Point-------------
    GameObject[] checkPoints;

    //----------View-------------
    MapView mapview;

    GameSceneCamera gameSceneCamera;

    [SerializeField] ScreenEffectorView effectorView;   //エフェクトをかけるためのイメージ

    void Start()
    {
        var gamemanagerObj = GameObject.Find("GameManager");

        model = gamemanagerObj.GetComponent<GameModel>();
        playModel = gamemanagerObj.GetComponent<PlayModel>();
        mapview = gamemanagerObj.GetComponent<MapView>();
        gameSceneCamera = GameObject.Find("MainCamera").GetComponent<GameSceneCamera>();

        blocks = GameObject.Find("Blocks");

        playModel.Initialize();

        InitializeCoreObjects();

        // While Playing, the camera is given the player's position every frame.
        this.UpdateAsObservable()
        .Where(_ => model.CurrentState.Value == State.Playing)
        .Subscribe(_ => gameSceneCamera.PlayerPosition = player.gameObject.transform.position);

        model.CurrentState
        .Where(s => s == State.PrePlaying)
        .Subscribe(_ => SwitchToPlayMode());

        model.CurrentState
        .Where(s => s == State.PreEditing)
        .Subscribe(_ => SwitchToEditMode());

        //全てのブロックを再生成する
        model.CurrentState
        .Where(s => s == State.CompleteLoadStage)
        .Subscribe(_ =>
        {
            playModel.Reload(model.InitialElectricity);
            InitializeCoreObjects();
        });

        model.CurrentState
        .Where(s => s == State.Clear)
        .Subscribe(_ => playModel.Electricity_On.Value = false);

        playModel.IsGoalAvailable //ゴールが有効になったときの処理
        .Subscribe(isGoalAvailable => goal.IsActive.Value = isGoalAvailable);

        playModel.Electricity_On //通電状態を監視するように設定
        .Where(p => p == true)
        .Subscribe(_ => TurnOnElectricity());

        // The first notification is skipped so the value delivered on subscribing does not switch
        // the blocks off; only later changes to false do.
        playModel.Electricity_On //通電状態を監視するように設定
        .Skip(1)
        .Where(p => p == false)
        .Subscribe(_ => TurnOffElectricity());

        effectorView.Initialize(); //エフェクトをかけるパネルを初期化

        //プレイヤーが落下してエフェクトが終わったら、
        //プレイヤーを復活させる処理
        effectorView.OnFinished
        .Subscribe(_ =>
        {
            // Blocks are put back into play mode before the player respawns, once the screen
            // effect has ended.
            mapview.SwitchToPlayMode_Block();
            player.Respawn();
        });

        playModel.Reload(model.InitialElectricity); //初期化の最後に実行することで、コンポーネントをオンにする。
    }

    //ゲーム初期化時に実行します
    private void InitializeCoreObjects()
    {
        //Playerオブジェクト
        player = GameObject.FindWithTag("Player").GetComponent<PlayerPresenter>();
        // Uses the same height-and-margin formula as the MapView set-up in GameScenePresenter, but
        // one unit higher (-1f instead of -2f).
        player.Initialize(-(model.Height) / 2 - gameSceneCamera.MerginInPlayMode - 1f);
        SetEvent_Player();

        //Goalオブジェクト
        goal = GetGoal();
        goal.Initialize();
        SetEvent_Goal();

        //checkPointオブジェクト
        checkPoints = GameObject.FindGameObjectsWithTag("CheckPoint");
        // Check points are looked up by tag each time this runs, and each one gets its own trigger
        // subscription.
        foreach (var point in checkPoints)
        {
            var checkPoint = point.GetComponent<CheckPoint>();
            checkPoint.Initialize();
            checkPoint.OnTriggerEnter
            .Where(other => other.gameObject.tag == "Player")
            .Subscribe(other =>
            {
                playModel.PassedCheckPointNumber.Value++;
                // Reaching the total count plays the final check-point sound; e.g. with 3 check
                // points the third pass plays it and the first two play the normal one.
                if (playModel.PassedCheckPointNumber.Value == playModel.CheckPointNumber)
                {
                    checkPoint.ShotSE_lastCheckPoint();
                }
                else
                {
                    checkPoint.ShotSE();
                }
            });
        }
    }

    private GoalObject GetGoal()
    {
        var goals = GameObject.FindGameObjectsWithTag("Goal");
        // At least one Goal-tagged object is required; with none, goals[0] throws
        // IndexOutOfRangeException.
        if (goals.Length > 1) Debug.LogWarning("Warning: Goalオブジェクトが複数存在します。最初に見つかったものを返します");

        return goals[0].GetComponent<GoalObject>();
    }

    private void SwitchToPlayMode()
    {
        playModel.SwitchToPlayMode();
        player.SwitchToPlayMode();
        goal.SwitchToPlayMode();
        effectorView.SwitchToPlayMode();

        // Playing is set last so that the per-frame camera follow and death handling start only
        // after every object is in play mode.
        model.CurrentState.Value = State.Playing;
    }

    private void SwitchToEditMode()
    {
        player.SwitchToEditMode();
        goal.SwitchToEditMode();
        foreach (var point in checkPoints)
        {
            point.GetComponent<CheckPoint>().SwitchToEditMode();
        }

        playModel.SwitchToEditMode();
    }

    private void TurnOnElectricity()
    {
        foreach (Transform block in blocks.transform)
        {
            block.GetComponent<BlockBehaviour>().TurnOnElectricity();
        }
    }

    private void TurnOffElectricity()
    {
        foreach (Transform block in blocks.transform)
        {
            block.GetComponent<BlockBehaviour>().TurnOffElectricity();
        }
    }

    private void SetEvent_Player()
    {
        //プレイヤーが死亡したときの処理
        player.IsAlive
        .Where(_ => model.CurrentState.Value == State.Playing)
        .Where(isAlive => !isAlive) // false = 死亡！
        .Subscribe(_ =>
        {
            effectorView.PlayMissEffect();
            // IsFadeOut stays true from the miss effect until Reload finishes resetting the stage.
            playModel.IsFadeOut = true;
            StartCoroutine(Reload());
        });

        player.SetEvents();
    }

    //ステージをリロードします
    //プレイモードから強制退出したときはリロードしない!
    System.Collections.IEnumerator Reload()
    {
        yield return new WaitForSeconds(0.5f);// 0.5秒待つ
        // The state check comes after the wait because the player may have left play mode during
        // those 0.5 seconds.
        if (model.CurrentState.Value != State.Playing) yield break;
        player.Reset();
        ResetStage();
        playModel.IsFadeOut = false;
    }

    private void SetEvent_Goal()
    {
        goal.OnTriggerEnter
        .Where(_ => playModel.IsGoalAvailable.Value)
        .Where(other => other.gameObject.tag == "Player")
        .Subscribe(_ =>
        {
            goal.ShotClearSE();
            player.StopMoving();
            model.CurrentState.Value = State.Clear;
        });
    }

    //チェックポイントのリロード
    private void ReloadCheckPoints()
    {
        foreach (var point in checkPoints)
        {
            // Check points are reset by switching them back to edit mode.
            point.GetComponent<CheckPoint>().SwitchToEditMode();
        }
    }

    //ステージをリセットする
    private void ResetStage()
    {
        // Blocks, check points and goal go back to edit mode and PlayModel is reset; the effect's
        // OnFinished handler later switches the blocks to play mode again.
        mapview.SwitchToEditMode_Block();
        ReloadCheckPoints();
        goal.SwitchToEditMode();
        playModel.ResetPlayModel();
    }
}
