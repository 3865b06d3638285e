/*
 * Converts a laser Direction into a unit step vector and into the rotation used for beam pieces.
 */
using UnityEngine;

namespace ZENDENIA.Block.Laser
{
    public class DirectionHelper
    {
        public static Vector3 ToVector3(Direction direction)
        {
            switch (direction)
            {
                case Direction.Left:
                    return new Vector3(-1, 0, 0);
                case Direction.Right:
                    return new Vector3(1, 0, 0);
                case Direction.Up:
                    return new Vector3(0, 1, 0);
                case Direction.Down:
                    return new Vector3(0, -1, 0);
                default:
                    // Any other value gives a zero vector.
                    return new Vector3(0, 0, 0);
            }
        }

        public static Quaternion ToQuaternion(Direction direction)
        {
            // Left is the unrotated orientation. Right is a half turn, Up is 270 degrees and Down
            // is 90 degrees about z, and any other value gives no rotation.
            switch (direction)
            {
                case Direction.Left:
                    return Quaternion.identity;
                case Direction.Right:
                    return Quaternion.Euler(0, 0, 180);
                case Direction.Up:
                    return Quaternion.Euler(0, 0, 270);
                case Direction.Down:
                    return Quaternion.Euler(0, 0, 90);
                default:
                    return Quaternion.identity;
            }
        }
    }
}
