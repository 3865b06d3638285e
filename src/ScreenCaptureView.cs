using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the saved stage screenshot, or the default sprite when there is none.
/// </summary>
public class ScreenCaptureView : MonoBehaviour
{
    [SerializeField] Sprite defaultCapture;//キャプチャのデフォルト画像
    Image img;
    Sprite capture;//表示中のキャプチャ
    const int imgWidth = 2048;
    const int imgHeight = 1024;

    public void Initialize()
    {
        img = GetComponent<Image>();
    }

    public void DestroyCapturePanel()
    {
        ReleaseCapture();
        img.preserveAspect = false;
        img.sprite = defaultCapture;
    }

    public void CreateCapturePanel(byte[] pngData)
    {
        ReleaseCapture();
        //キャプチャが存在しないとき
        if (pngData == null)
        {
            img.preserveAspect = false;
            img.sprite = defaultCapture;
            return;
        }
        capture = DecodeCapture(pngData);
        // Only real captures keep their aspect; the default sprite is stretched to fill the panel.
        img.preserveAspect = true;
        img.sprite = capture;

    }

    /// <summary>
    /// The shown capture's texture and sprite were made by DecodeCapture, so they are destroyed
    /// when the panel shows something else and when the panel is destroyed.
    /// </summary>
    void ReleaseCapture()
    {
        if (capture != null)
        {
            Destroy(capture.texture);
            Destroy(capture);
        }
    }

    private void OnDestroy()
    {
        ReleaseCapture();
    }

    /// <summary>
    /// PNGの圧縮データをデコードして、スプライトを返す
    /// </summary>
    Sprite DecodeCapture(byte[] pngData)
    {

        // LoadImage resizes the texture to the PNG's own size, but the sprite rect is fixed at
        // 2048x1024, so Sprite.Create expects captures of that size.
        var tex = new Texture2D(imgWidth, imgHeight, TextureFormat.ARGB32, false);
        tex.LoadImage(pngData);
        var sprite = Sprite.Create(tex, new Rect(0, 0, imgWidth, imgHeight), Vector2.zero);
        return sprite;
    }
}
