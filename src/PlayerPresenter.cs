/*
 * Drives the player each frame in play mode: it reads horizontal and vertical input, applies
 * model-supplied speeds and extra jump power to the Rigidbody2D, and updates the ground animation.
 * IsAlive is the shared failure flag: the model reporting the player out of stage, or a
 * ground-check child touching the Blocks/Appearable layer, sets it false, and a subscriber then
 * freezes the body and plays the miss sound. Initialize must run before SetEvents, and the
 * mode-switch methods toggle kinematic physics and the model's IsPlayable.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;

[RequireComponent(typeof(Rigidbody2D))]
public class PlayerPresenter : MonoBehaviour
{
    private PlayerModel playerModel;
    private PlayerView playerView;

    private Rigidbody2D rigid;

    [SerializeField]
    private LayerMask groundLayer;

    [SerializeField]
    private LayerMask canJumpLayer;

    private bool failJumping;

    private const float RayDistance = 0.04f;
    private const float LineLength = 0.14f;

    /// <summary>
    /// Set false by Initialize; SwitchToPlayMode and Respawn set it true.
    /// </summary>
    public ReactiveProperty<bool> IsAlive = new ReactiveProperty<bool>();

    public void Initialize(float bottom)
    {
        playerModel = GetComponent<PlayerModel>();
        playerModel.Initialize(bottom);
        playerView = GetComponent<PlayerView>();
        playerView.Initialize();
        rigid = GetComponent<Rigidbody2D>();
        IsAlive.Value = false;
    }

    public void SwitchToPlayMode()
    {
        rigid.isKinematic = false;
        IsAlive.Value = true;
        playerModel.IsPlayable = true;
    }

    public void SwitchToEditMode()
    {
        rigid.isKinematic = true;
        playerModel.IsPlayable = false;
        playerView.StopAnimation();
        playerModel.Reset(rigid);
    }

    /// <summary>
    /// Used by the miss handler; clears velocity and makes the body kinematic so it stays in place.
    /// </summary>
    public void StopMoving()
    {
        playerModel.IsPlayable = false;
        rigid.isKinematic = true;
        rigid.velocity = new Vector2(0, 0);
    }

    public void Respawn() 
    {
        rigid.isKinematic = false;
        IsAlive.Value = true;
        playerModel.IsPlayable = true;
    }

    public void Reset()
    {
        playerModel.Reset(rigid);
    }

    //編集モードのときにはPlayerは動けないため、関数を分離している
    private void Move()
    {
        Vector3 velocity = rigid.velocity;
        Vector3 localScale = transform.localScale;

        velocity.x = 0;
        // Horizontal input replaces this base value with SpeedL or SpeedR and flips the sprite by
        // negating the initial x scale.
        velocity.x = playerModel.Speedchange_X;

        // Runs before ApplyEffectCollider, so the under-block hits passed to the model are from
        // this frame.
        SetUnderBlocks();
        playerModel.ApplyEffectCollider();

        if (Input.GetAxis("Horizontal") < 0)
        {
            velocity.x = playerModel.SpeedL;
            localScale.x = playerModel.InitialScale.x * (-1);
        }

        if (Input.GetAxis("Horizontal") > 0)
        {
            velocity.x = playerModel.SpeedR;
            localScale.x = playerModel.InitialScale.x;
        }

        // A jump needs a jumpable surface under the feet, no upward motion, no pending extra jump
        // power and the model's CanJump flag; CanJump is cleared on each jump and EnableToJump(3)
        // is started as a coroutine.
        bool canJump = IsOnJumpableBlock() && rigid.velocity.y <= 0f && playerModel.ExJumpPower == 0 && playerModel.CanJump;
        // Up counts only while neither Shift key is held.
        bool upKey = Input.GetAxis("Vertical") > 0f && !(Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift));

        if (upKey && canJump)
        {
            velocity.y = playerModel.SpeedU;
            playerModel.CanJump = false;

            StartCoroutine(playerModel.EnableToJump(3));

            playerView.PlayJumpSE();
            failJumping = true;
        }
        // failJumping is cleared only when up is released, so this sound plays at most once
        // per press, and not while up is still held after a jump.
        else if(upKey && !failJumping)
        {
            playerView.PlayJumpMissSE();
            failJumping = true;
        }
        if(Input.GetAxis("Vertical") <= 0f)
        {
            failJumping = false;
        }

        // Extra jump power overrides any normal jump velocity this frame and is reset to 0, so it
        // applies once.
        if (playerModel.ExJumpPower != 0)
        {
            velocity.y = playerModel.ExJumpPower;
            playerModel.ExJumpPower = 0;
            playerModel.CanJump = false;
            StartCoroutine(playerModel.EnableToJump(3));
        }

        rigid.velocity = velocity;
        transform.localScale = localScale;

        playerModel.ReduceSpeedChange();
    }

    public void SetEvents()
    {
        //Moveを続けるかどうかの分岐
        this.UpdateAsObservable()
            .Where(_ => IsAlive.Value && playerModel.IsPlayable)
            .Subscribe(_ =>
            {
                Move();
                             
                // The ground animation flag follows the same box cast used for jumping.
                if (IsOnJumpableBlock()) playerView.PlayAnimation();
                else playerView.StopAnimation();

            });

        //穴に落ちたかどうかの判定
        this.UpdateAsObservable()
            .Where(_ => playerModel.IsOutOfStage(transform.position.y) && playerModel.IsPlayable)
            .Subscribe(_ =>
            {
                IsAlive.Value = false;
            });

        //地面の当たり判定
        IObservable<Collider2D> stayAsObservable = transform.GetChild(0).gameObject.OnTriggerStay2DAsObservable();

        stayAsObservable
            .Where(other => other.gameObject.layer == LayerMask.NameToLayer("Blocks/Appearable"))
            .Subscribe(_ =>
            {
                IsAlive.Value = false;
            });


        //ミスしたときの処理
        IsAlive.Where(alive => !alive)
            .Subscribe(_ =>
        {
            if (playerModel.IsPlayable)
            {
                StopMoving();
                rigid.isKinematic = true;
                playerView.PlayMissSE();
            }          
        });
    }

    private void SetUnderBlocks()
    {
        RaycastHit2D under_right_block = GetUnderBlock(Vector2.right);
        RaycastHit2D under_left_block = GetUnderBlock(Vector2.left);

        playerModel.SetUnderBlock(under_left_block, under_right_block);
    }

    private RaycastHit2D GetUnderBlock(Vector2 direction)
    {
        Vector2 position = transform.position;

        // The probe starts 0.27 to the given side and 0.2 below the centre and runs 0.14 down;
        // only groundLayer hits with depth between -50 and 50 count.
        Vector2 rag_start = position + direction * 0.27f + Vector2.down * 0.2f;
        var gizmo_rag = rag_start + Vector2.down * LineLength;
        Debug.DrawLine(rag_start, gizmo_rag, Color.red);
        RaycastHit2D hit2d = Physics2D.Linecast(rag_start, rag_start + Vector2.down*LineLength, groundLayer, -50.0f, 50.0f);
        return hit2d;
    }

    //ジャンプできるブロックかどうか判断する
    private bool IsOnJumpableBlock()
    {
        Vector2 sidecenter = new Vector2(transform.position.x, transform.position.y) + new Vector2(0, -0.25f);

        // A 0.5 by 0.05 box 0.25 below the centre is cast 0.04 down against canJumpLayer; the hit
        // converts to true when any collider is found.
        var hit2d = Physics2D.BoxCast(sidecenter, new Vector2(0.5f, 0.05f), 0.0f, Vector2.down, RayDistance, canJumpLayer, -50f, 50f);

        return hit2d;
    }

}
