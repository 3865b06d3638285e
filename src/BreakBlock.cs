/*
 * Makes a block that cracks when the player steps on it and vanishes once the player leaves.
 * Initialize must run before any other call, since it caches the renderer, collider, audio player
 * and starting sprite that the mode switches restore.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BreakBlock : BlockBehaviour
{
    [SerializeField]
    private Sprite beingBroken;//壊れる前
    [SerializeField]
    private Sprite broken;//壊れた後
    private Sprite initialSprite;

    private SpriteRenderer blockRenderer;
    private BoxCollider2D boxCollider;

    private bool isPlaymode;

    private AudioPlayer audioPlayer;

    public override void Initialize()
    {
        blockRenderer = GetComponent<SpriteRenderer>();
        boxCollider = GetComponent<BoxCollider2D>();

        audioPlayer = AudioPlayer.Get();

        // Remembered so SwitchToEditMode can undo the cracked or broken sprite.
        initialSprite = blockRenderer.sprite;
        isPlaymode = false;
    }

    public override void SwitchToEditMode()
    {
        isPlaymode = false;
        boxCollider.enabled = true;
        blockRenderer.sprite = initialSprite;
        blockRenderer.enabled = true;
    }

    public override void SwitchToPlayMode()
    {
        isPlaymode = true;
    }

    /// <summary>
    /// Swaps to the cracking sprite now and to the broken one 0.2 seconds later, unless edit mode
    /// began in between.
    /// </summary>
    public override void ApplyEffectOnEnter(PlayerModel playerModel)
    {
        StartCoroutine(ReplaceSprite());
        audioPlayer.PlaySE(AudioPlayer.NameOfSE.Block_crack);
    }

    /// <summary>
    /// Hides the block and disables its collider, so it neither draws nor blocks until
    /// SwitchToEditMode re-enables both.
    /// </summary>
    public override void ApplyEffectOnExit(PlayerModel playerModel)
    {
        blockRenderer.enabled = false;
        boxCollider.enabled = false;

        audioPlayer.PlaySE(AudioPlayer.NameOfSE.Block_break);
    }


    //壊れる前にブロックのスプライトを差し替える
    //プレイヤーの適用判定開始と同時に呼び出される
    private IEnumerator ReplaceSprite()
    {
        blockRenderer.sprite = beingBroken;

        yield return new WaitForSeconds(0.2f);//ブロックのスプライトを差し替えられるまでのブランク

        //差し替え中に編集モードのときには、そのスプライトで処理を終了
        if (!isPlaymode) yield break;

        //壊れた後のスプライトに差し替える
        blockRenderer.sprite = broken;
    }
}
