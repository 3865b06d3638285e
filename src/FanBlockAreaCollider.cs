/*
 * Area trigger of a fan that writes the push into a registered PlayerModel. FanBlock supplies the
 * model through RegisterModel after its own check. ApplyEffect and ExitPlayerCollider then set or
 * reset ExJumpPower or Speedchange_X for this object's direction, which is set independently of
 * FanBlock's own direction field.
 */
using UnityEngine;
using UniRx;
using UniRx.Triggers;

public class FanBlockAreaCollider : EffectCollider
{
    [SerializeField] private Direction direction;
    private PlayerModel playerModel;

    private const float upFanSpeed = 6f;
    private const float downFanSpeed = 4.4f;
    private const float horizontalSpeedChange = 20f;

    public IObservable<Collider2D> OnEnter;

    public override void Initialize()
    {
        base.Initialize();
        // OnEnter is null until this runs, so Initialize must come before any subscription to it.
        OnEnter = this.OnTriggerEnter2DAsObservable();
    }

    /// <summary>
    /// RegisterModel must have run first. Up gives +6, Down -4.4, Right +20 and Left -20.
    /// </summary>
    public override void ApplyEffect()
    {
        switch (direction)
        {
            case Direction.Up:
                playerModel.ExJumpPower = upFanSpeed;
                break;
            case Direction.Down:
                playerModel.ExJumpPower = -downFanSpeed;
                break;
            case Direction.Right:
                playerModel.Speedchange_X = horizontalSpeedChange;
                break;
            case Direction.Left:
                playerModel.Speedchange_X = -horizontalSpeedChange;
                break;
        }
    }

    public override void ExitPlayerCollider()
    {
        switch (direction)
        {
            // Up and Down reset the extra jump power to 0 when the player leaves.
            case Direction.Up:
                playerModel.ExJumpPower = 0;
                break;
            case Direction.Down:
                playerModel.ExJumpPower = 0;
                break;
            case Direction.Right:
                playerModel.Speedchange_X = horizontalSpeedChange;
                break;
            case Direction.Left:
                playerModel.Speedchange_X = -horizontalSpeedChange;
                break;
        }
    }

    public void RegisterModel(PlayerModel model)
    {
        playerModel = model;
    }

    private void OnDestroy()
    {
        // It unregisters itself only if a model was ever registered.
        if (playerModel != null)
        {
            playerModel.RemoveEffectCollider(this);
        }
    }

    private enum Direction
    {
        Up,
        Down,
        Left,
        Right
    }
}
