/*
 * Fades the logo sprite in over fadeInTime seconds, holds it for waitTime, and then loads the
 * title scene, all within one Start coroutine.
 */
using System.Collections;
using UnityEngine;

public class Logo : MonoBehaviour
{
    SpriteRenderer sr;
    float time;
    public float fadeInTime = 1.0f;
    public float waitTime = 1.0f;

    IEnumerator Start()
    {
        //最大フレームレートを60に設定
        QualitySettings.vSyncCount = 0;
        // targetFrameRate only takes effect because vSync was turned off on the line above.
        Application.targetFrameRate = 60;

        time = 0f;
        sr = GetComponent<SpriteRenderer>();
        yield return null;
        while (time <= fadeInTime)
        {
            //時間で透明度を制御する
            Color color = sr.color;
            // Alpha grows linearly with elapsed time; for example, fadeInTime 1 and time 0.25 give
            // alpha 0.25.
            color.a = time / fadeInTime;
            sr.color = color;
            time += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        yield return new WaitForSeconds(waitTime);
        SceneTransitionUtility.LoadTitleScene();
    }
}
