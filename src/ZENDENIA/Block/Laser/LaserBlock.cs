/*
 * Laser emitter block that turns its inspector string into a Direction and sets up its first-child
 * LaserCannon with it. It switches both the cannon and its own sprite between edit and play mode.
 */
using UnityEngine;

namespace ZENDENIA.Block.Laser
{
    public class LaserBlock : BlockBehaviour
    {
        [SerializeField] private string directionName;
        [SerializeField] private Sprite EditMode;
        [SerializeField] private Sprite PlayMode;

        private LaserCannon cannon;
        private Direction direction;
        SpriteRenderer sp;

        public override void Initialize()
        {
            direction = GetDirection();
            cannon = transform.GetChild(0).GetComponent<LaserCannon>();
            // The cannon keeps this direction for all its casts, so Initialize must run before any
            // mode switch.
            cannon.Initialize(direction);

            sp = GetComponent<SpriteRenderer>();
        }

        public override void SwitchToEditMode()
        {
            cannon.SwitchToEditMode();
            sp.sprite = EditMode;
        }

        public override void SwitchToPlayMode()
        {
            cannon.SwitchToPlayMode();
            // The cannon subscribes its per-frame check first. That check stays idle until
            // GenerateLaser marks the cannon active and records the first hit.
            cannon.GenerateLaser();
            sp.sprite = PlayMode;
        }

        private Direction GetDirection()
        {

            switch (directionName)
            {
                case "Up":
                    return Direction.Up;
                case "Down":
                    return Direction.Down;
                case "Left":
                    return Direction.Left;
                case "Right":
                    return Direction.Right;
                default:
                    // Any name other than the four exact, case-sensitive values logs a warning and
                    // falls back to Down.
                    Debug.LogWarning("LaserBlockのdirectionNameの値: " + directionName + " は不正です");
                    return Direction.Down;
            }
        }
    }
}
