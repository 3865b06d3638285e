/*
 * Takes a screenshot of the stage through a separate render canvas and camera each time play
 * starts. It saves the stored image on clear, or through CaptureOnSave after a fresh capture.
 */
using System.Collections;
using UniRx;
using UnityEngine;
using ZENDENIA.Core.Model;

public class ScreenCapturePresenter : MonoBehaviour
{
    GameModel model;

    GameObject renderCanvas;

    Camera captureCamera;

    [SerializeField] RenderTexture renderTexture;

    void Start()
    {
        model = GetComponent<GameModel>();
        renderCanvas = GameObject.Find("RenderCanvas");
        captureCamera = renderCanvas.GetComponentInChildren<Camera>();
        renderCanvas.SetActive(false); //スクリーンショット用のレンダーキャンバスはアクティブにしない

        model.CurrentState
        .Where(state => state == State.Playing)
        .Subscribe(_ => StartCoroutine(Capture()));

        model.CurrentState
        .Where(state => state == State.Clear)
        .Subscribe(_ => model.SaveImg());
    }

    IEnumerator Capture()
    {
        renderCanvas.SetActive(true);

        captureCamera.Render(); //スクリーンショットの映像として確定させる
        yield return new WaitForEndOfFrame(); //1F待ってレンダリングを待つ

        // Making renderTexture the active render texture means that pixel reads such as
        // Texture2D.ReadPixels during model.Capture target it rather than the screen.
        RenderTexture.active = renderTexture;
        model.Capture(renderTexture);

        // The canvas is hidden again, so it is shown only while a capture is in progress.
        renderCanvas.SetActive(false);
    }

    public IEnumerator CaptureOnSave()
    {
        yield return StartCoroutine(Capture());

        model.SaveImg();
    }
}
