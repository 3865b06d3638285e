/*
 * Drives the in-game tutorial overlay: Initialize wires it to the stage's RemainValidPoints
 * collection and starts GetEverything, which looks up scene buttons and texts, and one frame later
 * the player, check point and goal. Apply(tutorialProgress, smallTutorialProgress) is then called
 * step by step and routes to an ApplyAtProgressN method that enables or disables buttons,
 * highlights objects through FocusController and spawns hint prefabs. Steps that hand out block
 * tasks push a point list through NextBlockTaskPositions, which adds those points to
 * RemainValidPoints and places a transparent square on each. Removals from RemainValidPoints hide
 * the matching square, found by its child index under this object.
 */
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

public class GameSceneTutorialView : MonoBehaviour 
{
    /// <summary>
    /// Carries each step's list of target cells from the Apply methods to the subscriber set up in
    /// Initialize; a Subject does not replay, so a list pushed before Initialize has subscribed is
    /// lost.
    /// </summary>
    private Subject<List<Point>> NextBlockTaskPositions = new Subject<List<Point>>();
    [SerializeField]
    private GameObject transparentSquare;
    [SerializeField]
    private GameObject backStageHintPrefab;
    [SerializeField]
    private GameObject helpRecommendPanel;
    [SerializeField]
    private GameObject howToControlPrefab;
    [SerializeField]
    private GameObject arrowPrefab;
    [SerializeField]
    private GameObject questionPrefab;
    [SerializeField]
    private GameObject exclamationPrefab;
    /// <summary>
    /// Spawned hint objects, kept so a later step can destroy them.
    /// </summary>
    private GameObject howToControlObject;
    private GameObject arrowObject;
    private GameObject questionObject;
    private GameObject exclamationObject;
    /// <summary>
    /// Set the first time step 3-3 runs, so the timed question and exclamation sequence plays only
    /// once per instance.
    /// </summary>
    private bool isReplayed;
    // buttons
    private UnityEngine.UI.Button normalBlockSelectButton;
    private UnityEngine.UI.Button playButton;
    private UnityEngine.UI.Button stageSelectButton;
    private UnityEngine.UI.Button deleteButton;
    private UnityEngine.UI.Button editButton;
    /// <summary>
    /// Every Button under BasicButtonGroup other than play, stage select and delete, filled once by
    /// GetEverything.
    /// </summary>
    private List<UnityEngine.UI.Button> otherBasicButtons = new List<UnityEngine.UI.Button>();
    // clearPanel buttons
    private UnityEngine.UI.Button clearPanelNextButton;
    /// <summary>
    /// Menu and retry buttons of the clear panel, added when the state first becomes Clear.
    /// </summary>
    private List<UnityEngine.UI.Button> otherClearPanelButtons = new List<UnityEngine.UI.Button>();
    // texts
    private UnityEngine.UI.Text normalBlockNumText;

    // pointsになる透明な四角の配置

    // tutorialProgress, smallTutorialProgress
    // 1. デフォルトブロックを強調
    // 2. デフォルトブロックをクリック不可能にし、そのブロックの本来置くべき場所(4マス)に透明なブロックを置く
    // 3. Playボタンを強調
    // 4. Playボタンをクリック不可能にし、playerの上にHow to controlを、CheckPointと、goalにはArrowをそれぞれ表示する
    // 5. Arrowを消し、次のターゲットの上に表示する
    // 6. HowToControlとArrowを消しClearパネルのNextボタンを押すよう強調する。clear paneの他のボタンをクリック不可能にする

    private List<Point> placeBlockPoints1 = new List<Point>(4) {
        new Point(8, 4), new Point(9, 4), new Point(10, 4),  new Point(13, 5)
    };

    /// <summary>
    /// Target cells for the second placement task, handed out at both step 3-2 and step 6-3.
    /// </summary>
    private List<Point> placeBlockPoints2 = new List<Point>(2) {
        new Point(6, 6), new Point(7, 7)
    };

    // 1. Deleteボタンをクリック可能にし、強調
    // 2. Deleteボタンをクリック不可能に。deleteBlockPointsの場所({9, 4}, {13, 5})+{-2, -2}に透明なブロックを出現させ、extraの{-2, -2}をStageにdelete tileを表示させる
    // 3. playボタンをクリック可能に戻し、強調
    // 4. playボタンを含む他のボタンクリック不可能にし、プレイを促す
    // 5. Clearパネルのボタンを強調
    private List<Point> deleteBlockPoints = new List<Point>(2) {
        new Point(9, 4), new Point(13, 5)
    };

    private GameObject player;
    private GameObject checkPoint;
    private GameObject goalObject;
    /// <summary>
    /// Stage size in cells, set by SetMapSize; ConvertFromPoint needs it before any square is
    /// placed.
    /// </summary>
    private int stageWidth;
    private int stageHeight;
    private FocusController focusController;

    public UnityEngine.UI.Button StageSelectButton
    {
        get
        {
            return stageSelectButton;
        }
    }

    /// <summary>
    /// Must be called before Apply so the subscriptions below exist. RemainValidPoints gets the
    /// entry (-1, -1) first, at index 0, ahead of any task point; the removal handler below counts
    /// on it staying at the front.
    /// </summary>
    public void Initialize(ReactiveProperty<ZENDENIA.Core.Model.State> CurrentState, ReactiveCollection<Point> RemainValidPoints, Subject<Unit> OnDestroy)
    {
        // StartCoroutine runs GetEverything up to its first yield right away, so the button fields
        // are set when this call returns; player, check point and goal follow a frame later.
        StartCoroutine(GetEverything(CurrentState));
        focusController = GetComponent<FocusController>();
        focusController.Initialize();
        RemainValidPoints.Add(new Point(-1, -1));

        // Holds the most recent task list; a removed point's index in it is used as the child
        // index of its square.
        List<Point> blockTaskPoints = new List<Point>();
        // チュートリアルの進行に合わせストックから消してゲート側でvalidにする位置
        NextBlockTaskPositions.Subscribe(
            newBlockTaskPoints => {
                blockTaskPoints = newBlockTaskPoints;
                foreach(Point point in newBlockTaskPoints) {
                    RemainValidPoints.Add(point);
                    // (-2, -2) marks the extra delete tile: it is added to RemainValidPoints but
                    // gets no square, so it must come after every real point or the indices of
                    // later points would no longer match the children.
                    if (point.Equals(new Point(-2, -2))) {
                        continue;
                    }
                    GameObject transSquare = Instantiate(transparentSquare, ConvertFromPoint(point), Quaternion.identity);
                    // Index matching in the removal handler assumes these squares are the only
                    // children of this object, in the same order as the list.
                    transSquare.transform.SetParent(transform);
                    focusController.Focus(transSquare);
                }
            }
        );
        
        // ReactiveCollectionの、extraを除く要素を削除した時
        RemainValidPoints.ObserveRemove().Where(removeEvent => !removeEvent.Value.Equals(new Point(-2, -2))).Subscribe(
            removeEvent => {
                // Example: with the list (9,4),(13,5),(-2,-2), removing (13,5) gives index 1 and
                // hides child 1. The square is made transparent rather than destroyed, so the
                // indices of the remaining squares stay valid.
                GameObject transSquare = transform.GetChild(removeEvent.Value.FindIndexIn(blockTaskPoints)).gameObject;
                DeHighLight(transSquare);
                transSquare.GetComponent<SpriteRenderer>().color = new Color(0, 0, 0, 0);
                // tileDeleteTextの消去
                if (RemainValidPoints.Count == 2 && RemainValidPoints[1].Equals(new Point(-2, -2))) {
                    RemainValidPoints.RemoveAt(1);
                }
            }
        );
        
        
        // 破棄コールバック
        this.gameObject.OnDestroyAsObservable().Subscribe(_ =>
        {
            // The caller is told through OnDestroy before the shared collection is emptied.
            OnDestroy.OnNext(Unit.Default);
            RemainValidPoints.Clear();
        });
    }

    public void SetMapSize(int width, int height)
    {
        stageWidth = width;
        stageHeight = height;
    }

    /// <summary>
    /// Steps are addressed as major-minor, for example 2-4; only majors 2, 3, 5 and 6 are handled,
    /// and an unknown pair only logs an error.
    /// </summary>
    public void Apply(int tutorialProgress, int smallTutorialProgress) {
        Debug.Log("TutorialProgress: " + tutorialProgress + "-" + smallTutorialProgress);
        switch (tutorialProgress) {
            case 2: ApplyAtProgress2(tutorialProgress, smallTutorialProgress); break;
            case 3: ApplyAtProgress3(tutorialProgress, smallTutorialProgress); break;
            case 5: ApplyAtProgress5(tutorialProgress, smallTutorialProgress); break;
            case 6: ApplyAtProgress6(tutorialProgress, smallTutorialProgress); break;
            default: Debug.LogError("チュートリアル" + tutorialProgress + "-" + smallTutorialProgress + "は存在しません"); break;
        }
    }
    
    private void ApplyAtProgress2(int tutorialProgress, int smallTutorialProgress) {
        switch (smallTutorialProgress) {
            // Only the normal block button stays usable; the edit button is left as it is.
            case 1:
                Highlight(normalBlockSelectButton.gameObject);
                playButton.enabled = false;
                stageSelectButton.enabled = false;
                deleteButton.enabled = false;
                foreach (UnityEngine.UI.Button button in otherBasicButtons) {
                    button.enabled = false;
                }
                break;
            // Locks the block button and hands out placeBlockPoints1 as the cells to fill.
            case 2:
                DeHighLight(normalBlockSelectButton.gameObject);
                normalBlockSelectButton.enabled = false;
                NextBlockTaskPositions.OnNext(placeBlockPoints1);
                break;
            case 3:
                DestroyTransparentSquares();
                playButton.enabled = true;
                Highlight(playButton.gameObject);
                break;
            case 4:
                DeHighLight(playButton.gameObject);
                playButton.enabled = false;
                editButton.enabled = false;
                // The hint is made a child of the player so it follows it, then lifted one world
                // unit.
                howToControlObject = Instantiate(howToControlPrefab, player.transform, false);
                howToControlObject.transform.position += Vector3.up;

                arrowObject = Instantiate(arrowPrefab, transform);
                // Places the arrow above the check point by its own y scale plus 0.3; with
                // localScale.y 1 it sits 1.3 units up.
                arrowObject.transform.position = checkPoint.transform.position + new Vector3(0, arrowObject.transform.localScale.y + 0.3f, 0);
                break;
            case 5:
                // Replaces the check point arrow with a new one above the goal, using the same
                // offset.
                Destroy(arrowObject);
                arrowObject = Instantiate(arrowPrefab, transform);
                arrowObject.transform.position = goalObject.transform.position + new Vector3(0, arrowObject.transform.localScale.y + 0.3f, 0);
                break;
            case 6:
                Destroy(howToControlObject);
                Destroy(arrowObject);
                // Relies on clearPanelNextButton, which is only set once the state has reached
                // Clear.
                Highlight(clearPanelNextButton.gameObject);
                foreach (UnityEngine.UI.Button button in otherClearPanelButtons) {
                    button.enabled = false;
                }
                break;
            default: Debug.LogError("チュートリアル" + tutorialProgress + "-" + smallTutorialProgress + "は存在しません"); break;
        }
    }

    private void ApplyAtProgress3(int tutorialProgress, int smallTutorialProgress) {
        switch (smallTutorialProgress) {
            case 1:
                // Step 3-1 removes the clear panel highlight left by 2-6 and reopens block
                // selection.
                DeHighLight(clearPanelNextButton.gameObject);
                normalBlockSelectButton.enabled = true;
                Highlight(normalBlockSelectButton.gameObject);
                break;
            case 2:
                DeHighLight(normalBlockSelectButton.gameObject);
                normalBlockSelectButton.enabled = false;
                NextBlockTaskPositions.OnNext(placeBlockPoints2);
                break;
            case 3:
                DestroyTransparentSquares();
                // On a repeat of 3-3, only the squares are cleared.
                if (isReplayed) {
                    break;
                }
                isReplayed = true;
                // The question mark appears after 2 seconds and is swapped for an exclamation mark
                // 2 seconds after that, 4 seconds after this step.
                Observable.Timer(System.TimeSpan.FromSeconds(2)).Subscribe(_ =>
                {
                    questionObject = Instantiate(questionPrefab, transform);
                    Observable.Timer(System.TimeSpan.FromSeconds(2)).Subscribe(__ =>
                    {
                        Destroy(questionObject);
                        exclamationObject = Instantiate(exclamationPrefab, transform);
                    });            
                });
                break;
            case 4:
                // Removes the exclamation mark from 3-3 and shows backStageHintPrefab as a child
                // of this object.
                Destroy(exclamationObject);
                Instantiate(backStageHintPrefab, transform);
                break;
            case 5:
                stageSelectButton.enabled = true;
                Highlight(stageSelectButton.gameObject);
                break;
            default: Debug.LogError("チュートリアル" + tutorialProgress + "-" + smallTutorialProgress + "は存在しません"); break;
        }
    }

    private void ApplyAtProgress5(int tutorialProgress, int smallTutorialProgress) {
        switch (smallTutorialProgress) {
            case 1:
                // Step 5-1 locks every basic button except delete, which is highlighted.
                normalBlockSelectButton.enabled = false;
                playButton.enabled = false;
                stageSelectButton.enabled = false;
                foreach (UnityEngine.UI.Button button in otherBasicButtons) {
                    button.enabled = false;
                }
                Highlight(deleteButton.gameObject);
                break;
            case 2:
                DeHighLight(deleteButton.gameObject);
                deleteButton.enabled = false;
    
                // Copies deleteBlockPoints before adding the extra (-2, -2), so the field keeps
                // its two points if this step runs again. The extra goes last, as the square
                // indexing in Initialize requires.
                List<Point> deletePointsWithExtra = new List<Point>(deleteBlockPoints);
                deletePointsWithExtra.Add(new Point(-2, -2));

                NextBlockTaskPositions.OnNext(deletePointsWithExtra);
                break;
            case 3:
                DestroyTransparentSquares();
                playButton.enabled = true;
                Highlight(playButton.gameObject);
                break;
            case 4:
                // Play and edit stay locked while the stage is being played.
                DeHighLight(playButton.gameObject);
                playButton.enabled = false;
                editButton.enabled = false;
                break;
            case 5:
                Highlight(clearPanelNextButton.gameObject);
                foreach (UnityEngine.UI.Button button in otherClearPanelButtons) {
                    button.enabled = false;
                }
                break;
            default: Debug.LogError("チュートリアル" + tutorialProgress + "-" + smallTutorialProgress + "は存在しません"); break;
        }
    }

    private void ApplyAtProgress6(int tutorialProgress, int smallTutorialProgress) {
        switch (smallTutorialProgress) {
            case 1:
                // Step 6-1 gives the clear panel buttons back and points at the block count text.
                DeHighLight(clearPanelNextButton.gameObject);
                normalBlockSelectButton.enabled = false;
                foreach (UnityEngine.UI.Button button in otherClearPanelButtons) {
                    button.enabled = true;
                }
                Highlight(normalBlockNumText.gameObject);
                break;
            case 2:
                DeHighLight(normalBlockNumText.gameObject);
                normalBlockSelectButton.enabled = true;
                Highlight(normalBlockSelectButton.gameObject);
                break;
            case 3:
                DeHighLight(normalBlockSelectButton.gameObject);
                normalBlockSelectButton.enabled = false;
                NextBlockTaskPositions.OnNext(placeBlockPoints2);
                break;
            case 4:
                DestroyTransparentSquares();
                playButton.enabled = true;
                Highlight(playButton.gameObject);
                break;
            case 5:
                // Step 6-5 gives back every basic button except edit, which returns at 6-6.
                DeHighLight(playButton.gameObject);
                normalBlockSelectButton.enabled = true;
                stageSelectButton.enabled = true;
                deleteButton.enabled = true;
                foreach (UnityEngine.UI.Button button in otherBasicButtons) {
                    button.enabled = true;
                }
                editButton.enabled = false;
                break;
            case 6:
                editButton.enabled = true;
                // The panel's OK button is looked up as OkButton under its first child. Clicking
                // it destroys the panel and this object, which fires the destroy callback set in
                // Initialize.
                GameObject helpRecommendObject = Instantiate(helpRecommendPanel);
                helpRecommendObject.transform.GetChild(0).Find("OkButton").gameObject.GetComponent<UnityEngine.UI.Button>().OnClickAsObservable().Subscribe(_ =>
                {
                    Destroy(helpRecommendObject);
                    Destroy(gameObject);
                });
                break;
            default: Debug.LogError("チュートリアル" + tutorialProgress + "-" + smallTutorialProgress + "は存在しません"); break;
        }
    }

    private void Highlight(GameObject target) {
        focusController.Focus(target);
    }

    private void DeHighLight(GameObject target) {
        focusController.Unfocus(target);
    }

    /// <summary>
    /// Destroys every child, not only squares, so any hint parented to this object goes too.
    /// Destroy takes effect at the end of the frame, so childCount stays the same while looping.
    /// </summary>
    private void DestroyTransparentSquares() {
        for (int i = 0; i < transform.childCount; i++) {
            Destroy(transform.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Looks up scene objects by path and tag. Buttons are read before the yield so they exist as
    /// soon as Initialize returns; tagged stage objects are read a frame later.
    /// </summary>
    private IEnumerator GetEverything(ReactiveProperty<ZENDENIA.Core.Model.State> CurrentState) {
        Transform basicButtonGroup = GameObject.Find("MainCanvas/BasicButtonGroup").transform;
        playButton = basicButtonGroup.Find("PlayButton").gameObject.GetComponent<UnityEngine.UI.Button>();
        stageSelectButton = basicButtonGroup.Find("StageSelectButton").gameObject.GetComponent<UnityEngine.UI.Button>();
        deleteButton = basicButtonGroup.Find("DeleteButton").gameObject.GetComponent<UnityEngine.UI.Button>();
        editButton = GameObject.Find("SubCanvas/EditButton").GetComponent<UnityEngine.UI.Button>();
        // Fills otherBasicButtons with every child Button except the three held in fields.
        for (int i = 0; i < basicButtonGroup.childCount; i++) {
            UnityEngine.UI.Button button = basicButtonGroup.GetChild(i).gameObject.GetComponent<UnityEngine.UI.Button>();
            if (button == playButton || button == stageSelectButton || button == deleteButton) {
                continue;
            }
            otherBasicButtons.Add(button.GetComponent<UnityEngine.UI.Button>());
        }
        
        Transform normalBlockSelectTransform = GameObject.Find("MainCanvas/BlockSelectButtonGroup").transform.GetChild(0);
        normalBlockSelectButton = normalBlockSelectTransform.gameObject.GetComponent<UnityEngine.UI.Button>();
        normalBlockNumText = normalBlockSelectTransform.Find("Text").gameObject.GetComponent<UnityEngine.UI.Text>();
        // A ReactiveProperty emits its current value on subscribe, so this runs at once if the
        // stage has already loaded; each later CompleteLoadStage reads child 0 of
        // BlockSelectButtonGroup again.
        CurrentState.Where(state => state == ZENDENIA.Core.Model.State.CompleteLoadStage).Subscribe(
            _ => {
                normalBlockSelectTransform = GameObject.Find("MainCanvas/BlockSelectButtonGroup").transform.GetChild(0);
                normalBlockSelectButton = normalBlockSelectTransform.gameObject.GetComponent<UnityEngine.UI.Button>();
                normalBlockNumText = normalBlockSelectTransform.Find("Text").gameObject.GetComponent<UnityEngine.UI.Text>();
            }
        );

        // First ends the subscription after the first Clear, so the clear panel buttons are looked
        // up and added to otherClearPanelButtons only once.
        CurrentState.First(state => state == ZENDENIA.Core.Model.State.Clear).Subscribe(
            _ => {
                Transform clearPanelTransform = GameObject.Find("SubCanvas/ClearPanel").transform;
                clearPanelNextButton = clearPanelTransform.Find("NextStageButton").gameObject.GetComponent<UnityEngine.UI.Button>();
                otherClearPanelButtons.Add(clearPanelTransform.Find("MenuButton").gameObject.GetComponent<UnityEngine.UI.Button>());
                otherClearPanelButtons.Add(clearPanelTransform.Find("RetryButton").gameObject.GetComponent<UnityEngine.UI.Button>());
            }
        );
        
        // Waits one frame before searching by tag.
        yield return null;
        player = GameObject.FindGameObjectWithTag("Player");
        GameObject[] checkPoints = GameObject.FindGameObjectsWithTag("CheckPoint");
        // With several check points, the first one found is used after the error is logged; with
        // none, checkPoints[0] throws.
        if (checkPoints.Length != 1) {
            Debug.LogError("チュートリアルでCheckPointが複数ある場合は想定していません。Scriptを対応させるかStageを変えてください。");
        }
        checkPoint = checkPoints[0];
        goalObject = GameObject.FindGameObjectWithTag("Goal");
    }

    /// <summary>
    /// Maps a grid cell to a world position centred on the stage, using integer halves: with
    /// stageWidth 20 and stageHeight 10, (8, 4) becomes (-2, -1, 0); with a width of 21 the half is
    /// still 10.
    /// </summary>
    private Vector3 ConvertFromPoint(Point point) {
        return new Vector3(point.x - (stageWidth / 2), point.y - (stageHeight / 2), 0);
    }
}
