/*
 * Makes a block that turns red and sinks at a fixed speed once the player touches it, then hides
 * and returns to its start when it drops below bottomOfStage. Initialize records the start
 * position and subscribes a per-frame update that drives the fall while isFalling is set;
 * SwitchToEditMode stops the fall and shows the block again.
 */
using UnityEngine;
using UniRx;
using UniRx.Triggers;

public class ChikuwaBlock : BlockBehaviour
{
    private BoxCollider2D boxCollider2D;
    private SpriteRenderer spriteRenderer;
    private Vector3 initialPosition;

    private Rigidbody2D rigid;

    private const float speed = 0.3f;

    private bool isFalling;//落ちている途中かどうか

    public override void Initialize()
    {
        initialPosition = transform.position;
        boxCollider2D = GetComponent<BoxCollider2D>();
        spriteRenderer = GetComponent<SpriteRenderer>();
        rigid = GetComponent<Rigidbody2D>();

        this.UpdateAsObservable()
            .Where(_ => isFalling)
            .Subscribe(_ => 
            {
                // Velocity is overwritten each frame, keeping the descent at speed rather than
                // letting it build up.
                rigid.velocity = new Vector2(0f, -speed);

                if (transform.position.y < bottomOfStage)
                {
                    isFalling = false;
                    Disappear();
                    SetInitialState();
                }
            });

    }

    public override void SwitchToEditMode()
    {
        isFalling = false;
        SetInitialState();
        Appear();
    }

    public override void ApplyEffectOnEnter(PlayerModel playerModel)
    {
        // Reuses speed (0.3) as the green and blue channels, giving the reddish tint (1, 0.3,
        // 0.3).
        spriteRenderer.color = new Color(1, speed, speed, 1);
        rigid.isKinematic = false;
        isFalling = true;
    }

    private void SetInitialState()
    {
        rigid.isKinematic = true;
        rigid.velocity = Vector2.zero;
        transform.position = initialPosition;
        spriteRenderer.color = new Color(1, 1, 1, 1);
    }

    //非表示
    private void Disappear()
    {
        boxCollider2D.enabled = false;
        spriteRenderer.enabled = false;
    }

    //表示
    private void Appear()
    {
        boxCollider2D.enabled = true;
        spriteRenderer.enabled = true;
    }
}
