/*
 * Wires the tutorial model to the running game. It looks up the game's components on the
 * GameManager object, starts the model's Initialize coroutine, and hands the view the state
 * stream, the valid point collection and the model's OnDestroy subject. Sub-step changes drive the
 * view. State, valid point count and goal availability changes each call CheckTrigger together
 * with the current values of the other two.
 */
using System;
using ZENDENIA.Core.Model;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class GameSceneTutorialPresenter : MonoBehaviour{
    private GameSceneTutorialModel tutorialModel;
    private GameSceneTutorialView tutorialView;
    private GameModel gameModel;
    private PlayModel playModel;
    private GameController gameController;

    /// <summary>
    /// 初期化
    /// </summary>
    void Start(){
        gameModel = GameObject.Find("GameManager").GetComponent<GameModel>();
        playModel = GameObject.Find("GameManager").GetComponent<PlayModel>();
        gameController = GameObject.Find("GameManager").GetComponent<GameController>();
        tutorialModel = GetComponent<GameSceneTutorialModel>();
        StartCoroutine(tutorialModel.Initialize(gameModel.PlayerData));
        tutorialView = GetComponent<GameSceneTutorialView>();
        tutorialView.Initialize(gameModel.CurrentState, gameController.ValidPoints, tutorialModel.OnDestroy);
        tutorialModel.StageSelectButton = tutorialView.StageSelectButton;

        // ReactiveProperty replays its current value on subscribe, so the initial 0 is filtered
        // out. The map size is set each time the sub-step becomes 1, including after a stage
        // advance resets it.
        tutorialModel.SmallTutorialProgress
            .Where(smallTutorialProgress => smallTutorialProgress == 1)
            .Subscribe(smallTutorialProgress => {
                //作っては行けなさそうなところを削除
                tutorialView.SetMapSize(gameModel.Width, gameModel.Height);
            }
        );

        // Skip(1) drops the replayed 0, so the view is applied for every later sub-step, using the
        // stage read at that moment.
        tutorialModel.SmallTutorialProgress
            .Skip(1)
            .Subscribe(smallTutorialProgress => {
                tutorialView.Apply(tutorialModel.TutorialProgress, smallTutorialProgress);
            }
        );

        // Skips the replayed current state and the next two state changes before checks begin.
        gameModel.CurrentState
            .Skip(3)
            .Subscribe(state => {
                // ValidPoints.Count - 1 is passed as the remaining block count, so a collection
                // holding one point gives 0, the value that completes the block sub-steps.
                tutorialModel.CheckTrigger(
                    state,
                    gameController.ValidPoints.Count - 1,
                    playModel.IsGoalAvailable.Value);
            })
            .AddTo(this);

        gameController.ValidPoints.ObserveCountChanged()
            .Skip(1)
            .Subscribe(remainValidPointsCount => {
                tutorialModel.CheckTrigger(
                    gameModel.CurrentState.Value,
                    remainValidPointsCount - 1,
                    playModel.IsGoalAvailable.Value);
            })
            .AddTo(this);

        playModel.IsGoalAvailable
            .Skip(1)
            .Subscribe(goalAvailability => {
                tutorialModel.CheckTrigger(
                    gameModel.CurrentState.Value,
                    gameController.ValidPoints.Count - 1,
                    goalAvailability);
            })
            .AddTo(this);
    }
}
