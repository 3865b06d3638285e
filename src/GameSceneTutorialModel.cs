/*
 * Tracks which step of an in-game tutorial the player is on and moves it forward as game events
 * arrive. The saved stage lives in PlayerData.tutorialProgress, while SmallTutorialProgress holds
 * the sub-step inside that stage and notifies subscribers whenever it changes. Initialize must run
 * first, because the TutorialProgress getter and every save go through playerData. Each
 * CheckTrigger call picks a handler by the saved stage. That handler tests the current sub-step's
 * condition against the passed state, remaining block count or goal flag. Some sub-steps advance
 * on a timer instead, and alreadyPassed keeps only one such timer pending.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;
using UniRx;
using ZENDENIA.Core.Model;

public class GameSceneTutorialModel : MonoBehaviour {
    /// <summary>
    /// Sub-step within the current stage. It is 0 until Initialize finishes, then counts up from 1.
    /// Handlers either add one to it or reset it to 1 when the saved stage advances.
    /// </summary>
    public ReactiveProperty<int> SmallTutorialProgress = new ReactiveProperty<int>(0);

    /// <summary>
    /// Nothing in this class emits on it. At stage 6, sub-step 5, the model subscribes to it so
    /// that completing the whole tutorial is recorded when it fires.
    /// </summary>
    public Subject<Unit> OnDestroy = new Subject<Unit>();

    private Button stageSelectButton;

    private PlayerData playerData;

    /// <summary>
    /// 進捗状況を返します．
    /// 0はゲームの導入とする．
    /// </summary>
    public int TutorialProgress {
        get{
            return playerData.tutorialProgress;
        }
    }

    /// <summary>
    /// ステージセレクトボタン．
    /// Viewから受け取る
    /// </summary>
    public Button StageSelectButton{
        set{
            stageSelectButton = value;
        }
    }

    /// <summary>
    /// 検知済みフラグ
    /// trueの時は検知ずみ
    /// </summary>
    private bool alreadyPassed = false;

    /// <summary>
    /// Runs as a coroutine. playerData is stored synchronously when StartCoroutine starts it. After
    /// one frame the sub-step goes from 0 to 1, so subscribers attached later in the same frame
    /// still receive the 1.
    /// </summary>
    public IEnumerator Initialize(PlayerData playerData){
        this.playerData = playerData;
        yield return null;
        SmallTutorialProgress.Value = 1;
    }

    /// <summary>
    /// Dispatches on the saved stage. Stages other than 2, 3, 5 and 6 (for example 0, 1 or 4) only
    /// log an error, as do unknown sub-steps inside each handler. remainBlockTaskNumber reaching 0
    /// is what completes each stage's block sub-step.
    /// </summary>
    public void CheckTrigger(State state, int remainBlockTaskNumber, bool goalAvailablity){
        switch (TutorialProgress){
            case 2:
                CheckTriggerAtProgress2(state, remainBlockTaskNumber, goalAvailablity);
                break;

            case 3:
                CheckTriggerAtProgress3(state, remainBlockTaskNumber, goalAvailablity);
                break;

            case 5:
                CheckTriggerAtProgress5(state, remainBlockTaskNumber, goalAvailablity);
                break;

            case 6:
                CheckTriggerAtProgress6(state, remainBlockTaskNumber, goalAvailablity);
                break;

            default:
                Debug.LogError("チュートリアル" + TutorialProgress + "-" + SmallTutorialProgress.Value + "は存在しません");
                break;
        }
    }

    /// <summary>
    /// チュートリアル2のトリガーをチェックする
    /// </summary>
    private void CheckTriggerAtProgress2(State state, int remainBlockTaskNumber, bool goalAvailablity){
        // Stage 2 walks sub-steps 1 to 6 in order, and each advances only when its own condition
        // holds for this call: Placing, zero remaining blocks, PrePlaying, goal available, Clear,
        // then CompleteLoadStage.
        switch (SmallTutorialProgress.Value){
            case 1: //マップ紹介
                if(state == State.Placing){
                    SmallTutorialProgress.Value += 1;
                }
                break;

            case 2: //ブロック紹介
                if(remainBlockTaskNumber == 0){
                    SmallTutorialProgress.Value += 1;
                }
                break;

            case 3: //ブロック紹介2
                if(state == State.PrePlaying){
                    SmallTutorialProgress.Value += 1;
                }
                break;

            case 4: //ゴール判定
                if(goalAvailablity){
                    SmallTutorialProgress.Value += 1;
                }
                break;

            case 5: //ゴール後
                if(state == State.Clear){
                    SmallTutorialProgress.Value += 1;
                }
                break;

            case 6: //次ステージ紹介
                if(state == State.CompleteLoadStage){
                    // Once the next stage has loaded, the saved stage goes from 2 to 3 and is
                    // written out. The sub-step then returns from 6 to 1, which subscribers see as
                    // a change and so start stage 3 at its first step.
                    playerData.tutorialProgress ++;
                    playerData.Save();
                    SmallTutorialProgress.Value = 1;
                }
                break;


            default:
                Debug.LogError("チュートリアル" + TutorialProgress + "-" + SmallTutorialProgress.Value + "は存在しません");
                break;
        }
    }

    /// <summary>
    /// チュートリアル3のトリガーをチェックする
    /// </summary>
    private void CheckTriggerAtProgress3(State state, int remainBlockTaskNumber, bool goalAvailablity){
        switch (SmallTutorialProgress.Value){
            case 1: //マップ紹介
                if (state == State.Placing) {
                    SmallTutorialProgress.Value ++;
                }
                break;

            case 2: //ブロック紹介
                if (remainBlockTaskNumber == 0) {
                    SmallTutorialProgress.Value ++;
                    // Re-enters at once so sub-step 3 starts its timer without waiting for another
                    // game event; passing 0 keeps the block condition true. Example: the count
                    // reaches 0 at sub-step 2, the value becomes 3, and the nested call lands in
                    // case 3 and schedules the 5.5 second step.
                    CheckTrigger(state, 0, goalAvailablity);
                }
                break;

            case 3: //spawner紹介
                // Calls made while the timer is pending return here, so only one timer runs; the
                // callback clears the flag just before advancing. The callback re-enters
                // CheckTrigger with the state captured when the timer started, which at sub-step 4
                // starts the next timer.
                if(alreadyPassed) return;
                alreadyPassed = true;
                Observable.Timer(TimeSpan.FromSeconds(5.5)).Subscribe(_ => {
                    alreadyPassed = false;
                    SmallTutorialProgress.Value ++;
                    CheckTrigger(state, 0, goalAvailablity);
                });
                break;

            case 4: //ゴール後
                if (alreadyPassed) return;
                alreadyPassed = true;
                // Sub-step 4 advances to 5 after 2.5 seconds whatever the inputs, using the same
                // flag to keep one timer pending.
                Observable.Timer(TimeSpan.FromSeconds(2.5)).Subscribe(_ => {
                    alreadyPassed = false;
                    SmallTutorialProgress.Value ++;

                    //次のステージに行くためのイベント
                    stageSelectButton.OnClickAsObservable().Subscribe(__ => {
                        playerData.tutorialProgress ++;
                        playerData.Save();
                    });
                });
                break;

            case 5:
                break;

            default:
                Debug.LogError("チュートリアル" + TutorialProgress + "-" + SmallTutorialProgress.Value + "は存在しません");
                break;
        }
    }

    /// <summary>
    /// チュートリアル5のトリガーをチェックする
    /// </summary>
    private void CheckTriggerAtProgress5(State state, int remainBlockTaskNumber, bool goalAvailablity){
         switch (SmallTutorialProgress.Value){
            case 1: //マップ紹介
                // Stage 5 leaves its first sub-step on State.Delete, where stages 2, 3 and 6 use
                // State.Placing.
                if (state == State.Delete) {
                    SmallTutorialProgress.Value += 1;
                }
                break;

            case 2: //ブロック紹介
                if (remainBlockTaskNumber == 0){
                    SmallTutorialProgress.Value += 1;
                }
                break;

            case 3: //ブロック紹介2
                if(state == State.PrePlaying){
                    SmallTutorialProgress.Value += 1;
                }
                break;

            case 4: //ゴール後
                if(state == State.Clear){
                    SmallTutorialProgress.Value += 1;
                }
                break;

            case 5: //次ステージ紹介
                // As at stage 2, finishing here saves the next stage and restarts the sub-step at
                // 1.
                if(state == State.CompleteLoadStage){
                    playerData.tutorialProgress ++;
                    playerData.Save();
                    SmallTutorialProgress.Value = 1;
                }
                break;

            default:
                Debug.LogError("チュートリアル" + TutorialProgress + "-" + SmallTutorialProgress.Value + "は存在しません");
                break;
        }
    }

    /// <summary>
    /// チュートリアル6のトリガーをチェックする
    /// </summary>
    private void CheckTriggerAtProgress6(State state, int remainBlockTaskNumber, bool goalAvailablity){
        switch (SmallTutorialProgress.Value){
            case 1: //ページインテロゲーション
                // Sub-step 1 ignores all inputs and moves to 2 two seconds after the first call,
                // with the flag stopping later calls from stacking timers.
                if(alreadyPassed) return;
                alreadyPassed = true;
                Observable.Timer(TimeSpan.FromSeconds(2)).Subscribe(_ => {
                    alreadyPassed = false;
                    SmallTutorialProgress.Value++;
                });
                break;

            case 2: //マップ紹介
                if (state == State.Placing) {
                    SmallTutorialProgress.Value += 1;
                }
                break;

            case 3: //ブロック紹介
                if (remainBlockTaskNumber == 0){
                    SmallTutorialProgress.Value += 1;
                }
                break;

            case 4: //ゴール後
                if(state == State.PrePlaying){
                    SmallTutorialProgress.Value += 1;
                }
                break;

            case 5://クリア
                // Once Clear has been seen, the flag stays set, so later calls return before
                // subscribing again. Completion is deferred until OnDestroy emits: the stage rises
                // by one, tutorialCleared is set, and the data is saved.
                if(alreadyPassed) return;
                if(state == State.Clear){
                    alreadyPassed = true;
                    SmallTutorialProgress.Value ++;

                    OnDestroy.Subscribe(_ => {
                        playerData.tutorialProgress ++;
                        playerData.tutorialCleared = true;
                        playerData.Save();
                    });
                }
                break;
            case 6:
                break;

            default:
                Debug.LogError("チュートリアル" + TutorialProgress + "-" + SmallTutorialProgress.Value + "は存在しません");
                break;
        }
    }
}
