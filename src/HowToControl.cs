/*
 * Swaps the three arrow sprites of the control hint each frame to show which directions are
 * pressed: left or right by the sign of the Horizontal axis, and up when the Vertical axis is
 * positive.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// プレイヤーの上に表示するキー入力の案内の表示の管理をするクラス
/// </summary>
public class HowToControl : MonoBehaviour
{
    [SerializeField]
    private Sprite inactiveLeft;
    [SerializeField]
    private Sprite inactiveUp;
    [SerializeField]
    private Sprite inactiveRight;
    [SerializeField]
    private Sprite activeLeft;
    [SerializeField]
    private Sprite activeUp;
    [SerializeField]
    private Sprite activeRight;
    private SpriteRenderer leftSpriteRenderer;
    private SpriteRenderer upSpriteRenderer;
    private SpriteRenderer rightSpriteRenderer;

    void Start()
    {
        // Children 0, 1 and 2 must be the left, up and right sprites, in that order.
        leftSpriteRenderer = transform.GetChild(0).gameObject.GetComponent<SpriteRenderer>();
        upSpriteRenderer = transform.GetChild(1).gameObject.GetComponent<SpriteRenderer>();
        rightSpriteRenderer = transform.GetChild(2).gameObject.GetComponent<SpriteRenderer>();
    }

    /// <summary>
    /// Runs every frame; the last step sets this object's x scale to -1 when the parent's is
    /// negative, so with the player at -1 the two flips cancel and left stays on the left.
    /// </summary>
    void Update()
    {
        float horizontalInput = Input.GetAxis("Horizontal");
        if (horizontalInput < 0) {
            leftSpriteRenderer.sprite = activeLeft;
            rightSpriteRenderer.sprite = inactiveRight;
        }
        else if (horizontalInput > 0) {
            leftSpriteRenderer.sprite = inactiveLeft;
            rightSpriteRenderer.sprite = activeRight;
        }
        else {
            leftSpriteRenderer.sprite = inactiveLeft;
            rightSpriteRenderer.sprite = inactiveRight;
        }

        bool isJumpInput = Input.GetAxis("Vertical") > 0;
        if (isJumpInput) {
            upSpriteRenderer.sprite = activeUp;
        }
        else {
            upSpriteRenderer.sprite = inactiveUp;
        }

        // playerのローカルスケールを考慮してキー入力の表示が逆になるのを防ぐ
        transform.localScale = transform.parent.localScale.x >= 0 ? Vector3.one : new Vector3(-1, 1, 1);
    }
}
