/*
 * Drives an orthographic 2D camera over a rectangular stage of grid cells. Initialize sizes the
 * camera to fit the whole stage and centres it. SetEvent then runs a zoom step and then a position
 * step every frame, so the position limits use the size just chosen. Three states share the
 * per-frame code: edit mode pans by keys and mouse drag, play mode follows the player position
 * pushed in through PlayerPosition, and with both flags false the camera snaps to the stage
 * centre. Switching to play saves the edit-mode size and position, and switching back restores
 * them.
 */
using UnityEngine;
using UniRx;
using UniRx.Triggers;

public class GameSceneCamera : MonoBehaviour
{
    /// <summary>
    /// Pan step in world units for a full axis value, added once per frame and scaled by the
    /// Horizontal and Vertical axis values.
    /// </summary>
    private const float speed = 0.1f;
    /// <summary>
    /// The mouse delta is divided by this, so 40 units of pointer movement pan the camera one world
    /// unit.
    /// </summary>
    private const float dragResistance = 40.0f;
    /// <summary>
    /// Lower zoom bound. Together with maxCameraSize it is also a wrap point for key zooming in
    /// LoopCameraSize.
    /// </summary>
    private const float minCameraSize = 3.0f;
    private const float cameraShiftSize = 1.0f;
    private const float initialSizeInPlayMode = 5.0f;
    /// <summary>
    /// Extra world units the view may extend past each stage edge; play mode allows more slack than
    /// edit mode.
    /// </summary>
    private const float merginInEditMode = 1.0f;
    private const float merginInPlayMode = 4.0f;

    private Camera gameCamera;
    /// <summary>
    /// Working copy of orthographicSize for the current frame; the zoom helpers and the position
    /// limits all read and write it.
    /// </summary>
    private float cameraSize;
    private float lastSizeInEdit;
    /// <summary>
    /// Set only by CalculateMaxCameraSize, large enough to show the whole stage plus one unit on
    /// each side.
    /// </summary>
    private float maxCameraSize;
    /// <summary>
    /// Stage centre, replaced in Initialize by a point offset half a cell on any even dimension.
    /// </summary>
    private Vector3 centerPosition = new Vector3(0, 0, -10);
    private Vector3 cameraPosition;
    private Vector3 lastPositionInEdit;
    /// <summary>
    /// With both flags false the camera is in the clear state and stays at centerPosition.
    /// </summary>
    private bool isEditMode = true;
    private bool isPlayMode;
    /// <summary>
    /// Latch so that a held Ctrl+Zoom axis changes the size once per press, not every frame.
    /// </summary>
    private bool zoomKeyDowned = false;
    private int stageHeight = 0;
    private int stageWidth = 0;


    private Vector3 mousePosition;
    private Vector3 preMousePosition;
    private Vector3 playerPosition;


    public float MerginInPlayMode { get { return merginInPlayMode; } }
    /// <summary>
    /// Mouse and player positions are pushed in from outside; this class never reads
    /// Input.mousePosition itself.
    /// </summary>
    public Vector3 MousePosition { set { mousePosition = value; } }
    public Vector3 PreMousePosition { set { preMousePosition = value; } }
    public Vector3 PlayerPosition { set { playerPosition = value; } }

    /// <summary>
    /// Must run before SetEvent: it caches the Camera and computes maxCameraSize, which the
    /// per-frame clamp needs. Seeding lastSizeInEdit lets an early SwitchToEditMode restore the
    /// full-stage zoom.
    /// </summary>
    public void Initialize(int height, int width)
    {
        gameCamera = GetComponent<Camera>();
        stageHeight = height;
        stageWidth = width;
        isEditMode = true;
        isPlayMode = false;
        gameCamera.orthographicSize = CalculateMaxCameraSize();
        lastSizeInEdit = gameCamera.orthographicSize;
        transform.position = CalculateCenterPosition();

    }

    /// <summary>
    /// Size is settled before position because the edge limits depend on the visible half-extents.
    /// Each call adds another subscription.
    /// </summary>
    public void SetEvent()
    {
        this.UpdateAsObservable()
        .Subscribe(_ =>
        {
            DetermineCameraSize();
            DetermineCameraPosition();
        });
    }

    /// <summary>
    /// Saves before overwriting so the edit view comes back intact; the play size of 5 is still
    /// clamped to the stage range on the next frame.
    /// </summary>
    public void SwitchToPlayMode()
    {
        SaveCameraState();
        gameCamera.orthographicSize = initialSizeInPlayMode;
        isEditMode = false;
        isPlayMode = true;
    }

    public void SwitchToEditMode()
    {
        LoadCameraState();
        isPlayMode = false;
        isEditMode = true;
    }

    /// <summary>
    /// Leaves the size as it is; the next frame moves the camera to centerPosition.
    /// </summary>
    public void SwitchToClearState()
    {
        isPlayMode = false;
        isEditMode = false;
    }
    

    /// <summary>
    /// Key zoom runs before scroll, so only key changes can trigger wrapping; scroll input is
    /// simply clamped.
    /// </summary>
    private void DetermineCameraSize()
    {
        cameraSize = gameCamera.orthographicSize;
        ZoomByKey();
        ZoomByMouseScroll();
        if(cameraSize < minCameraSize)
        {
            cameraSize = minCameraSize;
        }
        if(cameraSize > maxCameraSize)
        {
            cameraSize = maxCameraSize;
        }
        gameCamera.orthographicSize = cameraSize;
        
    }

    private void DetermineCameraPosition()
    {
        cameraPosition = transform.position;
        if (isEditMode)
        {
            MoveByKey();
            MoveByMouseDrag();
            RestrictPositionInEditMode();
        }
        else if(isPlayMode)
        {
            MoveByPlayerMoving();
            RestrictPositionInPlayMode();
        }
        else
        {
            cameraPosition = centerPosition;
        }
        // Depth is forced to -10 in every state, so drag or key input never changes the camera's
        // distance.
        cameraPosition.z = -10f;
        transform.position = cameraPosition;
    }

    private void ZoomByKey()
    {
        var preCameraSize = cameraSize;
        // A positive Zoom axis shrinks orthographicSize, which zooms in.
        var zoom = Input.GetAxisRaw("Zoom");

        // Ctrlが押されている時のみ
        if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
        {
            // +,-によるズーム
            if (!zoomKeyDowned)
            {
                if(zoom != 0)
                {
                    cameraSize -= Input.GetAxisRaw("Zoom") * cameraShiftSize;
                    zoomKeyDowned = true;
                }
            }

            // 通常キーとテンキーの+,-によるズーム
            if (Input.GetKeyDown(KeyCode.Plus) || Input.GetKeyDown(KeyCode.KeypadPlus)) 
            {
                cameraSize -= cameraShiftSize;
            }
            if (Input.GetKeyDown(KeyCode.Minus) || Input.GetKeyDown(KeyCode.KeypadMinus))
            {
                cameraSize += cameraShiftSize;
            }

            // Macのキーボードへの対応
            if(Input.GetKeyDown(KeyCode.Equals))
            {
                cameraSize -= cameraShiftSize;
            }

            // 日本のキーボードへの対応
            if (Input.GetKeyDown(KeyCode.Semicolon))
            {
                cameraSize -= cameraShiftSize;
            }
        }
        // Releasing the axis re-arms the latch, and this runs even when Ctrl is not held.
        if(zoom == 0)
        {
            zoomKeyDowned = false;
        }

        // Tabでの双方向ズーム
        if (Input.GetKeyDown(KeyCode.Tab))
        {
            // Tab zooms in and Shift+Tab zooms out, with no Ctrl needed.
            if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
            {
                cameraSize += cameraShiftSize;
            }
            else
            {
                cameraSize -= cameraShiftSize;
            }
        }

        // カメラの状態をシフトする
        if(preCameraSize != cameraSize)
        {
            // Example: with max 6.1875 and the size already at max, Shift+Tab gives 7.1875, which
            // wraps to 3 instead of being clamped back to max.
            LoopCameraSize(preCameraSize);
        }
    }

    private void ZoomByMouseScroll()
    {
        var scroll = Input.GetAxis("Mouse ScrollWheel");
        cameraSize -= scroll;
    }

    /// <summary>
    /// Exact float equality works because the per-frame clamp assigns the bound values themselves,
    /// so a camera at a limit holds exactly that value.
    /// </summary>
    private void LoopCameraSize(float preCameraSize)
    {
        if(preCameraSize == maxCameraSize && cameraSize > maxCameraSize)
        {
            cameraSize = minCameraSize;
        }
        else if(preCameraSize == minCameraSize && cameraSize < minCameraSize)
        {
            cameraSize = maxCameraSize;
        }
    }

    /// <summary>
    /// Ctrl is reserved for zoom shortcuts, so panning is skipped while it is held.
    /// </summary>
    private void MoveByKey()
    {
        //キーボードは上下キーに対応しているのでこのように簡素に表現できる。
        if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
        {
            return;
        }
        cameraPosition += new Vector3(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical")) * speed;
    }

    /// <summary>
    /// Negated so the stage follows the pointer. Copying mousePosition into preMousePosition makes
    /// the delta zero on later frames unless a new mouse position is pushed in.
    /// </summary>
    private void MoveByMouseDrag()
    {
        //マウスをドラッグした時に移動する処理
        cameraPosition += -(mousePosition - preMousePosition) / dragResistance;
        preMousePosition = mousePosition;
    }

    private void MoveByPlayerMoving()
    {
        cameraPosition = new Vector3(playerPosition.x, playerPosition.y, -10);
    }

    /// <summary>
    /// Keeps each view edge within the stage edge plus merginInEditMode around centerPosition, with
    /// half-width taken as size × 16/9. When the view is wider than the allowed span, the left
    /// clamp overshoots to the right and the camera is centred instead. Example: width 10, centre x
    /// -0.5, size 6 gives half-width 10.67; the right clamp sets x=-5.17, the left clamp sets
    /// x=4.17, which is still too far right, so x becomes -0.5.
    /// </summary>
    private void RestrictPositionInEditMode()
    {
        // 右へのはみ出しの制限
        if (cameraPosition.x + cameraSize / 9 * 16 > stageWidth / 2f + merginInEditMode + centerPosition.x)
        {
            cameraPosition.x = stageWidth / 2f + merginInEditMode + centerPosition.x - cameraSize / 9 * 16;
        }
        // 左へのはみ出しの制限
        if (cameraPosition.x - cameraSize / 9 * 16 < -stageWidth / 2f - merginInEditMode + centerPosition.x)
        {
            cameraPosition.x = -stageWidth / 2f - merginInEditMode + centerPosition.x + cameraSize / 9 * 16;

            if (cameraPosition.x + cameraSize / 9 * 16 > stageWidth / 2f + merginInEditMode + centerPosition.x)
            {
                cameraPosition = CenterizePosX(cameraPosition);
            }
        }
        // 上へのはみ出しの制限
        if (cameraPosition.y + cameraSize > stageHeight / 2f + merginInEditMode + centerPosition.y)
        {
            cameraPosition.y = stageHeight / 2f + merginInEditMode + centerPosition.y - cameraSize;
        }
        // 下へのはみ出しの制限
        if (cameraPosition.y - cameraSize < -stageHeight / 2f - merginInEditMode + centerPosition.y)
        {
            cameraPosition.y = -stageHeight / 2f - merginInEditMode + centerPosition.y + cameraSize;

            if (cameraPosition.y + cameraSize > stageHeight / 2f + merginInEditMode + centerPosition.y)
            {
                cameraPosition = CenterizePosY(cameraPosition);
            }
        }
    }

    /// <summary>
    /// Same limits as in edit mode but with the wider play margin, applied after the camera has
    /// jumped to the player.
    /// </summary>
    private void RestrictPositionInPlayMode()
    {
        // 右へのはみ出しの制限
        if (cameraPosition.x + cameraSize / 9 * 16 > stageWidth / 2f + merginInPlayMode + centerPosition.x)
        {
            cameraPosition.x = stageWidth / 2f + merginInPlayMode + centerPosition.x - cameraSize / 9 * 16;
        }
        // 左へのはみ出しの制限
        if (cameraPosition.x - cameraSize / 9 * 16 < -stageWidth / 2f - merginInPlayMode + centerPosition.x)
        {
            cameraPosition.x = -stageWidth / 2f - merginInPlayMode + centerPosition.x + cameraSize / 9 * 16;

            if (cameraPosition.x + cameraSize / 9 * 16 > stageWidth / 2f + merginInPlayMode + centerPosition.x)
            {
                cameraPosition = CenterizePosX(cameraPosition);
            }
        }
        // 上へのはみ出しの制限
        if (cameraPosition.y + cameraSize > stageHeight / 2f + merginInPlayMode + centerPosition.y)
        {
            cameraPosition.y = stageHeight / 2f + merginInPlayMode + centerPosition.y - cameraSize;
        }
        // 下へのはみ出しの制限
        if (cameraPosition.y - cameraSize < -stageHeight / 2f - merginInPlayMode + centerPosition.y)
        {
            cameraPosition.y = -stageHeight / 2f - merginInPlayMode + centerPosition.y + cameraSize;

            if (cameraPosition.y + cameraSize > stageHeight / 2f + merginInPlayMode + centerPosition.y)
            {
                cameraPosition = CenterizePosY(cameraPosition);
            }
        }
    }

    /// <summary>
    /// Picks the half-height that fits the stage plus a one-unit border on each side in a 16:9
    /// view. Example: 10 high and 20 wide compares 12 with 22/16×9 = 12.375, so width wins and max
    /// is 6.1875; 14 high and 20 wide compares 16 with 12.375, so max is 8.
    /// </summary>
    private float CalculateMaxCameraSize()
    {
        if (stageHeight + 2f > (stageWidth + 2f) / 16f * 9f)
        {
            maxCameraSize = (stageHeight + 2f) / 2f;
        }
        else
        {
            maxCameraSize = (stageWidth + 2f) / 16f * 9f / 2f;
        }
        return maxCameraSize;
    }

    private Vector3 CalculateCenterPosition()
    {
        centerPosition = CenterizePosX(new Vector3(0, 0, -10));
        centerPosition = CenterizePosY(centerPosition);
        return centerPosition;
    }

    /// <summary>
    /// Odd counts centre on a cell at 0, and even counts centre on the line between two cells at
    /// -0.5, matching MapView's integer-division cell placement.
    /// </summary>
    private Vector3 CenterizePosX(Vector3 position)
    {
        position.x = stageWidth % 2 != 0 ? 0f : -0.5f;
        return position;
    }

    private Vector3 CenterizePosY(Vector3 position)
    {
        position.y = stageHeight % 2 != 0 ? 0f : -0.5f;
        return position;
    }

    private void SaveCameraState()
    {
        lastSizeInEdit = gameCamera.orthographicSize;
        lastPositionInEdit = transform.position;
    }

    private void LoadCameraState()
    {
        gameCamera.orthographicSize = lastSizeInEdit;
        transform.position = lastPositionInEdit;

    }
}
