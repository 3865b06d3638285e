/*
 * Turns mouse input into grid clicks for the attached GameModel and mouse positions for the scene
 * camera. Start sets up five per-frame UniRx streams. A left press outside Playing records a grid
 * point, a left hold while Moving keeps updating it, and a left release while Moving completes the
 * move. Right press and right hold feed mouse positions to GameSceneCamera. ValidateClick keeps
 * clicks on UI from reaching the board, and CreatePoint converts screen positions to grid cells.
 */
using ZENDENIA.Core.Model;
using UniRx;
using UniRx.Diagnostics;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.EventSystems;

public class GameController : MonoBehaviour
{
    GameModel model;

    GameSceneCamera gameCamera;

    /// <summary>
    /// When empty, a press is accepted anywhere. When not empty, a press passes only if IsContained
    /// over a copy of this list returns true, and the hold and release streams stay inactive.
    /// </summary>
    public ReactiveCollection<Point> ValidPoints = new ReactiveCollection<Point>(new System.Collections.Generic.List<Point>());

    private void Start()
    {
        model = GetComponent<GameModel>();

        gameCamera = GameObject.Find("MainCamera").GetComponent<GameSceneCamera>();

        // 左クリックで点を取得
        this.UpdateAsObservable()
            .Where(_ => Input.GetMouseButtonDown(0))
            .Where(_ => model.CurrentState.Value != State.Playing)
            .Where(_ => ValidateClick())
            .Where(_ => ValidPoints.Count == 0 || CreatePoint(Input.mousePosition).IsContained(new System.Collections.Generic.List<Point>(ValidPoints)))
            .Subscribe(_ => {
                Point p = CreatePoint(Input.mousePosition);
                model.SetClickPoint(p);
                model.OnClickedOutOfUI.OnNext(Unit.Default);

                // A pending click with non-negative x completes the move unless the last entry
                // equals (-2, -2). The clicked point is then removed via RemoveMeFrom either way.
                if (ValidPoints.Count > 0 && p.x >= 0)
                {
                    if (!ValidPoints[ValidPoints.Count - 1].Equals(new Point(-2, -2)))
                    {
                        model.CompleteMoved();
                    }
                    p.RemoveMeFrom(ValidPoints);
                }
            });

        // 左クリック押下中に点を取得
        this.UpdateAsObservable()
            .Where(_ => Input.GetMouseButton(0))
            .Where(_ => model.CurrentState.Value == State.Moving)
            .Where(_ => ValidateClick())
            .Where(_ => ValidPoints.Count == 0)
            .Subscribe(_ => {
                Point p = CreatePoint(Input.mousePosition);
                model.SetClickPoint(p);
                return;
            });

        // 左クリックが離されたときに移動を完了
        this.UpdateAsObservable()
            .Where(_ => Input.GetMouseButtonUp(0))
            .Where(_ => model.CurrentState.Value == State.Moving)
            .Where(_ => ValidPoints.Count == 0)
            .Subscribe(_ => {
                // This only runs when no ValidPoints are pending, so in that mode completion is
                // left to the press stream above.
                model.CompleteMoved();
                return;
            });

        // 右クリックでカメラ位置を保存
        this.UpdateAsObservable()
            .Where(_ => Input.GetMouseButtonDown(1))
            .Where(_ => model.CurrentState.Value != State.Playing)
            .Subscribe(_ => {
                Vector3 m = Input.mousePosition;
                // Both fields get the same value at the moment of the press, so they start out
                // equal before the hold stream updates MousePosition alone.
                gameCamera.PreMousePosition = m;
                gameCamera.MousePosition = m;
                return;
            });

        // 右クリックを押下中はマウスの位置を保存し続ける
        this.UpdateAsObservable()
            .Where(_ => Input.GetMouseButton(1))
            .Where(_ => model.CurrentState.Value != State.Playing)
            .Subscribe(_ => {
                Vector3 m = Input.mousePosition;
                gameCamera.MousePosition = m;
                return;
            });

    }

    /// <summary>
    /// ポインタのクリックを検証する
    /// </summary>
    /// <returns></returns>
    private bool ValidateClick()
    {
        // Both conditions must hold: no UI element is selected and the pointer is not over any
        // EventSystem object.
        return EventSystem.current.currentSelectedGameObject == null && !EventSystem.current.IsPointerOverGameObject() ? true : false;
    }

    /// <summary>
    /// マウスポジションからポイントを作る
    /// </summary>
    /// <param name="mousePosition"></param>
    /// <returns></returns>
    private Point CreatePoint(Vector3 mousePosition)
    {
        Vector3 m = Camera.main.ScreenToWorldPoint(mousePosition);
        // Rounds world coordinates and shifts by half the board with integer division. For
        // example, world x 3.4 rounds to 3, and with Width 10 it becomes 3 + 5 = 8; with Width 9
        // the shift is 4.
        int x = Mathf.RoundToInt(m.x) + model.Width / 2;
        int y = Mathf.RoundToInt(m.y) + model.Height / 2;
        Point p = new Point(x, y);
        return p;
    }

}
