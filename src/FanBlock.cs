/*
 * Lets a fan push the player only once the player is fully inside its blow area. Initialize sends
 * the child area collider's enter events through a line-cast check. When the check passes, it
 * hands the PlayerModel to the area collider and registers that collider with the model. The cast
 * starts just outside the fan face, so the player counts only when nothing on groundLayer lies
 * between the fan and the player.
 */
using UniRx;
using UnityEngine;

public class FanBlock : BlockBehaviour
{
    [SerializeField] private Direction direction;
    // 風が吹くように指定するレイヤー
    [SerializeField] private LayerMask groundLayer;

    private const float upFanSpeed = 6f;
    private const float downFanSpeed = 4.4f;
    private const float horizontalSpeedChange = 20f;

    public override void Initialize()
    {
        // The area collider must be the first child. It is initialised before the subscription
        // because its OnEnter stream is only created there.
        var fanArea = transform.GetChild(0).GetComponent<FanBlockAreaCollider>();
        fanArea.Initialize();
        fanArea.OnEnter.Where(other => other.tag == "Player")
            .Where(playerCol => Confirm(playerCol.transform.position))
            .Select(playerCol => playerCol.GetComponent<PlayerModel>())
            .Subscribe(model =>
            {
                fanArea.RegisterModel(model);
                model.AddEffectCollider(fanArea);
            }).AddTo(this);
    }

    /// <summary>
    /// 扇風機範囲に完全に入っているかを判定
    /// input: プレイヤーの座標
    /// </summary>
    private bool Confirm(Vector3 playerPos)
    {
        var hit = RayCast(playerPos);
        return hit ? hit.collider.gameObject.tag == "Player" : false;
    }

    private RaycastHit2D RayCast(Vector3 playerPos)
    {
        // The cast starts 0.51 units from the fan centre, just past a half-unit face, and runs 2
        // units outward. Only colliders between z depths -50 and 50 are considered.
        var offset = 0.51f;
        switch (direction)
        {
            case Direction.Up:
                // Up clamps the start x to the fan's width, while Down uses the player's x
                // unchanged.
                var upX = CalcAjdustX(playerPos.x);
                var upStartPos = new Vector2(upX, transform.position.y + offset);
                Debug.DrawLine(upStartPos, upStartPos + Vector2.up * 2, Color.red);
                return Physics2D.Linecast(upStartPos, upStartPos + Vector2.up * 2, groundLayer, -50f, 50f);

            case Direction.Down:
                var downX = playerPos.x;
                var downStartPos = new Vector2(downX, transform.position.y - offset);
                return Physics2D.Linecast(downStartPos, downStartPos + Vector2.down * 2, groundLayer, -50f, 50f);

            case Direction.Right:
                // Side fans cast 0.2 below the player's y.
                var rightStartPos = new Vector2(transform.position.x + offset, playerPos.y - 0.2f);
                return Physics2D.Linecast(rightStartPos, rightStartPos + Vector2.right * 2, groundLayer, -50f, 50f);

            // Left is handled by this default branch.
            default:
                var leftStartPos = new Vector2(transform.position.x - offset, playerPos.y - 0.2f);
                return Physics2D.Linecast(leftStartPos, leftStartPos + Vector2.left * 2, groundLayer, -50f, 50f);
        }
    }

    /// <summary>
    /// 扇風機を座標を合わせた位置を返す
    /// </summary>
    private float CalcAjdustX(float playerX)
    {
        // Example with the fan at x=4: a player at 4.2 gives 4.2, at 4.8 gives 4.5, and at 3.1
        // gives 3.5.
        if (Mathf.Abs(playerX - transform.position.x) < 0.5f)
        {
            return playerX;
        }

        return playerX < transform.position.x ? transform.position.x - 0.5f : transform.position.x + 0.5f;
    }

    private enum Direction
    {
        Up,
        Down,
        Left,
        Right
    }
}
